namespace SolteRia
{
    partial class frmScriptEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmScriptEditor));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnMenu_NewMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnMenu_New = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_FCS = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_FCS_Intro = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_FCS_C = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python_Intro = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python_C = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python_Clog = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python_CIE = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_New_Python_ExtSerial = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_Open = new System.Windows.Forms.ToolStripSplitButton();
            this.btnMenu_Close = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMenu_Save = new System.Windows.Forms.ToolStripButton();
            this.btnMenu_SaveAs = new System.Windows.Forms.ToolStripButton();
            this.btnMenu_SaveEncrypted = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMenu_Run = new System.Windows.Forms.ToolStripButton();
            this.btnMenu_Stop = new System.Windows.Forms.ToolStripButton();
            this.btnMenu_RunOnEnterKey = new System.Windows.Forms.ToolStripButton();
            this.lblRunning = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMenu_Help = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnMenu_Help_FCS = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_Help_Python = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMenu_Help_Examples = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_Help_Examples_Altelix = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_Help_Examples_Python = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMenu_Help_CHM = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMenu_Help_EPUB = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus_Info = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatus_Time = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatus_Line = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatus_Char = new System.Windows.Forms.ToolStripStatusLabel();
            this.mnuTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuTab_Close = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTab_Run = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTab_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTab_Encrypted = new System.Windows.Forms.ToolStripMenuItem();
            this.tabEditors = new System.Windows.Forms.TabControl();
            this.lblInfo = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.mnuTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_NewMenu,
            this.btnMenu_Open,
            this.btnMenu_Close,
            this.toolStripSeparator3,
            this.btnMenu_Save,
            this.btnMenu_SaveAs,
            this.btnMenu_SaveEncrypted,
            this.toolStripSeparator1,
            this.btnMenu_Run,
            this.btnMenu_Stop,
            this.btnMenu_RunOnEnterKey,
            this.lblRunning,
            this.toolStripSeparator4,
            this.btnMenu_Help});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(638, 31);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnMenu_NewMenu
            // 
            this.btnMenu_NewMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_NewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_New,
            this.btnMenu_New_FCS,
            this.btnMenu_New_Python});
            this.btnMenu_NewMenu.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_NewMenu.Image")));
            this.btnMenu_NewMenu.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_NewMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_NewMenu.Name = "btnMenu_NewMenu";
            this.btnMenu_NewMenu.Size = new System.Drawing.Size(37, 28);
            this.btnMenu_NewMenu.Text = "New";
            // 
            // btnMenu_New
            // 
            this.btnMenu_New.Name = "btnMenu_New";
            this.btnMenu_New.Size = new System.Drawing.Size(205, 22);
            this.btnMenu_New.Text = "New...";
            this.btnMenu_New.Click += new System.EventHandler(this.btnMenu_New_Click);
            // 
            // btnMenu_New_FCS
            // 
            this.btnMenu_New_FCS.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_New_FCS_Intro,
            this.btnMenu_New_FCS_C});
            this.btnMenu_New_FCS.Name = "btnMenu_New_FCS";
            this.btnMenu_New_FCS.Size = new System.Drawing.Size(205, 22);
            this.btnMenu_New_FCS.Text = "Altelix Scripting examples";
            // 
            // btnMenu_New_FCS_Intro
            // 
            this.btnMenu_New_FCS_Intro.Name = "btnMenu_New_FCS_Intro";
            this.btnMenu_New_FCS_Intro.Size = new System.Drawing.Size(155, 22);
            this.btnMenu_New_FCS_Intro.Text = "Introduction";
            this.btnMenu_New_FCS_Intro.Click += new System.EventHandler(this.btnMenu_New_FCS_Intro_Click);
            // 
            // btnMenu_New_FCS_C
            // 
            this.btnMenu_New_FCS_C.Name = "btnMenu_New_FCS_C";
            this.btnMenu_New_FCS_C.Size = new System.Drawing.Size(155, 22);
            this.btnMenu_New_FCS_C.Text = "Capture && read";
            this.btnMenu_New_FCS_C.Click += new System.EventHandler(this.btnMenu_New_FCS_C_Click);
            // 
            // btnMenu_New_Python
            // 
            this.btnMenu_New_Python.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_New_Python_Intro,
            this.btnMenu_New_Python_C,
            this.btnMenu_New_Python_Clog,
            this.btnMenu_New_Python_CIE,
            this.btnMenu_New_Python_ExtSerial});
            this.btnMenu_New_Python.Name = "btnMenu_New_Python";
            this.btnMenu_New_Python.Size = new System.Drawing.Size(205, 22);
            this.btnMenu_New_Python.Text = "Python examples";
            // 
            // btnMenu_New_Python_Intro
            // 
            this.btnMenu_New_Python_Intro.Name = "btnMenu_New_Python_Intro";
            this.btnMenu_New_Python_Intro.Size = new System.Drawing.Size(225, 22);
            this.btnMenu_New_Python_Intro.Text = "Introduction";
            this.btnMenu_New_Python_Intro.Click += new System.EventHandler(this.btnMenu_New_Python_Intro_Click);
            // 
            // btnMenu_New_Python_C
            // 
            this.btnMenu_New_Python_C.Name = "btnMenu_New_Python_C";
            this.btnMenu_New_Python_C.Size = new System.Drawing.Size(225, 22);
            this.btnMenu_New_Python_C.Text = "Capture && read";
            this.btnMenu_New_Python_C.Click += new System.EventHandler(this.btnMenu_New_Python_C_Click);
            // 
            // btnMenu_New_Python_Clog
            // 
            this.btnMenu_New_Python_Clog.Name = "btnMenu_New_Python_Clog";
            this.btnMenu_New_Python_Clog.Size = new System.Drawing.Size(225, 22);
            this.btnMenu_New_Python_Clog.Text = "Capture && read with logging";
            this.btnMenu_New_Python_Clog.Click += new System.EventHandler(this.btnMenu_New_Python_Clog_Click);
            // 
            // btnMenu_New_Python_CIE
            // 
            this.btnMenu_New_Python_CIE.Name = "btnMenu_New_Python_CIE";
            this.btnMenu_New_Python_CIE.Size = new System.Drawing.Size(225, 22);
            this.btnMenu_New_Python_CIE.Text = "CIE charts";
            this.btnMenu_New_Python_CIE.Click += new System.EventHandler(this.btnMenu_New_Python_CIE_Click);
            // 
            // btnMenu_New_Python_ExtSerial
            // 
            this.btnMenu_New_Python_ExtSerial.Name = "btnMenu_New_Python_ExtSerial";
            this.btnMenu_New_Python_ExtSerial.Size = new System.Drawing.Size(225, 22);
            this.btnMenu_New_Python_ExtSerial.Text = "3rd party serial port";
            this.btnMenu_New_Python_ExtSerial.Click += new System.EventHandler(this.btnMenu_New_Python_ExtSerial_Click);
            // 
            // btnMenu_Open
            // 
            this.btnMenu_Open.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Open.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Open.Image")));
            this.btnMenu_Open.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_Open.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Open.Name = "btnMenu_Open";
            this.btnMenu_Open.Size = new System.Drawing.Size(38, 28);
            this.btnMenu_Open.Text = "Open";
            this.btnMenu_Open.ButtonClick += new System.EventHandler(this.btnMenu_Open_Click);
            // 
            // btnMenu_Close
            // 
            this.btnMenu_Close.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Close.Enabled = false;
            this.btnMenu_Close.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Close.Image")));
            this.btnMenu_Close.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Close.Name = "btnMenu_Close";
            this.btnMenu_Close.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_Close.Text = "Close current script";
            this.btnMenu_Close.Click += new System.EventHandler(this.btnMenu_Close_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // btnMenu_Save
            // 
            this.btnMenu_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Save.Enabled = false;
            this.btnMenu_Save.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Save.Image")));
            this.btnMenu_Save.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_Save.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Save.Name = "btnMenu_Save";
            this.btnMenu_Save.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_Save.Text = "Save";
            this.btnMenu_Save.Click += new System.EventHandler(this.btnMenu_Save_Click);
            // 
            // btnMenu_SaveAs
            // 
            this.btnMenu_SaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_SaveAs.Enabled = false;
            this.btnMenu_SaveAs.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_SaveAs.Image")));
            this.btnMenu_SaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_SaveAs.Name = "btnMenu_SaveAs";
            this.btnMenu_SaveAs.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_SaveAs.Text = "Save As...";
            this.btnMenu_SaveAs.Click += new System.EventHandler(this.btnMenu_SaveAs_Click);
            // 
            // btnMenu_SaveEncrypted
            // 
            this.btnMenu_SaveEncrypted.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_SaveEncrypted.Enabled = false;
            this.btnMenu_SaveEncrypted.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_SaveEncrypted.Image")));
            this.btnMenu_SaveEncrypted.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_SaveEncrypted.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_SaveEncrypted.Name = "btnMenu_SaveEncrypted";
            this.btnMenu_SaveEncrypted.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_SaveEncrypted.Text = "Save encrypted";
            this.btnMenu_SaveEncrypted.Click += new System.EventHandler(this.btnMenu_SaveEncrypted_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // btnMenu_Run
            // 
            this.btnMenu_Run.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Run.Enabled = false;
            this.btnMenu_Run.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Run.Image")));
            this.btnMenu_Run.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_Run.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Run.Name = "btnMenu_Run";
            this.btnMenu_Run.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_Run.Text = "Run";
            this.btnMenu_Run.Click += new System.EventHandler(this.btnMenu_Run_Click);
            // 
            // btnMenu_Stop
            // 
            this.btnMenu_Stop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Stop.Enabled = false;
            this.btnMenu_Stop.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Stop.Image")));
            this.btnMenu_Stop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnMenu_Stop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Stop.Name = "btnMenu_Stop";
            this.btnMenu_Stop.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_Stop.Text = "Stop";
            this.btnMenu_Stop.Click += new System.EventHandler(this.btnMenu_Stop_Click);
            // 
            // btnMenu_RunOnEnterKey
            // 
            this.btnMenu_RunOnEnterKey.CheckOnClick = true;
            this.btnMenu_RunOnEnterKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_RunOnEnterKey.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_RunOnEnterKey.Image")));
            this.btnMenu_RunOnEnterKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_RunOnEnterKey.Name = "btnMenu_RunOnEnterKey";
            this.btnMenu_RunOnEnterKey.Size = new System.Drawing.Size(28, 28);
            this.btnMenu_RunOnEnterKey.Text = "Run on Enter key";
            this.btnMenu_RunOnEnterKey.Click += new System.EventHandler(this.btnMenu_RunOnEnterKey_Click);
            // 
            // lblRunning
            // 
            this.lblRunning.Name = "lblRunning";
            this.lblRunning.Size = new System.Drawing.Size(69, 28);
            this.lblRunning.Text = "[Running...]";
            this.lblRunning.Visible = false;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // btnMenu_Help
            // 
            this.btnMenu_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_Help_FCS,
            this.btnMenu_Help_Python,
            this.toolStripSeparator2,
            this.btnMenu_Help_Examples,
            this.toolStripMenuItem3,
            this.btnMenu_Help_CHM,
            this.btnMenu_Help_EPUB});
            this.btnMenu_Help.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu_Help.Image")));
            this.btnMenu_Help.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu_Help.Name = "btnMenu_Help";
            this.btnMenu_Help.Size = new System.Drawing.Size(37, 28);
            this.btnMenu_Help.Text = "Help";
            this.btnMenu_Help.DropDownOpening += new System.EventHandler(this.btnMenu_Help_DropDownOpening);
            // 
            // btnMenu_Help_FCS
            // 
            this.btnMenu_Help_FCS.Name = "btnMenu_Help_FCS";
            this.btnMenu_Help_FCS.Size = new System.Drawing.Size(235, 22);
            this.btnMenu_Help_FCS.Text = "Altelix Scripting reference";
            this.btnMenu_Help_FCS.Click += new System.EventHandler(this.btnMenu_Help_FCS_Click);
            // 
            // btnMenu_Help_Python
            // 
            this.btnMenu_Help_Python.Name = "btnMenu_Help_Python";
            this.btnMenu_Help_Python.Size = new System.Drawing.Size(235, 22);
            this.btnMenu_Help_Python.Text = "Python Reference";
            this.btnMenu_Help_Python.Click += new System.EventHandler(this.btnMenu_Help_Python_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(232, 6);
            // 
            // btnMenu_Help_Examples
            // 
            this.btnMenu_Help_Examples.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu_Help_Examples_Altelix,
            this.btnMenu_Help_Examples_Python});
            this.btnMenu_Help_Examples.Name = "btnMenu_Help_Examples";
            this.btnMenu_Help_Examples.Size = new System.Drawing.Size(235, 22);
            this.btnMenu_Help_Examples.Text = "Examples";
            // 
            // btnMenu_Help_Examples_Altelix
            // 
            this.btnMenu_Help_Examples_Altelix.Name = "btnMenu_Help_Examples_Altelix";
            this.btnMenu_Help_Examples_Altelix.Size = new System.Drawing.Size(153, 22);
            this.btnMenu_Help_Examples_Altelix.Text = "Altelix Scripting";
            this.btnMenu_Help_Examples_Altelix.Click += new System.EventHandler(this.btnMenu_Help_Examples_Altelix_Click);
            // 
            // btnMenu_Help_Examples_Python
            // 
            this.btnMenu_Help_Examples_Python.Name = "btnMenu_Help_Examples_Python";
            this.btnMenu_Help_Examples_Python.Size = new System.Drawing.Size(153, 22);
            this.btnMenu_Help_Examples_Python.Text = "Python";
            this.btnMenu_Help_Examples_Python.Click += new System.EventHandler(this.btnMenu_Help_Examples_Python_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(232, 6);
            // 
            // btnMenu_Help_CHM
            // 
            this.btnMenu_Help_CHM.Name = "btnMenu_Help_CHM";
            this.btnMenu_Help_CHM.Size = new System.Drawing.Size(235, 22);
            this.btnMenu_Help_CHM.Text = "General Help (CHM/Windows)";
            this.btnMenu_Help_CHM.Click += new System.EventHandler(this.btnMenu_Help_CHM_Click);
            // 
            // btnMenu_Help_EPUB
            // 
            this.btnMenu_Help_EPUB.Name = "btnMenu_Help_EPUB";
            this.btnMenu_Help_EPUB.Size = new System.Drawing.Size(235, 22);
            this.btnMenu_Help_EPUB.Text = "General Help (EPUB)";
            this.btnMenu_Help_EPUB.Click += new System.EventHandler(this.btnMenu_Help_EPUB_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus_Info,
            this.lblStatus_Time,
            this.lblStatus_Line,
            this.lblStatus_Char});
            this.statusStrip1.Location = new System.Drawing.Point(0, 506);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(638, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblStatus_Info
            // 
            this.lblStatus_Info.Name = "lblStatus_Info";
            this.lblStatus_Info.Size = new System.Drawing.Size(383, 17);
            this.lblStatus_Info.Spring = true;
            this.lblStatus_Info.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStatus_Time
            // 
            this.lblStatus_Time.AutoSize = false;
            this.lblStatus_Time.Name = "lblStatus_Time";
            this.lblStatus_Time.Size = new System.Drawing.Size(80, 17);
            // 
            // lblStatus_Line
            // 
            this.lblStatus_Line.AutoSize = false;
            this.lblStatus_Line.Name = "lblStatus_Line";
            this.lblStatus_Line.Size = new System.Drawing.Size(80, 17);
            // 
            // lblStatus_Char
            // 
            this.lblStatus_Char.AutoSize = false;
            this.lblStatus_Char.Name = "lblStatus_Char";
            this.lblStatus_Char.Size = new System.Drawing.Size(80, 17);
            // 
            // mnuTab
            // 
            this.mnuTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTab_Close,
            this.toolStripMenuItem1,
            this.mnuTab_Run,
            this.toolStripMenuItem2,
            this.mnuTab_Save,
            this.mnuTab_Encrypted});
            this.mnuTab.Name = "mnuTab";
            this.mnuTab.Size = new System.Drawing.Size(155, 104);
            // 
            // mnuTab_Close
            // 
            this.mnuTab_Close.Name = "mnuTab_Close";
            this.mnuTab_Close.Size = new System.Drawing.Size(154, 22);
            this.mnuTab_Close.Text = "Close";
            this.mnuTab_Close.Click += new System.EventHandler(this.mnuTab_Close_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(151, 6);
            // 
            // mnuTab_Run
            // 
            this.mnuTab_Run.Name = "mnuTab_Run";
            this.mnuTab_Run.Size = new System.Drawing.Size(154, 22);
            this.mnuTab_Run.Text = "Run";
            this.mnuTab_Run.Click += new System.EventHandler(this.mnuTab_Run_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(151, 6);
            // 
            // mnuTab_Save
            // 
            this.mnuTab_Save.Name = "mnuTab_Save";
            this.mnuTab_Save.Size = new System.Drawing.Size(154, 22);
            this.mnuTab_Save.Text = "Save";
            this.mnuTab_Save.Click += new System.EventHandler(this.mnuTab_Save_Click);
            // 
            // mnuTab_Encrypted
            // 
            this.mnuTab_Encrypted.Name = "mnuTab_Encrypted";
            this.mnuTab_Encrypted.Size = new System.Drawing.Size(154, 22);
            this.mnuTab_Encrypted.Text = "Save encrypted";
            this.mnuTab_Encrypted.Click += new System.EventHandler(this.mnuTab_Encrypted_Click);
            // 
            // tabEditors
            // 
            this.tabEditors.AllowDrop = true;
            this.tabEditors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabEditors.Location = new System.Drawing.Point(0, 31);
            this.tabEditors.Name = "tabEditors";
            this.tabEditors.SelectedIndex = 0;
            this.tabEditors.Size = new System.Drawing.Size(638, 472);
            this.tabEditors.TabIndex = 0;
            this.tabEditors.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabEditors_DragDrop);
            this.tabEditors.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabEditors_DragEnter);
            this.tabEditors.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tabEditors_KeyDown);
            this.tabEditors.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tabEditors_KeyUp);
            this.tabEditors.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tabEditors_MouseUp);
            // 
            // lblInfo
            // 
            this.lblInfo.BackColor = System.Drawing.Color.White;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.lblInfo.Location = new System.Drawing.Point(372, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(276, 84);
            this.lblInfo.TabIndex = 4;
            this.lblInfo.Text = "Create a new script file or open an existing one from the buttons in the top menu.\r\n\r\n(Drag && drop a script file here to open it)";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmScriptEditor
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(638, 528);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabEditors);
            this.Controls.Add(this.toolStrip1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "frmScriptEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Script Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmScriptEditor_FormClosing);
            this.Load += new System.EventHandler(this.frmScriptEditor_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmScriptEditor_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmScriptEditor_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmScriptEditor_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmScriptEditor_KeyUp);
            this.Resize += new System.EventHandler(this.frmScriptEditor_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.mnuTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnMenu_SaveEncrypted;
        private System.Windows.Forms.ToolStripButton btnMenu_Save;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnMenu_Stop;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus_Info;
        private System.Windows.Forms.ContextMenuStrip mnuTab;
        private System.Windows.Forms.ToolStripMenuItem mnuTab_Close;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuTab_Run;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuTab_Save;
        private System.Windows.Forms.ToolStripMenuItem mnuTab_Encrypted;
        private System.Windows.Forms.TabControl tabEditors;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus_Line;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus_Char;
        private System.Windows.Forms.ToolStripButton btnMenu_SaveAs;
        private System.Windows.Forms.ToolStripLabel lblRunning;
        private System.Windows.Forms.ToolStripButton btnMenu_Run;
        private System.Windows.Forms.ToolStripDropDownButton btnMenu_Help;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_FCS;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_Python;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_CHM;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_EPUB;
        private System.Windows.Forms.ToolStripSplitButton btnMenu_Open;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus_Time;
        private System.Windows.Forms.ToolStripButton btnMenu_Close;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnMenu_RunOnEnterKey;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_Examples;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_Examples_Altelix;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_Help_Examples_Python;
        private System.Windows.Forms.ToolStripDropDownButton btnMenu_NewMenu;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_FCS;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_FCS_Intro;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_FCS_C;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python_Intro;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python_C;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python_Clog;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python_CIE;
        private System.Windows.Forms.ToolStripMenuItem btnMenu_New_Python_ExtSerial;
    }
}
