/*
 * Runs a tray-icon application that forwards settings read from LocalUser into a TaskDispatcher
 * and turns the dispatcher's events into notifications and newly scheduled tasks. The constructor
 * builds the tray icon and its menu first, then the dispatcher, then the notification object, and
 * only then starts the dispatcher. The notification object is built second because the balloon
 * fallback wraps the tray icon. Task status events become toasts, and the last replayable toast is
 * kept in _lastToastDataShown so that a double-click on the tray icon can show it again. Menu
 * clicks only schedule dispatcher tasks, and application exit tears down the UI and stops the
 * dispatcher.
 */
namespace Obrefen.Cloud.JobSubmission
{
  using CommonVPClient.Authentication;
  using CommonVPClient.Notification;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.IO;
  using System.Reflection;
  using System.Windows.Forms;
  using Obrefen.Cloud.CommonVPClient;
  using Obrefen.Cloud.CommonVPClient.Capi;
  using Obrefen.Cloud.CommonVPClient.Task;
  using Obrefen.Cloud.CommonVPClient.XmlFile;
  using Obrefen.Cloud.JobSubmission.Authentication;
  using Obrefen.Cloud.JobSubmission.Notification;
  using Obrefen.Cloud.JobSubmission.Properties;
  using Obrefen.Cloud.JobSubmission.Task;

  public class MainApplicationContext : ApplicationContext
  {
    /// <summary>
    /// Assembly file name, looked for in the main executable's directory and loaded by reflection
    /// in CreateWindows8ToastHelper.
    /// </summary>
    private const string WINDOWS_8_TOAST_HELPER = "Windows8ToastHelper.dll";
    /// <summary>
    /// Timeout passed to every ShowToast call in this class, both for new status toasts and for
    /// replays.
    /// </summary>
    private const int ToastTimeout = 1000;

    /// <summary>
    /// Public static and writable; VPOfflineDesignTimeData reads it when formatting its
    /// UnableInternet message.
    /// </summary>
    public static string ObrefenCloudServicesName = "Obrefen® Workplace Cloud";

    #region UI Controls

    /// <summary>
    /// Created once in the constructor; every sign-in, printer, sync and job action in this class
    /// is routed through it.
    /// </summary>
    private readonly TaskDispatcher _taskDispatcher;
    private NotifyIcon _trayIcon;
    private ContextMenuStrip _contextMenu;
    private ToolStripMenuItem _closeMenuItem;
    private ToolStripMenuItem _aboutMenuItem;
    private ToolStripMenuItem _signInMenuItem;
    private ToolStripMenuItem _signOutMenuItem;
    private ToolStripMenuItem _getPrinterMenuItem;

    #endregion

    /// <summary>
    /// Either the Windows 8 helper or a BalloonNotification wrapping _trayIcon.
    /// </summary>
    private IVPToastNotification _toastNotification;

    /// <summary>
    /// Toast replayed on tray double-click; null until a status toast is shown and reset to null
    /// after an offline-error toast.
    /// </summary>
    private VPToastTaskData _lastToastDataShown;

    #region Constructor and Initializing UI components

    public MainApplicationContext()
    {
      // Hooked before anything else so failures in the rest of startup reach the event log
      // handler.
      AppDomain.CurrentDomain.UnhandledException += PathUtils.EventLogHandler;
      GlobalProxy.SetUseDefaultCredential();

      // Exit cleanup depends on this subscription; without it the tray icon and dispatcher are
      // never released.
      Application.ApplicationExit += Application_ApplicationExit;

      // Must run before CreateToastNotification, because the balloon fallback needs _trayIcon to
      // exist.
      InitializeComponents();
      _trayIcon.Visible = true;

      // Null when no settings are saved, in which case the dispatcher starts with a null token.
      VPUserSettings userSettings = LocalUser.GetUserSettings();

      // Every value is read from LocalUser once, at startup.
      TaskDispatcherParam param = new TaskDispatcherParam
      {
        ApplicationId = LocalUser.GetVirtualPrintApplicationId(),
        AuthenticationToken = userSettings != null ? userSettings.AuthenticationToken : null,
        CloudServiceUrl = LocalUser.GetCloudServiceUrl(),
        JobPath = LocalUser.GetJobDirectoryPath(),
        TaskPath = LocalUser.GetTasksDirectoryPath(),
        JobPollInterval = LocalUser.GetJobPollTaskInterval(),
        DriverUpdateInterval = LocalUser.GetDriverUpdateTaskInterval(),
        SyncUserDevicesInterval = LocalUser.GetSyncUserDevicesInterval(),
        GetPrinterCloudWebUrl = LocalUser.GetAddPrintCloudWebUrl(),
        AuthenticationForm = new AuthenticationForm(LocalUser.GetAuthenticationServiceUrl(), LocalUser.GetVirtualPrintApplicationId()),
        ResourceManager = Resources.ResourceManager,
        DirectPrintEnabled = LocalUser.IsDirectPrintEnabled(),
      };

      _taskDispatcher = new TaskDispatcher(param);
      // Handlers are attached before StartAsync so they are in place once the dispatcher starts
      // running tasks.
      _taskDispatcher.AuthenticationCompletedEvent += _taskDispatcher_AuthenticationCompletedEvent;
      _taskDispatcher.TaskStatusEvent += _taskDispatcher_TaskStatusEvent;
      _taskDispatcher.UpdateTokenEvent += _taskDispatcher_UpdateTokenEvent;
      _taskDispatcher.JobReadyEvent += JobReady_Changed;

      //create a new instance of the toast notification
      _toastNotification = CreateToastNotification();

      _toastNotification.ActionHandler += _toastNotification_ActionHandler;
      _taskDispatcher.StartAsync();

      _contextMenu.Opening += _contextMenu_Opening;
    }

