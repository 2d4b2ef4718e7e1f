namespace Obrefen.Cloud.CommonVPClient.Notification
{
    using System.Windows.Forms;
    using Obrefen.Cloud.CommonVPClient.Task;

    /// <summary>
    /// The program's dialog for a job that the cloud could not take: it offers the job to the
    /// user's devices directly.
    /// </summary>
    public interface IOfflineForm
    {
        /// <summary>
        /// True while the dialog is shown.
        /// </summary>
        bool Modal { get; }

        DialogResult ShowDialog(VPOfflineTaskBase task);
    }
}
