namespace PlatformCore.UIScreens
{
    partial class IWebSite
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbWebSites = new System.Windows.Forms.ComboBox();
            this.lbSites = new System.Windows.Forms.Label();
            this.lbPortTitle = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.lbVDir = new System.Windows.Forms.Label();
            this.lbVDirName = new System.Windows.Forms.Label();
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbSubTitle = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReadMe
            // 
            this.btnReadMe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnReadMe.TabIndex = 7;
            // 
            // btnBack
            // 
            this.btnBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnBack.TabIndex = 8;
            // 
            // btnNext
            // 
            this.btnNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnNext.TabIndex = 9;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnCancel.TabIndex = 10;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gainsboro;
            this.panel1.Controls.Add(this.lbSubTitle);
            this.panel1.Controls.Add(this.lbTitle);
            // 
            // cbWebSites
            // 
            this.cbWebSites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWebSites.FormattingEnabled = true;
            this.cbWebSites.Location = new System.Drawing.Point(45, 134);
            this.cbWebSites.Name = "cbWebSites";
            this.cbWebSites.Size = new System.Drawing.Size(283, 21);
            this.cbWebSites.TabIndex = 2;
            this.cbWebSites.SelectedIndexChanged += new System.EventHandler(this.cbWebSites_SelectedIndexChanged);
            // 
            // lbSites
            // 
            this.lbSites.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbSites.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbSites.Location = new System.Drawing.Point(43, 111);
            this.lbSites.Name = "lbSites";
            this.lbSites.Size = new System.Drawing.Size(529, 20);
            this.lbSites.TabIndex = 1;
            this.lbSites.Text = "SDE_WEB_SITE";
            this.lbSites.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbPortTitle
            // 
            this.lbPortTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbPortTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbPortTitle.Location = new System.Drawing.Point(43, 184);
            this.lbPortTitle.Name = "lbPortTitle";
            this.lbPortTitle.Size = new System.Drawing.Size(529, 20);
            this.lbPortTitle.TabIndex = 3;
            this.lbPortTitle.Text = "SDE_PORT2";
            this.lbPortTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbPort
            // 
            this.lbPort.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lbPort.Location = new System.Drawing.Point(43, 204);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(100, 20);
            this.lbPort.TabIndex = 4;
            this.lbPort.Text = "80";
            this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbVDir
            // 
            this.lbVDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbVDir.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbVDir.Location = new System.Drawing.Point(43, 257);
            this.lbVDir.Name = "lbVDir";
            this.lbVDir.Size = new System.Drawing.Size(529, 20);
            this.lbVDir.TabIndex = 5;
            this.lbVDir.Text = "SDE_VIRTUAL_DIRECTORY1";
            this.lbVDir.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbVDirName
            // 
            this.lbVDirName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbVDirName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lbVDirName.Location = new System.Drawing.Point(43, 277);
            this.lbVDirName.Name = "lbVDirName";
            this.lbVDirName.Size = new System.Drawing.Size(529, 20);
            this.lbVDirName.TabIndex = 6;
            this.lbVDirName.Text = "[VDIR_NAME]";
            this.lbVDirName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbTitle
            // 
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbTitle.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbTitle.Location = new System.Drawing.Point(17, 11);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(567, 23);
            this.lbTitle.TabIndex = 0;
            this.lbTitle.TabStop = true;
            this.lbTitle.Text = "SDE_WEB_SITE";
            // 
            // lbSubTitle
            // 
            this.lbSubTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbSubTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbSubTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSubTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbSubTitle.Location = new System.Drawing.Point(17, 38);
            this.lbSubTitle.Name = "lbSubTitle";
            this.lbSubTitle.Size = new System.Drawing.Size(567, 34);
            this.lbSubTitle.TabIndex = 1;
            this.lbSubTitle.TabStop = true;
            this.lbSubTitle.Text = "SDE_PLEASE_CHOOSE_WEB";
            // 
            // IWebSite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 408);
            this.Controls.Add(this.lbVDirName);
            this.Controls.Add(this.lbVDir);
            this.Controls.Add(this.lbPort);
            this.Controls.Add(this.lbPortTitle);
            this.Controls.Add(this.lbSites);
            this.Controls.Add(this.cbWebSites);
            this.Name = "IWebSite";
            this.Text = "SDE_OBREFEN_SETUP_WIZARD1";
            this.Load += new System.EventHandler(this.IWebSite_Load);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.cbWebSites, 0);
            this.Controls.SetChildIndex(this.lbSites, 0);
            this.Controls.SetChildIndex(this.lbPortTitle, 0);
            this.Controls.SetChildIndex(this.lbPort, 0);
            this.Controls.SetChildIndex(this.lbVDir, 0);
            this.Controls.SetChildIndex(this.lbVDirName, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cbWebSites;
        private System.Windows.Forms.Label lbSites;
        private System.Windows.Forms.Label lbPortTitle;
        private System.Windows.Forms.Label lbPort;
        private System.Windows.Forms.Label lbVDir;
        private System.Windows.Forms.Label lbVDirName;
        private System.Windows.Forms.Label lbSubTitle;
        private System.Windows.Forms.Label lbTitle;
    }
}
