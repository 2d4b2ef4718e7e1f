// Stand-in for Windows.UI.Notifications of the Windows Runtime: toast templates, a notifier that shows
// toasts, and their activation and dismissal. There is no Action Center here: Show keeps the toast as
// shown and writes its text lines to the console, and the user's part (clicking or dismissing a shown
// toast) is played by calling Activate or Dismiss on it, which raises the toast's events.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    /// <summary>
    /// The templates the plug-in uses, with their Windows values.
    /// </summary>
    public enum ToastTemplateType
    {
        ToastImageAndText04 = 3,
        ToastText03 = 6,
    }

    public enum ToastDismissalReason
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2,
    }

    public static class ToastNotificationManager
    {
        private static readonly List<ToastNotification> shownToasts = new List<ToastNotification>();

        /// <summary>
        /// A new document with the template's XML: ToastText03 has a header and a body text slot,
        /// ToastImageAndText04 an image and three text slots.
        /// </summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            string slots = type == ToastTemplateType.ToastImageAndText04
                ? "<image id=\"1\" src=\"\"/><text id=\"1\"></text><text id=\"2\"></text><text id=\"3\"></text>"
                : "<text id=\"1\"></text><text id=\"2\"></text>";
            XmlDocument content = new XmlDocument();
            content.LoadXml(String.Format("<toast><visual><binding template=\"{0}\">{1}</binding></visual></toast>", type, slots));
            return content;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }

        /// <summary>
        /// The newest toast still on screen (shown, neither activated nor dismissed), or null.
        /// </summary>
        public static ToastNotification ShownToast
        {
            get { lock (shownToasts) return shownToasts.LastOrDefault(); }
        }

        internal static void Add(ToastNotification toast)
        {
            lock (shownToasts) shownToasts.Add(toast);
        }

        /// <summary>
        /// Takes the toast off the screen; throws when it is not shown.
        /// </summary>
        internal static void Remove(ToastNotification toast)
        {
            lock (shownToasts)
            {
                if (!shownToasts.Remove(toast))
                    throw new InvalidOperationException("The toast is not shown.");
            }
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            ToastNotificationManager.Add(notification);
            XmlNodeList texts = notification.Content.GetElementsByTagName("text");
            List<string> lines = new List<string>();
            for (int i = 0; i < texts.Length; i++)
                lines.Add(((XmlNodeBase)texts[i]).Node.InnerText);
            Console.WriteLine("Toast ({0}): {1}", applicationId, String.Join(" | ", lines));
        }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        /// <summary>
        /// The user clicks the shown toast: it leaves the screen and Activated gets its launch
        /// attribute as the arguments.
        /// </summary>
        public void Activate()
        {
            ToastNotificationManager.Remove(this);
            Activated?.Invoke(this, new ToastActivatedEventArgs(Content.DocumentElement.GetAttribute("launch")));
        }

        /// <summary>
        /// The shown toast is closed by the user, hidden by the app or timed out: it leaves the screen
        /// and Dismissed gets the reason.
        /// </summary>
        public void Dismiss(ToastDismissalReason reason)
        {
            ToastNotificationManager.Remove(this);
            Dismissed?.Invoke(this, new ToastDismissedEventArgs(reason));
        }
    }

    public sealed class ToastActivatedEventArgs
    {
        internal ToastActivatedEventArgs(string arguments)
        {
            Arguments = arguments;
        }

        public string Arguments { get; }
    }

    public sealed class ToastDismissedEventArgs
    {
        internal ToastDismissedEventArgs(ToastDismissalReason reason)
        {
            Reason = reason;
        }

        public ToastDismissalReason Reason { get; }
    }
}
