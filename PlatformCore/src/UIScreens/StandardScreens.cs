using System;
using System.IO;
using System.Windows.Forms;
using PlatformCore.UIScreens.Controls;

namespace PlatformCore.UIScreens
{
    /// <summary>
    /// The first screen: welcomes the user to the setup.
    /// </summary>
    public class IInstallWelcome : InstallScreenBase
    {
        public IInstallWelcome()
        {
            AddTitle("SDE_WELCOME", "SDE_WELCOME_TEXT");
            Add(new Label(), "SDE_WELCOME_INFO", 43, 100, 510, 100);
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(IEula));
            return true;
        }
    }

    /// <summary>
    /// The licence agreement, License.rtf of the support folder; Next only once it is accepted.
    /// </summary>
    public class IEula : InstallScreenBase
    {
        public IEula()
        {
            AddTitle("SDE_LICENSE_AGREEMENT", "SDE_READ_LICENSE");
            RichTextBox license = Add(new RichTextBox { ReadOnly = true }, "", 20, 88, 552, 206);
            try
            {
                license.LoadFile(Support.GetSupportFile("License.rtf"));
            }
            catch (Exception ex)
            {
                logger.OutputError("[IEula]licence: " + ex.Message);
            }
            RadioButton accept = Add(new RadioButton(), "SDE_ACCEPT_LICENSE", 20, 300, 552, 24);
            Add(new RadioButton { Checked = true }, "SDE_DO_NOT_ACCEPT_LICENSE", 20, 326, 552, 24);
            accept.CheckedChanged += (sender, e) => btnNext.Enabled = accept.Checked;
            btnNext.Enabled = false;
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(IReadyToInstall));
            return true;
        }
    }

    /// <summary>
    /// The last screen of the chain: Install ends it, and StartUIChain returns true.
    /// </summary>
    public class IReadyToInstall : InstallScreenBase
    {
        public IReadyToInstall()
        {
            AddTitle("SDE_READY_TO_INSTALL", "SDE_READY_TO_INSTALL_TEXT");
            Add(new Label(), "SDE_CLICK_INSTALL", 43, 100, 510, 80);
            btnNext.Text = I18NTranslation.GetStringFromEnum("SDE_INSTALL");
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.Install = true;
            Close();
            return true;
        }
    }

    /// <summary>
    /// Chooses the product's folder, INSTALLDIR.
    /// </summary>
    public class IInstalldir : InstallScreenBase
    {
        private readonly PathLabel lbInstallDir;

        public IInstalldir()
        {
            AddTitle("SDE_DESTINATION_FOLDER", "SDE_CLICK_NEXT_INSTALL");
            Add(new PictureBox { Image = Properties.Resources.installdirfolder, SizeMode = PictureBoxSizeMode.StretchImage }, "", 20, 124, 25, 25);
            Add(new Label { Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold) }, "SDE_INSTALL_TO", 51, 128, 521, 32);
            lbInstallDir = Add(new PathLabel(), "[INSTALLDIR]", 22, 169, 546, 48);
            Add(new Button(), "SDE_CHANGE2", 20, 231, 88, 24).Click += btnChange_Click;
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = Session.GetSessionProperty("INSTALLDIR") })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                Session.SetSessionProperty("INSTALLDIR", dialog.SelectedPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
                lbInstallDir.Text = Session.GetSessionProperty("INSTALLDIR");
            }
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(IReadyToInstall));
            return true;
        }
    }

    /// <summary>
    /// Shown alone after the install: a title, a text and Finish, which closes it.
    /// </summary>
    public class FinalScreen : InstallScreenBase
    {
        protected FinalScreen(string title, string text)
        {
            AddTitle(title, "");
            Add(new Label(), text, 43, 100, 510, 120);
            btnNext.Text = I18NTranslation.GetStringFromEnum("SDE_FINISH");
            btnBack.Visible = false;
            btnCancel.Visible = false;
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            Close();
            return true;
        }
    }

    public class ExitSuccess : FinalScreen
    {
        public ExitSuccess() : base("SDE_SETUP_COMPLETE", "SDE_SETUP_COMPLETE_TEXT")
        {
        }
    }

    public class SetupInterrupted : FinalScreen
    {
        public SetupInterrupted() : base("SDE_SETUP_INTERRUPTED", "SDE_SETUP_INTERRUPTED_TEXT")
        {
        }
    }

    public class SetupCompleteError : FinalScreen
    {
        public SetupCompleteError() : base("SDE_SETUP_ERROR", "SDE_SETUP_ERROR_TEXT")
        {
        }
    }
}
