namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Windows.Forms;
    using Obrefen.Cloud.CommonVPClient.Capi;
    using Obrefen.Cloud.CommonVPClient.Notification;

    /// <summary>
    /// A job that the cloud could not take, offered to the user's devices: the program's offline
    /// dialog lists the devices and prints the job directly on the one chosen.
    /// </summary>
    public abstract class VPOfflineTaskBase
    {
        /// <summary>
        /// The port of a device's raw print data when its address names none.
        /// </summary>
        private const int RawPrintPort = 9100;

        public string JobFolder { get; private set; }

        /// <summary>
        /// The job's document (its file name is the document's name); null when the job is gone.
        /// </summary>
        public string DocumentPath { get; private set; }

        public List<VirtualPrintDeviceInformation> Devices { get; private set; }

        /// <summary>
        /// The program's offline dialog.
        /// </summary>
        protected abstract IOfflineForm GetOfflineForm();

        /// <summary>
        /// Shows the dialog for the job; None when it is already shown.
        /// </summary>
        public DialogResult ShowOfflineDialog(string jobFolder, List<VirtualPrintDeviceInformation> devices)
        {
            IOfflineForm form = GetOfflineForm();
            if (form.Modal)
            {
                return DialogResult.None;
            }
            JobFolder = jobFolder;
            DocumentPath = Directory.Exists(jobFolder) ? Directory.GetFiles(jobFolder).FirstOrDefault() : null;
            Devices = devices;
            return form.ShowDialog(this);
        }

        /// <summary>
        /// Sends the document to the device's network address, bypassing the cloud; the job leaves
        /// the job folder once it is sent.
        /// </summary>
        protected JobOfflineActionResult PrintDirect(VirtualPrintDeviceInformation device)
        {
            if (device == null)
            {
                return new JobOfflineActionResult(PrintDirectError.PrintCodeNoDevice);
            }
            if (DocumentPath == null || !File.Exists(DocumentPath))
            {
                return new JobOfflineActionResult(PrintDirectError.PrintCodeNoDocument);
            }
            try
            {
                string[] address = device.NetworkAddress.Split(':');
                using (TcpClient client = new TcpClient(address[0], address.Length > 1 ? int.Parse(address[1]) : RawPrintPort))
                {
                    byte[] document = File.ReadAllBytes(DocumentPath);
                    client.GetStream().Write(document, 0, document.Length);
                }
            }
            catch (SocketException ex)
            {
                Trace.TraceWarning("Direct print to {0} failed: {1}", device.NetworkAddress, ex.Message);
                return new JobOfflineActionResult(PrintDirectError.PrintCodeDeviceUnreachable);
            }
            TaskDispatcher.DeleteJob(JobFolder);
            return new JobOfflineActionResult(PrintDirectError.PrintCodeSuccess);
        }
    }
}
