/*
 * Drives the main window end to end through the shared Harness. Each test starts frmMain, connects
 * to a serial port the harness provides, and acts through private handlers reached by reflection
 * or through typed commands. It then checks the log, the status label, files on disk and static
 * Global state. Replies arrive asynchronously, so checks wait with Poll or PollUi. A handler that
 * opens a modal dialog goes through Post and is then answered by AnswerMessageBox or
 * AnswerFileDialog, whereas Ui hands back the handler's result. Every test closes the window in a
 * finally block and puts back any Global flag it changed, because later tests in the collection
 * share that state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>
    /// Sharing the "App" collection keeps these tests from running in parallel with the other
    /// classes in it, which matters because they all use static Global state and one harness.
    /// </summary>
    [Collection("App")]
    public class MainWindowTests
    {
        private readonly Harness h;
        public MainWindowTests(Harness harness) { h = harness; }

        [Fact]
        public void StartDetectConnectAndSendGetSerial()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Type(main, "GETSERIAL");
                // The log shows the echoed command with the reply on the next line, so the serial
                // number must follow GETSERIAL and a newline directly.
                Harness.Poll(() => h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void ConnectAtAChosenRateAndDisconnect()
        {
            frmMain main = h.StartMain();
            try
            {
                // The rate is chosen before Connect, so the port opens at it; the status label
                // then reads "<port> @ 115200 baud, SN:<serial>".
                h.Ui(() => Harness.Field<ToolStripComboBox>(main, "lstUARTspeed").SelectedItem = "115200 baud");
                h.Connect(main);
                Assert.Contains(Harness.Port + " @ 115200 baud, SN:" + Harness.Serial, h.Ui(() => Harness.Field<ToolStripStatusLabel>(main, "lblStatus").Text));

                h.Ui(() => Harness.Call(main, "btnDisconnect_Click", null, EventArgs.Empty));
                Assert.True(h.Ui(() => Harness.Field<ToolStripButton>(main, "btnConnect").Visible));
                // ComPort is read from Global.Comm by reflection: disconnecting must close the
                // underlying SerialPort, not only swap the visible buttons.
                Assert.False(((System.IO.Ports.SerialPort)Harness.Get(Global.Comm, "ComPort")).IsOpen);
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void PortWithoutAnAltelixDeviceIsRefused()
        {
            // Global is shared by the whole collection, so the finally block sets this flag back
            // to true.
            Global.DeviceDetection = false;
            // Two ports, one name the beginning of the other (the later one is listed first)
            const string longerPort = "/dev/ttyUSB60", shorterPort = "/dev/ttyUSB6";
            // Each process is expected to create its port path; polling for the file makes sure
            // both ports exist before the window starts and lists them.
            var longer = Harness.StartStandIn(longerPort, "6060", "Altelix 5-F");
            Harness.Poll(() => File.Exists(longerPort));
            var shorter = Harness.StartStandIn(shorterPort, "6666", "Altelix 5-F");
            Harness.Poll(() => File.Exists(shorterPort));
            frmMain main = h.StartMain();
            try
            {
                // Nothing picked: Connect asks for a device
                h.Ui(() => { Harness.Field<ToolStripComboBox>(main, "lstPorts").SelectedIndex = -1; Harness.Call(main, "btnConnect_Click", null, EventArgs.Empty); });
                // With SelectedIndex -1 the connect handler stops at this status message and opens
                // nothing.
                Assert.Equal("Please, select a device...", h.Ui(() => Harness.Field<ToolStripStatusLabel>(main, "lblStatus").Text));

                // answerLater leaves the error box open so the test can read its text and answer
                // OK itself.
                h.Connect(main, Harness.OtherPort, answerLater: true);
                Assert.Contains("Unable to identify a valid Altelix device connected to " + Harness.OtherPort, h.AnswerMessageBox(DialogResult.OK));
                // The window is not enabled again until the box is dismissed; checking the buttons
                // before that could see an intermediate state.
                h.PollUi(() => main.Enabled);
                Assert.False(h.Ui(() => Harness.Field<ToolStripButton>(main, "btnDisconnect").Visible));
                // A port that failed identification stays in AvailableDevices, marked
                // NOT_DETECTED.
                Assert.Equal(Global.eDeviceStatus.NOT_DETECTED, Global.AvailableDevices.First(d => d.PortName == Harness.OtherPort).Status);

                // The port picked is the one opened
                h.Connect(main, longerPort);
                // SN:6060 can only come from longerPort's process; if the shorter name had matched
                // by prefix, the label would show 6666.
                Assert.Contains(longerPort + " @ 57600 baud, SN:6060", h.Ui(() => Harness.Field<ToolStripStatusLabel>(main, "lblStatus").Text));
            }
            finally
            {
                Global.DeviceDetection = true;
                // The nested finally deletes both port paths and kills both processes even when
                // closing the window throws.
                try { h.Close(main); }
                finally { File.Delete(longerPort); File.Delete(shorterPort); longer.Kill(); shorter.Kill(); }
            }
        }

        [Fact]
        public void TypedCommandsHistoryAndTheTerminalsOwnCommands()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Type(main, "GETSERIAL");
                Harness.Poll(() => h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial));
                h.Type(main, "GETNFIB");
                // This reply gets a 15000 limit, and the current log is handed to Poll for its
                // failure report.
                Harness.Poll(() => h.Log(main).Contains("GETNFIB" + Environment.NewLine + "20"), 15000, () => h.Log(main));

                // History with the arrow keys
                string Arrow(Keys key) => h.Ui(() =>
                {
                    var box = Harness.Field<TextBox>(main, "txtCommand");
                    // The handler is called directly with the text box as sender; the box's text
                    // after the call is the history entry it selected.
                    Harness.Call(main, "txtCommand_KeyDown", box, new KeyEventArgs(key));
                    return box.Text;
                });
                // Up walks back from the newest command (GETNFIB, then GETSERIAL) and Down steps
                // forward again to GETNFIB.
                Assert.Equal("GETNFIB", Arrow(Keys.Up));
                Assert.Equal("GETSERIAL", Arrow(Keys.Up));
                Assert.Equal("GETNFIB", Arrow(Keys.Down));

                // LOGON: writes what is sent and received to the file until LOGOFF
                string file = Harness.TempFile("typed.log");
                // TX and RX ask the log file to record both directions; the poll below waits until
                // GETVERSION's reply has reached the file.
                h.Type(main, "LOGON:" + file + ",TX,RX");
                h.Type(main, "GETVERSION");
                Harness.Poll(() => File.Exists(file) && File.ReadAllText(file).Contains("3.4.1"), 15000, () => "log file: " + (File.Exists(file) ? File.ReadAllText(file) : "none") + "; log: " + h.Log(main));
                h.Type(main, "LOGOFF");
                h.Type(main, "GETHW");
                // Waiting for GETHW's reply makes sure GETHW was sent after LOGOFF before the file
                // is checked for its absence.
                Harness.Poll(() => h.Log(main).Contains("Altelix 5-F"), 15000, () => h.Log(main));
                Assert.Contains("GETVERSION", File.ReadAllText(file));
                Assert.DoesNotContain("GETHW", File.ReadAllText(file));

                // BUSGET<serial> and BUSFREE switch the daisy chain
                h.Type(main, "BUSGET" + Harness.Serial);
                // No wait is needed: typing BUSGET<serial> sets the daisy-chain flags before Type
                // returns.
                Assert.True(Global.DaisyChainEnabled && Global.DaisyChainSN == Harness.Serial);
                h.Type(main, "BUSFREE");
                Assert.False(Global.DaisyChainEnabled);

                // SETBAUD reconnects at the new rate
                h.Type(main, "SETBAUD115200", answerLater: true);
                // SETBAUD asks for confirmation; after Yes the port reopens, and the poll waits
                // for the window to be enabled and for the new rate in the status label.
                Assert.Contains("change the baudrate", h.AnswerMessageBox(DialogResult.Yes));
                h.PollUi(() => main.Enabled && Harness.Field<ToolStripStatusLabel>(main, "lblStatus").Text.Contains("@ 115200 baud"));

                // CLS clears the log, CLOSE disconnects
                h.Type(main, "CLS", answerLater: true);
                h.AnswerMessageBox(DialogResult.Yes);
                // CLS asks before clearing, so the log is empty only once the box has been
                // answered Yes.
                h.PollUi(() => h.Log(main).Length == 0);
                h.Type(main, "CLOSE");
                // CLOSE disconnects at once, so the Connect button is visible without any wait.
                Assert.True(h.Ui(() => Harness.Field<ToolStripButton>(main, "btnConnect").Visible));
            }
            finally { Global.DaisyChainEnabled = false; h.Close(main); }
        }

        [Fact]
        public void LogIsSavedToAFileAndCleared()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Type(main, "GETNFIB");
                Harness.Poll(() => h.Log(main).Contains("GETNFIB" + Environment.NewLine + "20"));

                string file = Harness.TempFile("log.txt");
                // Post is used because the save handler opens a file dialog that the next line
                // answers.
                h.Post(() => Harness.Call(main, "btnSave_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(file);
                Harness.Poll(() => File.Exists(file) && File.ReadAllText(file).Contains("GETNFIB"));

                // Printed on the printer CUPS offers: its PDF printer writes ~/PDF
                string printed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
                // Files already in the folder are counted first, so only a new file proves that
                // this print happened.
                int before = Directory.Exists(printed) ? Directory.GetFiles(printed).Length : 0;
                h.Post(() => Harness.Call(main, "btnPrint_Click", null, EventArgs.Empty));
                // The print dialog is found by the form name DialogForm and accepted through its
                // AcceptButton.
                Form print = h.WaitForm("DialogForm");
                h.Ui(() => ((Button)print.AcceptButton).PerformClick());
                Harness.Poll(() => Directory.Exists(printed) && Directory.GetFiles(printed).Length > before, 30000);

                h.Post(() => Harness.Call(main, "btnClearLog_Click", null, EventArgs.Empty));
                h.AnswerMessageBox(DialogResult.Yes);
                h.PollUi(() => h.Log(main).Length == 0);

                // An empty log is neither saved nor printed
                foreach (string button in new[] { "btnSave_Click", "btnPrint_Click" })
                {
                    // With the log cleared, each handler shows this message instead of opening a
                    // dialog.
                    h.Post(() => Harness.Call(main, button, null, EventArgs.Empty));
                    Assert.Contains("The data box is empty!", h.AnswerMessageBox(DialogResult.OK));
                }
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void SettingsAreSavedInSettingsIni()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Post(() => Harness.Call(main, "btnSettings_Click", null, EventArgs.Empty));
                Form settings = h.WaitForm("frmSettings");
                h.Ui(() =>
                {
                    Harness.Field<CheckBox>(settings, "chkPrintCommandTs").Checked = true;
                    Harness.Call(settings, "btnOK_Click", null, EventArgs.Empty);
                });
                // Pressing OK writes settings.ini in Global.AppData at once, before the window
                // closes.
                Assert.Contains("PrintTimestampOnSend=True", File.ReadAllText(Path.Combine(Global.AppData, "settings.ini")));

                h.Type(main, "GETSERIAL");
                // The enabled setting prefixes each sent command with a [hh:mm:ss.fff] timestamp.
                Harness.Poll(() => System.Text.RegularExpressions.Regex.IsMatch(h.Log(main), @"\[\d\d:\d\d:\d\d\.\d{3}\] GETSERIAL"));

                // Read back at the next start
                h.Close(main);
                // Resetting the value in memory means only reading settings.ini at the next start
                // can make it true again.
                Global.Settings_PrintTimestampOnSend = false;
                main = h.StartMain();
                Assert.True(Global.Settings_PrintTimestampOnSend);
            }
            finally { Global.Settings_PrintTimestampOnSend = false; h.Close(main); }
        }

        [Fact]
        public void SessionsRestoreTheLogAndRecentCommands()
        {
            frmMain main = h.StartMain();
            try
            {
                // The first round tests the device session and the second the global one; each
                // round sets its type through the settings dialog.
                foreach (string session in new[] { "optSession_Device", "optSession_Global" })
                {
                    h.Post(() => Harness.Call(main, "btnSettings_Click", null, EventArgs.Empty));
                    Form settings = h.WaitForm("frmSettings");
                    h.Ui(() =>
                    {
                        Harness.Field<RadioButton>(settings, session).Checked = true;
                        Harness.Call(settings, "btnOK_Click", null, EventArgs.Empty);
                    });

                    // A device session is saved at disconnect and loaded at connect; the global one at close and start
                    h.Connect(main);
                    h.Type(main, "GETVERSION");
                    Harness.Poll(() => h.Log(main).Contains("3.4.1"));
                    if (session == "optSession_Device")
                        h.Ui(() => Harness.Call(main, "btnDisconnect_Click", null, EventArgs.Empty));
                    else
                        h.Close(main);
                    // Recent commands are emptied so that finding GETVERSION in them afterwards
                    // can only come from the restored session.
                    Global.RecentCommands.Clear();

                    if (session == "optSession_Device")
                    {
                        // The log is emptied before reconnecting, so its content at the check
                        // below was loaded at connect.
                        h.Ui(() => Harness.Field<RichTextBox>(main, "txtLog").Clear());
                        h.Connect(main);
                    }
                    else
                        main = h.StartMain();
                    Assert.Contains("GETVERSION" + Environment.NewLine + "3.4.1", h.Log(main));
                    Assert.Contains("GETVERSION", Global.RecentCommands);
                    // Each round ends disconnected, so the next round's Connect starts from the
                    // same state.
                    h.Ui(() => Harness.Call(main, "btnDisconnect_Click", null, EventArgs.Empty));
                }
            }
            finally { Global.Settings_SessionType = Global.eSessionType.ON_START; h.Close(main); }
        }

        [Fact]
        public void DataFolderIsTheUsersConfigWhenEtcCannotBeWritten()
        {
            // /etc/altelix made a file: the program can't create its folders there, as for a user who can't write /etc
            string etc = "/etc/altelix", aside = "/etc/altelix.aside";
            // This per-user folder under ApplicationData is the data folder the test expects once
            // /etc cannot be used.
            string fallback = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Altelix", "Terminal");
            bool existed = Directory.Exists(etc), fallbackExisted = Directory.Exists(fallback);
            // An existing /etc/altelix folder is moved aside and moved back in the finally block.
            if (existed)
                Directory.Move(etc, aside);
            // An empty file at that path makes creating a folder there fail.
            File.WriteAllText(etc, "");
            frmMain main = null;
            try
            {
                main = h.StartMain();
                Assert.Equal(fallback, Global.AppData);
                // settings.ini is written when the window closes, so the file check has to come
                // after Close.
                h.Close(main);
                main = null;
                Assert.True(File.Exists(Path.Combine(fallback, "settings.ini")));
            }
            finally
            {
                File.Delete(etc);
                if (existed)
                    Directory.Move(aside, etc);
                // The parent folder is deleted recursively only if the fallback folder did not
                // exist before the test.
                if (!fallbackExisted && Directory.Exists(fallback))
                    Directory.Delete(Path.GetDirectoryName(fallback), true);
                // main is set to null after a successful close, so the window is never closed
                // twice.
                if (main != null)
                    h.Close(main);
            }
        }

        [Fact]
        public void HelpOpensTheInstalledManualWithThePdfViewer()
        {
            string manual = "/usr/share/doc/altelix/documentation/functional-analyser/usb-manual.pdf";
            // Removing the manual first makes the first start find none and show the error box.
            if (File.Exists(manual))
                File.Delete(manual);

            frmMain main = h.StartMain();
            try
            {
                h.Post(() => Harness.Call(main, "btnHelp_ManualF_Click", null, EventArgs.Empty));
                Assert.Contains("Unable to find a PDF file for this User Manual", h.AnswerMessageBox(DialogResult.OK));
                // The window is restarted after the manual is written, because PATH_DOC_FUNCTIONAL
                // is read back only from the new instance.
                h.Close(main);

                // With the manual installed the entry opens it in the system's PDF viewer
                Directory.CreateDirectory(Path.GetDirectoryName(manual));
                // A small valid one-page PDF is written so that a viewer can open it.
                File.WriteAllText(manual, "%PDF-1.1\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
                    "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
                main = h.StartMain();
                Assert.Equal(manual, Harness.Get(main, "PATH_DOC_FUNCTIONAL"));
                h.Ui(() => Harness.Call(main, "btnHelp_ManualF_Click", null, EventArgs.Empty));

                System.Diagnostics.Process viewer = null;
                // The viewer is found as any process whose command line contains the manual's
                // path, then killed.
                Harness.Poll(() => (viewer = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => CommandLine(p).Contains(manual))) != null);
                viewer.Kill();
            }
            finally { h.Close(main); File.Delete(manual); }
        }

        /// <summary>
        /// /proc/&lt;id&gt;/cmdline holds the arguments separated by NUL characters, so Contains on
        /// the raw text still finds a path; a process that exits or cannot be read yields "".
        /// </summary>
        private static string CommandLine(System.Diagnostics.Process process)
        {
            try { return File.ReadAllText("/proc/" + process.Id + "/cmdline"); }
            catch { return ""; }
        }
    }
}
