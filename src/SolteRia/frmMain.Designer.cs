using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.ComponentModel;

namespace SolteRia
{
	partial class frmMain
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.txtCommand = new System.Windows.Forms.TextBox();
			this.txtLog = new System.Windows.Forms.RichTextBox();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.imgRxStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.picAltelixLogo = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.imgTransfer_Rx = new System.Windows.Forms.PictureBox();
			this.imgTransfer_Tx = new System.Windows.Forms.PictureBox();
			this.imgTransfer_Idle = new System.Windows.Forms.PictureBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnReloadPortsList = new System.Windows.Forms.ToolStripButton();
			this.lstPorts = new System.Windows.Forms.ToolStripComboBox();
			this.lstUARTspeed = new System.Windows.Forms.ToolStripComboBox();
			this.selectDC = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnDaisyChainON = new System.Windows.Forms.ToolStripMenuItem();
			this.btnDaisyChainOFF = new System.Windows.Forms.ToolStripMenuItem();
			this.btnConnect = new System.Windows.Forms.ToolStripButton();
			this.btnDisconnect = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.btnSettings = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.btnSave = new System.Windows.Forms.ToolStripButton();
			this.btnPrint = new System.Windows.Forms.ToolStripButton();
			this.btnClearLog = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.btnRunScript = new System.Windows.Forms.ToolStripSplitButton();
			this.btnRunLatestScript = new System.Windows.Forms.ToolStripButton();
			this.btnStopScript = new System.Windows.Forms.ToolStripButton();
			this.btnEditScript = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.btnHelp = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnHelp_CHM = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_EPUB = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_Commands = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnHelp_ManualF = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualI = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualLL = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualLegend = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualIR = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualSPD = new System.Windows.Forms.ToolStripMenuItem();
			this.btnHelp_ManualRGB = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.btnHelp_MakePortable = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.btnQuit = new System.Windows.Forms.ToolStripButton();
			this.bgWorkerScript = new System.ComponentModel.BackgroundWorker();
			this.panelInfo = new System.Windows.Forms.Panel();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnInfoCommands = new System.Windows.Forms.PictureBox();
			this.bgWorkerDetect = new System.ComponentModel.BackgroundWorker();
			this.btnHelp_ManualDisplayAnalyser = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAltelixLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Rx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Tx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Idle)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.panelInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnInfoCommands)).BeginInit();
			this.SuspendLayout();
			// 
			// txtCommand
			// 
			this.txtCommand.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
			this.txtCommand.BackColor = System.Drawing.Color.FromArgb(253, 251, 225);
			this.txtCommand.Enabled = false;
			this.txtCommand.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtCommand.ForeColor = System.Drawing.Color.Gray;
			this.txtCommand.Location = new System.Drawing.Point(26, 416);
			this.txtCommand.MaxLength = 100;
			this.txtCommand.Name = "txtCommand";
			this.txtCommand.Size = new System.Drawing.Size(748, 22);
			this.txtCommand.TabIndex = 2;
			this.txtCommand.Text = "[write a command here]";
			this.txtCommand.Enter += new System.EventHandler(this.txtCommand_Enter);
			this.txtCommand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCommand_KeyDown);
			this.txtCommand.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCommand_KeyPress);
			this.txtCommand.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtCommand_KeyUp);
			this.txtCommand.Leave += new System.EventHandler(this.txtCommand_Leave);
			// 
			// txtLog
			// 
			this.txtLog.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.txtLog.BackColor = System.Drawing.Color.WhiteSmoke;
			this.txtLog.DetectUrls = false;
			this.txtLog.Enabled = false;
			this.txtLog.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtLog.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.txtLog.Location = new System.Drawing.Point(0, 97);
			this.txtLog.Name = "txtLog";
			this.txtLog.ReadOnly = true;
			this.txtLog.Size = new System.Drawing.Size(774, 318);
			this.txtLog.TabIndex = 3;
			this.txtLog.Text = "";
			this.txtLog.CursorChanged += new System.EventHandler(this.txtLog_CursorChanged);
			this.txtLog.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLog_KeyPress);
			this.txtLog.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLog_KeyUp);
			this.txtLog.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txtLog_MouseUp);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.imgRxStatus});
			this.statusStrip1.Location = new System.Drawing.Point(0, 439);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(774, 22);
			this.statusStrip1.TabIndex = 9;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// lblStatus
			// 
			this.lblStatus.BorderStyle = Border3DStyle.SunkenOuter;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(743, 17);
			this.lblStatus.Spring = true;
			this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// imgRxStatus
			// 
			this.imgRxStatus.BorderStyle = Border3DStyle.RaisedOuter;
			this.imgRxStatus.Image = ((System.Drawing.Image)(resources.GetObject("imgRxStatus.Image")));
			this.imgRxStatus.Name = "imgRxStatus";
			this.imgRxStatus.Size = new System.Drawing.Size(16, 17);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.White;
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label1.Dock = DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(774, 60);
			this.label1.TabIndex = 13;
			// 
			// picAltelixLogo
			// 
			this.picAltelixLogo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.picAltelixLogo.BackColor = System.Drawing.Color.Transparent;
			this.picAltelixLogo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picAltelixLogo.Image = ((System.Drawing.Image)(resources.GetObject("picAltelixLogo.Image")));
			this.picAltelixLogo.Location = new System.Drawing.Point(573, 3);
			this.picAltelixLogo.Name = "picAltelixLogo";
			this.picAltelixLogo.Size = new System.Drawing.Size(200, 53);
			this.picAltelixLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picAltelixLogo.TabIndex = 15;
			this.picAltelixLogo.TabStop = false;
			this.picAltelixLogo.Click += new System.EventHandler(this.picAltelixLogo_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(5, 9);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(294, 46);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// imgTransfer_Rx
			// 
			this.imgTransfer_Rx.Image = ((System.Drawing.Image)(resources.GetObject("imgTransfer_Rx.Image")));
			this.imgTransfer_Rx.Location = new System.Drawing.Point(644, 319);
			this.imgTransfer_Rx.Name = "imgTransfer_Rx";
			this.imgTransfer_Rx.Size = new System.Drawing.Size(20, 19);
			this.imgTransfer_Rx.TabIndex = 12;
			this.imgTransfer_Rx.TabStop = false;
			this.imgTransfer_Rx.Visible = false;
			// 
			// imgTransfer_Tx
			// 
			this.imgTransfer_Tx.Image = ((System.Drawing.Image)(resources.GetObject("imgTransfer_Tx.Image")));
			this.imgTransfer_Tx.Location = new System.Drawing.Point(618, 319);
			this.imgTransfer_Tx.Name = "imgTransfer_Tx";
			this.imgTransfer_Tx.Size = new System.Drawing.Size(20, 19);
			this.imgTransfer_Tx.TabIndex = 11;
			this.imgTransfer_Tx.TabStop = false;
			this.imgTransfer_Tx.Visible = false;
			// 
			// imgTransfer_Idle
			// 
			this.imgTransfer_Idle.Image = ((System.Drawing.Image)(resources.GetObject("imgTransfer_Idle.Image")));
			this.imgTransfer_Idle.Location = new System.Drawing.Point(592, 319);
			this.imgTransfer_Idle.Name = "imgTransfer_Idle";
			this.imgTransfer_Idle.Size = new System.Drawing.Size(20, 19);
			this.imgTransfer_Idle.TabIndex = 10;
			this.imgTransfer_Idle.TabStop = false;
			this.imgTransfer_Idle.Visible = false;
			// 
			// toolStrip1
			// 
			this.toolStrip1.AutoSize = false;
			this.toolStrip1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolStrip1.BackgroundImage")));
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnReloadPortsList,
            this.lstPorts,
            this.lstUARTspeed,
            this.selectDC,
            this.btnConnect,
            this.btnDisconnect,
            this.toolStripSeparator5,
            this.btnSettings,
            this.toolStripSeparator6,
            this.btnSave,
            this.btnPrint,
            this.btnClearLog,
            this.toolStripSeparator3,
            this.btnRunScript,
            this.btnRunLatestScript,
            this.btnStopScript,
            this.btnEditScript,
            this.toolStripSeparator4,
            this.btnHelp,
			this.toolStripSeparator2,
            this.btnQuit});
			this.toolStrip1.Location = new System.Drawing.Point(0, 60);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(774, 37);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnReloadPortsList
			// 
			this.btnReloadPortsList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnReloadPortsList.Image = ((System.Drawing.Image)(resources.GetObject("btnReloadPortsList.Image")));
			this.btnReloadPortsList.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnReloadPortsList.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnReloadPortsList.Name = "btnReloadPortsList";
			this.btnReloadPortsList.Size = new System.Drawing.Size(23, 34);
			this.btnReloadPortsList.Text = "Detect ports";
			this.btnReloadPortsList.Click += new System.EventHandler(this.btnReloadPortsList_Click);
			// 
			// lstPorts
			// 
			this.lstPorts.AutoSize = false;
			this.lstPorts.DropDownStyle = ComboBoxStyle.DropDownList;
			this.lstPorts.DropDownWidth = 200;
			this.lstPorts.Enabled = false;
			this.lstPorts.FlatStyle = FlatStyle.Standard;
			this.lstPorts.Name = "lstPorts";
			this.lstPorts.Size = new System.Drawing.Size(75, 23);
			this.lstPorts.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstPorts_KeyPress);
			// 
			// lstUARTspeed
			// 
			this.lstUARTspeed.BackColor = System.Drawing.SystemColors.Control;
			this.lstUARTspeed.DropDownStyle = ComboBoxStyle.DropDownList;
			this.lstUARTspeed.Enabled = false;
			this.lstUARTspeed.FlatStyle = FlatStyle.Standard;
			this.lstUARTspeed.Name = "lstUARTspeed";
			this.lstUARTspeed.Size = new System.Drawing.Size(111, 37);
			// 
			// selectDC
			// 
			this.selectDC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.selectDC.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDaisyChainON,
            this.btnDaisyChainOFF});
			this.selectDC.Enabled = false;
			this.selectDC.Image = ((System.Drawing.Image)(resources.GetObject("selectDC.Image")));
			this.selectDC.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.selectDC.Name = "selectDC";
			this.selectDC.Size = new System.Drawing.Size(37, 34);
			this.selectDC.Tag = "Off";
			this.selectDC.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.selectDC.ToolTipText = "DaisyChain Mode";
			// 
			// btnDaisyChainON
			// 
			this.btnDaisyChainON.Image = ((System.Drawing.Image)(resources.GetObject("btnDaisyChainON.Image")));
			this.btnDaisyChainON.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnDaisyChainON.Name = "btnDaisyChainON";
			this.btnDaisyChainON.Size = new System.Drawing.Size(161, 30);
			this.btnDaisyChainON.Text = "DaisyChain On";
			this.btnDaisyChainON.Click += new System.EventHandler(this.btnDaisyChainON_Click);
			// 
			// btnDaisyChainOFF
			// 
			this.btnDaisyChainOFF.Image = ((System.Drawing.Image)(resources.GetObject("btnDaisyChainOFF.Image")));
			this.btnDaisyChainOFF.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnDaisyChainOFF.Name = "btnDaisyChainOFF";
			this.btnDaisyChainOFF.Size = new System.Drawing.Size(161, 30);
			this.btnDaisyChainOFF.Text = "DaisyChain Off";
			this.btnDaisyChainOFF.Click += new System.EventHandler(this.btnDaisyChainOFF_Click);
			// 
			// btnConnect
			// 
			this.btnConnect.AutoSize = false;
			this.btnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
			this.btnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(70, 34);
			this.btnConnect.Text = "Connect";
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// btnDisconnect
			// 
			this.btnDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("btnDisconnect.Image")));
			this.btnDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDisconnect.Name = "btnDisconnect";
			this.btnDisconnect.Size = new System.Drawing.Size(70, 34);
			this.btnDisconnect.Text = "Disconnect";
			this.btnDisconnect.Visible = false;
			this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 37);
			// 
			// btnSettings
			// 
			this.btnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSettings.Enabled = false;
			this.btnSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnSettings.Image")));
			this.btnSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSettings.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(28, 34);
			this.btnSettings.Text = "Settings";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 37);
			// 
			// btnSave
			// 
			this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSave.Enabled = false;
			this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
			this.btnSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(28, 34);
			this.btnSave.Text = "Save Log (Ctrl + S)";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrint.Enabled = false;
			this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(28, 34);
			this.btnPrint.Text = "Print Log";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnClearLog
			// 
			this.btnClearLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnClearLog.Enabled = false;
			this.btnClearLog.Image = ((System.Drawing.Image)(resources.GetObject("btnClearLog.Image")));
			this.btnClearLog.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnClearLog.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClearLog.Name = "btnClearLog";
			this.btnClearLog.Size = new System.Drawing.Size(28, 34);
			this.btnClearLog.Text = "Clear Log";
			this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 37);
			// 
			// btnRunScript
			// 
			this.btnRunScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRunScript.Enabled = false;
			this.btnRunScript.Image = ((System.Drawing.Image)(resources.GetObject("btnRunScript.Image")));
			this.btnRunScript.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnRunScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRunScript.Name = "btnRunScript";
			this.btnRunScript.Size = new System.Drawing.Size(40, 34);
			this.btnRunScript.Text = "Run Script (Ctrl + R)";
			this.btnRunScript.ButtonClick += new System.EventHandler(this.btnRunScript_Click);
			this.btnRunScript.DropDownOpening += new EventHandler(this.btnRunScript_DropDownOpening);
			// 
			// btnRunLatestScript
			// 
			this.btnRunLatestScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRunLatestScript.Image = ((System.Drawing.Image)(resources.GetObject("btnRunLatestScript.Image")));
			this.btnRunLatestScript.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnRunLatestScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRunLatestScript.Name = "btnRunLatestScript";
			this.btnRunLatestScript.Size = new System.Drawing.Size(28, 34);
			this.btnRunLatestScript.Text = "Run latest script (F5)";
			this.btnRunLatestScript.ToolTipText = "Run latest script";
			this.btnRunLatestScript.Visible = false;
			this.btnRunLatestScript.Click += new System.EventHandler(this.btnRunLatestScript_Click);
			// 
			// btnStopScript
			// 
			this.btnStopScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnStopScript.Image = ((System.Drawing.Image)(resources.GetObject("btnStopScript.Image")));
			this.btnStopScript.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnStopScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnStopScript.Name = "btnStopScript";
			this.btnStopScript.Size = new System.Drawing.Size(28, 34);
			this.btnStopScript.Text = "Stop script";
			this.btnStopScript.Visible = false;
			this.btnStopScript.Click += new System.EventHandler(this.btnStopScript_Click);
			// 
			// btnEditScript
			// 
			this.btnEditScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnEditScript.Enabled = false;
			this.btnEditScript.Image = ((System.Drawing.Image)(resources.GetObject("btnEditScript.Image")));
			this.btnEditScript.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnEditScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnEditScript.Name = "btnEditScript";
			this.btnEditScript.Size = new System.Drawing.Size(28, 34);
			this.btnEditScript.Text = "Script Editor (Ctrl + E)";
			this.btnEditScript.Click += new System.EventHandler(this.btnEditScript_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 37);
			// 
			// btnHelp
			// 
			this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnHelp_CHM,
            this.btnHelp_EPUB,
            this.btnHelp_Commands,
            this.toolStripSeparator1,
			this.btnHelp_ManualF,
            this.btnHelp_ManualI,
            this.btnHelp_ManualLL,
			this.btnHelp_ManualLegend,
			this.btnHelp_ManualIR,
            this.btnHelp_ManualDisplayAnalyser,
            this.btnHelp_ManualSPD,
			this.btnHelp_ManualRGB,
			this.toolStripSeparator7,
			this.btnHelp_MakePortable});
			this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
			this.btnHelp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(37, 34);
			this.btnHelp.Text = "Help (F1)";
			// 
			// btnHelp_CHM
			// 
			this.btnHelp_CHM.Name = "btnHelp_CHM";
			this.btnHelp_CHM.ShortcutKeys = Keys.F1;
			this.btnHelp_CHM.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_CHM.Text = "Help (CHM/Windows)";
			this.btnHelp_CHM.Click += new EventHandler(this.btnHelp_CHM_Click);
			// 
			// btnHelp_EPUB
			// 
			this.btnHelp_EPUB.Name = "btnHelp_EPUB";
			this.btnHelp_EPUB.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_EPUB.Text = "Help (EPUB)";
			this.btnHelp_EPUB.Click += new EventHandler(this.btnHelp_EPUB_Click);
			// 
			// btnHelp_Commands
			// 
			this.btnHelp_Commands.Enabled = false;
			this.btnHelp_Commands.Name = "btnHelp_Commands";
			this.btnHelp_Commands.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_Commands.Text = "Command list";
			this.btnHelp_Commands.Click += new EventHandler(this.btnHelp_Commands_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(265, 6);
			// 
			// btnHelp_ManualF
			// 
			this.btnHelp_ManualF.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualF.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualF.Name = "btnHelp_ManualF";
			this.btnHelp_ManualF.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualF.Text = "Manual for Functional Analyser";
			this.btnHelp_ManualF.Click += new EventHandler(this.btnHelp_ManualF_Click);
			// 
			// btnHelp_ManualI
			// 
			this.btnHelp_ManualI.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualI.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualI.Name = "btnHelp_ManualI";
			this.btnHelp_ManualI.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualI.Text = "Manual for ICT Analyser";
			this.btnHelp_ManualI.Click += new EventHandler(this.btnHelp_ManualI_Click);
			// 
			// btnHelp_ManualLL
			// 
			this.btnHelp_ManualLL.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualLL.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualLL.Name = "btnHelp_ManualLL";
			this.btnHelp_ManualLL.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualLL.Text = "Manual for Low-Light Analyser";
			this.btnHelp_ManualLL.Click += new EventHandler(this.btnHelp_ManualLL_Click);
			// 
			// btnHelp_ManualLegend
			// 
			this.btnHelp_ManualLegend.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualLegend.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualLegend.Name = "btnHelp_ManualLegend";
			this.btnHelp_ManualLegend.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualLegend.Text = "Manual for Legend";
			this.btnHelp_ManualLegend.Click += new EventHandler(this.btnHelp_ManualLegend_Click);
			// 
			// btnHelp_ManualIR
			// 
			this.btnHelp_ManualIR.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualIR.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualIR.Name = "btnHelp_ManualIR";
			this.btnHelp_ManualIR.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualIR.Text = "Manual for IR Analyser";
			this.btnHelp_ManualIR.Click += new EventHandler(this.btnHelp_ManualIR_Click);
			// 
			// btnHelp_ManualSPD
			// 
			this.btnHelp_ManualSPD.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualSPD.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualSPD.Name = "btnHelp_ManualSPD";
			this.btnHelp_ManualSPD.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualSPD.Text = "Manual for Spectrometer";
			this.btnHelp_ManualSPD.Click += new EventHandler(this.btnHelp_ManualSPD_Click);
			// 
			// btnHelp_ManualRGB
			// 
			this.btnHelp_ManualRGB.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualRGB.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualRGB.Name = "btnHelp_ManualRGB";
			this.btnHelp_ManualRGB.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualRGB.Text = "Manual for RGB Analyser";
			this.btnHelp_ManualRGB.Click += new EventHandler(this.btnHelp_ManualRGB_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(265, 6);
			// 
			// btnHelp_MakePortable
			// 
			this.btnHelp_MakePortable.Name = "btnHelp_MakePortable";
			this.btnHelp_MakePortable.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_MakePortable.Text = "Make this Application Portable (USB)";
			this.btnHelp_MakePortable.Click += new EventHandler(this.btnHelp_MakePortable_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 37);
			// 
			// btnQuit
			// 
			this.btnQuit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnQuit.Image = ((System.Drawing.Image)(resources.GetObject("btnQuit.Image")));
			this.btnQuit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnQuit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnQuit.Name = "btnQuit";
			this.btnQuit.Size = new System.Drawing.Size(28, 34);
			this.btnQuit.Text = "Exit Program";
			this.btnQuit.ToolTipText = "Exit Program";
			this.btnQuit.Click += new EventHandler(this.btnQuit_Click);
			// 
			// panelInfo
			// 
			this.panelInfo.Controls.Add(this.lblInfo);
			this.panelInfo.Location = new System.Drawing.Point(225, 173);
			this.panelInfo.Name = "panelInfo";
			this.panelInfo.Size = new System.Drawing.Size(342, 115);
			this.panelInfo.TabIndex = 45;
			this.panelInfo.Visible = false;
			// 
			// lblInfo
			// 
			this.lblInfo.BackColor = Color.Transparent;
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInfo.ForeColor = System.Drawing.Color.DimGray;
			this.lblInfo.Location = new System.Drawing.Point(0, 0);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(342, 115);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Loading...";
			this.lblInfo.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// btnInfoCommands
			// 
			this.btnInfoCommands.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btnInfoCommands.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnInfoCommands.Enabled = false;
			this.btnInfoCommands.Image = ((System.Drawing.Image)(resources.GetObject("btnInfoCommands.Image")));
			this.btnInfoCommands.Location = new System.Drawing.Point(2, 416);
			this.btnInfoCommands.Name = "btnInfoCommands";
			this.btnInfoCommands.Size = new System.Drawing.Size(22, 22);
			this.btnInfoCommands.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.btnInfoCommands.TabIndex = 46;
			this.btnInfoCommands.TabStop = false;
			this.btnInfoCommands.Click += new EventHandler(this.btnInfoCommands_Click);
			// 
			// btnHelp_ManualDisplayAnalyser
			// 
			this.btnHelp_ManualDisplayAnalyser.Image = global::SolteRia.Properties.Resources.pdf_icon;
			this.btnHelp_ManualDisplayAnalyser.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnHelp_ManualDisplayAnalyser.Name = "btnHelp_ManualDisplayAnalyser";
			this.btnHelp_ManualDisplayAnalyser.Size = new System.Drawing.Size(268, 22);
			this.btnHelp_ManualDisplayAnalyser.Text = "Manual for DisplayAnalyser";
			this.btnHelp_ManualDisplayAnalyser.Click += new EventHandler(this.btnHelp_ManualDisplayAnalyser_Click);
			// 
			// frmMain
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(774, 461);
			this.Controls.Add(this.btnInfoCommands);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.picAltelixLogo);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.imgTransfer_Rx);
			this.Controls.Add(this.imgTransfer_Tx);
			this.Controls.Add(this.imgTransfer_Idle);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.txtLog);
			this.Controls.Add(this.txtCommand);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(650, 400);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SolteRia";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.FormClosed += new FormClosedEventHandler(this.frmMain_FormClosed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Shown += new System.EventHandler(this.frmMain_Shown);
			this.DragDrop += new DragEventHandler(this.frmMain_DragDrop);
			this.DragEnter += new DragEventHandler(this.frmMain_DragEnter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyUp);
			this.Move += new System.EventHandler(this.frmMain_Move);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAltelixLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Rx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Tx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTransfer_Idle)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panelInfo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.btnInfoCommands)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox txtCommand;
		private System.Windows.Forms.RichTextBox txtLog;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton btnReloadPortsList;
		private System.Windows.Forms.ToolStripComboBox lstPorts;
		private System.Windows.Forms.ToolStripComboBox lstUARTspeed;
		private System.Windows.Forms.ToolStripButton btnQuit;
		private System.Windows.Forms.ToolStripButton btnSave;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.ToolStripStatusLabel imgRxStatus;
		private ToolStripButton btnConnect;
		private ToolStripButton btnDisconnect;
		private ToolStripButton btnPrint;
		private ToolStripButton btnClearLog;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.PictureBox imgTransfer_Idle;
		private System.Windows.Forms.PictureBox imgTransfer_Tx;
		private System.Windows.Forms.PictureBox imgTransfer_Rx;
		private ToolStripDropDownButton selectDC;
		private ToolStripMenuItem btnDaisyChainON;
		private ToolStripMenuItem btnDaisyChainOFF;
		private PictureBox picAltelixLogo;
		private Label label1;
		private PictureBox pictureBox1;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripSplitButton btnRunScript;
		private ToolStripButton btnEditScript;
		private ToolStripDropDownButton btnHelp;
		private ToolStripMenuItem btnHelp_CHM;
		private ToolStripMenuItem btnHelp_EPUB;
		private ToolStripButton btnSettings;
		private ToolStripButton btnRunLatestScript;
		private System.ComponentModel.BackgroundWorker bgWorkerScript;
		private ToolStripButton btnStopScript;
		private Panel panelInfo;
		private Label lblInfo;
		private PictureBox btnInfoCommands;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem btnHelp_MakePortable;
		private ToolStripMenuItem btnHelp_Commands;
		private ToolStripMenuItem btnHelp_ManualF;
		private ToolStripMenuItem btnHelp_ManualI;
		private ToolStripMenuItem btnHelp_ManualLL;
		private ToolStripMenuItem btnHelp_ManualIR;
        private ToolStripMenuItem btnHelp_ManualSPD;
        private ToolStripSeparator toolStripSeparator7;
		private System.ComponentModel.BackgroundWorker bgWorkerDetect;
		private ToolStripMenuItem btnHelp_ManualLegend;
		private ToolStripMenuItem btnHelp_ManualRGB;
		private ToolStripMenuItem btnHelp_ManualDisplayAnalyser;
	}
}
