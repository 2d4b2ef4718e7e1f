using System;
using System.Windows.Forms;

namespace PlatformCore.UIScreens
{
    /// <summary>
    /// The account that the product's service runs under: Next checks it and keeps it in
    /// RUN_ACCOUNT_DOMAIN, RUN_ACCOUNT_USER, RUN_ACCOUNT_PASSWORD and RUN_ACCOUNT_CREATE.
    /// </summary>
    public class RunAccountScreen : InstallScreenBase
    {
        protected readonly TextBox tbUser, tbPassword;

        protected RunAccountScreen(string title, string subTitle)
        {
            AddTitle(title, subTitle);
            tbUser = AddField("SDE_USER_NAME", 150);
            tbPassword = AddField("SDE_PASSWORD", 186);
            tbPassword.UseSystemPasswordChar = true;
            tbUser.Text = Session.GetSessionProperty("RUN_ACCOUNT_USER");
        }

        protected T AddField<T>(T field, string label, int top) where T : Control
        {
            Add(new Label(), label, 43, top + 3, 150, 20);
            return Add(field, "", 200, top, 300, 21);
        }

        protected TextBox AddField(string label, int top)
        {
            return AddField(new TextBox(), label, top);
        }

        /// <summary>
        /// The domain of the account.
        /// </summary>
        protected virtual string Domain
        {
            get { return Environment.MachineName; }
        }

        public override bool Test()
        {
            if (tbUser.Text.Trim().Length == 0)
            {
                Dialogs.DialogError("SDE_ACCOUNT_NAME_REQUIRED");
                return false;
            }
            Session.SetSessionProperty("RUN_ACCOUNT_DOMAIN", Domain);
            Session.SetSessionProperty("RUN_ACCOUNT_USER", tbUser.Text);
            Session.SetSessionProperty("RUN_ACCOUNT_PASSWORD", tbPassword.Text);
            Session.SetSessionProperty("RUN_ACCOUNT_CREATE", Convert.ToString(this is IRunNewUser));
            return true;
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(IReadyToInstall));
            return true;
        }
    }

    /// <summary>
    /// A new local account, its password typed twice.
    /// </summary>
    public class IRunNewUser : RunAccountScreen
    {
        private readonly TextBox tbConfirm;

        public IRunNewUser() : base("SDE_CREATE_LOCAL_ACCOUNT", "SDE_ACCOUNT_WILL_BE")
        {
            tbConfirm = AddField("SDE_CONFIRM_PASSWORD", 222);
            tbConfirm.UseSystemPasswordChar = true;
        }

        public override bool Test()
        {
            if (tbPassword.Text != tbConfirm.Text)
            {
                Dialogs.DialogError("SDE_PASSWORDS_DO_NOT_MATCH");
                return false;
            }
            return base.Test();
        }
    }

    /// <summary>
    /// An existing account of one of the Domains (set before the screen opens).
    /// </summary>
    public class IRunExistingUser : RunAccountScreen
    {
        public static string[] Domains = new string[0];
        private readonly ComboBox cbDomain;

        public IRunExistingUser() : base("SDE_SPECIFY_EXISTING_ACCOUNT", "SDE_IF_SPECIFY_ACCOUNT")
        {
            cbDomain = AddField(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "SDE_DOMAIN", 114);
            cbDomain.Items.AddRange(Domains);
            if (Domains.Length > 0)
                cbDomain.SelectedIndex = 0;
        }

        protected override string Domain
        {
            get { return cbDomain.Text; }
        }
    }
}
