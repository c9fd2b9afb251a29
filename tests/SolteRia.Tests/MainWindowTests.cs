using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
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
                Harness.Poll(() => h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void ConsoleModeRunsAScriptOnTheDeviceWithTheSerialNumber()
        {
            string script = Harness.TempFile("console.fcs", "@ALTELIX SCRIPT\nRUN \"GETNFIB\"\nRUN \"GETSERIAL\"\nEND\n");
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolteRia.exe") + "\" -sn " + Harness.Serial + " -script " + script)
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var console = System.Diagnostics.Process.Start(start))
            {
                string output = console.StandardOutput.ReadToEnd();
                Assert.True(console.WaitForExit(30000));
                Assert.Contains("GETNFIB\n20", output.Replace("\r", ""));
                Assert.Contains("GETSERIAL\n" + Harness.Serial, output.Replace("\r", ""));
            }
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
                h.Post(() => Harness.Call(main, "btnSave_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(file);
                Harness.Poll(() => File.Exists(file) && File.ReadAllText(file).Contains("GETNFIB"));

                h.Post(() => Harness.Call(main, "btnClearLog_Click", null, EventArgs.Empty));
                h.AnswerMessageBox(DialogResult.Yes);
                h.PollUi(() => h.Log(main).Length == 0);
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
                Assert.Contains("PrintTimestampOnSend=True", File.ReadAllText(Path.Combine(Global.AppData, "settings.ini")));

                h.Type(main, "GETSERIAL");
                Harness.Poll(() => System.Text.RegularExpressions.Regex.IsMatch(h.Log(main), @"\[\d\d:\d\d:\d\d\.\d{3}\] GETSERIAL"));
            }
            finally { Global.Settings_PrintTimestampOnSend = false; h.Close(main); }
        }
    }
}
