/*
 * A Windows Forms dialog that runs a multi-step sign-in. It draws labels and text boxes from the
 * parameter groups of an AuthenticationResponse, sends the typed values to a GenesisAuthentication
 * service, and replaces the response with what the service returns. Becoming visible seeds a
 * single email prompt. Each Submit copies the text box values back into the response, validates
 * them, and then calls EmailLookup, Step or FinalStep depending on the response state before
 * rebuilding the controls. Azure AD responses are finished through GenesisAadHelper.GetUiParams
 * and FinalStep. A token closes the form with DialogResult.OK, and errors appear in a red label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Obrefen.Cloud.CommonVPClient.Authentication;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.JobSubmission.Properties;
using Obrefen.Cloud.CommonVPClient.Properties;

using Obrefen.CloudPrint.CloudPrintAgentUI.Utilities;

namespace Obrefen.Cloud.JobSubmission.Authentication
{
    public class AuthenticationForm : Form, IAuthenticationForm
    {
        /// <summary>
        /// Vertical distance between built rows; BuildGroup adds it once for a group description
        /// and BuildParam adds it once per parameter.
        /// </summary>
        private const int rowHeight = 35;
        /// <summary>
        /// Current state of the sign-in exchange. It is seeded in OnVisibleChanged and replaced
        /// after each service call, and it is both the source of the drawn controls and the target
        /// of the typed values.
        /// </summary>
        private AuthenticationResponse _authenticationResponse;
        private readonly string _serviceBaseUrl;
        private readonly Guid _applicationId;
        /// <summary>
        /// Set only by FinalStep results, just before the form closes with OK; after Cancel it is
        /// never assigned here.
        /// </summary>
        private string _authenticationToken;
        private System.ComponentModel.IContainer components;
        private ErrorProvider errorProvider;
        private Button btnSubmit;
        private Button btnCancel;
        private Label faultlabel;
        private GroupBox gbLogin;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel1;
        private Label lblAppName;
        private PictureBox pictureBox1;

        public string AuthenticationToken
        {
            get { return _authenticationToken; }
        }

        /// <summary>
        /// Localization must run after InitializeComponent because it sets text on controls created
        /// there. Making btnSubmit the AcceptButton lets Enter in a text box submit.
        /// </summary>
        public AuthenticationForm(string serviceBaseUrl, Guid applicationId)
        {
            InitializeComponent();
            Localization();
            CultureUIDesign.SetCultureUIDesign(this);
            _serviceBaseUrl = serviceBaseUrl;
            _applicationId = applicationId;

            Text = Strings.SDE_OBREFEN_VP_NAME;
            AcceptButton = btnSubmit;
        }

        private void Localization()
        {
            btnSubmit.Text = Strings.SDE_SUBMIT;
            btnCancel.Text = Strings.SDE_CANCEL;
            gbLogin.Text = Strings.SDE_LOGINX;
            lblAppName.Text = Strings.SDE_OBREFEN_VP_NAME;
        }

        /// <summary>
        /// Places the form by its own size before the base load runs, 10 pixels in from the
        /// bottom-right of the primary screen's working area. For example, a right edge of 1920 and
        /// a width of 592 give Left = 1920 - 602 = 1318.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
			PlaceLowerRight();
            base.OnLoad(e);
        }

		private void PlaceLowerRight()
		{
			var screen = Screen.PrimaryScreen;
			const int padding = 10;

			this.Left = screen.WorkingArea.Right - (this.Width + padding);
			this.Top = screen.WorkingArea.Bottom - (this.Height + padding);
		} 

        /// <summary>
        /// Steps needed:
        /// 1.	Contact Service Provider’s AAD (see aad-contacted step)
        /// 2.	Acquire Service Provider Unique ID token
        /// 3.	Exchange above AAD token for Obrefen Cloud User Account token
        /// </summary>
        private async void btnSubmit_Click(object sender, EventArgs e)
        {
            // Order matters here: old errors are cleared, then the typed values are copied into
            // the response so validation reads what the user just entered.
            faultlabel.Visible = false;
            errorProvider.Clear();
            FillAuthenticationResponse();
	        bool userInputIsValid;
            // Azure AD responses check only the email box; other responses check every required
            // parameter.
            if (_authenticationResponse.IsAzureActiveDirectory())
	        {
		        userInputIsValid = AzureActiveDirectoryValidateUserInput();
	        }
            else
            {
		        userInputIsValid = ValidateUserInput();
	        }
			if (!userInputIsValid)
            {
                return;
            }
            try
            {
                GenesisAuthentication authentication = new GenesisAuthentication(_serviceBaseUrl, _applicationId);

				// An "email" alert is set both by the seeded prompt and by
				// AzureActiveDirectoryValidateUserInput, so these cases look up the address and
				// receive the next response.
				if (_authenticationResponse.Alert == "email")
				{
					var uiParam = GenesisAadHelper.FindUiParameterByName(_authenticationResponse, "email");
                    _authenticationResponse = authentication.EmailLookup(uiParam.DictionaryValue);
				}
				else if (_authenticationResponse.IsStep && !String.IsNullOrEmpty(_authenticationResponse.ServiceUrl))
				{
					// We have a URL for next step, call it
					var parameters = GetStepDictionary();
					_authenticationResponse = authentication.Step(parameters, _authenticationResponse.ServiceUrl);
				}
				else if (!String.IsNullOrEmpty(_authenticationResponse.ServiceUrl))
				{
					// We had no params so just do the final step
					var parameters = GetStepDictionary();
					// This branch closes the form, but execution still continues to the Azure AD
					// check and BuildUserInput below on the same response.
					_authenticationToken = authentication.FinalStep(parameters, _authenticationResponse.ServiceUrl);
					DialogResult = DialogResult.OK;
					Close();
				}

				// Applied to whichever response the branches above left. The await sits inside the
				// try, so failures from GetGenesisToken reach the catch blocks below.
				if (_authenticationResponse.IsAzureActiveDirectory())
				{
					await GetGenesisToken(authentication);
				}

	            // Redraws the fields for the next step; ClearDynamicControls also hides the fault
	            // label.
	            BuildUserInput();
            }
            catch (ServiceProviderException ex)
            {
                // Service errors are shown to the user as their own message and logged as
                // warnings.
                faultlabel.Visible = true;
                faultlabel.Text = ex.Message;
                Trace.TraceWarning("Authentication error {0}", ex);
            }
			catch (AdalException ex)
			{
				// Azure AD library errors are also shown verbatim but are traced at error level.
				faultlabel.Visible = true;
                faultlabel.Text = ex.Message;
                Trace.TraceError("Authentication error {0}", ex);
			}
            
            catch (Exception ex)
            {
				// Any other failure shows only a generic localized message; the exception details
				// go only to the trace.
				faultlabel.Visible = true;
				faultlabel.Text = Strings.SDE_UNEXPECTED_ERROR_OCCURRED;
				Trace.TraceWarning("Authentication error {0}", ex);
            }
        }
        /// <summary>
        /// Awaits the parameters gathered by GenesisAadHelper for the current response, exchanges
        /// them at its ServiceUrl for the token, then closes with OK.
        /// </summary>
        private async System.Threading.Tasks.Task GetGenesisToken(GenesisAuthentication authentication)
        {
            var uiParams = await GenesisAadHelper.GetUiParams(_authenticationResponse);
            _authenticationToken = authentication.FinalStep(uiParams, _authenticationResponse.ServiceUrl);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Validates that user input fields are not empty.
        /// </summary>
        /// <returns>True if the user input is valid and false otherwise.</returns>
        private bool ValidateUserInput()
        {
            // Does not stop at the first failure, so every empty required field gets its own icon.
            // Values were trimmed when copied in, so whitespace-only input counts as empty. A
            // required parameter with no matching text box still fails, but no icon is placed.
            bool returnValue = true;

            foreach (UiParamGroup uiParamGroup in _authenticationResponse.UiParamGroups)
            {
                foreach (UiParam uiParam in uiParamGroup.UiParams)
                {
                    if (uiParam.IsRequired && string.IsNullOrEmpty(uiParam.DictionaryValue))
                    {
                        returnValue = false;

                        // Find the textbox with a corresponding name and create an error provider on it.

                        TextBox textbox = FindTextboxByName(uiParam.DictionaryName);

                        if (textbox != null)
                        {
                            createErrorProvider(textbox, Strings.SDE_REQUIRED_FIELD1);
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true when no "email" text box exists. A non-blank email sets Alert to "email",
        /// which sends btnSubmit_Click into the EmailLookup branch.
        /// </summary>
        private bool AzureActiveDirectoryValidateUserInput()
        {
            bool returnValue = true;

	        const string emailParamName = "email";

	        // Find the textbox with a corresponding name and create an error provider on it.
	        TextBox textbox = FindTextboxByName(emailParamName);
	        if (textbox != null)
	        {
		        if (String.IsNullOrWhiteSpace(textbox.Text))
	            {
					createErrorProvider(textbox, Strings.SDE_REQUIRED_FIELD1);
					returnValue = false;
				}
				else
		        {
					// Collect email
					_authenticationResponse.Alert = emailParamName;
		        }
            }

            return returnValue;
        }
        /// <summary>
        /// Strips the three-character "txt" prefix to recover the parameter name, for example
        /// "txtemail" becomes "email". Boxes with no matching parameter are ignored, and values are
        /// stored trimmed.
        /// </summary>
        private void FillAuthenticationResponse()
        {
            foreach (Control control in gbLogin.Controls)
            {
                TextBox textBox = control as TextBox;
                if (textBox != null)
                {
                    string name = textBox.Name.Remove(0, 3);
					var uiParam = GenesisAadHelper.FindUiParameterByName(_authenticationResponse, name);
                    if (uiParam != null) 
                        uiParam.DictionaryValue = textBox.Text.Trim();
                }
            }
        }

        /// <summary>
        /// Parameters with empty values are left out. Dictionary.Add throws if two groups share a
        /// DictionaryName, and that exception lands in the generic catch in btnSubmit_Click.
        /// </summary>
        private IDictionary<string, string> GetStepDictionary()
        {
			var parameters = new Dictionary<string, string>();

			foreach (UiParamGroup uiParamGroup in _authenticationResponse.UiParamGroups)
			{
				foreach (UiParam uiParam in uiParamGroup.UiParams)
				{
					if (!String.IsNullOrEmpty(uiParam.DictionaryValue))
					{
						parameters.Add(uiParam.DictionaryName, uiParam.DictionaryValue);
					}
				}
			}

			return parameters;
        }

        /// <summary>
        /// Returns the first group-box child named "txt" plus the given name, or null when there is
        /// none.
        /// </summary>
        private TextBox FindTextboxByName(string dictionaryName)
        {
            TextBox textbox = null;
            string name = string.Format("txt{0}", dictionaryName);

            foreach (Control control in gbLogin.Controls)
            {
                TextBox candidate = control as TextBox;
                if (candidate != null && candidate.Name == name)
                {
                    textbox = candidate;
                    break;
                }
            }

            return textbox;
        }

        /// <summary>
        /// Rows start at y = 45, below the fault label at y = 26. The group index becomes the
        /// description label's name suffix, for example "lbl0" for the first group.
        /// </summary>
        private void BuildUserInput()
        {
            ClearDynamicControls();
            int nextY = 45;

            // Build the UI
            for (int i = 0; i < _authenticationResponse.UiParamGroups.Count; i++)
            {
                nextY = BuildGroup(nextY, i.ToString(CultureInfo.InvariantCulture),
                    _authenticationResponse.UiParamGroups[i]);
            }
        }

        /// <summary>
        /// Names are collected first because disposing a child removes it from gbLogin.Controls,
        /// and changing the collection while enumerating it would throw. The fault label survives
        /// because its name begins with "fault", not "lbl".
        /// </summary>
        private void ClearDynamicControls()
        {
            List<string> controlNames = new List<string>();

            foreach (Control control in gbLogin.Controls)
            {
                if (control.Name.StartsWith("lbl") || control.Name.StartsWith("txt"))
                {
                    controlNames.Add(control.Name);
                }
            }

            foreach (string controlName in controlNames)
            {
                gbLogin.Controls[controlName].Dispose();
            }

            faultlabel.Visible = false;
        }

        /// <summary>
        /// With startY 45 and a description, the label sits at 45 and the first parameter at 80.
        /// Invisible parameters get no controls, so FillAuthenticationResponse leaves their values
        /// untouched.
        /// </summary>
        private int BuildGroup(int startY, string groupName, UiParamGroup uiParamGroup)
        {
            int nextY = startY;

            if (!string.IsNullOrEmpty(uiParamGroup.Description))
            {
                Label groupDescription = CreateLabel(13, startY, groupName, uiParamGroup.Description);
                gbLogin.Controls.Add(groupDescription);
                // make space for the next control beneath this one
                nextY += rowHeight;
            }

            for (int i = 0; i < uiParamGroup.UiParams.Count; i++)
            {
                if (uiParamGroup.UiParams[i].IsVisible)
                {
                    nextY = BuildParam(nextY, uiParamGroup.UiParams[i]);
                }
            }

            return nextY;
        }

        /// <summary>
        /// A required parameter's label is named with a trailing "*", for example "lblemail*". The
        /// text box starts 50 pixels past the measured label text: a 100-pixel label gives x = 13 +
        /// 100 + 50 = 163.
        /// </summary>
        private int BuildParam(int startY, UiParam uiParam)
        {
            int nextY = startY;

            Label label = CreateLabel(13, startY, string.Format("{0}{1}", uiParam.DictionaryName, uiParam.IsRequired ? "*" : null),
                uiParam.Label);

            gbLogin.Controls.Add(label);

            // find the maximum size of the label text
            Size size = TextRenderer.MeasureText(label.Text, label.Font);

            TextBox box = CreateTextBox(13 + size.Width + 50, startY, uiParam.DictionaryName,
                uiParam.DictionaryValue);

            if (uiParam.IsSecure)
            {
                box.UseSystemPasswordChar = true;
            }

            gbLogin.Controls.Add(box);
                // make space for the next control beneath this one
            nextY += rowHeight;
            return nextY;
        }

        /// <summary>
        /// Labels wrap at 500 pixels wide. In right-to-left cultures x is measured from the group
        /// box's right edge using the measured text width, so the layout is mirrored.
        /// </summary>
        private Label CreateLabel(int x, int y, string name, string text)
        {
            Label label = new Label();
            label.MaximumSize = new Size(500, 0);
            label.AutoSize = true;
            label.Font = new Font("Microsoft Sans Serif", 8.25F, ((FontStyle.Bold)),
                GraphicsUnit.Point, ((byte)(0)));
            label.Name = string.Format("lbl{0}", name);
            label.Text = text;

			// 4483892: Bi-directional support
	        if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
	        {
				int formWidth = this.gbLogin.Size.Width;
				Size size = TextRenderer.MeasureText(text, label.Font);
				label.Location = new Point(formWidth - size.Width - x, y);
	        }
	        else
	        {
				label.Location = new Point(x, y);
			}
            return label;
        }

        /// <summary>
        /// Text boxes have a fixed size of 230 by 20 and accept at most 255 characters. In
        /// right-to-left cultures they are mirrored against the group box width the same way as
        /// labels.
        /// </summary>
        private TextBox CreateTextBox(int x, int y, string name, string text)
        {
            TextBox textBox = new TextBox();
            textBox.AutoSize = true;
            textBox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular,
                GraphicsUnit.Point, ((byte)(0)));
            textBox.Name = string.Format("txt{0}", name);
            textBox.Text = text;
            textBox.Size = new Size {Height = 20, Width = 230};
            textBox.MaxLength = 255;//max length of a user name

			// 4483892: Bi-directional support
	        if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
	        {
				int formWidth = this.gbLogin.Size.Width;
				textBox.Location = new Point(formWidth - textBox.Size.Width - x, y);
			}
	        else
	        {
				textBox.Location = new Point(x, y);
			}

            return textBox;
        }

        /// <summary>
        /// Every field shares the one form-level ErrorProvider; its icons stay until
        /// errorProvider.Clear runs at the next Submit.
        /// </summary>
        private ErrorProvider createErrorProvider(TextBox textBox, string errorMessage)
        {
            errorProvider.SetIconAlignment(textBox, ErrorIconAlignment.MiddleRight);
            errorProvider.SetIconPadding(textBox, 2);
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.SetError(textBox, errorMessage);
            return errorProvider;
        }

        /// <summary>
        /// Closes without assigning a token, so AuthenticationToken stays as it was.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs on every change of Visible, including the hide during Close, and each time resets
        /// the exchange to the single email prompt and redraws it.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Ask for email by first
            _authenticationResponse = new AuthenticationResponse
            {
                IsStep = false,
                Alert = "email",
                UiParamGroups = new List<UiParamGroup>(new []
                        {
                            new UiParamGroup
                            {
                                Description = Strings.SDE_PLEASE_ENTER_EMAIL2,
                                UiParams = new List<UiParam>(new []
                                    {
                                        new UiParam
                                        {
                                            // Must match the "email" name used in btnSubmit_Click
                                            // and AzureActiveDirectoryValidateUserInput.
                                            DictionaryName = 
                                            "email",
                                            DictionaryValue = 
                                            "",
                                            IsRequired = true,
                                            IsVisible = true,
                                            Label = Strings.SDE_EMAIL_ADDRESS6
                                        }
                                    })
                            }
                        })
            };
            BuildUserInput();
        }

        /// <summary>
        /// components owns the ErrorProvider created in InitializeComponent, so disposing
        /// components also disposes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the fixed chrome. gbLogin starts with only the fault label; BuildUserInput adds
        /// and removes the dynamic fields inside it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationForm));
            this.errorProvider = new ErrorProvider(this.components);
            this.btnSubmit = new Button();
            this.btnCancel = new Button();
            this.faultlabel = new Label();
            this.gbLogin = new GroupBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.pictureBox1 = new PictureBox();
            this.panel1 = new Panel();
            this.lblAppName = new Label();
            this.gbLogin.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSubmit
            // 
            this.btnSubmit.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnSubmit.BackgroundImage = ((Image)(resources.GetObject("btnSubmit.BackgroundImage")));
            this.btnSubmit.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            this.btnSubmit.ForeColor = SystemColors.Window;
            this.btnSubmit.Location = new Point(453, 291);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new Size(111, 23);
            this.btnSubmit.TabIndex = 1;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new EventHandler(this.btnSubmit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.BackgroundImage = ((Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            this.btnCancel.ForeColor = SystemColors.Window;
            this.btnCancel.Location = new Point(351, 291);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(96, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // faultlabel
            // 
            this.faultlabel.AutoSize = true;
            this.faultlabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.faultlabel.ForeColor = Color.Red;
            this.faultlabel.Location = new Point(12, 26);
            this.faultlabel.Name = "faultlabel";
            this.faultlabel.Size = new Size(41, 13);
            this.faultlabel.TabIndex = 4;
            this.faultlabel.Text = "label1";
            this.faultlabel.Visible = false;
            // 
            // gbLogin
            // 
            this.gbLogin.AutoSize = true;
            this.gbLogin.Controls.Add(this.faultlabel);
            this.gbLogin.Font = new Font("Arial", 9.25F, FontStyle.Bold);
            this.gbLogin.ForeColor = SystemColors.ControlDarkDark;
            this.gbLogin.Location = new Point(12, 57);
            this.gbLogin.Name = "gbLogin";
            this.gbLogin.Size = new Size(555, 219);
            this.gbLogin.TabIndex = 5;
            this.gbLogin.TabStop = false;
            this.gbLogin.Text = "Login";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.flowLayoutPanel1.BackColor = Color.Transparent;
            this.flowLayoutPanel1.BackgroundImage = Properties.Resources.Connector;
            this.flowLayoutPanel1.Controls.Add(this.pictureBox1);
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(0, 0);
            this.flowLayoutPanel1.Margin = new Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(577, 53);
            this.flowLayoutPanel1.TabIndex = 6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.ErrorImage = ((Image)(resources.GetObject("pictureBox1.ErrorImage")));
            this.pictureBox1.Image = Properties.Resources._2008_obrefen_logo_large_reverse_trimmed;
            this.pictureBox1.Location = new Point(455, 0);
            this.pictureBox1.Margin = new Padding(0, 0, 5, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Padding = new Padding(3);
            this.pictureBox1.Size = new Size(117, 49);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblAppName);
            this.panel1.Location = new Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(449, 46);
            this.panel1.TabIndex = 5;
            // 
            // lblAppName
            // 
            this.lblAppName.AutoSize = true;
            this.lblAppName.Font = new Font("Arial", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAppName.ForeColor = Color.White;
            this.lblAppName.Location = new Point(3, 8);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Padding = new Padding(3);
            this.lblAppName.Size = new Size(282, 28);
            this.lblAppName.TabIndex = 1;
            this.lblAppName.Text = "Obrefen® Workplace Cloud Client";
            this.lblAppName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // AuthenticationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(576, 323);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.gbLogin);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSubmit);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthenticationForm";
            this.Text = "AuthenticationForm";
            this.gbLogin.ResumeLayout(false);
            this.gbLogin.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
