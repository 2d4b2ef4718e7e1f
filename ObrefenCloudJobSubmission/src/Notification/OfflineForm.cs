/*
 * A fixed-border, topmost dialog that hosts an OfflineControl in an ElementHost. The constructor
 * stores the service URL and application id, sets the localized title and gives the control a
 * back-reference to this form. ShowDialog(task) gives the task to the control before opening the
 * dialog modally.
 */
namespace Obrefen.Cloud.JobSubmission.Notification
{
    using System;
    using System.Windows.Forms;
    using CommonVPClient.Notification;
    using CommonVPClient.Task;
    using Obrefen.CloudPrint.CloudPrintAgentUI.Utilities;

    public partial class OfflineForm : Form, IOfflineForm
    {

        #region Fields

        private string _serviceBaseUrl;
        private Guid _applicationId;

        #endregion

        #region Constructors

        public OfflineForm(string serviceBaseUrl, Guid applicationId)
        {
            InitializeComponent();

            Localization();

            CultureUIDesign.SetCultureUIDesign(this);

            _serviceBaseUrl = serviceBaseUrl;
            _applicationId = applicationId;

            this.Text = CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME;

            // Back-reference so the hosted control can act on its containing form.
            this.offlineControl.topForm = this;
        }

        private void Localization()
        {
        }

        public DialogResult ShowDialog(VPOfflineTaskBase incomingTask)
        {
            // A task that is not a VPOfflineTask reaches the control as null.
            var offlineTask = incomingTask as VPOfflineTask;
            this.offlineControl.InitializeContext(offlineTask);
            return base.ShowDialog();
        }

        #endregion

        #region Other

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit IOfflineForm member that exposes the form's own Modal flag.
        /// </summary>
        bool IOfflineForm.Modal
        {
            get { return Modal; }
        }

        #endregion
    }
}
