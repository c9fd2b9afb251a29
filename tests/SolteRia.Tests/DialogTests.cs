/*
 * Drives the main window's dialogs from the one UI thread that the Harness fixture keeps. Each
 * test opens a frmMain with StartMain and reaches private controls and handlers by reflection
 * through Harness.Field and Harness.Call. It closes the window in a finally block, so the next
 * test finds no leftover forms. A handler that opens a modal dialog is queued with Post, because a
 * blocking Ui call would wait until that dialog closes. The test thread then finds the dialog with
 * WaitForm and answers it. Several tests write Global fields, which every test in the App
 * collection shares.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PortableApp;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>
    /// Joining the App collection shares the single Harness instance, and xUnit runs tests of one
    /// collection one after another, which the single UI thread and the static Global state depend
    /// on.
    /// </summary>
    [Collection("App")]
    public class DialogTests
    {
        private readonly Harness h;
        public DialogTests(Harness harness) { h = harness; }

        private static ListBox List(Form form, string name) => Harness.Field<ListBox>(form, name);
        /// <summary>
        /// Read on the UI thread, because the window's controls belong to that thread.
        /// </summary>
        private string Command(frmMain main) => h.Ui(() => Harness.Field<TextBox>(main, "txtCommand").Text);

        [Fact]
        public void StartUpScriptWithoutPortAsksForTheDevice()
        {
            string script = Harness.TempFile("noport.fcs", "@ALTELIX SCRIPT\nPRINT \"picked\"\nRUN \"GETSERIAL\"\nEND\n");
            frmMain main = h.StartMain();
            try
            {
                // With no device port id stored and an empty second argument, the test expects
                // LoadStartUpScript to open the frmSelectLA picker for a script that has no @PORT
                // line.
                Global.Device_PortID = -1;
                // Queued rather than invoked, so the test thread stays free to answer the picker
                // while LoadStartUpScript waits for it.
                h.Post(() => main.LoadStartUpScript(script, ""));
                Form picker = h.WaitForm("frmSelectLA");
                // OK turning enabled is taken as the device list being filled before it is
                // searched.
                h.PollUi(() => Harness.Field<Button>(picker, "btnOK").Enabled);
                h.Ui(() =>
                {
                    ListBox devices = List(picker, "lstDevices");
                    // Entries read like "/dev/ttyUSB9 - SN:4321"; if none matches, FindIndex gives
                    // -1, which leaves nothing selected.
                    devices.SelectedIndex = devices.Items.Cast<object>().ToList().FindIndex(d => d.ToString().Contains(Harness.Port + " - SN:" + Harness.Serial));
                    Harness.Call(picker, "btnOK_Click", null, EventArgs.Empty);
                });
                // The failure text adds the status bar label, to show where the connection
                // stopped.
                Harness.Poll(() => h.Log(main).Contains("picked") && h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial), 15000, () => h.Log(main) + " | " + h.Ui(() => Harness.Field<ToolStripStatusLabel>(main, "lblStatus").Text));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void RecentCommandsWindowListsSentCommandsAndFillsTheCommandBox()
        {
            frmMain main = h.StartMain();
            try
            {
                // Set before connecting, so sending a command opens the recent-commands window.
                Global.Settings_ShowRecentCommandsList = true;
                h.Connect(main);
                h.Type(main, "GETNFIB");
                Form recent = h.WaitForm("frmCommands");
                h.Ui(() =>
                {
                    ListBox list = List(recent, "lstCommands");
                    // The newest sent command is the last item.
                    Assert.Equal("GETNFIB", list.Items[list.Items.Count - 1]);
                    list.SelectedIndex = list.Items.Count - 1;
                    Harness.Call(recent, "lstCommands_DoubleClick", list, EventArgs.Empty);
                });
                Assert.Equal("GETNFIB", Command(main));
                // A key press in the list is passed on to the command box and appended, so
                // "GETNFIB" plus 'X' gives "GETNFIBX".
                h.Ui(() => Harness.Call(recent, "lstCommands_KeyPress", null, new KeyPressEventArgs('X')));
                Assert.Equal("GETNFIBX", Command(main));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void CommandReferenceListsTheConnectedTypeAndFillsTheCommandBox()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                // Posted because the reference form opens as a dialog.
                h.Post(() => Harness.Call(main, "btnInfoCommands_Click", null, EventArgs.Empty));
                Form reference = h.WaitForm("frmCommandsInfo");
                h.Ui(() =>
                {
                    ListBox list = List(reference, "lstCommands");
                    Assert.Contains("GETRANGE", list.Items.Cast<string>());         // functional devices only
                    Assert.DoesNotContain("GETICTSTATUS", list.Items.Cast<string>()); // ICT only
                    list.SelectedItem = "GETXYALL";
                    Harness.Call(reference, "btnOK_Click", null, EventArgs.Empty);
                });
                // Waits for the form to hide before the command box is read.
                h.PollUi(() => !reference.Visible);
                Assert.Equal("GETXYALL", Command(main));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void DaisyChainConnectsWithTheSerialNumberGiven()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Ui(() => Harness.Call(main, "btnDaisyChainON_Click", null, EventArgs.Empty));
                // Posted because connecting with daisy chain on opens frmSN.
                h.Post(() =>
                {
                    var ports = Harness.Field<ToolStripComboBox>(main, "lstPorts");
                    ports.SelectedIndex = ports.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains(Harness.Port));
                    Harness.Call(main, "btnConnect_Click", null, EventArgs.Empty);
                });
                Form sn = h.WaitForm("frmSN");
                // A blank serial number is refused with a message box, and frmSN stays open for a
                // second try.
                h.Ui(() => Harness.Field<TextBox>(sn, "txtSN").Text = " ");
                h.Post(() => Harness.Call(sn, "btnOK_Click", null, EventArgs.Empty));
                Assert.Contains("serial number", h.AnswerMessageBox(DialogResult.OK));
                h.Ui(() => Harness.Field<TextBox>(sn, "txtSN").Text = "5678");
                // Invoked directly because a valid serial number closes frmSN without another
                // dialog.
                h.Ui(() => Harness.Call(sn, "btnOK_Click", null, EventArgs.Empty));
                h.PollUi(() => Harness.Field<ToolStripButton>(main, "btnDisconnect").Visible);
                Assert.True(Global.DaisyChainEnabled);
                Assert.Equal("5678", Global.DaisyChainSN);

                // Sending a command on the connected port is what turns the daisy-chain button
                // text to "DC: On".
                h.Type(main, "GETSERIAL");
                h.PollUi(() => Harness.Field<ToolStripDropDownButton>(main, "selectDC").Text == "DC: On");
                h.Ui(() => Harness.Call(main, "btnDisconnect_Click", null, EventArgs.Empty));
                h.Ui(() => Harness.Call(main, "btnDaisyChainOFF_Click", null, EventArgs.Empty));
                // Reconnecting after daisy chain is turned off must leave the global flag cleared.
                h.Connect(main);
                Assert.False(Global.DaisyChainEnabled);
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void MakePortableWritesTheCopyThatStartsPortable()
        {
            string drive = "/media/solteria-test-usb";
            Directory.CreateDirectory(drive);
            // The tmpfs mounted on the test folder gives the make-portable dialog a drive to list
            // and write to.
            Process.Start("mount", "-t tmpfs -o size=256m /usb-stand-in " + drive).WaitForExit();   // Mono lists mounts whose source starts with /
            frmMain main = h.StartMain();
            try
            {
                h.Post(() => Harness.Call(main, "btnHelp_MakePortable_Click", null, EventArgs.Empty));
                Form portable = h.WaitForm("frmMakePortable");
                h.Ui(() =>
                {
                    ListBox drives = List(portable, "lstDrives");
                    drives.SelectedIndex = drives.Items.Cast<string>().ToList().FindIndex(d => d.Contains(drive));
                });
                // Posted because success is reported in a modal message box.
                h.Post(() => Harness.Call(portable, "btnOK_Click", null, EventArgs.Empty));
                Assert.Contains("has been made portable", h.AnswerMessageBox(DialogResult.OK));

                // The copy is expected under altelix-linux/bin with the running executable's name,
                // with portable.ini under etc/terminal.
                string exe = Path.Combine(drive, "altelix-linux", "bin", Path.GetFileName(Application.ExecutablePath));
                Assert.True(File.Exists(exe));
                Assert.True(File.Exists(Path.Combine(drive, "altelix-linux", "etc", "terminal", "portable.ini")));
                // The copy must be recognised as portable for the "Terminal" app name.
                Assert.True(new PortableAppClass(null).isPortableApp(exe, "Terminal"));
            }
            finally
            {
                // The nested finally unmounts the folder even when closing the window fails.
                try { h.Close(main); }
                finally { Process.Start("umount", drive).WaitForExit(); }
            }
        }
    }
}
