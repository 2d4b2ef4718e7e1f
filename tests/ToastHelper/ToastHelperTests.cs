/*
 * Drives the Windows 10 toast through VPToastNotificationFactory and checks the XML it builds.
 * Show builds each toast, lets the test act as the user on the toast that
 * ToastNotificationManager.ShownToast exposes, and returns whatever reached the ActionHandler. The
 * tests cover activation, dismissal and launch data that is not JSON.
 */
using System;
using System.Collections.Generic;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.CommonVPClient.Notification;
using Windows.UI.Notifications;
using Windows8ToastHelper;
using Xunit;

/// <summary>
/// The toast plug-in as the tray app reaches it, through its factory, on the Windows Runtime stand-in.
/// </summary>
public class ToastHelperTests
{
    /// <summary>
    /// The factory picks its toast class from this OperatingSystem value. An older version yields
    /// null, as OnlyWindows10GetsToasts shows.
    /// </summary>
    private static readonly OperatingSystem Windows10 = new OperatingSystem(PlatformID.Win32NT, new Version(10, 0, 19045, 0));

    [Fact]
    public void OfflineErrorIsShownWithItsIconLinesAndLaunchData()
    {
        // With no user action the handler is not called, so only the shown XML is checked.
        Show(OfflineError(), null);

        Windows.Data.Xml.Dom.XmlDocument content = ToastNotificationManager.ShownToast.Content;
        Assert.Equal("long", content.DocumentElement.GetAttribute("duration"));
        Assert.EndsWith("Resources/error.png", (string)content.GetElementsByTagName("image")[0].Attributes.GetNamedItem("src").NodeValue);
        Assert.Contains("<text id=\"1\">report.pdf</text><text id=\"2\">The cloud cannot be reached.</text>", content.GetXml());
        // The launch attribute carries the task data as JSON, which is read back here with the
        // same serializer type.
        VPNotificationTaskData launch = new JsonSerializer().DeserializeObject<VPNotificationTaskData>(content.DocumentElement.GetAttribute("launch"));
        Assert.Equal(VPNotificationAction.LaunchShareCode, launch.Action);
        Assert.Equal("/jobs/1", launch.JobFolder);
        Assert.Equal(JobStatus.Offline, launch.JobStatus);
    }

    [Fact]
    public void ActivationHandsTheLaunchDataToTheActionHandler()
    {
        VPNotificationTaskData handed = Show(OfflineError(), toast => toast.Activate());

        Assert.Equal(VPNotificationAction.LaunchShareCode, handed.Action);
        Assert.Equal("/jobs/1", handed.JobFolder);
    }

    [Fact]
    public void DismissalNarrowsThePendingActionToTheQueue()
    {
        // Dismissing keeps the job folder but turns the share-code launch into LaunchQueue.
        VPNotificationTaskData handed = Show(OfflineError(), toast => toast.Dismiss(ToastDismissalReason.UserCanceled));

        Assert.Equal(VPNotificationAction.LaunchQueue, handed.Action);
        Assert.Equal("/jobs/1", handed.JobFolder);
    }

    [Fact]
    public void OnlyWindows10GetsToasts()
    {
        Assert.Null(new VPToastNotificationFactory().CreateNotification(new OperatingSystem(PlatformID.Win32NT, new Version(6, 2, 9200, 0))));
        Assert.IsType<VPWindows10Toast>(new VPToastNotificationFactory().CreateNotification(Windows10));
    }

    [Fact]
    public void LinesBeyondTheTemplatesTextSlotsAreLeftOut()
    {
        // Icon None with three lines: the template used here has two text slots, so "three" is
        // dropped and no image element is written.
        Show(new VPToastTaskData { Icon = VPNotificationIcon.None, InfoLines = new List<string> { "one", "two", "three" } }, null);

        string xml = ToastNotificationManager.ShownToast.Content.GetXml();
        Assert.Contains("<text id=\"1\">one</text><text id=\"2\">two</text></binding>", xml);
        Assert.DoesNotContain("three", xml);
        Assert.DoesNotContain("<image", xml);
    }

    [Fact]
    public void LaunchDataThatIsNotJsonGivesNoAction()
    {
        VPNotificationTaskData handed = Show(OfflineError(), toast =>
        {
            // The launch data is replaced before activation, so the handler still gets called, but
            // with an object whose Action is None and whose JobFolder is null.
            toast.Content.DocumentElement.SetAttribute("launch", "not json");
            toast.Activate();
        });

        Assert.Equal(VPNotificationAction.None, handed.Action);
        Assert.Null(handed.JobFolder);
    }

    /// <summary>
    /// Shows the toast as the tray app does, lets the user act on it, and gives what the action handler got.
    /// </summary>
    private static VPNotificationTaskData Show(VPToastTaskData data, Action<ToastNotification> user)
    {
        VPNotificationTaskData handed = null;
        IVPToastNotification notification = new VPToastNotificationFactory().CreateNotification(Windows10);
        // The handler stores what it is given. If it is never called, handed stays null.
        notification.ActionHandler += state => handed = (VPNotificationTaskData)state;
        notification.ShowToast(data, 1000);
        // A null user means nobody acts on the toast.
        user?.Invoke(ToastNotificationManager.ShownToast);
        return handed;
    }

    private static VPToastTaskData OfflineError()
    {
        // An error toast for an offline job in "/jobs/1", with two info lines that fill both text
        // slots.
        return new VPToastTaskData
        {
            Icon = VPNotificationIcon.Error,
            InfoLines = new List<string> { "report.pdf", "The cloud cannot be reached." },
            JobSubmission = new JobSubmissionStatus(JobStatus.Offline, "/jobs/1", true),
        };
    }
}