    /// <summary>
    /// Refreshes the sign-in and sign-out items from the dispatcher's current token each time the
    /// menu opens; any exception is swallowed, leaving the items unchanged while the menu still
    /// opens.
    /// </summary>
    private void _contextMenu_Opening(object sender, CancelEventArgs e)
    {
      try
      {
        UpdateLoginUI(_taskDispatcher.GetAuthenticationToken());
      }
      catch (Exception)
      {
      }
      finally
      {
        //allow context menu to show up (by default)
        e.Cancel = false;
      }
    }

    void _taskDispatcher_TaskStatusEvent(object sender, TaskEventArgs args)
    {
      // Status events with no message produce no toast and leave _lastToastDataShown unchanged.
      if (args == null || string.IsNullOrEmpty(args.StatusMessage))
      {
        return;
      }

      // Check to make sure we successfully created the toast before trying to show it.
      if (_toastNotification == null)
      {
        //nothing we can do --> should not reach here.
        return;
      }

      // Null when UserState is not a JobSubmissionStatus; the toast is still shown and remains
      // replayable.
      JobSubmissionStatus jobSubmissionStatus = args.UserState as JobSubmissionStatus;
      VPToastTaskData toastData = new VPToastTaskData
      {
        JobSubmission = jobSubmissionStatus,
        Icon = args.Succeed ? VPNotificationIcon.Info : VPNotificationIcon.Error,
        InfoLines = new List<string>() { args.StatusMessage },
        // Use default title
        Title = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME,
      };

      // Extra lines follow the status message; a message "Sent" with extras "A" and "B" gives
      // three info lines.
      if (args.AdditionalInfoLines != null)
      {
        foreach (var additionalLine in args.AdditionalInfoLines)
        {
          toastData.InfoLines.Add(additionalLine);
        }
      }

      _toastNotification.ShowToast(toastData, ToastTimeout);

      // Offline-error toasts are not kept, so double-clicking after one shows nothing until the
      // next non-offline toast.
      _lastToastDataShown = jobSubmissionStatus != null && jobSubmissionStatus.IsOfflineError ? null : toastData;
    }

    void _toastNotification_ActionHandler(object state)
    {
      // Hands the toast's action state to the dispatcher together with the VPOfflineTask
      // singleton.
      _taskDispatcher.Toast_ActionHandler(state, VPOfflineTask.GetInstance());
    }

    /// <summary>
    /// Create a new instance of the toast notification or else the plain old balloon notification.
    /// </summary>
    /// <returns></returns>
    private IVPToastNotification CreateToastNotification()
    {
      IVPToastNotification toastNotification = null;

      // First try to create Windows 8 toast helper
      toastNotification = CreateWindows8ToastHelper();

      // If failed, create a default balloon notification.
      if (toastNotification == null)
      {
        // Used when the helper assembly cannot be loaded or created, or when its factory returns
        // null.
        toastNotification = new BalloonNotification(_trayIcon);
      }

      return toastNotification;
    }

