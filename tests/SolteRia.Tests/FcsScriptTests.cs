/*
 * Runs FCS scripts in the main window through the open-file dialog, the recent-scripts drop-down
 * and RunScript_External. It checks what they print to the log, write to log files and leave in
 * Global state. Before reading any result, each run waits for the window to be Enabled again,
 * which the tests treat as the script having finished. The first two tests restore in their
 * finally blocks the Global values they change, since Global state outlives each test within the
 * shared App collection.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>FCS scripts run from the main window: btnRunScript_Click -> RunScript -> Global.RunFCSScript</summary>
    [Collection("App")]
    public class FcsScriptTests
    {
        private readonly Harness h;
        public FcsScriptTests(Harness harness) { h = harness; }

        /// <summary>
        /// Splitting on part yields one more piece than the number of matches: "a-b-c" split on "-"
        /// gives 3 pieces, so 2; an empty text gives 0.
        /// </summary>
        private static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

        [Fact]
        public void ScriptRunsItsStatementsAndRunsAgainWithF5()
        {
            // Written to the same temporary folder as statements.fcs, whose INCLUDE line names it
            // without a folder.
            string included = Harness.TempFile("included.fcs", "@ALTELIX SCRIPT\nPRINT \"from the included script\"\n");
            // Called without contents, TempFile only deletes an older log, so the assertions see
            // this run alone.
            string log = Harness.TempFile("script.log");
            // The PRINT after END checks that END stops the script before the end of the file.
            string script = Harness.TempFile("statements.fcs",
                "@ALTELIX SCRIPT\n" +
                "# a comment\n" +
                "RESPONSETIMEOUT 2000\n" +
                "PRINT \"started\"\n" +
                "LOGON \"" + log + "\", \"TX\", \"RX\"\n" +
                "LOG \"a logged line\"\n" +
                "RUN \"GETNFIB\"\n" +
                "LOGOFF\n" +
                "GRABTIME\n" +
                "DELAYMS 300\n" +
                "GETELAPSED\n" +
                "SERIALOPEN \"" + Harness.OtherPort + "\", 57600, 0, 8, 0, 1\n" +
                "SERIALSEND \"" + Harness.OtherPort + "\", \"GETSERIAL\"\n" +
                "SERIALWAITFORRESPONSE \"" + Harness.OtherPort + "\", \"*" + Harness.OtherSerial + "\", 2000, \"PRINT\", \"PRINT\"\n" +
                "SERIALCLOSE \"" + Harness.OtherPort + "\"\n" +
                "INCLUDE \"included.fcs\"\n" +
                "RUN \"BUSGET" + Harness.Serial + "\"\n" +
                "END\n" +
                "PRINT \"after the end\"\n");

            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                // Posted because the button opens a modal file dialog, which AnswerFileDialog
                // fills in next.
                h.Post(() => Harness.Call(main, "btnRunScript_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(script);
                // The run-latest button shows once a script has been recorded as the latest.
                h.PollUi(() => main.Enabled && Harness.Field<ToolStripButton>(main, "btnRunLatestScript").Visible, 30000);

                string output = h.Log(main);
                Assert.Contains("started", output);
                Assert.Contains("GETNFIB" + Environment.NewLine + "20", output);
                // DELAYMS 300 then GETELAPSED prints a time such as "\n312.5ms"; the pattern
                // accepts 300 to 399 ms, with or without a fraction.
                Assert.True(System.Text.RegularExpressions.Regex.IsMatch(output, @"\n3\d\d(\.\d+)?ms"), output);
                Assert.Contains("Serial port response:" + Environment.NewLine + Harness.OtherSerial, output);
                Assert.Contains("from the included script", output);
                Assert.DoesNotContain("after the end", output);
                string logged = File.ReadAllText(log);
                Assert.Contains("a logged line", logged);
                Assert.Contains("GETNFIB", logged);
                Assert.Contains("20", logged);

                // RUN "BUSGET<serial>" hands the bus to that device, as the typed command does
                Assert.True(Global.DaisyChainEnabled);
                Assert.Equal(Harness.Serial, Global.DaisyChainSN);

                // Run latest (F5)
                h.Ui(() => Harness.Call(main, "txtLog_KeyUp", null, new KeyEventArgs(Keys.F5)));
                // A second "from the included script" line shows that F5 ran the whole script
                // again.
                h.PollUi(() => main.Enabled && Count(h.Log(main), "from the included script") == 2, 30000);
            }
            finally { Global.DaisyChainEnabled = false; Global.DaisyChainSN = ""; h.Close(main); }
        }

        [Fact]
        public void MissingScriptRemovedFromTheRecentList()
        {
            // Copied first so the user's recent scripts can be put back in finally.
            var recent = new System.Collections.Generic.List<string>(Global.RecentScripts);
            frmMain main = h.StartMain();
            try
            {
                Global.RecentScripts.Clear();
                // Without contents, TempFile leaves no file at this path, so the entry points at a
                // missing script.
                Global.RecentScripts.Add(Harness.TempFile("gone.fcs"));
                var run = Harness.Field<ToolStripSplitButton>(main, "btnRunScript");
                // The drop-down is built from Global.RecentScripts when it opens, so item 0 is the
                // missing script.
                h.Ui(() => Harness.Call(main, "btnRunScript_DropDownOpening", run, EventArgs.Empty));
                h.Post(() => Harness.Call(main, "btnRunScriptList_Click", run.DropDownItems[0], EventArgs.Empty));
                // Answering Yes to the missing-script question is expected to drop it from the
                // list.
                Assert.Contains("no longer available", h.AnswerMessageBox(DialogResult.Yes));
                h.PollUi(() => Global.RecentScripts.Count == 0);
                h.Ui(() => Harness.Call(main, "btnRunScript_DropDownOpening", run, EventArgs.Empty));
                Assert.Equal(0, h.Ui(() => run.DropDownItems.Count));
            }
            finally { Global.RecentScripts.Clear(); Global.RecentScripts.AddRange(recent); h.Close(main); }
        }

        [Fact]
        public void SyntaxErrorStopsWithItsLineAndStopEndsARunningScript()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Post(() => main.RunScript_External(Harness.TempFile("error.fcs", "@ALTELIX SCRIPT\nPRINT \"first\"\nDELAYMS many\nPRINT \"never\"\n")));
                Assert.Contains("on line 3", h.AnswerMessageBox(DialogResult.OK));
                // The window and command box are enabled again once the failed script has stopped.
                h.PollUi(() => main.Enabled && Harness.Field<TextBox>(main, "txtCommand").Enabled);
                Assert.DoesNotContain("never", h.Log(main));

                // A LOGON that fails puts the logging settings back, as every other error does
                Global.Logging_Tx = false;
                // Logging_Tx starts false and must still be false after a LOGON that asked for
                // "TX" has failed.
                h.Post(() => main.RunScript_External(Harness.TempFile("badlog.fcs", "@ALTELIX SCRIPT\nLOGON \"/no/such/folder/x.log\", \"TX\"\n")));
                Assert.Contains("Bad file path", h.AnswerMessageBox(DialogResult.OK));
                h.PollUi(() => main.Enabled && Harness.Field<TextBox>(main, "txtCommand").Enabled);
                Assert.False(Global.Logging_Tx);

                // A reply shorter than its end of line (none within the time allowed) does not stop the script
                h.Post(() => main.RunScript_External(Harness.TempFile("noreply.fcs", "@ALTELIX SCRIPT\nRESPONSETIMEOUT 0\nRUN \"GETSERIAL\"\nRESPONSETIMEOUT 3000\nPRINT \"went on\"\n")));
                // RESPONSETIMEOUT 0 leaves no time for the reply; the script must still reach the
                // PRINT.
                h.PollUi(() => main.Enabled && h.Log(main).Contains("went on"));

                // Waiting for text that is never sent, with a 20 s timeout, keeps RUN busy long
                // enough to press Stop during it.
                h.Post(() => main.RunScript_External(Harness.TempFile("long.fcs", "@ALTELIX SCRIPT\nRESPONSETIMEOUT 20000\nSTRINGTOWAIT \"never sent\"\nPRINT \"waiting\"\nRUN \"GETSERIAL\"\nPRINT \"not stopped\"\n")));
                h.PollUi(() => h.Log(main).Contains("waiting"));
                h.Ui(() => Harness.Call(main, "btnStopScript_Click", null, EventArgs.Empty));
                h.PollUi(() => main.Enabled && Harness.Field<TextBox>(main, "txtCommand").Enabled);
                Assert.DoesNotContain("not stopped", h.Log(main));
            }
            finally { h.Close(main); }
        }
    }
}
