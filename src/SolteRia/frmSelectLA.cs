/*
 * Lets the user pick a detected device to run a script on. A timer polls Global.DetectionCompleted
 * without blocking, and once it is signalled the list is filled from Global.AvailableDevices in
 * order. The index stored in Global.FormResponse on OK is therefore an index into
 * Global.AvailableDevices.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    public partial class frmSelectLA : Form
    {
        public frmSelectLA()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        #region Events

        private void frmSelectLA_Load(object sender, EventArgs e)
        {
            // Detection may still be running: the list is filled once it has finished
            tmrDetection.Start();
        }

        private void tmrDetection_Tick(object sender, EventArgs e)
        {
            // WaitOne(0) returns at once; false means detection is still running, so the next tick
            // tries again and the form stays responsive.
            if (!Global.DetectionCompleted.WaitOne(0))
                return;

            // Stopping first ensures the list is filled only once.
            tmrDetection.Stop();
            lblInfo.Text = "Select the device to run the script on:";

            for (int i = 0; i < Global.AvailableDevices.Count; i++)
            {
                Global.sDevice D = Global.AvailableDevices[i];
                // Each entry shows the port, serial number, hardware descriptor and fibre count.
                lstDevices.Items.Add(D.PortName + " - SN:" + D.SN + ", " + D.HwDescriptor + ", " + D.nFib.ToString() + " fib");
            }

            if (lstDevices.Items.Count > 0)
                lstDevices.SelectedIndex = 0;
            else
                lblInfo.Text = "No devices found!";
            // OK is enabled only when at least one device was found.
            btnOK.Enabled = lstDevices.Items.Count > 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstDevices.SelectedIndex == -1)
                return;

            Global.FormResponse = lstDevices.SelectedIndex;
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
