/*
 * Lists the commands available for the connected device type. On load it picks a resource text by
 * Global.Device_Type and splits it into one command per line. OK passes the selected command to
 * the owner's SetCommand and closes with OK; with nothing selected it does nothing. The Owner must
 * be a frmMain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    public partial class frmCommandsInfo : Form
    {
        public frmCommandsInfo()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        #region Events

        private void frmCommandsInfo_Load(object sender, EventArgs e)
        {
            // Any device type not tested below falls back to the functional command list.
            string Commands;

            // Command list of the connected device type
            if (Global.Device_Type == Global.eDeviceType.SPECTROMETER)
                Commands = Properties.Resources.commands_spectrometer;
            else if (Global.Device_Type == Global.eDeviceType.RGB_ANALYSER)
                Commands = Properties.Resources.commands_RGB;
            else if (Global.Device_Type == Global.eDeviceType.ICT)
                Commands = Properties.Resources.commands_ict;
            else
                Commands = Properties.Resources.commands_functional;

            // Splitting on both \r and \n and dropping empty entries handles CRLF or LF text and
            // blank lines: "a\r\nb" gives a and b.
            lstCommands.Items.AddRange(Commands.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstCommands.SelectedIndex == -1)
                return;

            ((frmMain)Owner).SetCommand(lstCommands.SelectedItem.ToString());
            // Setting DialogResult closes the modal form.
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
