using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Obrefen.Cloud.CommonVPClient;
using Obrefen.Cloud.JobSubmission;
using Xunit;

/// <summary>
/// The tray app as Program builds it (new MainApplicationContext()), pointed at a cloud stand-in
/// through the OBREFEN_VP_ settings, on one UI thread with a message loop that all tests share.
/// </summary>
public sealed class TrayApp : IDisposable
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    private static readonly string[] Keys = { "UserFolder", "CloudServiceUrl", "AuthenticationServiceUrl", "AddPrinterCloudWebUrl",
        "JobPollTaskInterval", "DriverUpdateTaskInterval", "SyncUserDevicesInterval", "DirectPrintEnabled" };
    private static readonly Control Ui = StartUiThread();
    private readonly EventHandler _exitHandler;

    public TrayApp(CloudServiceStandIn cloud, string token = null, string addPrinterUrl = null)
    {
        UserFolder = CloudServiceStandIn.NewFolder();
        string[] values = { UserFolder, cloud.Url + "/cloud", cloud.Url + "/auth", addPrinterUrl ?? cloud.Url + "/addprinter",
            "00:00:02", "01:00:00", "01:00:00", "true" };
        for (int i = 0; i < Keys.Length; i++)
        {
            Environment.SetEnvironmentVariable("OBREFEN_VP_" + Keys[i], values[i]);
        }
        if (token != null)
        {
            // As a sign-in in an earlier run (or the launcher) left it.
            LocalUser.SetUserSettings(new VPUserSettings { AuthenticationToken = token });
        }
        Context = Invoke(() =>
        {
            // The dispatcher raises its events through the context it is made under.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            try
            {
                return new MainApplicationContext();
            }
            finally
            {
                WindowsFormsSynchronizationContext.AutoInstall = true;
            }
        });
        TrayIcon = (NotifyIcon)Field("_trayIcon");
        _exitHandler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Context, (MethodInfo)Member("Application_ApplicationExit"));
    }

    public MainApplicationContext Context { get; private set; }

    public NotifyIcon TrayIcon { get; private set; }

    public string UserFolder { get; private set; }

    public string JobFolder
    {
        get { return LocalUser.GetJobDirectoryPath(); }
    }

    public static T Invoke<T>(Func<T> call)
    {
        return (T)Ui.Invoke(call);
    }

    /// <summary>
    /// Runs on the UI thread without waiting, for what opens a modal dialog.
    /// </summary>
    public static void Post(Action call)
    {
        Ui.BeginInvoke(call);
    }

    /// <summary>
    /// Polls the UI thread until the probe gives a value (not null, not false).
    /// </summary>
    public static T WaitFor<T>(Func<T> probe)
    {
        DateTime end = DateTime.Now + Wait;
        T value = Invoke(probe);
        while ((value == null || value.Equals(false)) && DateTime.Now < end)
        {
            Thread.Sleep(100);
            value = Invoke(probe);
        }
        Assert.True(value != null && !value.Equals(false), "timed out");
        return value;
    }

    public static T OpenForm<T>() where T : Form
    {
        return WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible));
    }

    /// <summary>
    /// The text of the balloon shown now, or null.
    /// </summary>
    public static string Balloon()
    {
        Form balloon = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.GetType().Name == "BalloonWindow" && form.Visible);
        return balloon != null ? balloon.Text : null;
    }

    public static void CloseBalloons()
    {
        Invoke(() =>
        {
            Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "BalloonWindow").ToList().ForEach(form => form.Close());
            return true;
        });
    }

    public ToolStripItem Item(string name)
    {
        return TrayIcon.ContextMenuStrip.Items[name];
    }

    /// <summary>
    /// Opens the tray menu (its Opening handler sets the sign-in items) and closes it again.
    /// </summary>
    public void OpenMenu()
    {
        Invoke(() =>
        {
            TrayIcon.ContextMenuStrip.Show(Point.Empty);
            TrayIcon.ContextMenuStrip.Close();
            return true;
        });
    }

    public object Field(string name)
    {
        return Invoke(() => ((FieldInfo)Member(name)).GetValue(Context));
    }

    public MemberInfo Member(string name)
    {
        return typeof(MainApplicationContext).GetMember(name, BindingFlags.Instance | BindingFlags.NonPublic)[0];
    }

    /// <summary>
    /// Ends the app as its exit does, unless it has exited already.
    /// </summary>
    public void Dispose()
    {
        Invoke(() =>
        {
            Application.ApplicationExit -= _exitHandler;
            if (TrayIcon.Visible)
            {
                _exitHandler(null, EventArgs.Empty);
            }
            return true;
        });
        CloseBalloons();
        foreach (string key in Keys)
        {
            Environment.SetEnvironmentVariable("OBREFEN_VP_" + key, null);
        }
    }

    /// <summary>
    /// Marshals to the UI thread as WinForms' own context does. Mono's marshals to the thread that
    /// made the first control of the process, which may be another test's.
    /// </summary>
    private sealed class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback call, object state)
        {
            Ui.BeginInvoke(call, new[] { state });
        }

        public override void Send(SendOrPostCallback call, object state)
        {
            Ui.Invoke(call, new[] { state });
        }
    }

    private static Control StartUiThread()
    {
        Control ui = null;
        ManualResetEventSlim ready = new ManualResetEventSlim();
        Thread thread = new Thread(() =>
        {
            ui = new Control();
            ui.CreateControl();
            ready.Set();
            // The app's Exit ends a loop; the next test gets a new one.
            while (true)
            {
                Application.Run();
            }
        }) { IsBackground = true, Name = "Tray app UI" };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.Wait();
        return ui;
    }
}
