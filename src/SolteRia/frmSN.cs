/*
 * Asks for a device serial number, prefilled from Global.DaisyChainSN. OK rejects blank or
 * whitespace-only input with a warning and keeps the dialog open. Otherwise it stores the trimmed
 * text in SelectedSN and closes with OK, for the caller to read after ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    public partial class frmSN : Form
    {
        /// <summary>
        /// Stays empty unless the dialog closed with OK.
        /// </summary>
        public string SelectedSN = "";

        public frmSN()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        #region Events

        private void frmSN_Load(object sender, EventArgs e)
        {
            txtSN.Text = Global.DaisyChainSN;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtSN.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please, enter the serial number of the device!", "Serial number not set", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            SelectedSN = txtSN.Text.Trim();
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
