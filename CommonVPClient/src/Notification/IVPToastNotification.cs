namespace Obrefen.Cloud.CommonVPClient.Notification
{
    using System;
    using System.Threading;

    /// <summary>
    /// A notification shown to the user; a click on it raises ActionHandler with its
    /// VPNotificationTaskData.
    /// </summary>
    public interface IVPToastNotification
    {
        event SendOrPostCallback ActionHandler;

        void ShowToast(VPToastTaskData taskData, int timeout);
    }

    /// <summary>
    /// Entry point of a notification plug-in; null when the plug-in does not fit the system.
    /// </summary>
    public interface IVPToastNotificationFactory
    {
        IVPToastNotification CreateNotification(OperatingSystem os);
    }
}
