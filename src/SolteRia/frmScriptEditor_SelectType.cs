/*
 * Asks which kind of script to create and whether to start from a template. The answer is returned
 * through Global.FormResponse and Global.FormResponse2 before the form closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    public partial class frmScriptEditor_SelectType : Form
    {
        public frmScriptEditor_SelectType()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);

                // Python scripts are not available on Linux
                optPython.Visible = false;
            }
        }

        #region Events

        private void btnOK_Click(object sender, EventArgs e)
        {
            // FormResponse is "FCS" unless the Python option is checked; FormResponse2 is the
            // template flag.
            Global.FormResponse = optPython.Checked ? "PYTHON" : "FCS";
            Global.FormResponse2 = chkTemplate.Checked;
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