    /// <summary>
    /// Replaces the saved settings with an object that holds only the new token, then schedules a
    /// device sync.
    /// </summary>
    void _taskDispatcher_AuthenticationCompletedEvent(object sender, string authenticationToken)
    {
      var vpUserSettings = new VPUserSettings
      {
        AuthenticationToken = authenticationToken,
      };

      LocalUser.SetUserSettings(vpUserSettings);

      _taskDispatcher.ScheduleSyncUserDevicesTask();
    }

    void JobReady_Changed(string jobReadyFileName)
    {
      // The file name is ignored; every ready notification schedules a submission task.
      _taskDispatcher.ScheduleJobSubmissionTask();
    }

    void _taskDispatcher_UpdateTokenEvent(string token)
    {
      // A null or empty token skips the refresh, but printer installation and device sync are
      // still scheduled.
      if (!string.IsNullOrEmpty(token))
      {
        _taskDispatcher.RefreshAuthenticationToken(token);
      }

      _taskDispatcher.SchedulePrinterInstallationTask();
      _taskDispatcher.ScheduleSyncUserDevicesTask();
    }

    void Application_ApplicationExit(object sender, EventArgs e)
    {
      // Hide tray icon, otherwise it will remain shown until user mouses over it
      _trayIcon.Visible = false;

      _trayIcon.Dispose();
      _contextMenu.Dispose();
      _closeMenuItem.Dispose();
      _aboutMenuItem.Dispose();
      _getPrinterMenuItem.Dispose();

      // Stop is called before Dispose, so the dispatcher halts its work before releasing
      // resources.
      _taskDispatcher.Stop();
      _taskDispatcher.Dispose();

      Trace.TraceInformation("Application exits...");
    }

    private void InitializeComponents()
    {
      // Initialize _trayIcon
      _trayIcon = new NotifyIcon();
      _trayIcon.BalloonTipIcon = ToolTipIcon.Info;
      _trayIcon.BalloonTipText = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME;
      _trayIcon.BalloonTipTitle = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME;
      _trayIcon.Text = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME;
      _trayIcon.Icon = Resources.CloudPrint_ToolTray;
      _trayIcon.DoubleClick += _trayIcon_DoubleClick;

      // Initialize _contextMenu
      _contextMenu = new ContextMenuStrip();
      // Layout is suspended while the items are added and resumed once they are all in place.
      _contextMenu.SuspendLayout();

      this._closeMenuItem = new ToolStripMenuItem
      {
        Name = "close",
        Text = CommonVPClient.Properties.Strings.SDE_EXIT,
        Image = Resources.icon_Exit2_16onLt_Enabled
      };
      this._closeMenuItem.Click += _closeMenuItem_Click;

      this._aboutMenuItem = new ToolStripMenuItem
      {
        Name = "about",
        Text = CommonVPClient.Properties.Strings.SDE_ABOUT,
        Image = Resources.icon_Info_16onLt_Enabled
      };
      this._aboutMenuItem.Click += _aboutMenuItem_Click;

      this._signInMenuItem = new ToolStripMenuItem
      {
        Name = "signin",
        Text = CommonVPClient.Properties.Strings.SDE_SIGN_OBREFEN_MOBILITY,
        Image = Resources.icon_Enter_16onLt_Enabled,
        Enabled = true,
      };
      this._signInMenuItem.Click += _signInMenuItem_Click;

      this._signOutMenuItem = new ToolStripMenuItem
      {
        Name = "signout",
        Text = CommonVPClient.Properties.Strings.SDE_SIGN_OUT,
        Image = Resources.icon_Exit2_16onLt_Enabled,
        Enabled = false,
      };
      this._signOutMenuItem.Click += _signOutMenuItem_Click;

      this._getPrinterMenuItem = new ToolStripMenuItem
      {
        Name = "AddPrinter",
        Text = CommonVPClient.Properties.Strings.SDE_ADD_PRINTER1,
        Image = Resources.icon_Add_16onLt_Enabled
      };
      this._getPrinterMenuItem.Click += _getPrinterMenuItem_Click;

      // load the Log Right Click Menu
      _contextMenu.Items.Add(_signInMenuItem);
      _contextMenu.Items.Add(_signOutMenuItem);
      _contextMenu.Items.Add(_getPrinterMenuItem);
      _contextMenu.Items.Add(_aboutMenuItem);
      _contextMenu.Items.Add(_closeMenuItem);
      _contextMenu.ResumeLayout();
      _trayIcon.ContextMenuStrip = _contextMenu;
    }

    #endregion

    #region Handling click event of menu items

