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
