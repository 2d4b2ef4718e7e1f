/*
 * Chooses the toast implementation from the operating system version, returning a VPWindows10Toast
 * when the major version is 10 or higher and null for anything older.
 */
using System;
using Windows.UI.Notifications;
using Obrefen.Cloud.CommonVPClient.Notification;

namespace Windows8ToastHelper
{
    public class VPToastNotificationFactory : IVPToastNotificationFactory
    {
        internal const string APP_ID = "ObrefenMobilePrintCloudClient";

        public IVPToastNotification CreateNotification(OperatingSystem os)
        {
            ToastNotificationManager.CreateToastNotifier(APP_ID);
            if (os.Version.Major >= 10)
            {
                return new VPWindows10Toast();
            }

            return null;
        }
    }
}
