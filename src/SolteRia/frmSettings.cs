/*
 * Shows the application's settings as a modal dialog backed by static values on Global. Load
 * copies each Global setting into its control, and the OK handler validates the logging options,
 * writes every control back to Global, calls Global.ConfigSave and closes with DialogResult.OK.
 * Escape or the Close button ends the dialog with Cancel and leaves Global untouched. The logging
 * checkbox decides whether the path box, the file button and the Rx/Tx boxes can be used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace SolteRia
{
    public partial class frmSettings : Form
    {
        public frmSettings ()
        {
            InitializeComponent();

            // Outside Windows the form gets a fixed light grey background, and its controls are
            // recolored before it is shown.
            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        #region Eventos

        /// <summary>
        /// Fills every control from the current Global values so the dialog always opens on the
        /// saved state.
        /// </summary>
        private void frmSettings_Load(object sender, EventArgs e)
        {
            chkLogging.Checked = Global.Logging_Enabled;
            txtloggingPath.Text = Global.Logging_File;
            chkLogRx.Checked = Global.Logging_Rx;
            chkLogTx.Checked = Global.Logging_Tx;
            // Set directly because changing chkLogging.Checked raises CheckedChanged only when the
            // value differs; if both are false, no event would run.
            txtloggingPath.Enabled = btnLogging_SelectFile.Enabled = chkLogRx.Enabled = chkLogTx.Enabled = Global.Logging_Enabled;

            // One radio button is checked only when Settings_SessionType is one of these four
            // values; otherwise none is, and btnOK's else-if chain then leaves the saved value as
            // it was.
            optSession_Device.Checked  =  Global.Settings_SessionType == Global.eSessionType.DEVICE_SESSION;
            optSession_Global.Checked  =  Global.Settings_SessionType == Global.eSessionType.GLOBAL_SESSION;
            optSession_Connect.Checked =  Global.Settings_SessionType == Global.eSessionType.ON_CONNECT;
            optSession_Start.Checked   =  Global.Settings_SessionType == Global.eSessionType.ON_START;
						
            chkEchoTx.Checked = Global.Settings_EchoCommands;
            chkConnectionStatus.Checked = Global.Settings_PrintConnectionStatus;
            chkPrintCommandTs.Checked = Global.Settings_PrintTimestampOnSend;
			chkSpecialChars.Checked = Global.Settings_PrintSpecialChars;
			chkShowRecentCommands.Checked = Global.Settings_ShowRecentCommandsList;
            chkAutocomplete.Checked = Global.Settings_AutoComplete;
            chkPrintScriptInfo.Checked = Global.Settings_PrintScriptInfo;
            chkPrintScriptExecTime.Checked = Global.Settings_PrintScriptExecTime;

            // These two are complementary, so exactly one is always checked.
            optExecScript_Run.Checked = Global.Settings_ScriptExtCall_Run;
            optExecScript_Open.Checked = !Global.Settings_ScriptExtCall_Run;

            Global.ColorizeControls(this.Controls);
        }

        /// <summary>
        /// btnOK has no DialogResult of its own, so the form closes only when the end of this
        /// method is reached; each failed check shows a warning and returns with the dialog still
        /// open and Global unchanged.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (chkLogging.Checked)
            {
                // Check if we have all logging options correct
                if (txtloggingPath.Text.Length == 0)
                {
                    MessageBox.Show(this, "You must select a destination file for the Logging!", "Logging file not set", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Rejecting invalid path characters first keeps them away from the Path calls
                // below.
                if (txtloggingPath.Text.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                {
                    MessageBox.Show(this, "Destination path for logging file does not exists", "Logging file not set", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                string sPath = Path.GetDirectoryName(txtloggingPath.Text);
                string sFile = Path.GetFileName(txtloggingPath.Text);
                // For example, "C:\logs\out" has no extension and is refused, while
                // "C:\logs\out.txt" passes.
                if (Path.GetExtension(txtloggingPath.Text).Length == 0)
                { 
                    MessageBox.Show(this, "Logging file should have an extension!", "Missing file extension", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A bare name such as "out.txt" yields an empty directory string, which
                // Directory.Exists reports as missing, so a full path is required.
                if (!Directory.Exists(sPath))
                {
                    MessageBox.Show(this, "Destination path for logging file does not exists", "Logging file not set", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (sFile.Length == 0)
                {
                    MessageBox.Show(this, "You must select a destination file for the Logging!", "Logging file not set", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Logging must record at least one direction of traffic.
                if (!chkLogRx.Checked && !chkLogTx.Checked)
                {
                    MessageBox.Show(this, "Please, select at least one data type to be logged (Transmited or Received)!", "Select data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            Global.Logging_Enabled = chkLogging.Checked;
            // The path is stored even when logging is disabled, and in that case it is not
            // validated.
            Global.Logging_File = txtloggingPath.Text;
            Global.Logging_Rx = chkLogRx.Checked;
            Global.Logging_Tx = chkLogTx.Checked;

            if (optSession_Device.Checked) Global.Settings_SessionType = Global.eSessionType.DEVICE_SESSION;
            else if (optSession_Global.Checked) Global.Settings_SessionType = Global.eSessionType.GLOBAL_SESSION;
            else if (optSession_Connect.Checked) Global.Settings_SessionType = Global.eSessionType.ON_CONNECT;
            else if (optSession_Start.Checked) Global.Settings_SessionType = Global.eSessionType.ON_START;

			Global.Settings_EchoCommands = chkEchoTx.Checked;
            Global.Settings_PrintConnectionStatus = chkConnectionStatus.Checked;
            Global.Settings_PrintTimestampOnSend = chkPrintCommandTs.Checked;
            Global.Settings_PrintSpecialChars = chkSpecialChars.Checked;
			Global.Settings_ShowRecentCommandsList = chkShowRecentCommands.Checked;
            Global.Settings_AutoComplete = chkAutocomplete.Checked;
            Global.Settings_PrintScriptInfo = chkPrintScriptInfo.Checked;
            Global.Settings_PrintScriptExecTime = chkPrintScriptExecTime.Checked;
            Global.Settings_ScriptExtCall_Run = optExecScript_Run.Checked;

            // Settings are persisted before DialogResult is set, which then closes the modal
            // dialog.
            Global.ConfigSave(this);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Logging selected checkbox changed
        /// </summary>
        private void chkLogging_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the four logging controls usable only while logging is enabled.
            txtloggingPath.Enabled = btnLogging_SelectFile.Enabled = chkLogRx.Enabled = chkLogTx.Enabled = chkLogging.Checked;
        }

        /// <summary>
        /// Triggered when a key is released (user wants to cancel)
        /// </summary>
        private void frmSettings_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees Escape even when a child control has focus.
            if (e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Button for selecting logging file was clicked
        /// </summary>
        private void btnLogging_SelectFile_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once a file has been chosen or the dialog is
            // cancelled.
            using (SaveFileDialog sFileSelect = new SaveFileDialog())
            {
                sFileSelect.Title = "Select log file...";
                sFileSelect.Filter = "Text files (*.txt)|*.txt|Log files (*.log)|*.log|Data files (*.dat)|*.dat|All files (*.*)|*.*";

                // If a file is already selected --> try to initialize path in the right folder
                if (Global.Logging_File.Length > 0)
                {
                    string sDir = Path.GetDirectoryName(Global.Logging_File);
                    if (Directory.Exists(sDir)) sFileSelect.InitialDirectory = sDir;

                    // The saved setting is used here, not the text box; ".LOG" becomes "log",
                    // found at index 1, giving FilterIndex 2 because filter indexes start at 1; an
                    // extension such as ".csv" keeps the default filter.
                    string sExt = Path.GetExtension(Global.Logging_File).ToLower().Replace(".", "");
                    int iExt = Array.IndexOf(new string[] { "txt", "log", "dat" }, sExt);
                    if (iExt >= 0) sFileSelect.FilterIndex = iExt + 1;
                }

                // The chosen file only fills the text box; Global changes when OK is pressed.
                if (sFileSelect.ShowDialog(this) == DialogResult.OK)
                {
                    txtloggingPath.Text = sFileSelect.FileName;
                }
            }
        }

        #endregion
    }
}
