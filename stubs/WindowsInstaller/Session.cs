// Stand-in for Windows Installer's managed custom-action API (the WiX DTF assembly
// Microsoft.Deployment.WindowsInstaller), which only runs inside msiexec on Windows. It keeps the
// session's property table, run modes and CustomActionData in memory; a host program plays
// msiexec's part by creating a Session and calling the custom action with it.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Return status of a custom action. Success comes first, so new ActionResult() is Success.
    /// </summary>
    public enum ActionResult { Success, UserExit, Failure, NotExecuted, SkipRemainingActions }

    /// <summary>
    /// The run modes that a custom action can ask its session about.
    /// </summary>
    public enum InstallRunMode { Admin, Maintenance, RollbackEnabled, Rollback, Commit }

    /// <summary>
    /// Kinds of message that a custom action sends to the installer.
    /// </summary>
    public enum InstallMessage { FatalExit }

    /// <summary>
    /// Marks a method as a custom action entry point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    /// <summary>
    /// A message record; its format string is the text the installer shows.
    /// </summary>
    public class Record
    {
        public Record(int fieldCount)
        {
        }

        public string FormatString { get; set; }
    }

    /// <summary>
    /// The data a deferred custom action gets: the session's CustomActionData property, written as
    /// NAME=VALUE pairs separated by ';'. Reading a name that is not there throws
    /// KeyNotFoundException.
    /// </summary>
    public class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData(string data)
        {
            foreach (string pair in (data ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    this[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }
        }
    }

    /// <summary>
    /// An install session: a property table and the run modes the install is in.
    /// </summary>
    public class Session
    {
        private readonly IDictionary<string, string> properties;
        private readonly ICollection<InstallRunMode> modes;

        /// <summary>
        /// For the host program: the session reads and writes the given table, so the host sees
        /// every property the action sets. CustomActionData comes from the "CustomActionData"
        /// property.
        /// </summary>
        public Session(IDictionary<string, string> properties, params InstallRunMode[] modes)
        {
            this.properties = properties;
            this.modes = modes;
        }

        /// <summary>
        /// A property that was never set reads as an empty string, as in Windows Installer.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string value;
                return properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set { properties[property] = value; }
        }

        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        public bool GetMode(InstallRunMode mode)
        {
            return modes.Contains(mode);
        }

        /// <summary>
        /// Shows the record's text on the console, with the kind of message.
        /// </summary>
        public void Message(InstallMessage messageType, Record record)
        {
            Console.WriteLine("[{0}] {1}", messageType, record.FormatString);
        }
    }
}
