/*
 * Builds and shows a Windows toast from a VPToastTaskData, then reports user responses back
 * through ActionHandler. ShowToast picks a template by icon and fills its text elements with the
 * info lines. It stores a VPNotificationTaskData as JSON in the root element's launch attribute.
 * When the toast is activated or dismissed, the handlers read that JSON back, rebuild the task
 * data and pass it to ActionHandler subscribers. Failed serialization or deserialization is
 * traced, and a fresh VPNotificationTaskData is used instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.CommonVPClient.Notification;

namespace Windows8ToastHelper
{
    public class VPWindows10Toast : IVPToastNotification
    {
        public event SendOrPostCallback ActionHandler;

        public void ShowToast(VPToastTaskData taskData, int timeout)
        {
            XmlDocument toastXml = null;
            // Info, Warning and Error use the image-and-text template and get an icon from
            // SetImage. None and any other value use the text-only template, which has no image
            // element to fill.
            switch (taskData.Icon)
            {
                case VPNotificationIcon.None:
                    toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText03);
                    break;
                case VPNotificationIcon.Info:
                    toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText04);
                    SetImage(toastXml, taskData.Icon);
                    break;
                case VPNotificationIcon.Warning:
                    toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText04);
                    SetImage(toastXml, taskData.Icon);
                    break;
                case VPNotificationIcon.Error:
                    toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText04);
                    SetImage(toastXml, taskData.Icon);
                    break;
                default:
                    toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText03);
                    break;
            }

            // Info lines are copied in order into the template's text elements, and lines past the
            // last element are skipped. For example, four lines into three text elements drops the
            // fourth line.
            int i = 0;
            var toastTextElements = toastXml.GetElementsByTagName("text");
            foreach (string line in taskData.InfoLines)
            {
                if (i < toastTextElements.Length)
                {
                    toastTextElements[i].AppendChild(toastXml.CreateTextNode(line));
                }
                ++i;
            }

            // Toasts that are not offline errors carry Action None and no job details.
            var toastAttributes = new VPNotificationTaskData()
            {
                Action = VPNotificationAction.None
            };

            // Offline errors stay on screen longer and record the job folder and status. The
            // action is LaunchShareCode when the submission has offline devices, otherwise
            // LaunchQueue.
            if (taskData.IsOfflineError)
            {
                toastXml.DocumentElement.SetAttribute("duration", "long");
                toastAttributes.JobFolder = taskData.JobSubmission.JobFolder;
                toastAttributes.Action = taskData.JobSubmission.HasOfflineDevices ? VPNotificationAction.LaunchShareCode : VPNotificationAction.LaunchQueue;
                toastAttributes.JobStatus = taskData.JobSubmission.Status;
            }

            // Push VPToast data to the toast's launch attribute in JSON format
            try
            {
                // If serialization throws, the launch attribute is never set. The toast is still
                // shown, and the dismissal handler then falls back to a new
                // VPNotificationTaskData.
                JsonSerializer serializer = new JsonSerializer();
                var jsonTaskData = serializer.SerializeObject<VPNotificationTaskData>(toastAttributes);
                toastXml.DocumentElement.SetAttribute("launch", jsonTaskData);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Error serializing task, default to None: {0}", e.Message);
            }

            // Create the toast and attach event listeners
            var toast = new ToastNotification(toastXml);
            // Both handlers are attached before Show so that this toast's activation or dismissal
            // reaches ActionHandler.
            toast.Activated += Toast_Activated;
            toast.Dismissed += Toast_Dismissed;

            // The notifier uses the same APP_ID as the factory.
            var toastNotifier = ToastNotificationManager.CreateToastNotifier(VPToastNotificationFactory.APP_ID);
            toastNotifier.Show(toast);
        }

        /// <summary>
        /// Creates an action element in the document that owns actions, sets its content, arguments
        /// and activationType attributes, and returns the node after appending it under actions.
        /// </summary>
        private IXmlNode MakeActionButton(IXmlNode actions, string label, string arguments, string activationType)
        {
            var action = actions.OwnerDocument.CreateElement("action");
            action.SetAttribute("content", label);
            action.SetAttribute("arguments", arguments);
            action.SetAttribute("activationType", activationType);

            return actions.AppendChild(action);
        }

        /// <summary>
        /// Never throws: any deserialization failure is traced and replaced by a new
        /// VPNotificationTaskData.
        /// </summary>
        private VPNotificationTaskData Deserialize(string jsonText)
        {
            VPNotificationTaskData data = new VPNotificationTaskData();
            try
            {
                JsonSerializer deserializer = new JsonSerializer();
                data = deserializer.DeserializeObject<VPNotificationTaskData>(jsonText);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Error deserilizing task, default to None: {0}", e.Message);
                data = new VPNotificationTaskData();
            }
            return data;
        }

        /// <summary>
        /// Dismissal reads the JSON from the launch attribute and turns any action other than None
        /// into LaunchQueue. For example, a dismissed offline toast stored with LaunchShareCode
        /// still asks the handler to open the queue.
        /// </summary>
        private void Toast_Dismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            Trace.TraceInformation("VPWindows10Toast Toast_Dismissed");
            var taskData = new VPNotificationTaskData();
            string jsonTask = sender.Content.DocumentElement.GetAttribute("launch");
            if (!String.IsNullOrEmpty(jsonTask))
            {
                taskData = Deserialize(jsonTask);
            }

            Trace.TraceInformation("VPWindows10Toast Action {0}", taskData.Action);

            if (taskData.Action != VPNotificationAction.None)
            {
                taskData.Action = VPNotificationAction.LaunchQueue;
            }

            // ActionHandler is called directly on the thread that raised the toast event, with the
            // task data as its state argument.
            if (ActionHandler != null)
            {
                Trace.TraceInformation("Starting VPToast ActionHandler {0}...", taskData.Action);
                ActionHandler(taskData);
            }
        }

        private void Toast_Activated(ToastNotification sender, object args)
        {
            Trace.TraceInformation("VPWindows10Toast Toast_Activated");
            var taskData = new VPNotificationTaskData();
            // args is typed as object. When it is not a ToastActivatedEventArgs, the handler still
            // fires, but with a new VPNotificationTaskData.
            var activation = args as ToastActivatedEventArgs;
            if (activation != null)
            {
                // Retrieve stored VPToast data once when Toast is Activated.
                taskData = Deserialize(activation.Arguments);
            }

            Trace.TraceInformation("VPWindows10Toast Action {0}", taskData.Action);

            if (ActionHandler != null)
            {
                Trace.TraceInformation("Starting VPToast ActionHandler {0}...", taskData.Action);
                ActionHandler(taskData);
            }
        }

        /// <summary>
        /// Maps the icon to an image under Resources, resolved against the current directory by
        /// Path.GetFullPath. Warning and Error get their own files and every other value gets
        /// info.png. The path is written into the src attribute of the first image element, so the
        /// template must contain one, as the image-and-text template used by ShowToast does.
        /// </summary>
        private static void SetImage(XmlDocument toastXml, VPNotificationIcon type)
        {
            string imagePath = Path.GetFullPath("Resources/info.png");
            switch (type)
            {
                case VPNotificationIcon.None:
                    imagePath = Path.GetFullPath("Resources/info.png");
                    break;
                case VPNotificationIcon.Info:
                    imagePath = Path.GetFullPath("Resources/info.png");
                    break;
                case VPNotificationIcon.Warning:
                    imagePath = Path.GetFullPath("Resources/warning.png");
                    break;
                case VPNotificationIcon.Error:
                    imagePath = Path.GetFullPath("Resources/error.png");
                    break;
                default:
                    imagePath = Path.GetFullPath("Resources/info.png");
                    break;
            }

            var toastImageElements = toastXml.GetElementsByTagName("image");
            toastImageElements[0].Attributes.GetNamedItem("src").NodeValue = imagePath;
        }
    }
}
