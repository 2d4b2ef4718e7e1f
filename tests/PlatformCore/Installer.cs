using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.Core.UI;
using PlatformCore;
using PlatformCore.UIScreens;
using Xunit;

// The installer code keeps its session, screen stack and caches in static fields, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays msiexec's part for PlatformCore: a stand-in session, and the screen chain run on the
/// test's thread while another thread clicks through it.
/// </summary>
static class Installer
{
    /// <summary>
    /// Mono hands Application.Exit's quit message to the thread that made the process's first control,
    /// and the tray app's tests end the app on their own UI thread: that thread is made first.
    /// </summary>
    static Installer()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TrayApp).TypeHandle);
    }

    /// <summary>
    /// A new English session with these NAME=VALUE properties; the string table is loaded in
    /// English first, as it is once per process.
    /// </summary>
    public static Dictionary<string, string> Session(params string[] properties)
    {
        Dictionary<string, string> table = new Dictionary<string, string> { { "ProductName", "Obrefen Cloud Client" }, { "CULTUREID", "1033" }, { "SILENT_INSTALL", "False" } };
        PlatformCore.Session.SetSession(new Microsoft.Deployment.WindowsInstaller.Session(table));
        I18NTranslation.FormatText("SDE_NEXT");
        foreach (string property in properties)
            table[property.Substring(0, property.IndexOf('='))] = property.Substring(property.IndexOf('=') + 1);
        return table;
    }

    /// <summary>
    /// Runs StartUISequence from the screen that start makes, doing one step on each screen shown
    /// and answering each message box with OK; messages gets the boxes' texts.
    /// </summary>
    public static ActionResult Run(Func<InstallScreenBase> start, List<string> messages, params Action<InstallScreenBase>[] steps)
    {
        return Drive(() => StandardActions.StartUISequence((sender, e, form) => false, start()), messages, steps);
    }

    /// <summary>
    /// Runs an action (a custom action, an entry point) in the same way: one step on each screen of
    /// the chain it shows, and OK or Yes on each message box.
    /// </summary>
    public static T Drive<T>(Func<T> action, List<string> messages, params Action<InstallScreenBase>[] steps)
    {
        UIDriver.UIScreenStack.Clear();
        UIDriver.Cancel = UIDriver.Install = false;
        Queue<Action<InstallScreenBase>> todo = new Queue<Action<InstallScreenBase>>(steps);
        Control pump = new Control();
        pump.CreateControl();
        bool done = false;
        DateTime end = DateTime.UtcNow.AddSeconds(60);
        Thread clicker = new Thread(() =>
        {
            while (!done)
            {
                Thread.Sleep(150);
                pump.BeginInvoke((Action)(() =>
                {
                    Form box = Application.OpenForms.OfType<ObrefenMessageBox>().FirstOrDefault(form => form.Visible);
                    InstallScreenBase screen = UIDriver.UIScreenStack.Count > 0 ? (InstallScreenBase)UIDriver.UIScreenStack.Peek() : null;
                    if (box != null)
                    {
                        messages.Add(box.Controls.OfType<Label>().First().Text);
                        box.AcceptButton.PerformClick();
                    }
                    else if (DateTime.UtcNow > end)
                    {
                        UIDriver.Cancel = true;
                        screen.Close();
                    }
                    else if (screen != null && screen.Visible && todo.Count > 0)
                        todo.Dequeue()(screen);
                }));
                pump.Invoke((Action)(() => { }));
            }
        }) { IsBackground = true };
        clicker.Start();
        try
        {
            T result = action();
            Assert.Empty(todo);
            return result;
        }
        finally
        {
            done = true;
            while (clicker.IsAlive)
                Application.DoEvents();
            pump.Dispose();
        }
    }

    public static void Next(InstallScreenBase screen)
    {
        screen.btnNext.PerformClick();
    }

    public static void Cancel(InstallScreenBase screen)
    {
        screen.btnCancel.PerformClick();
    }

    public static T Find<T>(Control parent, int index = 0) where T : Control
    {
        return parent.Controls.OfType<T>().ElementAt(index);
    }
}
