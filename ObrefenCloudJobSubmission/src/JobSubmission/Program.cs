using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Obrefen.Cloud.JobSubmission;

namespace JobSubmission
{
    /// <summary>
    /// Only one copy per session runs, and a named event marks the running copy.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Control and wait handle to test for the prior execution of this program.
        /// </summary>
        private const string ewhName = "Local\\Obrefen.Cloud.JobSubmission.Running";

        /// <summary>
        /// Control and wait handle to test for the prior execution of this program.
        /// </summary>
        private static EventWaitHandle ewh;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (! Program.IsAlreadyRunning())
            {
                Trace.TraceInformation("JobSubmission starting...");
                // Both calls must come before any window is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainApplicationContext());
            }
            else
            {
                Trace.TraceInformation("JobSubmission has already started");
            }
        }

        /// <summary>
        /// Test for a prior execution of this application
        /// </summary>
        /// <returns>
        /// True if the current application instance was already executing.
        /// False otherwise.
        /// </returns>
        private static bool IsAlreadyRunning()
        {
            bool lReturn = false;

            //
            // If another instance has already created the wait handle, return true...
            //
            try
            {
                // The "Local\\" prefix scopes the name to the current session, so copies in other
                // sessions do not block this one.
                ewh = EventWaitHandle.OpenExisting(Program.ewhName);
                lReturn = true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                lReturn = false;
            }

            //
            // Since this is the first run, create the wait handle / flag that this application is executing
            // and second execution instances will return the first state.
            //
            if (! lReturn)
            {
                // The handle stays in a static field so the name lives as long as the process.
                bool createdNew;
                // If another copy creates the event between OpenExisting and here, createdNew is
                // false and this copy counts as already running.
                ewh = new EventWaitHandle(false, EventResetMode.AutoReset, Program.ewhName, out createdNew);
                lReturn = ! createdNew;
            }

            return lReturn;
        }
    }
}
