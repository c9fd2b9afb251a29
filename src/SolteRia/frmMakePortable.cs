/*
 * Copies the running application to a chosen USB drive. On load it lists the drives found by
 * USBDrives and keeps their paths in DrivePaths. On OK, PortableAppClass sets up folders, then the
 * executable, the DLLs beside it and any documentation folder are copied, settings are written and
 * a link is created. The form stays disabled with a wait cursor while this runs. A false result
 * from CopyExecutable or WriteAppSettings, or an exception, ends early and re-enables the form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PortableApp;

namespace SolteRia
{
    public partial class frmMakePortable : Form
    {
        /// <summary>
        /// Parallel to lstDrives.Items: index i of both refers to the same drive.
        /// </summary>
        private string[] DrivePaths = new string[0];

        public frmMakePortable()
        {
            InitializeComponent();

            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        #region Events

        private void frmMakePortable_Load(object sender, EventArgs e)
        {
            USBDrives Drives = new USBDrives();

            // Returns before btnOK is enabled, so no copy can start.
            if (Drives.FindAvailable() == 0)
            {
                lblInfo.Text = "No USB drive has been found!";
                return;
            }

            lstDrives.Items.AddRange(Drives.GetDescriptions());
            DrivePaths = Drives.GetPaths();
            lstDrives.SelectedIndex = 0;
            btnOK.Enabled = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstDrives.SelectedIndex == -1)
                return;

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                PortableAppClass PA = new PortableAppClass(this);
                PA.ConfigurePaths(DrivePaths[lstDrives.SelectedIndex], "App", Global.AppDataFolder);
                PA.CreateDirectories();

                // A false result stops the copy and gives the form back to the user; no message is
                // shown here.
                if (!PA.CopyExecutable(Application.ExecutablePath))
                {
                    this.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }

                // Libraries the program needs beside its executable
                foreach (string Library in Directory.GetFiles(Application.StartupPath, "*.dll"))
                    File.Copy(Library, Path.Combine(PA.GetAppPath(), Path.GetFileName(Library)), true);

                // Documentation, with progress
                string DocsPath = Global.isWindows ? Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation") : Path.Combine("/", "usr", "share", "doc", "altelix", "documentation");
                if (Directory.Exists(DocsPath))
                {
                    // The bar's range is the number of files, which UpdateProgress advances as
                    // they are copied.
                    pbCopy.Maximum = PA.GetFileCount(DocsPath);
                    PA.CopyRecursively(DocsPath, Path.GetDirectoryName(PA.GetDocumentationPath()), UpdateProgress);
                }

                if (!PA.WriteAppSettings())
                {
                    this.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }
                PA.CreateAppLink("SolteRia", "SolteRia");
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(this, "The application could not be made portable." + Environment.NewLine + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Enabled = true;
                return;
            }

            this.Cursor = Cursors.Default;
            // The success message names the drive by its list text, and DialogResult closes the
            // form.
            MessageBox.Show(this, "The application has been made portable on " + lstDrives.Text + ".", "Portable application", MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }

        private bool UpdateProgress(int FilesCopied)
        {
            // The value is clamped to Maximum, because a larger value makes the progress bar
            // throw. With Maximum 10 and Value 9, adding 3 gives 10. DoEvents lets the bar repaint
            // while the copy runs on the UI thread.
            pbCopy.Value = Math.Min(pbCopy.Maximum, pbCopy.Value + FilesCopied);
            Application.DoEvents();
            return true;
        }

        #endregion
    }
}