    /// <summary>
    /// Clears the saved settings, the token cache and the dispatcher's token, then sets the menu to
    /// the same state UpdateLoginUI gives for a missing token.
    /// </summary>
    private void _signOutMenuItem_Click(object sender, EventArgs e)
    {
      LocalUser.DeleteUserSettings();
      LocalUser.ClearTokenCache();
      _taskDispatcher.ClearAuthenticationToken();

      _signInMenuItem.Enabled = true;
      _signOutMenuItem.Enabled = false;
      _signOutMenuItem.Text = CommonVPClient.Properties.Strings.SDE_SIGN_OUT;
    }

    private void _signInMenuItem_Click(object sender, EventArgs e)
    {
      // The outcome comes back through AuthenticationCompletedEvent, which saves the token.
      _taskDispatcher.ScheduleAuthenticationTask();
    }

    private void _getPrinterMenuItem_Click(object sender, EventArgs e)
    {
      _taskDispatcher.ScheduleGetPrintTask();
    }

    private void _aboutMenuItem_Click(object sender, EventArgs e)
    {
      // Modal; the dialog is disposed as soon as it closes.
      using (About about = new About())
        about.ShowDialog();
    }

    private void _closeMenuItem_Click(object sender, EventArgs e)
    {
      // Handle main exit menu item Click event.
      // Before performing actual exit, display dialog to check with user
      // whether to shut down the tool.
      DialogResult shouldExit;
      // Button2 (No) is the default, so pressing Enter cancels the exit.
      shouldExit = MessageBox.Show(
        CommonVPClient.Properties.Strings.SDE_ARE_SURE_WANT142,
        CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME,
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2
      );
      if (shouldExit == DialogResult.Yes)
      {
        // Raises ApplicationExit, which runs Application_ApplicationExit.
        Application.Exit();
      }
    }

    private void _trayIcon_DoubleClick(object sender, EventArgs e)
    {
      if (_lastToastDataShown != null)
      {
        _toastNotification.ShowToast(_lastToastDataShown, ToastTimeout);
      }
    }

    #endregion

    #region Utilities to create Windows 8 Toast Notification helper

    /// <summary>
    /// Creates the windows 8 toast helper.
    /// </summary>
    /// <returns></returns>
    private IVPToastNotification CreateWindows8ToastHelper()
    {
      // Any failure while loading, creating or calling the factory is caught here and turned into
      // a null result.
      IVPToastNotification windowsToastHelper = null;
      try
      {
        // Try to load and create the Windows 8 Toast Notification helper by reflection to avoid referencing the Windows 8 only assembly
        var assembly = Assembly.LoadFrom(Path.Combine(PathUtils.GetMainExeDirectory(), WINDOWS_8_TOAST_HELPER));
        // A missing type makes CreateInstance throw, and a wrong type makes the cast give null so
        // that the next call throws; both cases end in the catch.
        var type = assembly.GetType("Windows8ToastHelper.VPToastNotificationFactory");
        IVPToastNotificationFactory vpToastNotificationFactory = Activator.CreateInstance(type) as IVPToastNotificationFactory;

        // Create
        windowsToastHelper = vpToastNotificationFactory.CreateNotification(Environment.OSVersion);
      }
      catch (Exception)
      {
        windowsToastHelper = null;
      }

      return windowsToastHelper;
    }

    #endregion

    /// <summary>
    /// Three cases: a null token or an invalid token both give the signed-out menu; a valid token
    /// disables sign-in and shows the email address in parentheses after the sign-out text.
    /// </summary>
    private void UpdateLoginUI(string token)
    {
      if (token != null)
      {
        AuthenticationToken authenticationToken = new AuthenticationToken(token);

        if (authenticationToken.IsValid())
        {
          _signInMenuItem.Enabled = false;
          _signOutMenuItem.Enabled = true;

          _signOutMenuItem.Text = CommonVPClient.Properties.Strings.SDE_SIGN_OUT +
            " (" + authenticationToken.GetEmailAddress() + ")";
        }
        else
        {
          _signInMenuItem.Enabled = true;
          _signOutMenuItem.Enabled = false;

          _signOutMenuItem.Text = CommonVPClient.Properties.Strings.SDE_SIGN_OUT;
        }
      }
      else
      {
        _signInMenuItem.Enabled = true;
        _signOutMenuItem.Enabled = false;

        _signOutMenuItem.Text = CommonVPClient.Properties.Strings.SDE_SIGN_OUT;
      }
    }
  }
}
