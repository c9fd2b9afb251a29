/*
 * Hosts a tabbed editor for script files in two languages, FCS (.fcs) and Python (.py), where each
 * tab pairs a syntax-colouring rich text box with its path, saved flag and last-saved text.
 * lstEditors and tabEditors.TabPages grow and shrink together so that index i names the same
 * document in both, and CurrentTabIndex picks the one that toolbar buttons, shortcuts and status
 * labels act on. Opening, saving and closing all funnel through OpenScript, SaveFile and
 * RemoveEditor, while colouring is applied once per editor by SyntaxHighlight from the file
 * extension. Running saves first, then hands the path to the owning frmMain and shows the elapsed
 * time from shared Global timestamps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Linq;

namespace SolteRia
{
    public partial class frmScriptEditor : Form
    {
        /// <summary>
        /// Path stored for a document that has never been saved; it also becomes the tab title.
        /// Callers test for it with Contains or equality, so a real path must never hold this text.
        /// </summary>
        private const string NEW_DOCUMENT_ID = "(new document)";

        /// <summary>
        /// Script language as worked out from a file extension or by scanning code; the misspelt
        /// UNKNWON member is the "could not tell" result and also the default argument meaning
        /// "derive it yourself".
        /// </summary>
        enum eLanguage
        { 
            UNKNWON,
            FCS,
            PYTHON
        }

        /// <summary>
        /// Per-tab state. Being a struct held in a List, reading lstEditors[i] gives a copy, so
        /// every change here is done as copy, edit, then write back into the list; only TextBox is
        /// a shared reference.
        /// </summary>
        private struct sEditor
        {
            /// <summary>
            /// False once the text differs from CodeBackup or after a template/example is loaded;
            /// drives the "*" marker and the save prompts.
            /// </summary>
            public bool fSaved;
            public string FilePath;
            /// <summary>
            /// Text as last loaded or saved; key-up compares the live text against it, so typing a
            /// change and then undoing it clears the unsaved mark.
            /// </summary>
            public string CodeBackup;
            public SyntaxHighlighter.SyntaxRichTextBox TextBox;
        }
        /// <summary>
        /// Kept parallel to tabEditors.TabPages: entries are added and removed at the same index in
        /// both, so each index names the same document in both lists.
        /// </summary>
        private List<sEditor> lstEditors = new List<sEditor>();
        /// <summary>
        /// Index of the active tab in both lists, or -1 when no editor is open; most handlers
        /// return early on -1.
        /// </summary>
        private int CurrentTabIndex = -1;
        /// <summary>
        /// Set from outside through AllowRun; when false the Run button and the Enter-to-run
        /// shortcut stay off whatever the script contents.
        /// </summary>
        private bool fAllowRun = true;
        /// <summary>
        /// Windows Forms timer (it ticks on the UI thread) that refreshes the elapsed-time label
        /// while a script is running.
        /// </summary>
        Timer tmrExecution = new Timer();
        bool fSelectedIndexChangedEventAdded;
        /// <summary>
        /// True only while AddEditor selects the new page, so tabEditors_SelectedIndexChanged
        /// ignores that selection change.
        /// </summary>
        bool fAddingTab;

        /// <summary>
        /// Builds the form, adapts colours and layout off Windows, and fills the Help &gt; Examples
        /// submenus with only those example files that exist on disk.
        /// </summary>
        public frmScriptEditor()
        {
            InitializeComponent();

            // Off Windows the info label is laid over the whole tab area instead of being a small
            // centred box.
            if(!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
                lblInfo.Size = tabEditors.Size;
                lblInfo.Location = tabEditors.Location;
            }

            // Examples live in a "scripts" folder beside the executable on Windows, or in a fixed
            // folder under /usr/share/doc elsewhere; BtnMenu_Help_Examples_Click rebuilds this
            // same path from the item text.
            string ExampleFolderPath = Global.isWindows ? Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "scripts") : Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "scripts" });
            string[] innerFilesFC = new string[] { "example.fcs", "example_capture_and_read.fcs" };
            bool fAddedFC = false;
            // One menu item per listed file that is present; the item text is the bare file name,
            // which the click handler later joins back onto the folder.
            for (int iFiles = 0; iFiles < innerFilesFC.Length; iFiles++)
            {
                if (System.IO.File.Exists(Path.Combine(ExampleFolderPath, innerFilesFC[iFiles])))
                {
                    ToolStripMenuItem tmp = new ToolStripMenuItem(innerFilesFC[iFiles]);
                    tmp.Click += BtnMenu_Help_Examples_Click;
                    btnMenu_Help_Examples_Altelix.DropDownItems.Add(tmp);
                    fAddedFC = true;
                }
            }
            // With no FCS example found the submenu is disabled rather than shown empty.
            if(!fAddedFC)
                btnMenu_Help_Examples_Altelix.Enabled = false;

            string[] innerFilesPy = new string[] { "example.py", "example_capture_and_read.py", "example_capture_HSI_logging.py", "example_CIE.py", "example_extserial.py" };
            bool fAddedPy = false;
            for (int iFiles = 0; iFiles < innerFilesPy.Length; iFiles++)
            {
                if (System.IO.File.Exists(Path.Combine(ExampleFolderPath, innerFilesPy[iFiles])))
                {
                    ToolStripMenuItem tmp = new ToolStripMenuItem(innerFilesPy[iFiles]);
                    tmp.Click += BtnMenu_Help_Examples_Click;
                    btnMenu_Help_Examples_Python.DropDownItems.Add(tmp);
                    fAddedPy = true;
                }
            }
            // Python examples are disabled off Windows even when the files exist, matching the
            // disabled New > Python examples menu below.
            if(!fAddedPy || (!Global.isWindows))
                btnMenu_Help_Examples_Python.Enabled = false;

            if(!Global.isWindows)
                btnMenu_New_Python.Enabled = false;
        }

        /// <summary>
        /// Opens the example whose file name is the clicked item's text; a file removed since the
        /// menu was built is silently ignored.
        /// </summary>
        private void BtnMenu_Help_Examples_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tmp = (ToolStripMenuItem)sender;
            string path = Path.Combine(Global.isWindows ? Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "scripts") : Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "scripts" }), tmp.Text);
            
            if (File.Exists(path)) 
                OpenScript(path);
        }

        /// <summary>
        /// Finishes layout once the form has a parent, sets the timer period and centres the hint
        /// label on Windows.
        /// </summary>
        private void frmScriptEditor_Load(object sender, EventArgs e)
        {
            // Center on the parent
            CenterToParent();

            if (Global.isWindows)
            {
                btnMenu_Help_CHM.Enabled = true;
            }
            else
            {
                btnMenu_Help_CHM.Enabled = false;
                // Stretches the tab area down to the top of the status strip, since the designer
                // leaves a small gap above it.
                tabEditors.Height = statusStrip1.Top - tabEditors.Top;
            }

            // 40 ms gives about 25 updates a second of the running time label.
            tmrExecution.Interval = 40;
            tmrExecution.Tick += TmrExecution_Tick;

            if (Global.isWindows)
            {
                // Same centring as the Resize handler; off Windows the label was already fitted to
                // the tab area in the constructor.
                lblInfo.Left = this.Width / 2 - lblInfo.Width / 2;
                lblInfo.Top = this.Height / 2 - lblInfo.Height / 2 - this.toolStrip1.Height;
            }
        }

        /// <summary>
        /// Recentres the hint label on each resize using the form's outer size, lifted by the
        /// toolbar height; for a width of 638 and label width 276 the left edge is 319 - 138 = 181.
        /// </summary>
        private void frmScriptEditor_Resize(object sender, EventArgs e)
        {
            lblInfo.Left = this.Width / 2 - lblInfo.Width / 2;
            lblInfo.Top = this.Height / 2 - lblInfo.Height / 2 - this.toolStrip1.Height;
        }        

        /// <summary>
        /// With KeyPreview on, the form sees Enter before the editor; when "Run on Enter key" is
        /// checked and running is allowed, Enter triggers Run and is marked handled.
        /// </summary>
        private void frmScriptEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (btnMenu_RunOnEnterKey.Checked)
            {
                if ((e.KeyCode == Keys.Enter) && fAllowRun)
                {
                    e.Handled = true;
                    btnMenu_Run.PerformClick();
                    return;
                }
            }            
        }

        /// <summary>
        /// Keyboard shortcuts are handled on key-up at form level: Ctrl+W, Ctrl+Shift+S, Ctrl+N/T,
        /// Ctrl+S, Ctrl+O, Ctrl+R, Ctrl+Q, F5 and F1.
        /// </summary>
        private void frmScriptEditor_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+W with no documents open closes the whole form; with documents open it closes
            // only the current tab further down.
            if(e.Control && e.KeyCode == Keys.W)
            {
                if (lstEditors.Count() == 0)
                {
                    this.Close();
                }
            }

            bool bCurrentTabExist = (CurrentTabIndex != -1); 

            if (e.Control && e.Shift)
            {
                if (e.KeyCode == Keys.S)
                {
                    // Save As is reached through PerformClick so the toolbar handler does all
                    // checks.
                    if(bCurrentTabExist)
                        btnMenu_SaveAs.PerformClick();
                }
            }
            else if (e.Control && (!e.Shift))
            {
                if (e.KeyCode == Keys.W)
                {
                    if (bCurrentTabExist)
                    {
                        // A Cancel in the save prompt (or a failed save) keeps the tab open.
                        if (!SaveFile(true, CurrentTabIndex))
                        {
                            e.Handled = true;
                            return;
                        }
                        RemoveEditor(CurrentTabIndex);
                    }
                }
                else if (e.KeyCode == Keys.N || e.KeyCode == Keys.T)
                {
                    // Ctrl+T acts the same as Ctrl+N, opening the new-script type dialog.
                    btnMenu_New.PerformClick();
                }
                else if (e.KeyCode == Keys.S)
                {
                    if(bCurrentTabExist)
                        btnMenu_Save.PerformClick();
                }
                else if (e.KeyCode == Keys.O)
                {
                    // The open handler is called directly instead of through PerformClick because
                    // btnMenu_Open is a split button whose click event is ButtonClick.
                    btnMenu_Open_Click(sender, new EventArgs());
                }
                else if (e.KeyCode == Keys.R)
                {
                    if(bCurrentTabExist)
                        btnMenu_Run.PerformClick();
                }
                else if (e.KeyCode == Keys.Q)
                {
                    // Closing goes through FormClosing, which prompts for each unsaved document.
                    this.Close();
                }
            }
            else if (e.KeyCode == Keys.F5)
            {
                if(bCurrentTabExist)
                    btnMenu_Run.PerformClick();
            }
            else if(e.KeyCode == Keys.F1)
            {
                // F1 opens the reference for the current script's language, trying the file
                // extension first and falling back to scanning the code; an empty editor or an
                // undecidable language ends at the warning box.
                if(bCurrentTabExist)
                {
                    sEditor tmp = lstEditors[CurrentTabIndex];
                    if(tmp.TextBox.Text.Length > 0)
                    {
                        eLanguage TypeOfScriptLanguage = eLanguage.UNKNWON;
                        // A new document's placeholder path has no extension, so it yields UNKNWON
                        // here and the code scan decides.
                        if (tmp.FilePath.Length > 0)
                            TypeOfScriptLanguage = GetLanguageUsedByFileName(tmp.FilePath);
                        if (TypeOfScriptLanguage == eLanguage.UNKNWON)
                            TypeOfScriptLanguage = GetLanguageUsedByCode(tmp.TextBox.Text);
                        if (TypeOfScriptLanguage == eLanguage.FCS)
                        {
                            btnMenu_Help_FCS.PerformClick();
                            return;
                        }
                        else if (TypeOfScriptLanguage == eLanguage.PYTHON)
                        {
                            btnMenu_Help_Python.PerformClick();
                            return;
                        }
                    }
                    MessageBox.Show(this, "Unable to determine scripting language used." + Environment.NewLine + "Please, select desired reference document from the Help menu", "Unknown scripting language", MessageBoxButtons.OK, MessageBoxIcon.Warning);                        
                }
            }
        }

        /// <summary>
        /// Accepts only file-list drags, shown as a copy; other data leaves the effect at None so
        /// the drop is refused.
        /// </summary>
        private void frmScriptEditor_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Opens the first dropped file if it has a script extension (compared case-insensitively);
        /// any further files are ignored.
        /// </summary>
        private void frmScriptEditor_DragDrop(object sender, DragEventArgs e)
        {
            int nTabFound = -1;
            bool fReload = false;

            string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (droppedFiles.Length == 0)
                return;

            string Ext = Path.GetExtension(droppedFiles[0]).ToLower();
            // Encrypted .fce/.pye files pass this test but OpenScript rejects them with a message,
            // so the user learns why they did not open.
            if ((Ext == ".fcs") || (Ext == ".fce") || (Ext == ".py") || (Ext == ".pye"))
            {
                // An already open file is only reloaded into its existing tab after the user
                // agrees; answering No drops the whole operation.
                for (int i = 0; i < lstEditors.Count; i++)
                {
                    if (lstEditors[i].FilePath == droppedFiles[0])
                    {
                        if (MessageBox.Show(this, "The file is already open." + Environment.NewLine + "Would you like to reload it?", "Reload?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                        nTabFound = i;
                        fReload = true;
                        break;
                    }
                }
                OpenScript(droppedFiles[0], fReload, nTabFound);
            }            
        }


        /// <summary>
        /// Ini stays at DateTime.MinValue (set before each run) until the run records its start;
        /// while Ini equals End the script counts as still running and the live elapsed time is
        /// shown, and once End moves on the final duration is shown and the timer stops.
        /// </summary>
        private void TmrExecution_Tick(object sender, EventArgs e)
        {
            if (Global.ScriptExTime_Ini != DateTime.MinValue)
            {
                if (Global.ScriptExTime_Ini == Global.ScriptExTime_End)
                    ShowExecutionTime(DateTime.Now - Global.ScriptExTime_Ini);
                else
                {
                    ShowExecutionTime(Global.ScriptExTime_End - Global.ScriptExTime_Ini);
                    tmrExecution.Stop();
                }
            }
        }

        /// <summary>
        /// Formats as whole seconds plus the millisecond part, leaving out zero parts: 2.345 s
        /// gives "2s 345ms", 0.5 s gives "500ms", exactly 3 s gives "3s " with a trailing space,
        /// and zero gives an empty label.
        /// </summary>
        private void ShowExecutionTime(TimeSpan ts)
        {
            string Message = "";
            if ((int)ts.TotalSeconds > 0)
                Message = Message + ((int)ts.TotalSeconds).ToString() + "s";
            if (Message.Length > 0)
                Message = Message + " ";
            if (ts.Milliseconds > 0)
                Message = Message + ts.Milliseconds.ToString() + "ms";
            lblStatus_Time.Text = Message;
        }

        /// <summary>
        /// Asks about each unsaved document in tab order; the first Cancel or failed save stops the
        /// form from closing and leaves later documents unasked.
        /// </summary>
        private void frmScriptEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            for(int i = 0; i < lstEditors.Count(); i++)
                if (!SaveFile(true, i))
                {
                    e.Cancel = true;
                    return;
                }
        }

        /// <summary>
        /// Same prompts for a caller outside the form; returns false without closing when any
        /// document is kept open, true after Close has been called.
        /// </summary>
        public bool ExternalClose()
        {
            for (int i = 0; i < lstEditors.Count(); i++)
                if (!SaveFile(true, i))
                    return false;
            this.Close();
            return true;
        }

        /// <summary>
        /// Creates an empty or named editor tab, appends it to lstEditors and the tab control at
        /// the same index, makes it current and enables the file buttons; any exception is only
        /// reported in a message box.
        /// </summary>
        private void AddEditor(string FilePath = "")
        {
            try
            {
                fAddingTab = true;
                sEditor tmp;
                tmp.CodeBackup = "";
                tmp.fSaved = true;
                // An empty path means a new document, stored as the placeholder so later code can
                // detect it.
                tmp.FilePath = FilePath.Length == 0 ? NEW_DOCUMENT_ID : FilePath;
                tmp.TextBox = new SyntaxHighlighter.SyntaxRichTextBox();
                tmp.TextBox.Font = new Font("Courier New", 11f, FontStyle.Regular);
                tmp.TextBox.Location = new Point(0, 0);
                tmp.TextBox.Size = new Size(100, 50);
                tmp.TextBox.Visible = true;
                tmp.TextBox.Dock = DockStyle.Fill;
                tmp.TextBox.WordWrap = false;
                tmp.TextBox.ScrollBars = RichTextBoxScrollBars.Both;
                tmp.TextBox.AcceptsTab = true;
                tmp.TextBox.KeyDown += txtEditor_KeyDown;
                tmp.TextBox.KeyUp += txtEditor_KeyUp;
                tmp.TextBox.MouseDown += txtEditor_MouseDown;
                // Drops onto the text box go through the same handlers as drops onto the form, so
                // a script can be dropped anywhere.
                tmp.TextBox.DragDrop += frmScriptEditor_DragDrop;
                tmp.TextBox.DragEnter += frmScriptEditor_DragEnter;
                tmp.TextBox.AllowDrop = true;
                // Colouring stays off until SyntaxHighlight loads keywords for a known language.
                tmp.TextBox.Settings.EnableComments = false;
                tmp.TextBox.Settings.EnableStrings = false;
                tmp.TextBox.Settings.EnableIntegers = false;
                // The list entry is added before the page so both collections reach the same count
                // before CurrentTabIndex is set from TabPages.Count.
                lstEditors.Add(tmp);
                tabEditors.TabPages.Add(tmp.FilePath);
                tabEditors.TabPages[tabEditors.TabCount - 1].Controls.Add(tmp.TextBox);
                CurrentTabIndex = tabEditors.TabPages.Count - 1;
                // Selecting the page would otherwise run tabEditors_SelectedIndexChanged
                // mid-setup; fAddingTab makes it return at once.
                tabEditors.SelectedIndex = CurrentTabIndex;
                if(!fSelectedIndexChangedEventAdded)
                    tabEditors.SelectedIndexChanged += tabEditors_SelectedIndexChanged;
                fAddingTab = false;
                ShowEditorInfo();
                btnMenu_Save.Enabled = true;
                btnMenu_SaveAs.Enabled = true;
                btnMenu_SaveEncrypted.Enabled = true;
                btnMenu_Close.Enabled = true;
                // The hint label is only for the empty state; RemoveEditor shows it again when the
                // last tab closes.
                lblInfo.Visible = false;
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Removes tab Index from the text box's page, the tab control and lstEditors in that
        /// order, keeping the two lists aligned; an index past the end is ignored.
        /// </summary>
        private void RemoveEditor(int Index)
        {
            if (Index >= lstEditors.Count)
                return;

            tabEditors.TabPages[Index].Controls.Remove(lstEditors[Index].TextBox);
            tabEditors.TabPages.RemoveAt(Index);
            lstEditors.RemoveAt(Index);

            // When the current tab goes, the same index now points at its right-hand neighbour; if
            // it was the last one the index steps back. With three tabs and tab 2 current,
            // removing it leaves tab 1 current; removing the only tab leaves -1.
            if (Index == CurrentTabIndex)
            {
                if (CurrentTabIndex >= lstEditors.Count)
                    CurrentTabIndex--;
                if(CurrentTabIndex < lstEditors.Count)
                    tabEditors.SelectedIndex = CurrentTabIndex;
            }

            // With nothing left the file and run buttons are disabled and the hint is shown;
            // ShowEditorInfo is skipped because there is no current editor.
            if(lstEditors.Count == 0)
            {
                btnMenu_Save.Enabled = false;
                btnMenu_SaveAs.Enabled = false;
                btnMenu_SaveEncrypted.Enabled = false;
                btnMenu_Run.Enabled = false;
                lblInfo.Visible = true;
                return;
            }

            ShowEditorInfo();
        }

        /// <summary>
        /// Asks for a script type, always opens an empty tab, and when the dialog also asks for a
        /// starter script fills in a small template for FCS or Python. The dialog passes its
        /// choices back through Global.FormResponse (language name) and Global.FormResponse2
        /// (template wanted).
        /// </summary>
        private void btnMenu_New_Click(object sender, EventArgs e)
        {
            frmScriptEditor_SelectType frm = new frmScriptEditor_SelectType();
            if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                AddEditor();

                if ((bool)Global.FormResponse2)
                {
                    // Show onliner                    
                    string OnlinerText = "";
                    // The FCS template starts with the header marker line, which
                    // EnableDisableExecutionButton requires before a .fcs file can run.
                    if ((string)Global.FormResponse == "FCS")
                    {
                        OnlinerText = OnlinerText + "@ALTELIX SCRIPT" + Environment.NewLine;
                        OnlinerText = OnlinerText + "# The line above is necessary and should be the first line in the script" + Environment.NewLine;
                        OnlinerText = OnlinerText + "# Comments start with hash character" + Environment.NewLine;
                        OnlinerText = OnlinerText + "# Check help or file 'altelix_scripting.pdf' for commands reference" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Clear output window" + Environment.NewLine;
                        OnlinerText = OnlinerText + "CLS" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Prints out comment" + Environment.NewLine;
                        OnlinerText = OnlinerText + "PRINT \"Hello World!\"" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Set the response timeout in ms (for long capture times)" + Environment.NewLine;
                        OnlinerText = OnlinerText + "#RESPONSETIMEOUT 8000" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Send command to Altelix device and prints out response" + Environment.NewLine;
                        OnlinerText = OnlinerText + "RUN \"GETSERIAL\"" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "END" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;
                    }
                    else
                    {
                        OnlinerText = OnlinerText + "# Comments start with hash character" + Environment.NewLine;
                        OnlinerText = OnlinerText + "# Check help or file 'python_scripting.pdf' for commands reference" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Clear output window" + Environment.NewLine;
                        OnlinerText = OnlinerText + "Altelix.Cls()" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Prints out comment" + Environment.NewLine;
                        OnlinerText = OnlinerText + "Altelix.Print('Hello World', 'GREEN')" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Set the response timeout in ms (for long capture times)" + Environment.NewLine;
                        OnlinerText = OnlinerText + "# You can ignore this and pass timeout through parameter in function Run()" + Environment.NewLine;
                        OnlinerText = OnlinerText + "#Altelix.SetResponseTimeout(8000)" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;

                        OnlinerText = OnlinerText + "# Send command to Altelix device and prints out response" + Environment.NewLine;
                        OnlinerText = OnlinerText + "Altelix.Run(\"GETSERIAL\")" + Environment.NewLine;
                        OnlinerText = OnlinerText + Environment.NewLine;
                    }
                    // Loading the template leaves CodeBackup empty and marks the tab unsaved, so
                    // closing or running it prompts for a file name.
                    lstEditors[CurrentTabIndex].TextBox.Text = OnlinerText;
                    sEditor tmp = lstEditors[CurrentTabIndex];
                    tmp.fSaved = false;
                    lstEditors[CurrentTabIndex] = tmp;
                    btnMenu_Run.Enabled = true;
                }
            
                if(CurrentTabIndex != -1)
                    lstEditors[CurrentTabIndex].TextBox.Focus();
            }
        }

        /// <summary>
        /// Enables Run and Run-on-Enter only when the current script has at least 18 characters
        /// over at least two lines and, for a .fcs path, contains the header marker; fAllowRun can
        /// still veto both.
        /// </summary>
        private void EnableDisableExecutionButton()
        {
            if (lstEditors.Count == 0)
                return;

            if (CurrentTabIndex == -1)
                return;

            bool GoodForExecution = false;
            sEditor tmp = lstEditors[CurrentTabIndex];
            // Example: a two-line Python file of 20 characters qualifies; the same text in a .fcs
            // file also needs the marker somewhere in it.
            if ((tmp.TextBox.Text.Length >= 18) && (tmp.TextBox.Lines.Count() >= 2))
            {
                if (Path.GetExtension(tmp.FilePath).Trim() == ".fcs")
                    GoodForExecution = tmp.TextBox.Text.Contains("@ALTELIX SCRIPT");
                else
                    GoodForExecution = true;                
            }
            btnMenu_Run.Enabled = GoodForExecution && fAllowRun;
            btnMenu_RunOnEnterKey.Enabled = GoodForExecution && fAllowRun;
        }

        /// <summary>
        /// With Alt or Ctrl held, only clipboard, navigation, Delete and Insert combinations reach
        /// the rich text box; any other combination is marked handled so the box ignores it, while
        /// the form's key-up still sees it as a shortcut.
        /// </summary>
        private void txtEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt || e.Control)
            {
                if (    (e.KeyCode == Keys.C) ||
                        (e.KeyCode == Keys.X) ||
                        (e.KeyCode == Keys.V) ||
                        (e.KeyCode == Keys.Up) ||
                        (e.KeyCode == Keys.Down) ||
                        (e.KeyCode == Keys.Left) ||
                        (e.KeyCode == Keys.Right) ||
                        (e.KeyCode == Keys.PageDown) ||
                        (e.KeyCode == Keys.PageUp) ||
                        (e.KeyCode == Keys.End) ||
                        (e.KeyCode == Keys.Home) ||
                        (e.KeyCode == Keys.Delete) ||
                        (e.KeyCode == Keys.Insert))
                    return;
                e.Handled = true;
            }
        }

        /// <summary>
        /// After an ordinary key, recomputes the unsaved flag by comparing the text with CodeBackup
        /// and refreshes the run button and status bar; modifier, function and navigation keys
        /// return first, and only those other than C, X and V are marked handled.
        /// </summary>
        private void txtEditor_KeyUp(object sender, KeyEventArgs e)
        {
            var ExceptionKeys = new[] { Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, 
                Keys.F7, Keys.F8, Keys.F9, Keys.Escape, Keys.Up, Keys.Down, Keys.Left, 
                Keys.Right, Keys.PageDown, Keys.PageUp, Keys.End, Keys.Home };
            if (e.Alt || e.Control || ExceptionKeys.Contains(e.KeyCode))
            {
                if ((e.KeyCode == Keys.C) || (e.KeyCode == Keys.X) || (e.KeyCode == Keys.V))
                    return;
                e.Handled = true;
                return;
            }

            if (CurrentTabIndex == -1)
                return;

            // Copy, edit and write back, because sEditor is a struct held in the list.
            sEditor tmp = lstEditors[CurrentTabIndex];
            tmp.fSaved = (tmp.TextBox.Text == tmp.CodeBackup);
            lstEditors[CurrentTabIndex] = tmp;

            EnableDisableExecutionButton();
            ShowEditorInfo();
        }

        /// <summary>
        /// Clicking moves the caret, so the line and column labels are refreshed.
        /// </summary>
        private void txtEditor_MouseDown(object sender, MouseEventArgs e)
        {
            ShowEditorCursorPosition();
        }

        /// <summary>
        /// Filter choice of the open dialog kept between openings; FilterIndex is 1-based, so 1 is
        /// "All Script Files".
        /// </summary>
        private int LastFilterOpen = 1;
        /// <summary>
        /// Lets the user pick a script, offers to reload it when it is already open, and disables
        /// the form with a wait cursor while OpenScript reads it. The dialog is disposed on every
        /// path out.
        /// </summary>
        private void btnMenu_Open_Click(object sender, EventArgs e)
        {
            bool fReload = false;
            int nTabFound = -1;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Open script";
            ofd.Filter = "All Script Files|*.fcs;*.fce;*.py;*.pye|Altelix Commands Script|*.fcs|Altelix Encrypted Commands Script|*.fce|Python Script|*.py|Python Encrypted Script|*.pye|All file types|*.*";
            ofd.FilterIndex = LastFilterOpen;

            if (ofd.ShowDialog(this) == DialogResult.Cancel)
            {
                ofd.Dispose();
                return;
            }

            for (int i = 0; i < lstEditors.Count; i++)
            {
                if (lstEditors[i].FilePath == ofd.FileName)
                {
                    if (MessageBox.Show(this, "The file is already open." + Environment.NewLine + "Would you like to reload it?", "Reload?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        ofd.Dispose();
                        return;
                    }
                    nTabFound = i;
                    fReload = true;
                    break;
                }
            }

            // Only remembered once the user has actually chosen a file and not declined a reload.
            LastFilterOpen = ofd.FilterIndex;
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            OpenScript(ofd.FileName, fReload, nTabFound);
            ofd.Dispose();
            this.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Loads a file into a tab: a new one, the untouched current new-document tab, or, when
        /// reloading, the tab at Reload_Index. Encrypted files and duplicates (unless reloading)
        /// are refused with a message; read failures end in a generic message.
        /// </summary>
        public void OpenScript(string filename, bool fReload = false, int Reload_Index = -1)
        {
            try
            {
                string FileExtension = Path.GetExtension(filename).ToLower();
                if ((FileExtension == ".fce") || (FileExtension == ".pye"))
                {
                    MessageBox.Show(this, "Encrypted files can't be edited." + Environment.NewLine + "You can run an encrypted file from the main window.", "Edit not allowed.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Callers that already asked about reloading pass fReload; anything else opening
                // an open path is stopped here.
                for (int i = 0; i < lstEditors.Count; i++)
                {
                    if (!fReload && lstEditors[i].FilePath == filename)
                    {
                        MessageBox.Show(this, "This file is already being edited.", "Already opened.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }

                string FileContents = "";
                // The whole file is read before any tab is chosen or created, so a read failure
                // leaves the open tabs as they were.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filename))
                {
                    FileContents = sr.ReadToEnd();
                }

                if (fReload)
                    CurrentTabIndex = Reload_Index;
                else if (lstEditors.Count == 0)
                    AddEditor(filename);
                else
                {
                    // The current tab is reused only when it is a saved, still-untitled new
                    // document; any other current tab gets a new one. So opening right after File
                    // > New without typing replaces that empty tab.
                    if(!lstEditors[CurrentTabIndex].fSaved || lstEditors[CurrentTabIndex].FilePath != NEW_DOCUMENT_ID)
                        AddEditor(filename);
                }
                
                // The file now counts as saved with its contents as the baseline, and its path is
                // stored in place of the placeholder.
                lstEditors[CurrentTabIndex].TextBox.Text = FileContents;
                sEditor tmp = lstEditors[CurrentTabIndex];
                tmp.FilePath = filename;
                tmp.fSaved = true;
                tmp.CodeBackup = tmp.TextBox.Text;
                lstEditors[CurrentTabIndex] = tmp;
                // On a reload the editor already has keywords, so SyntaxHighlight returns at once
                // and the existing settings stay.
                SyntaxHighlight();

                if (fReload)
                    tabEditors.SelectedIndex = CurrentTabIndex;

                ShowEditorInfo();

                // After a successful open a current tab always exists; the check guards the focus
                // and Close button update.
                if (CurrentTabIndex != -1)
                {
                    lstEditors[CurrentTabIndex].TextBox.Focus();
                    btnMenu_Close.Enabled = lstEditors.Count() > 0;
                }

                EnableDisableExecutionButton();
            }
            catch
            {
                MessageBox.Show(this, "Unable to open file <" + filename + ">\r\nPlease, ensure that the file is not being used and you have enough permissions to write to this file or folder.", "Unable to open file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }        
        }

        /// <summary>
        /// Saves without the "save changes?" prompt; highlighting is applied afterwards because a
        /// new document only gets an extension, and so a language, from the save dialog.
        /// </summary>
        private void btnMenu_Save_Click(object sender, EventArgs e)
        {
            SaveFile(false, CurrentTabIndex);
            SyntaxHighlight(eLanguage.UNKNWON);
            ShowEditorInfo();
        }

        /// <summary>
        /// Writes editor EditorIndex to disk, returning false when the user cancels or writing
        /// fails. With CheckFileNotSaved an already saved editor returns true at once, and an
        /// unsaved one with text gets a Yes/No/Cancel prompt where No returns true without writing;
        /// an unsaved empty editor goes straight to the save path.
        /// </summary>
        private bool SaveFile(bool CheckFileNotSaved, int EditorIndex)
        {
            sEditor tmp;
            
            if (CheckFileNotSaved)
            {
                if (lstEditors[EditorIndex].fSaved)
                    return true;
                if (!lstEditors[EditorIndex].fSaved && lstEditors[EditorIndex].TextBox.Text.Length > 0)
                {
                    // Wording refers to running, though the same prompt is used when closing a tab
                    // or the form.
                    string Message = "File <" + Path.GetFileName(lstEditors[EditorIndex].FilePath) + "> must be saved in order to run it." + Environment.NewLine + "Would you like to save this file now?";
                    if (lstEditors[EditorIndex].FilePath.Contains(NEW_DOCUMENT_ID))
                        Message = "The file must be saved in order to run it." + Environment.NewLine + "Would you like to save it now?";
                    DialogResult dr = MessageBox.Show(this, Message, "Save changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.Cancel)
                        return false;
                    if (dr == DialogResult.No)
                        return true;
                }
            }

            tmp = lstEditors[EditorIndex];

            // A new document has no path yet, so a Save dialog supplies one; cancelling it returns
            // false and the document stays untitled.
            if (lstEditors[EditorIndex].FilePath.Contains(NEW_DOCUMENT_ID))
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Title = "Save script";
                sfd.Filter = "Script Files|*.fcs;*.py|Altelix Commands Script|*.fcs|Python Script|*.py|All file types (*.*)|*.*";
                if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
                    return false;
                tmp.FilePath = sfd.FileName;
            }

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(tmp.FilePath))
                    {
                        string fileContents = tmp.TextBox.Text;
                        // On Windows, text whose line breaks are bare "\n" (as the rich text box
                        // holds them) is written with "\r\n": "a\nb" becomes "a\r\nb". Text
                        // already holding any '\r' is written unchanged.
                        if (Global.isWindows && !fileContents.Contains('\r'))
                            fileContents = fileContents.Replace("\n", "\r\n");
                        sw.Write(fileContents);
                    }
                    // The saved state and new path land in the list only at the write-back below,
                    // and only after the file was written.
                    tmp.fSaved = true;
                    tmp.CodeBackup = tmp.TextBox.Text;
                    ShowEditorInfo();
                }
                catch
                {
                    MessageBox.Show(this, "Unable to save file <" + tmp.FilePath + ">" + Environment.NewLine + "Please, ensure that the file is not being used and you have enough permissions to write to this file or folder.", "Unable to open file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return false;
                }
            }
            catch
            {
                MessageBox.Show(this, "Unable to save file <" + tmp.FilePath + ">" + Environment.NewLine + "Please, ensure that the file is not being used and you have enough permissions to write to this file or folder.", "Unable to open file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Enabled = true;
                this.Cursor = Cursors.Default;
                return false;
            }            
            // Writes the copy back; on failure the early returns skip this, so the editor keeps
            // its old path and unsaved flag.
            lstEditors[EditorIndex] = tmp;

            this.Enabled = true;
            this.Cursor = Cursors.Default;

            return true;
        }

        /// <summary>
        /// Shows the current path in the status bar, cut to "..." plus its last 50 characters when
        /// longer, with "*" appended when unsaved; the tab title is the file-name part of that
        /// label, e.g. "C:\s\a.py*" gives "a.py*".
        /// </summary>
        private void ShowEditorInfo()
        {
            if (CurrentTabIndex == -1)
                return;
            string str = lstEditors[CurrentTabIndex].FilePath;
            if (str.Length > 50)
                str = "..." + str.Substring(str.Length - 50);
            if (!lstEditors[CurrentTabIndex].fSaved)
                lblStatus_Info.Text = str + "*";
            else
                lblStatus_Info.Text = str;
            tabEditors.TabPages[CurrentTabIndex].Text = Path.GetFileName(lblStatus_Info.Text);
            ShowEditorCursorPosition();
        }

        /// <summary>
        /// Turns the caret offset into 1-based line and column by subtracting each line's length
        /// plus one for its line break until the offset fits. For lines "abc" and "de" with offset
        /// 5: 5 &gt; 3 so 5 - 4 = 1, then 1 &lt;= 2 stops at line index 1, giving LINE: 2, CHAR: 2.
        /// </summary>
        private void ShowEditorCursorPosition()
        {
            int totalIndex = 0;
            int i = 0;

            if (CurrentTabIndex == -1)
                return;

            // The end of the selection is used, so with text selected the position shown is where
            // the selection ends.
            totalIndex = lstEditors[CurrentTabIndex].TextBox.SelectionStart + lstEditors[CurrentTabIndex].TextBox.SelectionLength;
            for (i = 0; i < lstEditors[CurrentTabIndex].TextBox.Lines.Count(); i++)
            {
                int LineLength = lstEditors[CurrentTabIndex].TextBox.Lines[i].Length;
                if (totalIndex <= LineLength)
                    break;

                totalIndex = totalIndex - (lstEditors[CurrentTabIndex].TextBox.Lines[i].Length + 1);
            }
            lblStatus_Line.Text = "LINE: " + (i + 1).ToString();
            lblStatus_Char.Text = "CHAR: " + (totalIndex + 1).ToString();
        }

        /// <summary>
        /// Lets the owner block or allow running, for example while it is busy, and recomputes the
        /// run buttons at once.
        /// </summary>
        public void AllowRun(bool Enabled)
        {
            fAllowRun = Enabled;
            EnableDisableExecutionButton();
        }

        /// <summary>
        /// Saves if needed, locks the editor UI, passes the saved file path to
        /// frmMain.RunScript_External and, once that call returns, shows the duration and unlocks
        /// the UI.
        /// </summary>
        private void btnMenu_Run_Click(object sender, EventArgs e)
        {
            frmMain frm = Owner as frmMain;

            if (CurrentTabIndex == -1)
                return;
            if (lstEditors[CurrentTabIndex].TextBox.Text.Trim().Length == 0)
                return;

            // A Cancel stops the run. If the user answers No for an existing file, the call
            // returns true and the file as it is on disk is run, without the unsaved edits.
            if (!SaveFile(true, CurrentTabIndex))
                return;

            // The runner takes a path, so an untitled document that was not saved cannot be run.
            if (lstEditors[CurrentTabIndex].FilePath.Contains(NEW_DOCUMENT_ID))
                return;

            ShowEditorInfo();
            this.Cursor = Cursors.WaitCursor;
            btnMenu_New.Enabled = btnMenu_Open.Enabled = btnMenu_Save.Enabled = btnMenu_SaveAs.Enabled = btnMenu_SaveEncrypted.Enabled = false;
            tabEditors.Enabled = false;
            
            // Stop is only offered for FCS scripts, and it receives focus so it can be triggered
            // straight away.
            if(GetLanguageUsedByFileName(lstEditors[CurrentTabIndex].FilePath) == eLanguage.FCS)
            {
                btnMenu_Stop.Enabled = true;
                toolStrip1.Focus();
                btnMenu_Stop.Select();
            }

            lblRunning.Visible = true;

            // Resetting the start time keeps the timer tick from showing values left over from a
            // previous run.
            Global.ScriptExTime_Ini = DateTime.MinValue;
            tmrExecution.Start();
            frm.RunScript_External(lstEditors[CurrentTabIndex].FilePath);
            tmrExecution.Stop();
            ShowExecutionTime(Global.ScriptExTime_End - Global.ScriptExTime_Ini);

            lblRunning.Visible = false;
            btnMenu_Stop.Enabled = false;
            btnMenu_New.Enabled = btnMenu_Open.Enabled = btnMenu_Save.Enabled = btnMenu_SaveAs.Enabled = btnMenu_SaveEncrypted.Enabled = true;
            tabEditors.Enabled = true;

            this.Cursor = Cursors.Default;

            // Focus goes back to the editor and then to the form so keyboard shortcuts keep
            // working after the run.
            lstEditors[CurrentTabIndex].TextBox.Focus();
            this.Focus();
        }

        /// <summary>
        /// Writes the current text as an encrypted copy through Encryption.EncryptFile, optionally
        /// with a key derived from a password; the editor's own path and saved state are left
        /// unchanged.
        /// </summary>
        private void btnMenu_SaveEncrypted_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            if (CurrentTabIndex == -1)
                return;

            sfd.Title = "Save Encrypted Script";
            // Encrypted file type is picked by looking for ".py" or ".fcs" anywhere in the current
            // path; a new document offers both types.
            if (lstEditors[CurrentTabIndex].FilePath.Contains(".py"))
                sfd.Filter = "Python Encrypted Script|*.pye";
            else if (lstEditors[CurrentTabIndex].FilePath.Contains(".fcs"))
                sfd.Filter = "Altelix Encrypted Commands Script|*.fce";
            else
                sfd.Filter = "Altelix Encrypted Commands Script|*.fce|Python Encrypted Script|*.pye";
            if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
                return;

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // Starting key, used as is when no password is given.
                UInt32 dwKey = 8260;
                bool fPassProtect = false;
                string Pass = "";
                if (MessageBox.Show(this, "Would you like to password-protect the file?", "Use password?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    using(Inputbox ib = new Inputbox())
                    {
                        // Repeats until the password has at least 3 characters; closing the input
                        // box aborts the whole save.
                        do
                        {
                            if (ib.Show(this, "Password protect", "Enter password", FormStartPosition.CenterParent, true) != DialogResult.OK)
                            {
                                this.Enabled = true;
                                this.Cursor = Cursors.Default;
                                return;
                            }

                            Pass = ib.Value;
                            if (Pass.Length < 3)
                                MessageBox.Show(this, "Please, enter a password of at least 3 characters", "Password is too short", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        } while (Pass.Length < 3);
                    }

                    // Each character is added to the key, then XORed with the character code
                    // shifted left by its position. For "abc": 8260 + 97 = 8357, XOR 97 gives
                    // 8388; + 98 = 8486, XOR 196 gives 8674; + 99 = 8773, XOR 396 gives 9161.
                    for (int i = 0; i < Pass.Length; i++)
                    {
                        dwKey = dwKey + (UInt32)Pass[i];
                        dwKey = dwKey ^ ((UInt32)(Pass[i]) << i);
                    }
                    fPassProtect = true;
                }

                Encryption enc = new Encryption(dwKey);
                string StringToEncrypt = lstEditors[CurrentTabIndex].TextBox.Text;
                enc.EncryptFile(ref StringToEncrypt, Path.GetFullPath(sfd.FileName));
                if (fPassProtect)
                {
                    // A fixed text is appended to the end of the encrypted file to flag that a
                    // password is needed.
                    using (StreamWriter sw = new StreamWriter(sfd.FileName, true))
                    {
                        sw.Write("[PASSPROTECTED]");
                    }
                }
            }
            catch
            {
                MessageBox.Show(this, "Unable to Save file <" + sfd.FileName + ">" + Environment.NewLine + "Please, ensure that the file is not being used and you have enough permissions to write to this file or folder.", "Unable to open file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Enabled = true;
                this.Cursor = Cursors.Default;
                return;
            }

            this.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Closes the current tab after giving the user a chance to save; a Cancel keeps it open.
        /// </summary>
        private void mnuTab_Close_Click(object sender, EventArgs e)
        {
            if (CurrentTabIndex == -1)
                return;
            if (!SaveFile(true, CurrentTabIndex))
                return;
            RemoveEditor(CurrentTabIndex);
        }

        private void mnuTab_Run_Click(object sender, EventArgs e)
        {
            btnMenu_Run.PerformClick();
        }

        private void mnuTab_Save_Click(object sender, EventArgs e)
        {
            btnMenu_Save.PerformClick();
        }

        private void mnuTab_Encrypted_Click(object sender, EventArgs e)
        {
            btnMenu_SaveEncrypted.PerformClick();
        }

        /// <summary>
        /// Right-clicking a tab header opens the tab menu, but only on the current tab. The tab
        /// under the pointer is estimated assuming equal-width headers: with ItemSize.Width 80,
        /// Padding.X 6 and X 170, (170 - 3) / 80 = 2. A zero width returns early and any exception
        /// is swallowed.
        /// </summary>
        private void tabEditors_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    int i = -1;
                    if (tabEditors.ItemSize.Width <= 0)
                        return;
                    i = (e.X - tabEditors.Padding.X / 2) / tabEditors.ItemSize.Width;
                    if (i >= 0)
                    {
                        if (i == CurrentTabIndex)
                            mnuTab.Show(tabEditors, e.Location);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Makes the newly selected tab current, refreshes the status bar, focuses its editor and
        /// re-evaluates the run button; no selection or no tabs just disables Close.
        /// </summary>
        private void tabEditors_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while AddEditor selects its new page, since AddEditor sets CurrentTabIndex
            // itself.
            if (fAddingTab)
                return;

            if (tabEditors.SelectedIndex == -1 || tabEditors.TabCount == 0)
            {
                btnMenu_Close.Enabled = false;
                return;
            }

            CurrentTabIndex = tabEditors.SelectedIndex;
            btnMenu_Close.Enabled = lstEditors.Count() > 0;
            ShowEditorInfo();
            tabEditors.TabPages[CurrentTabIndex].Controls[0].Focus();
            lstEditors[CurrentTabIndex].TextBox.Focus();

            EnableDisableExecutionButton();
        }

        /// <summary>
        /// For a titled document asks for a new path, converting FCS code to Python when a .fcs is
        /// saved as .py, then saves there; for an untitled one it goes straight to SaveFile, which
        /// shows its own dialog.
        /// </summary>
        private void btnMenu_SaveAs_Click(object sender, EventArgs e)
        {
            if (CurrentTabIndex == -1)
                return;

            sEditor tmp = lstEditors[CurrentTabIndex];
            if (!lstEditors[CurrentTabIndex].FilePath.Contains(NEW_DOCUMENT_ID))
            {
                string Extension = Path.GetExtension(tmp.FilePath).ToLower();
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Title = "Save script";
                // The proposed name comes from Global.GetUnusedFileName applied to the current
                // path.
                sfd.FileName = Global.GetUnusedFileName(tmp.FilePath);
                sfd.Filter = "Script Files|*.fcs;*.py|Altelix Commands Script|*.fcs|Python Script|*.py|All file types (*.*)|*.*";
                // Preselects the filter matching the current file: .fcs gives index 2, .py index
                // 3, anything else index 1.
                if (Extension == ".fcs")
                    sfd.FilterIndex = 2;
                else if (Extension == ".py")
                    sfd.FilterIndex = 3;
                else
                    sfd.FilterIndex = 1;

                if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                if (System.IO.Path.GetExtension(sfd.FileName) == ".py")
                {
                    if (Extension == ".fcs")
                    {
                        string OutputPython = "";
                        // If the conversion in Global.FCS2PY reports failure, nothing is changed
                        // and nothing is saved.
                        if (!Global.FCS2PY(this, tmp.TextBox.Text, ref OutputPython))
                            return;
                        tmp.TextBox.Text = OutputPython;
                    }                        
                }

                //Another language: SyntaxHighlight sets its keywords again
                if (GetLanguageUsedByFileName(sfd.FileName) != GetLanguageUsedByFileName(tmp.FilePath))
                    tmp.TextBox.Settings.Keywords.Clear();
                tmp.FilePath = sfd.FileName;
                // Marked unsaved so the new path counts as unwritten until SaveFile below
                // succeeds.
                tmp.fSaved = false;
                lstEditors[CurrentTabIndex] = tmp;
            }
            
            SaveFile(false, CurrentTabIndex);
            SyntaxHighlight();
            ShowEditorInfo();
        }

        /// <summary>
        /// Only raises the shared Global stop flag; this form does not reset it.
        /// </summary>
        private void btnMenu_Stop_Click(object sender, EventArgs e)
        {
            Global.fStopScriptExecution = true;
        }

        /// <summary>
        /// Maps the lower-cased extension to a language through parallel arrays, encrypted types
        /// included: "Test.PY" gives PYTHON, "(new document)" gives UNKNWON.
        /// </summary>
        eLanguage GetLanguageUsedByFileName(string FileName)
        {
            string[] Extensions =       { ".fcs", ".fce", ".py", ".pye" };
            eLanguage[] Languages =     { eLanguage.FCS, eLanguage.FCS, eLanguage.PYTHON, eLanguage.PYTHON };
            string FileExtension = Path.GetExtension(FileName).ToLower();
            if (Array.IndexOf(Extensions, FileExtension) < 0)
                return eLanguage.UNKNWON;
            return Languages[Array.IndexOf(Extensions, FileExtension)];
        }

        
        /// <summary>
        /// Loads keywords, comment and string rules and colours for the current editor, then
        /// recolours all lines. It returns without change when there is no current tab, the path is
        /// empty or keywords are already present, so changing language needs the keywords cleared
        /// first, as Save As does.
        /// </summary>
        void SyntaxHighlight(eLanguage Language = eLanguage.UNKNWON)
        {
            if (CurrentTabIndex == -1)
                return;

            sEditor tmp = lstEditors[CurrentTabIndex];

            if (tmp.FilePath.Length == 0)
                return;
            if (tmp.TextBox.Settings.Keywords.Count > 0) // already set
                return;

            // Without an explicit language the file extension decides; an unknown one leaves
            // colouring off.
            if (Language == eLanguage.UNKNWON)
                Language = GetLanguageUsedByFileName(tmp.FilePath);

            if(Language == eLanguage.FCS)
            {
                string[] KeyWords =
                new string[]{
                    "INCLUDE",
                    "STRINGTOWAIT",
                    "RESPONSETIMEOUT",
                    "RUN", 
                    "LOGON", "LOG", "EMPTYLOG", "LOGOFF", 
                    "PRINT", "MESSAGE", "ABORTBOX", "PRINTTIME", 
                    "CLS", 
                    "DELAYMS", "DELAY", "GRABTIME", "GETELAPSED",
                    "SERIALOPEN", "SERIALOPEN", "SERIALWAITFORRESPONSE", "SERIALCLOSE", 
                    "SHELLEXEC", 
                    "QUIT", "END"
                    };

                tmp.TextBox.Settings.Keywords.Clear();
                tmp.TextBox.Settings.Keywords.AddRange(KeyWords);
                tmp.TextBox.Settings.Comment = "#";
                // FCS strings use double quotes; Python colouring below treats only single quotes
                // as string delimiters.
                tmp.TextBox.Settings.StringDef = '"';
                tmp.TextBox.Settings.KeywordColor = Color.Blue;
                tmp.TextBox.Settings.CommentColor = Color.Green;
                tmp.TextBox.Settings.StringColor = Color.Gray;
                tmp.TextBox.Settings.IntegerColor = Color.Red;
                tmp.TextBox.Settings.EnableComments = true;
                tmp.TextBox.Settings.EnableStrings = true;
                tmp.TextBox.Settings.EnableIntegers = true;
                tmp.TextBox.ProcessAllLines();
            }
            else if(Language == eLanguage.PYTHON)
            {
                string[] Functions = 
                new string[]{
                    "Altelix.AbortBox", 
                    "Altelix.Cls",
                    "Altelix.Delay", "Altelix.Delayms", 
                    "Altelix.EmptyLog", 
                    "Altelix.GetElapsed", "Altelix.GetElapsedSeconds",  
                    "Altelix.GrabTime", 
                    "Altelix.Log", 
                    "Altelix.LogOff", "Altelix.LogOn",  
                    "Altelix.Message",
                    "Altelix.Print", "Altelix.PrintTime", 
                    "Altelix.Quit", 
                    "Altelix.Run", 
                    "Altelix.SerialClose", "Altelix.SerialOpen", 
                    "Altelix.SerialSend", "Altelix.SerialWaitForResponse", 
                    "Altelix.SetResponseTimeout", "Altelix.SetStringToWait", 
                    "Altelix.ShellExec"
                    };

                string[] ReservedWords =
                new string[]{
                    "finally", "class", "is", "return", "continue", "for", "lambda", "try", "def",
                    "from", "while", "and", "del", "global", "not", "with", "as", "elif", "if", "or", "yield",
                    "assert", "else", "import", "pass", "break", "except", "in", "raise"
                    };

                string[] Constants =
                new string[]{
                    "False", "True", "None"
                    };

                string[] AdditionalOperations =
                new string[]{
                    "int", "long", "float", "complex", "str", "repr", "eval", "tuple", "list", "set", "dict", "frozenset", "chr", "unichr", "ord", "hex", "oct", "None"
                    };

                tmp.TextBox.Settings.Keywords.Clear();
                tmp.TextBox.Settings.Keywords.AddRange(Functions);
                tmp.TextBox.Settings.Keywords.AddRange(ReservedWords);
                tmp.TextBox.Settings.Keywords.AddRange(Constants);
                tmp.TextBox.Settings.Keywords.AddRange(AdditionalOperations);
                tmp.TextBox.Settings.Comment = "#";
                tmp.TextBox.Settings.StringDef = '\'';
                tmp.TextBox.Settings.KeywordColor = Color.Blue;
                tmp.TextBox.Settings.CommentColor = Color.Red;
                tmp.TextBox.Settings.StringColor = Color.Gray;
                tmp.TextBox.Settings.IntegerColor = Color.Cyan;
                tmp.TextBox.Settings.EnableComments = true;
                tmp.TextBox.Settings.EnableStrings = true;
                tmp.TextBox.Settings.EnableIntegers = true;
                tmp.TextBox.ProcessAllLines();
            }
        }

        /// <summary>
        /// Opens the FCS reference PDF: from the program folder through the shell on Windows,
        /// otherwise from the shared doc folder through Global.OpenPDF. A missing file does
        /// nothing.
        /// </summary>
        private void btnMenu_Help_FCS_Click(object sender, EventArgs e)
        {
            if (Global.isWindows)
            {
                if (File.Exists(Path.Combine(Application.StartupPath, "altelix_scripting.pdf")))
                    Process.Start(Path.Combine(Application.StartupPath, "altelix_scripting.pdf"));
            }
            else
            {
                string FilePDF = Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "altelix_scripting.pdf" });
                if (File.Exists(FilePDF))
                    Global.OpenPDF(this, FilePDF);
            }
        }

        /// <summary>
        /// Same as the FCS reference, for the Python reference PDF.
        /// </summary>
        private void btnMenu_Help_Python_Click(object sender, EventArgs e)
        {
            if (Global.isWindows)
            {
                if (File.Exists(Path.Combine(Application.StartupPath, "python_scripting.pdf")))
                    Process.Start(Path.Combine(Application.StartupPath, "python_scripting.pdf"));
            }
            else
            {
                string FilePDF = Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "python_scripting.pdf" });
                if (File.Exists(FilePDF))
                    Global.OpenPDF(this, FilePDF);
            }
        }

        /// <summary>
        /// Opens the CHM help from the program folder; the menu item is disabled and hidden off
        /// Windows.
        /// </summary>
        private void btnMenu_Help_CHM_Click(object sender, EventArgs e)
        {
            if(File.Exists(Path.Combine(Application.StartupPath, "help.chm")))
                Process.Start(Path.Combine(Application.StartupPath, "help.chm"));
        }

        /// <summary>
        /// Opens the EPUB help, through the shell on Windows or Global.OpenEbook elsewhere, when
        /// the file exists.
        /// </summary>
        private void btnMenu_Help_EPUB_Click(object sender, EventArgs e)
        {
            if (Global.isWindows)
            {
                if (File.Exists(Path.Combine(Application.StartupPath, "help.epub")))
                    Process.Start(Path.Combine(Application.StartupPath, "help.epub"));
            }
            else
            {
                string FileEpub = Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "help.epub" });
                if (System.IO.File.Exists(FileEpub))
                    Global.OpenEbook(this, FileEpub);
            }
        }

        /// <summary>
        /// Returns the paths of open documents that exist as files; untitled documents are normally
        /// left out because their placeholder is not a file path.
        /// </summary>
        public List<string> GetListOfFilesBeingEditted()
        {
            List<string> FilesBeingEditted = new List<string>();
            for (int i = 0; i < lstEditors.Count; i++)
            {
                if(File.Exists(lstEditors[i].FilePath))
                    FilesBeingEditted.Add(lstEditors[i].FilePath);
            }

            return FilesBeingEditted;
        }

        /// <summary>
        /// Rebuilds the Open split-button dropdown from Global.RecentScripts, newest first; each
        /// item's Tag keeps its index in that list.
        /// </summary>
        public void UpdateRecentScriptsList()
        {
            btnMenu_Open.DropDownItems.Clear();
            if (Global.RecentScripts.Count == 0)
                return;
            
            for (int i = 0; i < Global.RecentScripts.Count; i++)
            {
                // The list is read from its end, so with three entries the first item shown is
                // entry 2 with Tag 2.
                string tmp = Global.RecentScripts[Global.RecentScripts.Count - i - 1];
                // Paths of 50 characters or more are shown as "..." plus the last 50 characters.
                ToolStripMenuItem btnapp = new ToolStripMenuItem(tmp.Length < 50 ? tmp : "..." + tmp.Substring(tmp.Length - 50));
                btnapp.Click += btnMenu_Open_List_Click;
                btnapp.Tag = Global.RecentScripts.Count - i - 1;
                btnapp.Visible = true;
                btnMenu_Open.DropDownItems.Add(btnapp);
            }
        }

        /// <summary>
        /// Opens the recent script stored at the item's Tag index. A missing file can be removed
        /// from the list, after which the menu is rebuilt.
        /// </summary>
        private void btnMenu_Open_List_Click(object sender, EventArgs e)
        {
            int index = (int)(((ToolStripMenuItem)sender).Tag);
            if (!System.IO.File.Exists(Global.RecentScripts[index]))
            {
                if (System.Windows.Forms.MessageBox.Show(this, "This script is no longer available or cannot be opened." + Environment.NewLine + "Would you like to remove it from the recent list?", "Remove?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    Global.RecentScripts.RemoveAt(index);
                    UpdateRecentScriptsList();
                }
                return;
            }

            bool fReload = false;
            int nTabFound = -1;
            for (int i = 0; i < lstEditors.Count; i++)
            {
                if (lstEditors[i].FilePath == Global.RecentScripts[index])
                {
                    if (MessageBox.Show(this, "The file is already open." + Environment.NewLine + "Would you like to reload it?", "Reload?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return;
                    nTabFound = i;
                    fReload = true;
                    break;
                }
            }

            ((frmMain)(Owner)).RecentScriptsList_Add(Global.RecentScripts[index]);
            // After the owner's RecentScriptsList_Add call the path is read from the last list
            // entry instead of the saved index, which may point elsewhere once the list has
            // changed.
            index = Global.RecentScripts.Count() - 1;
            OpenScript(Global.RecentScripts[index], fReload, nTabFound);
        }

        /// <summary>
        /// Reuses the tab menu's close logic, including the save prompt.
        /// </summary>
        private void btnMenu_Close_Click(object sender, EventArgs e)
        {
            mnuTab_Close.PerformClick();
        }

        private void tabEditors_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void tabEditors_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Guesses the language from code when the extension does not tell: comment lines are
        /// skipped, quoted text is removed, and the first line matching a Python call pattern or an
        /// FCS keyword decides. Code shorter than 3 characters after trimming is UNKNWON.
        /// </summary>
        eLanguage GetLanguageUsedByCode(string code)
        {
            string Line = "";
            code = code.Trim();
            if (code.Length < 3) // 3 chars at least
                return eLanguage.UNKNWON;
            // Splitting on both '\r' and '\n' leaves empty entries between the two halves of
            // "\r\n"; they are skipped below.
            string[] Lines = code.Split(new char[] { '\r', '\n' });
            for (int i = 0; i < Lines.Length; i++)
            {
                Line = Lines[i].Trim();
                if (Line.Length == 0)
                    continue;
                if (Line[0] == '#') // Comment
                    continue;

                Line = RemoveStrings(Line); // strings can false check

                // Python patterns are checked first and are case-sensitive call forms, e.g.
                // "Print('RUN')" becomes "Print()" after string removal and matches "Print(".
                if (Line.Contains("Run(") || 
                    Line.Contains("Print(") || 
                    Line.Contains("Cls(") || 
                    Line.Contains("Message(") || 
                    Line.Contains("PrintTime(") || 
                    Line.Contains("GrabTime(") || 
                    Line.Contains("Delayms(") || 
                    Line.Contains("GetElapsedSeconds(") || 
                    Line.Contains("GetElapsed("))
                    return eLanguage.PYTHON;
                // FCS keywords are upper case, so a line such as RUN "GETSERIAL" becomes "RUN "
                // and matches here.
                if (Line.Contains("@ALTELIX SCRIPT") || 
                    Line.Contains("STRINGTOWAIT") || 
                    Line.Contains("RESPONSETIMEOUT") || 
                    Line.Contains("RUN") || 
                    Line.Contains("MESSAGE") || 
                    Line.Contains("DELAYMS") || 
                    Line.Contains("DELAY") || 
                    Line.Contains("ABORTBOX") || 
                    Line.Contains("LOGON") || 
                    Line.Contains("EMPTYLOG") || 
                    Line.Contains("LOG") || 
                    Line.Contains("LOGOFF"))
                    return eLanguage.FCS;
            }
                
            return eLanguage.UNKNWON;
        }

        /// <summary>
        /// Returns text with every single- or double-quoted part removed, quotes included; a quote
        /// preceded by a backslash does not end the string. PRINT "a\"b" X becomes "PRINT  X", and
        /// an unclosed quote drops the rest of the line.
        /// </summary>
        private string RemoveStrings(string text)
        {
            string res = "";
            char InitChar = '\0';
            bool fIgnore = false;

            for (int i = 0; i < text.Length; i++)
            {
                if (fIgnore)
                {
                    if (text[i] == InitChar)
                    {
                        if (text[i - 1] != '\\')
                            fIgnore = false;
                    }
                    continue;
                }

                if ((text[i] == '\"') || (text[i] == '\''))
                {
                    InitChar = text[i];
                    fIgnore = true;
                    continue;
                }
                res = res + text[i].ToString();
            }
            return res;
        }

        /// <summary>
        /// Toggling the button takes focus away from the editor, so it is handed back for typing to
        /// continue.
        /// </summary>
        private void btnMenu_RunOnEnterKey_Click(object sender, EventArgs e)
        {
            if(CurrentTabIndex != -1)
                lstEditors[CurrentTabIndex].TextBox.Focus();
        }

        /// <summary>
        /// Tab area drag events share the form's logic so drops work over the tab control too.
        /// </summary>
        private void tabEditors_DragEnter(object sender, DragEventArgs e)
        {
            frmScriptEditor_DragEnter(sender, e);
        }

        private void tabEditors_DragDrop(object sender, DragEventArgs e)
        {
            frmScriptEditor_DragDrop(sender, e);
        }

        /// <summary>
        /// Opens an example file as a new untitled, unsaved document, so saving asks for a new name
        /// and does not touch the example itself. The path passed in is relative to the example
        /// base folder and already includes "scripts".
        /// </summary>
        private void NewFromExample(string path)
        {
            string tmp = "";
            string ExampleFolder = Global.isWindows ? Path.GetDirectoryName(Application.ExecutablePath) : Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower() });

            // A missing examples folder gets its own message, separate from a missing single file.
            if (!Directory.Exists(Path.Combine(ExampleFolder, "scripts")))
            {
                MessageBox.Show(this, "Examples folder was not found!", "Examples not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            path = Path.Combine(ExampleFolder, path);
            if (!File.Exists(path))
            {
                MessageBox.Show(this, "The file <" + path + "> could not be found!", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    tmp = sr.ReadToEnd();
                }
            }
            catch(Exception)
            {
                MessageBox.Show(this, "Error found while trying to read file <" + path + ">" + Environment.NewLine + "Ensure that file is not being used and there are enough read permisions.", "unable to read file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The example text is loaded only after reading succeeded, so a failed read creates no
            // tab.
            AddEditor();
            lstEditors[CurrentTabIndex].TextBox.Text = tmp;
            sEditor tmpEditor = lstEditors[CurrentTabIndex];
            tmpEditor.fSaved = false;
            lstEditors[CurrentTabIndex] = tmpEditor;
            btnMenu_Run.Enabled = true;

            if (CurrentTabIndex != -1)
                lstEditors[CurrentTabIndex].TextBox.Focus();

            // The new tab still has the placeholder path with no extension, so the language is
            // taken from the example's own file name.
            SyntaxHighlight(GetLanguageUsedByFileName(path));
        }

        /// <summary>
        /// Each of these handlers opens one fixed example file through NewFromExample.
        /// </summary>
        private void btnMenu_New_FCS_Intro_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example.fcs"));
        }

        private void btnMenu_New_FCS_C_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example_capture_and_read.fcs"));
        }

        private void btnMenu_New_Python_Intro_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example.py"));
        }

        private void btnMenu_New_Python_C_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example_capture_and_read.py"));
        }

        private void btnMenu_New_Python_Clog_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example_capture_HSI_logging.py"));
        }

        private void btnMenu_New_Python_CIE_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example_CIE.py"));
        }

        private void btnMenu_New_Python_ExtSerial_Click(object sender, EventArgs e)
        {
            NewFromExample(Path.Combine("scripts", "example_extserial.py"));
        }

        /// <summary>
        /// CHM visibility is set each time the Help menu opens.
        /// </summary>
        private void btnMenu_Help_DropDownOpening(object sender, EventArgs e)
        {
            btnMenu_Help_CHM.Visible = Global.isWindows;
        }

        /// <summary>
        /// Opens the examples folder itself in the system shell, when it exists.
        /// </summary>
        private void btnMenu_Help_Examples_Altelix_Click(object sender, EventArgs e)
        {
            string path = Global.isWindows ? Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "scripts") : Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "scripts" });
            if (Directory.Exists(path))
                Process.Start(path);
        }

        /// <summary>
        /// Same folder as the other examples entry; both menus lead to the one scripts folder.
        /// </summary>
        private void btnMenu_Help_Examples_Python_Click(object sender, EventArgs e)
        {
            string path = Global.isWindows ? Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "scripts") : Path.Combine(new string[] { "/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "scripts" });
            if (Directory.Exists(path))
                Process.Start(path);
        }
    }
}
