using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Obrefen.Installer.Platform.InfoLogging;

using PlatformCore.Culture;

namespace PlatformCore.UIScreens
{
    public partial class IWebSite : InstallScreenBase
    {
        /// <summary>
        /// Static, so it applies to every instance. While true, InitDefaults hides both virtual
        /// directory labels.
        /// </summary>
        public static bool DisableVDirInfo = true;

        /// <summary>
        /// Set during construction when no running site exists. IWebSite_Load reads it to close the
        /// form before it is used.
        /// </summary>
        public bool TerminateUI;

        public IWebSite()
        {
            this.InitializeComponent();
            // Runs in the constructor, after InitializeComponent has wired the handlers and before
            // Load fires, so TerminateUI is settled by then.
            this.InitDefaults();
        }

        /// <summary>
        /// Initial setup of the screen
        /// </summary>
        public void InitDefaults()
        {
            logger.Output("[InitDefaults]");

            //
            // Obtain the list of running web sites
            //
            var webSites = IIS.GetRunningSites();
            if (webSites.Count == 0)
            {
                // There are no running web sites.
                // Put up a message box and exit the installer
                TerminateUI = true;
                Dialogs.DialogError("SDE_NO_WEB_SITES");
            }
            else
            {
                // setup up the screen
                this.cbWebSites.Items.AddRange(webSites.ToArray());
                // Raises SelectedIndexChanged, which writes the session keys for the first site,
                // so they are set even if the user never changes the selection.
                this.cbWebSites.SelectedIndex = 0;

                var controlList = new List<Control>() { this, lbTitle, lbSubTitle, lbSites, lbPortTitle, lbVDir };
                I18NTranslation.I18NControls(controlList.ToArray());
            }

            // Debatable on adding the words for colon, but default to adding
            this.lbSites.Text += ":";

            if (DisableVDirInfo)
            {
                this.lbVDir.Visible = false;
                this.lbVDirName.Visible = false;
            }

            // Also runs when no sites were found; cbWebSites.Text is then empty.
            lbPort.Text = IIS.GetPortByID(IIS.GetSiteIDByName(cbWebSites.Text));

            cbWebSites.Select();
        }

        /// <summary>
        /// When the next button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            // Always moves to IReadyToInstall; the session keys were already written on selection.
            UIDriver.GoToForm(typeof(IReadyToInstall));
            return true;
        }

        private void IWebSite_Load(object sender, EventArgs e)
        {
            if (this.TerminateUI)
            {
                // there are no applicable web sites
                // close this form and go to the installer exit popup

                try
                {
                    // Any exception from the pop is ignored so the form still closes.
                    UIDriver.UIScreenStack.Pop();
                }
                catch
                { }

                logger.Output("UI Closing - InitDefaults no web sites" + GetType().Name);
                this.Close();
                return;
            }
        }

        /// <summary>
        /// For each web site selection, populate the mandatory session data keys.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbWebSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Each key is written in turn; a throw leaves the earlier keys set, skips the
                // later ones and leaves lbPort unchanged.
                Session.SetSessionProperty("WEB_SITE", this.cbWebSites.Text);
                Session.SetSessionProperty("WEB_SITE_PORT", IIS.GetPortByID(IIS.GetSiteIDByName(cbWebSites.Text)));
                Session.SetSessionProperty("SITE_ID", IIS.GetSiteIDByName(cbWebSites.Text));

                this.lbPort.Text = IIS.GetPortByID(IIS.GetSiteIDByName(cbWebSites.Text));
            }
            catch
            { }
        }
    }
}
