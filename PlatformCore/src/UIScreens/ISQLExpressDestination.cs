/*
 * Lets the user pick a folder for SQL Express and checks its free space before the wizard moves
 * on. The constructor sets a default path under Program Files and a free-space need of 1000000000
 * bytes, builds the controls, and passes them to I18NControls; InitDefaults then shows the default
 * path and applies any SQL_FREESPACEREQUIRED session override. Change shows the folder dialog on a
 * separate STA thread while the UI thread keeps pumping messages, and the chosen path is written
 * to the label and to the SQL_EXP_DESTINATION session property. Test checks the label's path
 * against the required space, and Next always goes to IInstalldir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using Obrefen.Installer.Platform.InfoLogging;
using PlatformCore.UIScreens.Controls;

namespace PlatformCore.UIScreens
{
	public class ISQLExpressDestination : InstallScreenBase
	{
		private string DefaultExpressDirectory;
		/// <summary>
		/// Runs open(); tWnd wraps this form's handle and is passed to the dialog as its owner.
		/// </summary>
		private Thread tH;
		private WindowWrapper tWnd;

		/// <summary>
		/// SQL Express free space requirements - 1 GB
		/// A session property can override this requirement
		/// </summary>
		public ulong SQL_FREESPACEREQUIRED;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label		lbTitle;
		public System.Windows.Forms.Label		lbSubTitle;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label	   lbInstallTo;
        public PathLabel lbInstallDir;
        private System.Windows.Forms.Button btnChange;

		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;

		public ISQLExpressDestination() : base()
		{
			DefaultExpressDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) 
									+ System.IO.Path.DirectorySeparatorChar 
									+ "SQLExpress";
			SQL_FREESPACEREQUIRED = 1000000000; //one gig

			InitializeComponent();
            List<Control> list = new List<Control>{this, lbTitle, lbSubTitle, lbInstallTo, btnChange};
            list.AddRange(this.panel1.Controls.OfType<Control>());
            
            I18NTranslation.I18NControls(list.ToArray());
            
            InitDefaults();
		}


		public void InitDefaults()
		{
			lbInstallDir.Text = DefaultExpressDirectory;
			try
			{
				// A value Convert.ToUInt64 can't parse, such as "abc" or "-5", throws, is logged
				// by the catch below, and leaves the current value in place.
				if(!String.IsNullOrEmpty(Session.GetSessionProperty("SQL_FREESPACEREQUIRED")))
				{
					logger.Output("SQL_FREESPACEREQUIRED is supplied from session, reset value", LogLevel.Trace);
					this.SQL_FREESPACEREQUIRED = Convert.ToUInt64(Session.GetSessionProperty("SQL_FREESPACEREQUIRED"));
				}
				// Logged in units of 1,000,000 bytes, so the default 1000000000 shows as 1000.
				logger.OutputImportant("SQL_FREESPACEREQUIRED(megs): " + (SQL_FREESPACEREQUIRED/(1000*1000)).ToString(), LogLevel.Trace);
			}
			catch(Exception ex1)
			{
				logger.OutputError("Unable to override SQL_FREESPACEREQUIRED: "+ex1.Message, LogLevel.Trace);
			}

			try
			{
				// InitializeComponent never creates folderBrowserDialog1, so it is built here;
				// open() depends on it.
				if(folderBrowserDialog1 == null)
				{
					logger.OutputImportant("Initializing the folderBrowserDialog", LogLevel.Trace);
					this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
				}
				else
				{
					logger.OutputImportant("folderBrowserDialog is initialized", LogLevel.Trace);
				}
			}
			catch(Exception ex1)
			{
				logger.OutputError("Initializing folderBrowserDialog exception: " + ex1.Message, LogLevel.Trace);
			}
		}


		public override bool Test()
		{
			return DirectoryChecks.CheckHardDiskDrive(lbInstallDir.Text, SQL_FREESPACEREQUIRED);
		}

		public override bool DefaultNextClick (object sender, EventArgs e)
		{
			UIDriver.GoToForm(typeof(IInstalldir));
			return true;
		}

		private  void btnChange_Click(object sender, System.EventArgs e)
		{


			tH = new Thread(new ThreadStart(open));           
            tWnd = new WindowWrapper(this.Handle);
			// FolderBrowserDialog needs a single-threaded apartment, hence the STA thread.
			tH.SetApartmentState(ApartmentState.STA);
			tH.Start();   
			// Joining in 50 ms steps with DoEvents keeps the form painting and lets the Invoke in
			// open() run on this thread; a plain Join would leave that Invoke waiting forever.
			while (tH.IsAlive) 
			{            
				tH.Join(50);            
				Application.DoEvents();            
			}

			// Reads back what open() stored, so the label matches the session property.
			this.lbInstallDir.Text = Session.GetSessionProperty("SQL_EXP_DESTINATION");
		}
		public void open()
		{        
			this.folderBrowserDialog1.SelectedPath = DefaultExpressDirectory;
			this.folderBrowserDialog1.ShowDialog(this.tWnd);
			// TrimEnd drops every trailing separator and one is appended, so "D:\SQL" and
			// "D:\SQL\" both become "D:\SQL\".
			this.Invoke((MethodInvoker)(() => this.lbInstallDir.Text = folderBrowserDialog1.SelectedPath.TrimEnd(new char[]{System.IO.Path.DirectorySeparatorChar}) + System.IO.Path.DirectorySeparatorChar));
			Session.SetSessionProperty("SQL_EXP_DESTINATION", folderBrowserDialog1.SelectedPath.TrimEnd(new char[]{System.IO.Path.DirectorySeparatorChar}) + System.IO.Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region C# generated code
		private void InitializeComponent() {
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbSubTitle = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbInstallTo = new System.Windows.Forms.Label();
            this.lbInstallDir = new PlatformCore.UIScreens.Controls.PathLabel();
            this.btnChange = new System.Windows.Forms.Button();

            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            this.btnReadMe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 169, 224);

            // panel1
            //
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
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
            this.lbTitle.TabIndex = 1;
            this.lbTitle.TabStop = true;
            this.lbTitle.Text = "SDE_SQL_EXPRESS_DESTINATION";
            //
            // lbSubTitle
            //
            this.lbSubTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbSubTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbSubTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbSubTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbSubTitle.Location = new System.Drawing.Point(17, 38);
            this.lbSubTitle.Name = "lbSubTitle";
            this.lbSubTitle.Size = new System.Drawing.Size(567, 34);
            this.lbSubTitle.TabIndex = 2;
            this.lbSubTitle.TabStop = true;
            this.lbSubTitle.Text = "SDE_CLICK_NEXT_INSTALL2";
            // pictureBox1
            //
            this.pictureBox1.Image = global::PlatformCore.Properties.Resources.installdirfolder;
            this.pictureBox1.Location = new System.Drawing.Point(20, 124);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(25, 25);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;

            // lbInstallTo
            //
            this.lbInstallTo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbInstallTo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbInstallTo.Location = new System.Drawing.Point(51, 128);
            this.lbInstallTo.Name = "lbInstallTo";
            this.lbInstallTo.Size = new System.Drawing.Size(529, 32);
            this.lbInstallTo.TabIndex = 12;
            this.lbInstallTo.Text = "SDE_INSTALL_SQL_EXPRESS";

            // lbInstallDir
            //
            this.lbInstallDir.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lbInstallDir.Location = new System.Drawing.Point(22, 169);
            this.lbInstallDir.Name = "lbInstallDir";
            this.lbInstallDir.Size = new System.Drawing.Size(546, 48);
            this.lbInstallDir.TabIndex = 13;
            this.lbInstallDir.Text = "[INSTALLDIR]";
            // btnChange
            //
            this.btnChange.BackColor = System.Drawing.SystemColors.Control;
            this.btnChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnChange.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnChange.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnChange.Location = new System.Drawing.Point(20, 231);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(88, 24);
            this.btnChange.TabIndex = 14;
            this.btnChange.Text = "SDE_CHANGE2";
            this.btnChange.UseVisualStyleBackColor = false;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            //
            // ISQLExpressDestination
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 408);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.lbInstallDir);
            this.Controls.Add(this.lbInstallTo);
            this.Controls.Add(this.pictureBox1);
            this.Name = "ISQLExpressDestination";
            this.Text = "SDE_OBREFEN_SETUP_WIZARD1";
            this.Controls.SetChildIndex(panel2, 0);
            this.Controls.SetChildIndex(panel1, 0);

            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.lbInstallTo, 0);
            this.Controls.SetChildIndex(this.lbInstallDir, 0);
            this.Controls.SetChildIndex(this.btnChange, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
