using System.IO;

namespace SolteRia
{
    partial class frmSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkPrintScriptExecTime = new System.Windows.Forms.CheckBox();
            this.chkAutocomplete = new System.Windows.Forms.CheckBox();
            this.chkPrintScriptInfo = new System.Windows.Forms.CheckBox();
            this.chkShowRecentCommands = new System.Windows.Forms.CheckBox();
            this.chkSpecialChars = new System.Windows.Forms.CheckBox();
            this.chkPrintCommandTs = new System.Windows.Forms.CheckBox();
            this.chkConnectionStatus = new System.Windows.Forms.CheckBox();
            this.chkEchoTx = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.optSession_Start = new System.Windows.Forms.RadioButton();
            this.optSession_Connect = new System.Windows.Forms.RadioButton();
            this.optSession_Global = new System.Windows.Forms.RadioButton();
            this.optSession_Device = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkLogRx = new System.Windows.Forms.CheckBox();
            this.chkLogTx = new System.Windows.Forms.CheckBox();
            this.btnLogging_SelectFile = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtloggingPath = new System.Windows.Forms.TextBox();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.optExecScript_Open = new System.Windows.Forms.RadioButton();
            this.optExecScript_Run = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkPrintScriptExecTime);
            this.groupBox1.Controls.Add(this.chkAutocomplete);
            this.groupBox1.Controls.Add(this.chkPrintScriptInfo);
            this.groupBox1.Controls.Add(this.chkShowRecentCommands);
            this.groupBox1.Controls.Add(this.chkSpecialChars);
            this.groupBox1.Controls.Add(this.chkPrintCommandTs);
            this.groupBox1.Controls.Add(this.chkConnectionStatus);
            this.groupBox1.Controls.Add(this.chkEchoTx);
            this.groupBox1.Location = new System.Drawing.Point(329, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(275, 215);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Commands window";
            // 
            // chkPrintScriptExecTime
            // 
            this.chkPrintScriptExecTime.AutoSize = true;
            this.chkPrintScriptExecTime.Location = new System.Drawing.Point(15, 189);
            this.chkPrintScriptExecTime.Name = "chkPrintScriptExecTime";
            this.chkPrintScriptExecTime.Size = new System.Drawing.Size(189, 17);
            this.chkPrintScriptExecTime.TabIndex = 7;
            this.chkPrintScriptExecTime.Text = "Print script\'s execution time on end";
            this.chkPrintScriptExecTime.UseVisualStyleBackColor = true;
            // 
            // chkAutocomplete
            // 
            this.chkAutocomplete.AutoSize = true;
            this.chkAutocomplete.Location = new System.Drawing.Point(15, 143);
            this.chkAutocomplete.Name = "chkAutocomplete";
            this.chkAutocomplete.Size = new System.Drawing.Size(186, 17);
            this.chkAutocomplete.TabIndex = 6;
            this.chkAutocomplete.Text = "Enable command auto-completion";
            this.chkAutocomplete.UseVisualStyleBackColor = true;
            // 
            // chkPrintScriptInfo
            // 
            this.chkPrintScriptInfo.AutoSize = true;
            this.chkPrintScriptInfo.Location = new System.Drawing.Point(15, 166);
            this.chkPrintScriptInfo.Name = "chkPrintScriptInfo";
            this.chkPrintScriptInfo.Size = new System.Drawing.Size(196, 17);
            this.chkPrintScriptInfo.TabIndex = 5;
            this.chkPrintScriptInfo.Text = "Print script\'s info when it is executed";
            this.chkPrintScriptInfo.UseVisualStyleBackColor = true;
            // 
            // chkShowRecentCommands
            // 
            this.chkShowRecentCommands.AutoSize = true;
            this.chkShowRecentCommands.Location = new System.Drawing.Point(15, 120);
            this.chkShowRecentCommands.Name = "chkShowRecentCommands";
            this.chkShowRecentCommands.Size = new System.Drawing.Size(172, 17);
            this.chkShowRecentCommands.TabIndex = 4;
            this.chkShowRecentCommands.Text = "Show list of Recent commands";
            this.chkShowRecentCommands.UseVisualStyleBackColor = true;
            // 
            // chkSpecialChars
            // 
            this.chkSpecialChars.AutoSize = true;
            this.chkSpecialChars.Location = new System.Drawing.Point(15, 97);
            this.chkSpecialChars.Name = "chkSpecialChars";
            this.chkSpecialChars.Size = new System.Drawing.Size(170, 17);
            this.chkSpecialChars.TabIndex = 3;
            this.chkSpecialChars.Text = "Show non printable characters";
            this.chkSpecialChars.UseVisualStyleBackColor = true;
            // 
            // chkPrintCommandTs
            // 
            this.chkPrintCommandTs.AutoSize = true;
            this.chkPrintCommandTs.Location = new System.Drawing.Point(15, 74);
            this.chkPrintCommandTs.Name = "chkPrintCommandTs";
            this.chkPrintCommandTs.Size = new System.Drawing.Size(166, 17);
            this.chkPrintCommandTs.TabIndex = 2;
            this.chkPrintCommandTs.Text = "Print time-stamp of commands";
            this.chkPrintCommandTs.UseVisualStyleBackColor = true;
            // 
            // chkConnectionStatus
            // 
            this.chkConnectionStatus.AutoSize = true;
            this.chkConnectionStatus.Location = new System.Drawing.Point(15, 50);
            this.chkConnectionStatus.Name = "chkConnectionStatus";
            this.chkConnectionStatus.Size = new System.Drawing.Size(134, 17);
            this.chkConnectionStatus.TabIndex = 1;
            this.chkConnectionStatus.Text = "Print connection status";
            this.chkConnectionStatus.UseVisualStyleBackColor = true;
            // 
            // chkEchoTx
            // 
            this.chkEchoTx.AutoSize = true;
            this.chkEchoTx.Location = new System.Drawing.Point(15, 27);
            this.chkEchoTx.Name = "chkEchoTx";
            this.chkEchoTx.Size = new System.Drawing.Size(159, 17);
            this.chkEchoTx.TabIndex = 0;
            this.chkEchoTx.Text = "Echo commands transmitted";
            this.chkEchoTx.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.optSession_Start);
            this.groupBox2.Controls.Add(this.optSession_Connect);
            this.groupBox2.Controls.Add(this.optSession_Global);
            this.groupBox2.Controls.Add(this.optSession_Device);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(307, 133);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Session";
            // 
            // optSession_Start
            // 
            this.optSession_Start.AutoSize = true;
            this.optSession_Start.Location = new System.Drawing.Point(16, 96);
            this.optSession_Start.Name = "optSession_Start";
            this.optSession_Start.Size = new System.Drawing.Size(233, 17);
            this.optSession_Start.TabIndex = 5;
            this.optSession_Start.TabStop = true;
            this.optSession_Start.Text = "Start a new session when the program starts";
            this.optSession_Start.UseVisualStyleBackColor = true;
            // 
            // optSession_Connect
            // 
            this.optSession_Connect.AutoSize = true;
            this.optSession_Connect.Location = new System.Drawing.Point(16, 73);
            this.optSession_Connect.Name = "optSession_Connect";
            this.optSession_Connect.Size = new System.Drawing.Size(174, 17);
            this.optSession_Connect.TabIndex = 4;
            this.optSession_Connect.TabStop = true;
            this.optSession_Connect.Text = "Start a new session on connect";
            this.optSession_Connect.UseVisualStyleBackColor = true;
            // 
            // optSession_Global
            // 
            this.optSession_Global.AutoSize = true;
            this.optSession_Global.Location = new System.Drawing.Point(15, 50);
            this.optSession_Global.Name = "optSession_Global";
            this.optSession_Global.Size = new System.Drawing.Size(196, 17);
            this.optSession_Global.TabIndex = 3;
            this.optSession_Global.TabStop = true;
            this.optSession_Global.Text = "Use same session for all the devices";
            this.optSession_Global.UseVisualStyleBackColor = true;
            // 
            // optSession_Device
            // 
            this.optSession_Device.AutoSize = true;
            this.optSession_Device.Location = new System.Drawing.Point(15, 27);
            this.optSession_Device.Name = "optSession_Device";
            this.optSession_Device.Size = new System.Drawing.Size(185, 17);
            this.optSession_Device.TabIndex = 2;
            this.optSession_Device.TabStop = true;
            this.optSession_Device.Text = "Use a different session per device";
            this.optSession_Device.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkLogRx);
            this.groupBox3.Controls.Add(this.chkLogTx);
            this.groupBox3.Controls.Add(this.btnLogging_SelectFile);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.txtloggingPath);
            this.groupBox3.Controls.Add(this.chkLogging);
            this.groupBox3.Location = new System.Drawing.Point(12, 151);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(307, 164);
            this.groupBox3.TabIndex = 54;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Logging";
            // 
            // chkLogRx
            // 
            this.chkLogRx.AutoSize = true;
            this.chkLogRx.Location = new System.Drawing.Point(31, 120);
            this.chkLogRx.Name = "chkLogRx";
            this.chkLogRx.Size = new System.Drawing.Size(142, 17);
            this.chkLogRx.TabIndex = 64;
            this.chkLogRx.Text = "Log commands received";
            this.chkLogRx.UseVisualStyleBackColor = true;
            // 
            // chkLogTx
            // 
            this.chkLogTx.AutoSize = true;
            this.chkLogTx.Location = new System.Drawing.Point(31, 97);
            this.chkLogTx.Name = "chkLogTx";
            this.chkLogTx.Size = new System.Drawing.Size(152, 17);
            this.chkLogTx.TabIndex = 63;
            this.chkLogTx.Text = "Log commands transmitted";
            this.chkLogTx.UseVisualStyleBackColor = true;
            // 
            // btnLogging_SelectFile
            // 
            this.btnLogging_SelectFile.Location = new System.Drawing.Point(255, 71);
            this.btnLogging_SelectFile.Name = "btnLogging_SelectFile";
            this.btnLogging_SelectFile.Size = new System.Drawing.Size(25, 20);
            this.btnLogging_SelectFile.TabIndex = 62;
            this.btnLogging_SelectFile.Text = "...";
            this.btnLogging_SelectFile.UseVisualStyleBackColor = true;
            this.btnLogging_SelectFile.Click += new System.EventHandler(this.btnLogging_SelectFile_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 13);
            this.label2.TabIndex = 61;
            this.label2.Text = "Destination File path:";
            // 
            // txtloggingPath
            // 
            this.txtloggingPath.BackColor = System.Drawing.SystemColors.Window;
            this.txtloggingPath.Location = new System.Drawing.Point(31, 71);
            this.txtloggingPath.Name = "txtloggingPath";
            this.txtloggingPath.Size = new System.Drawing.Size(218, 20);
            this.txtloggingPath.TabIndex = 60;
            // 
            // chkLogging
            // 
            this.chkLogging.AutoSize = true;
            this.chkLogging.Location = new System.Drawing.Point(15, 31);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.Size = new System.Drawing.Size(124, 17);
            this.chkLogging.TabIndex = 59;
            this.chkLogging.Text = "Enable data Logging";
            this.chkLogging.UseVisualStyleBackColor = true;
            this.chkLogging.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Image = global::SolteRia.Properties.Resources.ico_cancel;
            this.btnClose.Location = new System.Drawing.Point(522, 325);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(82, 26);
            this.btnClose.TabIndex = 53;
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Image = global::SolteRia.Properties.Resources.ico_ok;
            this.btnOK.Location = new System.Drawing.Point(434, 325);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(82, 26);
            this.btnOK.TabIndex = 52;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.optExecScript_Open);
            this.groupBox4.Controls.Add(this.optExecScript_Run);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Location = new System.Drawing.Point(329, 233);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(275, 82);
            this.groupBox4.TabIndex = 55;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "General";
            // 
            // optExecScript_Open
            // 
            this.optExecScript_Open.AutoSize = true;
            this.optExecScript_Open.Location = new System.Drawing.Point(32, 57);
            this.optExecScript_Open.Name = "optExecScript_Open";
            this.optExecScript_Open.Size = new System.Drawing.Size(80, 17);
            this.optExecScript_Open.TabIndex = 64;
            this.optExecScript_Open.TabStop = true;
            this.optExecScript_Open.Text = "Open editor";
            this.optExecScript_Open.UseVisualStyleBackColor = true;
            // 
            // optExecScript_Run
            // 
            this.optExecScript_Run.AutoSize = true;
            this.optExecScript_Run.Location = new System.Drawing.Point(32, 34);
            this.optExecScript_Run.Name = "optExecScript_Run";
            this.optExecScript_Run.Size = new System.Drawing.Size(91, 17);
            this.optExecScript_Run.TabIndex = 63;
            this.optExecScript_Run.TabStop = true;
            this.optExecScript_Run.Text = "Run the script";
            this.optExecScript_Run.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 13);
            this.label1.TabIndex = 62;
            this.label1.Text = "When a script file is opened externally...";
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 362);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmSettings_KeyUp);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkEchoTx;
        private System.Windows.Forms.CheckBox chkSpecialChars;
        private System.Windows.Forms.CheckBox chkPrintCommandTs;
        private System.Windows.Forms.CheckBox chkConnectionStatus;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton optSession_Global;
        private System.Windows.Forms.RadioButton optSession_Device;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton optSession_Start;
        private System.Windows.Forms.RadioButton optSession_Connect;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkLogRx;
        private System.Windows.Forms.CheckBox chkLogTx;
        private System.Windows.Forms.Button btnLogging_SelectFile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtloggingPath;
        private System.Windows.Forms.CheckBox chkLogging;
        private System.Windows.Forms.CheckBox chkShowRecentCommands;
        private System.Windows.Forms.CheckBox chkPrintScriptInfo;
        private System.Windows.Forms.CheckBox chkAutocomplete;
        private System.Windows.Forms.CheckBox chkPrintScriptExecTime;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton optExecScript_Open;
        private System.Windows.Forms.RadioButton optExecScript_Run;
        private System.Windows.Forms.Label label1;
    }
}
