namespace Obrefen.Cloud.CommonVPClient.Notification
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Notifications as balloons of the tray icon, where toasts are not available. A click on the
    /// balloon raises ActionHandler with the data of the balloon shown last.
    /// </summary>
    public class BalloonNotification : IVPToastNotification
    {
        private readonly NotifyIcon _notifyIcon;
        private VPNotificationTaskData _taskData = new VPNotificationTaskData();

        public event SendOrPostCallback ActionHandler;

        public BalloonNotification(NotifyIcon notifyIcon)
        {
            _notifyIcon = notifyIcon;
            _notifyIcon.BalloonTipClicked += (sender, e) =>
            {
                if (ActionHandler != null)
                {
                    ActionHandler(_taskData);
                }
            };
        }

        /// <summary>
        /// An offline error offers the job to the user's devices when there are any, else keeps it
        /// queued; other balloons lead to no action.
        /// </summary>
        public void ShowToast(VPToastTaskData taskData, int timeout)
        {
            VPNotificationTaskData clickData = new VPNotificationTaskData { Action = VPNotificationAction.None };
            if (taskData.IsOfflineError)
            {
                clickData.JobFolder = taskData.JobSubmission.JobFolder;
                clickData.Action = taskData.JobSubmission.HasOfflineDevices ? VPNotificationAction.LaunchShareCode : VPNotificationAction.LaunchQueue;
                clickData.JobStatus = taskData.JobSubmission.Status;
            }
            _taskData = clickData;

            _notifyIcon.ShowBalloonTip(timeout, taskData.Title ?? Properties.Strings.SDE_OBREFEN_VP_NAME,
                string.Join(Environment.NewLine, taskData.InfoLines), (ToolTipIcon)taskData.Icon);
        }
    }
}
