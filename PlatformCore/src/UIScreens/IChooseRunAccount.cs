/*
 * Shows a setup-wizard screen with two radio choices for the run account and sends Next to one of
 * two follow-up screens. The constructor builds the controls, runs InitDefaults, passes the
 * visible controls to I18NTranslation.I18NControls, and then preselects rBCreateLocal. When
 * rbUseExisting is checked on Next, the trusted domain names are fetched into the static
 * IRunExistingUser.Domains before navigating, so that screen can read them once it opens.
 */
using Obrefen.Installer.Platform.InfoLogging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PlatformCore.UIScreens {

    public class IChooseRunAccount : InstallScreenBase {
        /// <summary>
        /// Static, so once any instance has run InitDefaults it stays true for the rest of the
        /// process.
        /// </summary>
        public static bool DefaultsInited = false;


        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Label lbTitle;
        public System.Windows.Forms.Label lbSubTitle;
        public System.Windows.Forms.Label lbDBServer;
        public System.Windows.Forms.RadioButton rBCreateLocal;
        public System.Windows.Forms.RadioButton rbUseExisting;
        public System.Windows.Forms.Label lbCreateAccount;
        public System.Windows.Forms.Label lbUseExisting;

        public IChooseRunAccount() {
            InitializeComponent();
            InitDefaults();
            // The named controls plus every child of panel1 go through one I18NControls call;
            // lbDBServer is not in this list.
            var list = new List<Control> { this, lbTitle, lbSubTitle, rBCreateLocal, lbCreateAccount, rbUseExisting, lbUseExisting };
            list.AddRange(this.panel1.Controls.OfType<Control>());

            I18NTranslation.I18NControls(list.ToArray());
            // Set after the I18NControls call, so rBCreateLocal is the choice when the screen
            // first shows.
            rBCreateLocal.Checked = true;
        }
        public void InitDefaults() {
            logger.Output("IChooseRunAccount- InitDefaults", LogLevel.Trace);
            DefaultsInited = true;

        }
        /// <summary>
        /// The screen has nothing to validate, so it always passes.
        /// </summary>
        public override bool Test() {
            return true;
        }
        public override bool DefaultNextClick(object sender, EventArgs e) {
            if (rbUseExisting.Checked) {
                Cursor cursor = this.Cursor;

                // The wait cursor covers the domain lookup, which runs on the UI thread; the saved
                // cursor is put back before navigation.
                this.Cursor = Cursors.WaitCursor;
                IRunExistingUser.Domains = Domain.GetAllTrustedDomainNames();
                this.Cursor = cursor;
                UIDriver.GoToForm(typeof(IRunExistingUser));
            } else {
                UIDriver.GoToForm(typeof(IRunNewUser));
            }
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region C# generated code

        private void InitializeComponent() {
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbSubTitle = new System.Windows.Forms.Label();
            this.lbDBServer = new System.Windows.Forms.Label();
            this.rBCreateLocal = new System.Windows.Forms.RadioButton();
            this.rbUseExisting = new System.Windows.Forms.RadioButton();
            this.lbCreateAccount = new System.Windows.Forms.Label();
            this.lbUseExisting = new System.Windows.Forms.Label();

            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            this.btnReadMe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);

            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.Gainsboro;
            this.panel1.Controls.Add(this.lbSubTitle);
            this.panel1.Controls.Add(this.lbTitle);
            // lbTitle
            //
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbTitle.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbTitle.Location = new System.Drawing.Point(17, 11);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(567, 23);
            this.lbTitle.TabIndex = 0;
            this.lbTitle.TabStop = true;
            this.lbTitle.Text = "SDE_CHOOSE_RUN_ACCOUNT";
            // lbSubTitle
            //
            this.lbSubTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbSubTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbSubTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbSubTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbSubTitle.Location = new System.Drawing.Point(17, 38);
            this.lbSubTitle.Name = "lbSubTitle";
            this.lbSubTitle.Size = new System.Drawing.Size(567, 34);
            this.lbSubTitle.TabIndex = 1;
            this.lbSubTitle.TabStop = true;
            this.lbSubTitle.Text = "SDE_PLEASE_SELECT_ACCOUNT3";
            //
            // lbDBServer
            //
            this.lbDBServer.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbDBServer.Location = new System.Drawing.Point(272, 88);
            this.lbDBServer.Name = "lbDBServer";
            this.lbDBServer.Size = new System.Drawing.Size(248, 21);
            this.lbDBServer.TabIndex = 1;
            this.lbDBServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // rBCreateLocal
            //
            this.rBCreateLocal.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rBCreateLocal.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.rBCreateLocal.Location = new System.Drawing.Point(43, 115);
            this.rBCreateLocal.Name = "rBCreateLocal";
            this.rBCreateLocal.Size = new System.Drawing.Size(440, 24);
            this.rBCreateLocal.TabIndex = 2;
            this.rBCreateLocal.Text = "SDE_CREATE_LOCAL_ACCOUNT";

            // rbUseExisting
            //
            this.rbUseExisting.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbUseExisting.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.rbUseExisting.Location = new System.Drawing.Point(43, 213);
            this.rbUseExisting.Name = "rbUseExisting";
            this.rbUseExisting.Size = new System.Drawing.Size(360, 24);
            this.rbUseExisting.TabIndex = 4;
            this.rbUseExisting.Text = "SDE_SPECIFY_EXISTING_ACCOUNT";

            //
            // lbCreateAccount
            //
            this.lbCreateAccount.BackColor = System.Drawing.SystemColors.Control;
            this.lbCreateAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbCreateAccount.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbCreateAccount.Location = new System.Drawing.Point(63, 142);
            this.lbCreateAccount.Name = "lbCreateAccount";
            this.lbCreateAccount.Size = new System.Drawing.Size(457, 68);
            this.lbCreateAccount.TabIndex = 3;
            this.lbCreateAccount.Text = "SDE_ACCOUNT_WILL_BE";
            this.lbCreateAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // lbUseExisting
            //
            this.lbUseExisting.BackColor = System.Drawing.SystemColors.Control;
            this.lbUseExisting.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbUseExisting.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbUseExisting.Location = new System.Drawing.Point(64, 240);
            this.lbUseExisting.Name = "lbUseExisting";
            this.lbUseExisting.Size = new System.Drawing.Size(440, 96);
            this.lbUseExisting.TabIndex = 5;
            this.lbUseExisting.Text = "SDE_IF_SPECIFY_ACCOUNT";
            this.lbUseExisting.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // IChooseRunAccount
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 408);
            this.Controls.Add(this.lbUseExisting);
            this.Controls.Add(this.lbCreateAccount);
            this.Controls.Add(this.rbUseExisting);
            this.Controls.Add(this.rBCreateLocal);
            this.Controls.Add(this.lbDBServer);
            this.Name = "IChooseRunAccount";
            this.Text = "SDE_OBREFEN_SETUP_WIZARD1";
            this.Controls.SetChildIndex(panel2, 0);
            this.Controls.SetChildIndex(panel1, 0);

            this.Controls.SetChildIndex(this.lbDBServer, 0);
            this.Controls.SetChildIndex(this.rBCreateLocal, 0);
            this.Controls.SetChildIndex(this.rbUseExisting, 0);
            this.Controls.SetChildIndex(this.lbCreateAccount, 0);
            this.Controls.SetChildIndex(this.lbUseExisting, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion C# generated code
    }
}
