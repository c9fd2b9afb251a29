/*
 * Drives frmScriptEditor from the main window: a new FCS script from the template, an example from
 * the New menu, and a script encrypted with a password. Each test checks the result in the main
 * window's log after running. The document text is reached by reflection through the editor's
 * lstEditors list and the TextBox of each entry. Dialogs that the editor opens are started with
 * Post and answered by the harness.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
    [Collection("App")]
    public class ScriptEditorTests
    {
        private readonly Harness h;
        public ScriptEditorTests(Harness harness) { h = harness; }

        /// <summary>
        /// Index 0 is the first open document.
        /// </summary>
        private static RichTextBox Editor(frmScriptEditor editor, int index) =>
            (RichTextBox)Harness.Get(((IList)Harness.Get(editor, "lstEditors"))[index], "TextBox");

        /// <summary>
        /// Counts occurrences as the number of split pieces minus one; "a1b1" split on "1" gives 3
        /// pieces, so 2.
        /// </summary>
        private static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

        [Fact]
        public void NewFcsScriptFromTemplateIsColouredAndRuns()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                frmScriptEditor editor = h.OpenEditor(main);

                // Post is used because New opens the type dialog, and OK accepts the type it
                // offers by default.
                h.Post(() => Harness.Call(editor, "btnMenu_New_Click", null, EventArgs.Empty));
                Form type = h.WaitForm("frmScriptEditor_SelectType");
                h.Ui(() => Harness.Call(type, "btnOK_Click", null, EventArgs.Empty));
                h.PollUi(() => ((IList)Harness.Get(editor, "lstEditors")).Count > 0 && Editor(editor, 0).Text.Contains("RUN \"GETSERIAL\""));

                string path = Harness.TempFile("template.fcs");
                h.Post(() => Harness.Call(editor, "btnMenu_Save_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(path);
                h.PollUi(() => editor.Enabled && System.IO.File.Exists(path));

                h.Ui(() =>
                {
                    RichTextBox box = Editor(editor, 0);
                    string text = box.Text;
                    // ColourAt selects one character at the offset from the first occurrence of
                    // the part and returns its colour.
                    Color ColourAt(string part, int offset = 0) { box.Select(text.IndexOf(part) + offset, 1); return box.SelectionColor; }
                    Assert.Equal(Color.Blue, ColourAt("PRINT \""));
                    Assert.Equal(Color.Green, ColourAt("# Comments"));
                    // Offset 1 skips the opening quote, so the string's first character is tested.
                    Assert.Equal(Color.Gray, ColourAt("\"Hello", 1));
                    // "#RESPONSETIMEOUT " is 17 characters long, so offset 17 lands on the first
                    // digit of 8000.
                    Assert.Equal(Color.Green, ColourAt("#RESPONSETIMEOUT 8000", 17));
                    Assert.Equal(box.ForeColor, ColourAt("ALTELIX SCRIPT"));
                });

                h.Ui(() => Harness.Call(editor, "btnMenu_Run_Click", null, EventArgs.Empty));
                Harness.Poll(() => h.Log(main).Contains("Hello World!") && h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial));
                h.Ui(() => editor.Close());
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void CaptureAndReadExampleOpensFromTheNewMenuAndRuns()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                frmScriptEditor editor = h.OpenEditor(main);
                // The examples submenu must list exactly these two entries, in this order.
                h.Ui(() => Assert.Equal(new[] { "example.fcs", "example_capture_and_read.fcs" },
                    Harness.Field<ToolStripMenuItem>(editor, "btnMenu_Help_Examples_Altelix").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text)));

                h.Ui(() => Harness.Call(editor, "btnMenu_New_FCS_C_Click", null, EventArgs.Empty));
                Assert.Contains("RUN \"GETXYALL\"", h.Ui(() => Editor(editor, 0).Text));

                // An example opens as a new document: running it saves it first
                h.Post(() => Harness.Call(editor, "btnMenu_Run_Click", null, EventArgs.Empty));
                // An unsaved example asks to be saved before it runs; Yes leads to the file dialog
                // answered next.
                Assert.Contains("must be saved", h.AnswerMessageBox(DialogResult.Yes));
                h.AnswerFileDialog(Harness.TempFile("capture.fcs"));
                Harness.Poll(() => h.Log(main).Contains("GETRGBIALL" + Environment.NewLine + "255 0 0 1000") && h.Log(main).Contains("GETXYALL" + Environment.NewLine + "0.6401 0.3300"));
                h.Ui(() => editor.Close());
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void EncryptedScriptWithPasswordRunsFromTheMainWindow()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                // The Greek text checks that characters beyond Latin-1 survive encryption and
                // decryption.
                string source = Harness.TempFile("secret.fcs", "@ALTELIX SCRIPT\nPRINT \"decrypted Ελληνικά\"\nRUN \"GETSERIAL\"\nEND\n");   // text beyond Latin-1 too
                string encrypted = Harness.TempFile("secret.fce");
                frmScriptEditor editor = h.OpenEditor(main, source);

                h.Post(() => Harness.Call(editor, "btnMenu_SaveEncrypted_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(encrypted);
                Assert.Contains("password-protect", h.AnswerMessageBox(DialogResult.Yes));
                h.AnswerInputbox("secret");
                h.PollUi(() => editor.Enabled && System.IO.File.Exists(encrypted));
                // The encrypted file must not contain the plain text of the PRINT line.
                Assert.DoesNotContain("decrypted", System.IO.File.ReadAllText(encrypted));

                // Serials are counted before the run, so exactly one more occurrence proves that
                // the script's single GETSERIAL ran once.
                int before = Count(h.Log(main), Harness.Serial);
                h.Post(() => main.RunScript_External(encrypted));
                h.AnswerInputbox("secret");
                Harness.Poll(() => h.Log(main).Contains("decrypted Ελληνικά") && Count(h.Log(main), Harness.Serial) == before + 1);
                h.Ui(() => editor.Close());
            }
            finally { h.Close(main); }
        }
    }
}
