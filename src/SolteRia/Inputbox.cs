/*
 * Builds a fixed-size text prompt in code once, in the constructor. Show sets the title, prompt
 * and masking and clears the text on each call before running the form modally, so one instance
 * can be reused. The typed text is exposed through Value only when the dialog closes with OK.
 * Dispose releases the form together with the controls it contains.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteRia
{
    /// <summary>
    /// Modal prompt for a line of text (or a password)
    /// </summary>
    public class Inputbox : IDisposable
    {
        private readonly Form frmInput = new Form();
        private readonly Label lblPrompt = new Label();
        private readonly TextBox txtValue = new TextBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public string Value = "";

        public Inputbox()
        {
            lblPrompt.SetBounds(12, 12, 276, 16);
            txtValue.SetBounds(12, 32, 276, 20);
            btnOK.SetBounds(118, 64, 82, 26);
            btnOK.Text = "OK";
            // Giving the buttons a DialogResult makes a click close the modal form with that
            // result, without click handlers.
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.SetBounds(206, 64, 82, 26);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            frmInput.Name = "Inputbox";
            frmInput.ClientSize = new Size(300, 102);
            frmInput.Controls.AddRange(new Control[] { lblPrompt, txtValue, btnOK, btnCancel });
            frmInput.FormBorderStyle = FormBorderStyle.FixedDialog;
            frmInput.MaximizeBox = false;
            frmInput.MinimizeBox = false;
            frmInput.ShowInTaskbar = false;
            // Enter presses OK and Esc presses Cancel.
            frmInput.AcceptButton = btnOK;
            frmInput.CancelButton = btnCancel;

            // On platforms other than Windows the form gets a fixed light grey background and
            // Global.ColorizeControls is applied to its controls.
            if (!Global.isWindows)
            {
                frmInput.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(frmInput.Controls);
            }
        }

        public DialogResult Show(IWin32Window owner, string title, string prompt, FormStartPosition position, bool password)
        {
            frmInput.Text = title;
            // CenterParent needs an owner, so with no owner the dialog is centred on the screen
            // instead.
            frmInput.StartPosition = (owner == null && position == FormStartPosition.CenterParent) ? FormStartPosition.CenterScreen : position;
            lblPrompt.Text = prompt;
            txtValue.UseSystemPasswordChar = password;
            // Clears any text left from an earlier call on the same instance.
            txtValue.Text = "";

            DialogResult Result = frmInput.ShowDialog(owner);
            // Value is empty after Cancel or after closing the window.
            Value = Result == DialogResult.OK ? txtValue.Text : "";
            return Result;
        }

        public void Dispose()
        {
            frmInput.Dispose();
        }
    }
}
