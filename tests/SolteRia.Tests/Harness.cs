using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>
    /// One UI thread for the whole run, the stand-in device on /dev/ttyUSB9 (serial 4321), and a
    /// serial peer that is no Altelix device on /dev/ttyUSB8 (the same stand-in with another hardware string).
    /// </summary>
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// These port paths are links that the StartStandIn process creates, which is why
        /// File.Exists shows when they are ready.
        /// </summary>
        public const string Port = "/dev/ttyUSB9";
        public const string Serial = "4321";
        public const string OtherPort = "/dev/ttyUSB8";
        public const string OtherSerial = "8765";
        /// <summary>
        /// Requires a "stubs" folder in the test binaries folder or in one of its ancestors.
        /// </summary>
        public static readonly string Root = FindRoot();

        private readonly Process device, other;
        private readonly Thread ui;
        private Control marshal;

        public Harness()
        {
            // Each run starts from the program's default settings
            if (File.Exists("/etc/altelix/terminal/settings.ini"))
                File.Delete("/etc/altelix/terminal/settings.ini");

            // The hardware string decides whether the program accepts the port as an Altelix
            // device.
            device = StartStandIn(Port, Serial, "Altelix 5-F");
            other = StartStandIn(OtherPort, OtherSerial, "Generic meter");
            Poll(() => File.Exists(Port) && File.Exists(OtherPort), 10000);

            var ready = new ManualResetEvent(false);
            // One WinForms thread for every test; the marshal control's handle is created on it,
            // so Invoke and BeginInvoke run their work there.
            ui = new Thread(() =>
            {
                // With this handler, an exception in the message loop is printed instead of ending
                // the loop for later tests.
                Application.ThreadException += (s, e) => Console.WriteLine("UI thread exception: " + e.Exception);
                marshal = new Control();
                // The handle must exist before ready is set, because Ui and Post need it.
                marshal.CreateControl();
                ready.Set();
                // With no form, the loop runs until Application.ExitThread is called in Dispose.
                Application.Run();
            });
            // WinForms requires an STA thread.
            ui.SetApartmentState(ApartmentState.STA);
            // Background, so the thread cannot keep the test process alive.
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
        }

        public void Dispose()
        {
            // Each step is guarded on its own, so one failure doesn't skip the kills and deletes
            // after it.
            try { Ui(() => Application.ExitThread()); } catch { }
            foreach (Process standIn in new[] { device, other })
                try { standIn.Kill(); } catch { }
            try { File.Delete(Port); File.Delete(OtherPort); } catch { }
        }

        public static Process StartStandIn(string link, string serial, string hardware) =>
            Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "altelix_device.py") + "\" --link " + link + " --serial " + serial + " --hw \"" + hardware + "\"") { UseShellExecute = false });

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        // ----- running on the UI thread

        public T Ui<T>(Func<T> f) => (T)marshal.Invoke(f);
        /// <summary>
        /// Ui waits for the work to finish and passes its exception back to the caller.
        /// </summary>
        public void Ui(Action a) => marshal.Invoke(a);
        /// <summary>
        /// Post returns at once; use it for actions that open a modal dialog, which would otherwise
        /// block the test thread.
        /// </summary>
        public void Post(Action a) => marshal.BeginInvoke(a);

        public static void Poll(Func<bool> condition, int timeoutMs = 15000, Func<string> state = null)
        {
            var sw = Stopwatch.StartNew();
            // The condition is checked before the clock, so one already true passes even with a
            // zero timeout; otherwise it is checked every 50 ms.
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "timed out waiting; " + state?.Invoke());
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The condition runs on the UI thread; on timeout, the failure message lists the open
        /// forms.
        /// </summary>
        public void PollUi(Func<bool> condition, int timeoutMs = 15000) => Poll(() => Ui(condition), timeoutMs, OpenForms);

        /// <summary>Waits for an open form whose type name or Name is given</summary>
        public Form WaitForm(string name, int timeoutMs = 15000)
        {
            Form found = null;
            // Only visible forms count, so a form that is still being created or is hidden is not
            // returned.
            Poll(() => Ui(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => (f.Name == name || f.GetType().Name == name) && f.Visible)) != null), timeoutMs,
                OpenForms);
            return found;
        }

        public string OpenForms() => Ui(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Name + " '" + f.Text + "'")));

        /// <summary>Answers the next message box with the given result; returns its text</summary>
        public string AnswerMessageBox(DialogResult result)
        {
            Form box = WaitForm("MessageBoxForm");
            // Part of the message is read from the private msgbox_text field of Mono's box as well
            // as from its controls.
            string text = Ui(() => string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text)) + " " + Get(box, "msgbox_text"));
            // Setting DialogResult on a modal form closes it and ends its loop.
            Ui(() => box.DialogResult = result);
            return text;
        }

        /// <summary>Answers the next file dialog (Mono's own) with the given path</summary>
        public void AnswerFileDialog(string path)
        {
            Form dialog = WaitForm("DialogForm");
            Ui(() =>
            {
                // Reaches private members of Mono's file dialog: the form's "owner" field holds
                // the dialog object.
                object fileDialog = Get(dialog, "owner");
                ((ComboBox)Get(fileDialog, "fileNameComboBox")).Text = path;
                Call(fileDialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
            });
        }

        /// <summary>Types a value in the next Inputbox and presses OK</summary>
        public void AnswerInputbox(string value)
        {
            Form box = WaitForm("Inputbox");
            Ui(() =>
            {
                box.Controls.OfType<TextBox>().First().Text = value;
                box.DialogResult = DialogResult.OK;
            });
        }

        public static string TempFile(string name, string contents = null)
        {
            // One shared folder, so scripts can INCLUDE each other by bare name. A file left by an
            // earlier run is deleted first, so with no contents the path does not exist on return.
            string path = Path.Combine(Path.GetTempPath(), "solteria-tests", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (File.Exists(path))
                File.Delete(path);
            if (contents != null)
                File.WriteAllText(path, contents);
            return path;
        }

        /// <summary>Starts the built program as a user would; lines it prints are added to output</summary>
        public static Process StartProgram(string arguments, StringBuilder output)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolteRia.exe") + "\" " + arguments)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
            Process program = Process.Start(start);
            // Output arrives on another thread, hence the lock; null data marks the end of the
            // stream. "\r" is dropped so lines compare with '\n'.
            program.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data.Replace("\r", "")).Append('\n'); };
            program.BeginOutputReadLine();
            return program;
        }

        /// <summary>Waits for the program to end by itself and returns what it printed</summary>
        public static string WaitForEnd(Process program, StringBuilder output)
        {
            // After 30 s the program is killed. WaitForExit() with no timeout then also waits
            // until the redirected output has been read in full.
            bool ended = program.WaitForExit(30000);
            if (!ended)
                program.Kill();
            program.WaitForExit();
            lock (output)
            {
                Assert.True(ended, "the program did not end; it printed: " + output);
                return output.ToString();
            }
        }

        // ----- reflection on the program's own private members

        public static object Get(object o, string name)
        {
            // Walks the base types because GetField does not return private fields declared in a
            // base class. Returns null when no type has the field.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(o);
            }
            return null;
        }

        /// <summary>
        /// Looks only at the object's own type, not its base classes.
        /// </summary>
        public static void Set(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

        public static object Call(object o, string name, params object[] args)
        {
            Type t = o.GetType();
            // DeclaredOnly makes each step look at one level. The name must exist somewhere in the
            // chain and must not be overloaded at the level where it is found.
            while (t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) == null)
                t = t.BaseType;
            return t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly).Invoke(o, args);
        }

        public static T Field<T>(object form, string name) => (T)Get(form, name);

        // ----- the main window

        /// <summary>Opens the main window and waits until detection has listed the stand-in device</summary>
        public frmMain StartMain()
        {
            frmMain main = null;
            Post(() => { var f = new frmMain(); main = f; f.Show(); });   // Shown may open a modal dialog
            // main is set inside the posted action, so the test thread waits for it here.
            Poll(() => main != null);
            // Both must hold: the port is listed, and detection has finished.
            Poll(() => Ui(() => Field<ToolStripComboBox>(main, "lstPorts").Items.Cast<object>().Any(i => i.ToString().Contains(Port)) && !(bool)Get(main, "DetectionInProgress")), 30000, OpenForms);
            return main;
        }

        /// <summary>Opens the script editor from the main window, with the script given if any</summary>
        public frmScriptEditor OpenEditor(frmMain main, string script = null) => Ui(() =>
        {
            Call(main, "btnEditScript_Click", null, EventArgs.Empty);
            var editor = (frmScriptEditor)Get(main, "ScriptEditor");
            if (script != null)
                editor.OpenScript(script);
            return editor;
        });

        /// <summary>Picks the port in the port list and presses Connect; answerLater for a connection that asks</summary>
        public void Connect(frmMain main, string port = Port, bool answerLater = false)
        {
            Post(() =>
            {
                var ports = Field<ToolStripComboBox>(main, "lstPorts");
                // Takes the first item whose text contains the port name, so a name that begins
                // another's also matches that item. -1 if nothing matches.
                ports.SelectedIndex = ports.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains(port));
                Call(main, "btnConnect_Click", null, EventArgs.Empty);
            });
            // With answerLater, the caller answers the dialog first, because the window stays
            // disabled while the dialog is open.
            if (!answerLater)
                PollUi(() => main.Enabled && Field<ToolStripButton>(main, "btnDisconnect").Visible);
        }

        /// <summary>Types a command in the command box and presses Enter; answerLater for a command that asks</summary>
        public void Type(frmMain main, string command, bool answerLater = false)
        {
            Action type = () =>
            {
                var box = Field<TextBox>(main, "txtCommand");
                box.Text = command;
                // Enter reaches the box as the '\r' key press.
                Call(main, "txtCommand_KeyPress", box, new KeyPressEventArgs('\r'));
            };
            if (answerLater)
                Post(type);
            else
                Ui(type);
        }

        public string Log(frmMain main) => Ui(() => Field<RichTextBox>(main, "txtLog").Text);

        public void Close(frmMain main)
        {
            PollUi(() => !Application.OpenForms.Cast<Form>().Any(f => f != main && f.Modal));   // a closing dialog's modal loop ends first
            Post(() =>
            {
                if (Field<ToolStripButton>(main, "btnDisconnect").Visible)
                    Call(main, "btnDisconnect_Click", null, EventArgs.Empty);
                main.Close();
            });
            PollUi(() => main.IsDisposed);

            // One main window per run in the program: its windows, receive timer and port monitor go with it
            Ui(() =>
            {
                // Global.timerRx outlives the window. A delegate built for the same target and
                // method compares equal, so this removes the handler the window added.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Dispose();
                Global.timerRx.Tick -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), main, "timerRx_GUI_Tick");
                Field<System.Windows.Forms.Timer>(main, "timerPortCountMonitor").Stop();
            });
        }
    }

    /// <summary>
    /// Test classes in the "App" collection share one Harness, and xUnit runs them one after
    /// another.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<Harness> { }
}
