/*
 * Shows the history of sent commands. On load it takes Global.RecentCommands, AddCommand appends
 * later ones, and both scroll to the newest entry. Double-click or Enter passes the selected
 * command to the owner's SetCommand, and other printable keys go to the owner's TransferCharTyped.
 * The Owner must be a frmMain or the casts throw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    public partial class frmCommands : Form
    {
        public frmCommands()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        /// <summary>
        /// Appends the newest command sent
        /// </summary>
        public void AddCommand(string Command)
        {
            lstCommands.Items.Add(Command);
            // Scrolls so the newest command is visible.
            lstCommands.TopIndex = lstCommands.Items.Count - 1;
        }

        #region Events

        private void frmCommands_Load(object sender, EventArgs e)
        {
            lstCommands.Items.AddRange(Global.RecentCommands.ToArray());
            if (lstCommands.Items.Count > 0)
                lstCommands.TopIndex = lstCommands.Items.Count - 1;
        }

        private void lstCommands_DoubleClick(object sender, EventArgs e)
        {
            if (lstCommands.SelectedIndex != -1)
                ((frmMain)Owner).SetCommand(lstCommands.SelectedItem.ToString());
        }

        private void lstCommands_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marks every key as handled so the list box does not act on it itself.
            e.Handled = true;
            if (e.KeyChar == '\r')
                lstCommands_DoubleClick(sender, e);
            else if (e.KeyChar >= ' ')
                ((frmMain)Owner).TransferCharTyped(e.KeyChar);
        }

        #endregion
    }
}
