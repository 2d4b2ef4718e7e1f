namespace PlatformCore.UIScreens
{
    partial class ISQLServerDB2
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
            this.components = new System.ComponentModel.Container();
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbSubTitle = new System.Windows.Forms.Label();
            this.rdCreateNew = new System.Windows.Forms.RadioButton();
            this.rdUseExisting = new System.Windows.Forms.RadioButton();
            this.lbDBName = new System.Windows.Forms.Label();
            this.tbDatabaseName = new System.Windows.Forms.TextBox();
            this.lbDBInfo = new System.Windows.Forms.Label();
            this.lbSelectDB = new System.Windows.Forms.Label();
            this.cbSelectedDatabase = new System.Windows.Forms.ComboBox();
            this.lbDBBackup = new System.Windows.Forms.Label();
            this.btnTest = new System.Windows.Forms.Button();
            this.ServerDB2ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.serverFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lbSQLServerName = new System.Windows.Forms.Label();
            this.lbDBServer = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.serverFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReadMe
            // 
            this.btnReadMe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnReadMe.TabIndex = 0;
            // 
            // btnBack
            // 
            this.btnBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnBack.TabIndex = 1;
            // 
            // btnNext
            // 
            this.btnNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnNext.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnCancel.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gainsboro;
            this.panel1.Controls.Add(this.lbSubTitle);
            this.panel1.Controls.Add(this.lbTitle);
            // 
            // panel2
            // 
            this.panel2.TabIndex = 11;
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
            this.lbTitle.Text = "SDE_SQL_DATABASE_CREATION";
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
            this.lbSubTitle.Text = "SDE_SELECT_SQL_DATABASE";
            // 
            // rdCreateNew
            // 
            this.rdCreateNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdCreateNew.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.rdCreateNew.Location = new System.Drawing.Point(43, 112);
            this.rdCreateNew.Name = "rdCreateNew";
            this.rdCreateNew.Size = new System.Drawing.Size(529, 24);
            this.rdCreateNew.TabIndex = 2;
            this.rdCreateNew.Text = "SDE_CREATE_NEW_DATABASE2";
            this.rdCreateNew.CheckedChanged += new System.EventHandler(this.rdCreateNew_CheckedChanged);
            // 
            // rdUseExisting
            // 
            this.rdUseExisting.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdUseExisting.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.rdUseExisting.Location = new System.Drawing.Point(43, 235);
            this.rdUseExisting.Name = "rdUseExisting";
            this.rdUseExisting.Size = new System.Drawing.Size(529, 24);
            this.rdUseExisting.TabIndex = 7;
            this.rdUseExisting.Text = "SDE_USE_EXISTING_DATABASE2";
            this.rdUseExisting.CheckedChanged += new System.EventHandler(this.rdUseExisting_CheckedChanged);
            // 
            // lbDBName
            // 
            this.lbDBName.BackColor = System.Drawing.SystemColors.Control;
            this.lbDBName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbDBName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDBName.Location = new System.Drawing.Point(63, 139);
            this.lbDBName.Name = "lbDBName";
            this.lbDBName.Size = new System.Drawing.Size(509, 17);
            this.lbDBName.TabIndex = 3;
            this.lbDBName.Text = "SDE_DATABASE_NAME4";
            this.lbDBName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDatabaseName
            // 
            this.tbDatabaseName.Location = new System.Drawing.Point(64, 159);
            this.tbDatabaseName.Name = "tbDatabaseName";
            this.tbDatabaseName.Size = new System.Drawing.Size(394, 20);
            this.tbDatabaseName.TabIndex = 4;
            // 
            // lbDBInfo
            // 
            this.lbDBInfo.BackColor = System.Drawing.SystemColors.Control;
            this.lbDBInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbDBInfo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lbDBInfo.Location = new System.Drawing.Point(64, 182);
            this.lbDBInfo.Name = "lbDBInfo";
            this.lbDBInfo.Size = new System.Drawing.Size(508, 52);
            this.lbDBInfo.TabIndex = 6;
            this.lbDBInfo.Text = "SDE_DATABASE_NAME_SHOULD2";
            this.lbDBInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbSelectDB
            // 
            this.lbSelectDB.BackColor = System.Drawing.SystemColors.Control;
            this.lbSelectDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbSelectDB.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSelectDB.Location = new System.Drawing.Point(64, 262);
            this.lbSelectDB.Name = "lbSelectDB";
            this.lbSelectDB.Size = new System.Drawing.Size(508, 17);
            this.lbSelectDB.TabIndex = 8;
            this.lbSelectDB.Text = "SDE_SELECT_DATABASE";
            this.lbSelectDB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbSelectedDatabase
            // 
            this.cbSelectedDatabase.BackColor = System.Drawing.Color.White;
            this.cbSelectedDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSelectedDatabase.Location = new System.Drawing.Point(64, 282);
            this.cbSelectedDatabase.Name = "cbSelectedDatabase";
            this.cbSelectedDatabase.Size = new System.Drawing.Size(394, 21);
            this.cbSelectedDatabase.TabIndex = 9;
            this.cbSelectedDatabase.SelectedIndexChanged += new System.EventHandler(this.cbSelectedDatabase_SelectedIndexChanged);
            // 
            // lbDBBackup
            // 
            this.lbDBBackup.BackColor = System.Drawing.SystemColors.Control;
            this.lbDBBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbDBBackup.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lbDBBackup.Location = new System.Drawing.Point(64, 306);
            this.lbDBBackup.Name = "lbDBBackup";
            this.lbDBBackup.Size = new System.Drawing.Size(508, 48);
            this.lbDBBackup.TabIndex = 10;
            this.lbDBBackup.Text = "SDE_IT_RECOMMENDED_BACKUP1";
            this.lbDBBackup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnTest
            // 
            this.btnTest.BackColor = System.Drawing.SystemColors.Control;
            this.btnTest.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(169)))), ((int)(((byte)(224)))));
            this.btnTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTest.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTest.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTest.Location = new System.Drawing.Point(484, 157);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(88, 23);
            this.btnTest.TabIndex = 5;
            this.btnTest.Text = "SDE_TEST3";
            this.btnTest.UseVisualStyleBackColor = false;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // serverFlowLayoutPanel
            // 
            this.serverFlowLayoutPanel.Controls.Add(this.lbSQLServerName);
            this.serverFlowLayoutPanel.Controls.Add(this.lbDBServer);
            this.serverFlowLayoutPanel.Location = new System.Drawing.Point(22, 85);
            this.serverFlowLayoutPanel.Name = "serverFlowLayoutPanel";
            this.serverFlowLayoutPanel.Size = new System.Drawing.Size(550, 21);
            this.serverFlowLayoutPanel.TabIndex = 1;
            this.serverFlowLayoutPanel.WrapContents = false;
            // 
            // lbSQLServerName
            // 
            this.lbSQLServerName.AutoSize = true;
            this.lbSQLServerName.BackColor = System.Drawing.SystemColors.Control;
            this.lbSQLServerName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbSQLServerName.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSQLServerName.Location = new System.Drawing.Point(3, 0);
            this.lbSQLServerName.Name = "lbSQLServerName";
            this.lbSQLServerName.Size = new System.Drawing.Size(188, 20);
            this.lbSQLServerName.TabIndex = 0;
            this.lbSQLServerName.Text = "SDE_DATABASE_SERVER3";
            // 
            // lbDBServer
            // 
            this.lbDBServer.AutoEllipsis = true;
            this.lbDBServer.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDBServer.Location = new System.Drawing.Point(197, 0);
            this.lbDBServer.Name = "lbDBServer";
            this.lbDBServer.Size = new System.Drawing.Size(341, 20);
            this.lbDBServer.TabIndex = 1;
            this.lbDBServer.Text = "VALUE";
            // 
            // ISQLServerDB2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 408);
            this.Controls.Add(this.serverFlowLayoutPanel);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.lbDBBackup);
            this.Controls.Add(this.cbSelectedDatabase);
            this.Controls.Add(this.lbSelectDB);
            this.Controls.Add(this.lbDBInfo);
            this.Controls.Add(this.tbDatabaseName);
            this.Controls.Add(this.lbDBName);
            this.Controls.Add(this.rdUseExisting);
            this.Controls.Add(this.rdCreateNew);
            this.Name = "ISQLServerDB2";
            this.Text = "SDE_OBREFEN_SETUP_WIZARD1";
            this.Controls.SetChildIndex(this.panel2, 0);
            this.Controls.SetChildIndex(this.rdCreateNew, 0);
            this.Controls.SetChildIndex(this.rdUseExisting, 0);
            this.Controls.SetChildIndex(this.lbDBName, 0);
            this.Controls.SetChildIndex(this.tbDatabaseName, 0);
            this.Controls.SetChildIndex(this.lbDBInfo, 0);
            this.Controls.SetChildIndex(this.lbSelectDB, 0);
            this.Controls.SetChildIndex(this.cbSelectedDatabase, 0);
            this.Controls.SetChildIndex(this.lbDBBackup, 0);
            this.Controls.SetChildIndex(this.btnTest, 0);
            this.Controls.SetChildIndex(this.serverFlowLayoutPanel, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.serverFlowLayoutPanel.ResumeLayout(false);
            this.serverFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label lbTitle;
        public System.Windows.Forms.Label lbSubTitle;
        public System.Windows.Forms.RadioButton rdCreateNew;
        public System.Windows.Forms.RadioButton rdUseExisting;
        public System.Windows.Forms.Label lbDBName;
        public System.Windows.Forms.TextBox tbDatabaseName;
        public System.Windows.Forms.Label lbDBInfo;
        public System.Windows.Forms.Label lbSelectDB;
        public System.Windows.Forms.ComboBox cbSelectedDatabase;
        public System.Windows.Forms.Label lbDBBackup;
        private System.Windows.Forms.ToolTip ServerDB2ToolTip;
        private System.Windows.Forms.FlowLayoutPanel serverFlowLayoutPanel;
        public System.Windows.Forms.Label lbSQLServerName;
        public System.Windows.Forms.Label lbDBServer;
        public System.Windows.Forms.Button btnTest;
    }
}
