namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.IO;
    using Newtonsoft.Json;

    /// <summary>
    /// Writes a printer-install task for the tray app's dispatcher into the tasks folder:
    /// &lt;id&gt;.task, JSON {"TaskType":"PrinterInstall","ExeDirectory":"&lt;launcher folder&gt;",
    /// "DeviceData":{"AuthenticationToken":"..."}}. The dispatcher hands its token on, installs
    /// the printer, syncs the devices and deletes the file.
    /// </summary>
    public class PrinterInstallTaskCreator
    {
        internal const string PrinterInstallTaskType = "PrinterInstall";

        private readonly TaskFile _task;
        private readonly string _tasksDirectory;

        public PrinterInstallTaskCreator(string exeDirectory, string tasksDirectory, DeviceInstallMetaData metaData)
        {
            _task = new TaskFile { TaskType = PrinterInstallTaskType, ExeDirectory = exeDirectory, DeviceData = metaData };
            _tasksDirectory = tasksDirectory;
        }

        public void Create()
        {
            string path = Path.Combine(_tasksDirectory, Guid.NewGuid().ToString("N"));
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(_task));
            // Renamed once complete, so the dispatcher never reads a half-written task.
            File.Move(path + ".tmp", path + TaskDispatcher.TaskExtension);
        }

        /// <summary>
        /// The contents of a task file.
        /// </summary>
        internal class TaskFile
        {
            public string TaskType { get; set; }

            /// <summary>
            /// The folder of the launcher that wrote the task, where DeviceData.json came from.
            /// </summary>
            public string ExeDirectory { get; set; }

            public DeviceInstallMetaData DeviceData { get; set; }
        }
    }
}
