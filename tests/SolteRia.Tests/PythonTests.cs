/*
 * Runs Python scripts and the Python relay server against a connected device. Most tests write a
 * script to a temp file and run it through Run, which calls Global.RunPythonScript with the
 * receive timer off and Global.isWindows forced true only for that call. Results are then checked
 * in the main window's log, in files the script wrote, in Global daisy-chain state, or in bytes a
 * serial peer received. The last test drives PythonServer over TCP, using length-prefixed packets
 * built by Packet and reading replies with cPacketData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using SolteRia.PythonScriptingLib;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>
    /// The code refuses Python on Linux; tests reach its Windows branch by setting Global.isWindows.
    /// </summary>
    [Collection("App")]
    public class PythonTests
    {
        private readonly Harness h;
        public PythonTests(Harness harness) { h = harness; }

        /// <summary>Runs a script the way frmMain.RunScript does on Linux (receive timer off), with the Windows branch</summary>
        private int Run(frmMain main, string script, Action whileRunning = null)
        {
            // int.MinValue marks a script that has not finished yet, since real results include 0
            // for success and -1 for an error.
            int result = int.MinValue;
            // Post keeps the test thread free while the script runs on the UI thread, so
            // whileRunning can answer a dialog the script opens.
            h.Post(() =>
            {
                Global.timerRx.Enabled = false;
                Global.isWindows = true;
                // The finally block resets isWindows and re-enables the timer even when the script
                // throws.
                try { result = Global.RunPythonScript(main, script, main.ScriptPrintToOutput, main.ScriptClearOutput, false, true, true); }
                finally { Global.isWindows = false; Global.timerRx.Enabled = true; }
            });
            whileRunning?.Invoke();
            // While waiting up to 30000 for the result, h.OpenForms is handed to Poll for its
            // failure report.
            Harness.Poll(() => result != int.MinValue, 30000, h.OpenForms);
            return result;
        }

        [Fact]
        public void ScriptPrintsRunsGetSerialAndPlotsOnTheCie1931Window()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                string script = Harness.TempFile("template.py",
                    "import clr\n" +
                    "clr.AddReference('System.Windows.Forms')\n" +
                    "from System.Windows.Forms import Application\n" +
                    "Altelix.Cls()\n" +
                    "Altelix.Print('Hello World', 'GREEN')\n" +
                    "Altelix.Print('SN=' + Altelix.Run(\"GETSERIAL\"))\n" +
                    "Altelix.Print('syntax error=%s' % Altelix.SyntaxError)\n" +
                    "Altelix.CIE1931_Plot(0.3, 0.4)\n" +
                    "chart = Application.OpenForms['frmCIE_Script'].Controls['CIE1931ctrl']\n" +
                    "Altelix.Print('marker=%.1f,%.1f' % (chart.GetMarker(0).x, chart.GetMarker(0).y))\n" +
                    // The user closes the chart windows; the script plots on them again
                    "Altelix.CIE1976_Plot(0.2, 0.45)\n" +
                    "for window in [f for f in Application.OpenForms if f.Name == 'frmCIE_Script']: window.Close()\n" +
                    "Altelix.CIE1931_Plot(0.3, 0.4)\n" +
                    "Altelix.CIE1976_Plot(0.2, 0.45)\n" +
                    "Altelix.Print('plotted again')\n");

                // Run returns 0 when the whole script ran without error.
                Assert.Equal(0, Run(main, script));
                string log = h.Log(main);
                Assert.Contains("Hello World", log);
                Assert.Contains("SN=" + Harness.Serial, log);
                Assert.Contains("syntax error=False", log);
                // The marker is read from the chart control that the script finds by its form and
                // control names, so this proves CIE1931_Plot placed it at 0.3,0.4.
                Assert.Contains("marker=0.3,0.4", log);
                Assert.Contains("plotted again", log);
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void ScriptErrorIsReportedWithItsLine()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                string message = null;
                int result = Run(main, Harness.TempFile("error.py", "Altelix.Print('before')\nundefined_function()\n"), () => message = h.AnswerMessageBox(DialogResult.OK));
                Assert.Equal(-1, result);
                Assert.Contains("line 2", message);

                // Altelix.Quit() ends the script there, then the program as FCS's QUIT does (the test keeps the window open)
                bool programEnded = false;
                // Cancelling the close that Application.Exit requests lets the test see that Quit
                // ended the program, while the window stays open.
                h.Ui(() => main.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.ApplicationExitCall) e.Cancel = programEnded = true; });
                string quit = Harness.TempFile("quit.py", "Altelix.Print('before quit')\nAltelix.Quit()\nAltelix.Print('after quit')\n");
                // RunScript_External runs synchronously inside Ui, so the checks that follow see
                // the finished script.
                h.Ui(() => { Global.isWindows = true; try { main.RunScript_External(quit); } finally { Global.isWindows = false; } });
                Assert.True(programEnded);
                Assert.Contains("before quit", h.Log(main));
                Assert.DoesNotContain("after quit", h.Log(main));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void EncryptedPythonScriptRuns()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                string encrypted = Harness.TempFile("secret.pye");
                string source = "Altelix.Print('decrypted ' + Altelix.Run('GETSERIAL'))\n";
                // The source is encrypted into a .pye file, and the run below must decrypt it
                // before it can print the serial.
                new Encryption(8260).EncryptFile(ref source, encrypted);

                Assert.Equal(0, Run(main, encrypted));
                Assert.Contains("decrypted " + Harness.Serial, h.Log(main));
            }
            finally { h.Close(main); }
        }

        [Fact]
        public void FcsScriptSavedAsPythonRunsWithTheAltelixApi()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                string log = Harness.TempFile("converted.log");
                // The FCS script uses the serial commands on the harness's second port as well as
                // LOGON, RUN and BUSGET, so the converted Python must cover each of them.
                string source = Harness.TempFile("convert.fcs", "@ALTELIX SCRIPT\n" +
                    "LOGON \"" + log + "\"\nEMPTYLOG\nLOG \"converted line\"\nRUN \"GETSERIAL\"\nLOGOFF\nDELAY 0\nDELAYMS 10\n" +
                    "SERIALOPEN \"" + Harness.OtherPort + "\", 57600, 0, 8, 0, 1\n" +
                    "SERIALSEND \"" + Harness.OtherPort + "\", \"GETSERIAL\"\n" +
                    "SERIALWAITFORRESPONSE \"" + Harness.OtherPort + "\", \"*" + Harness.OtherSerial + "\", 2000, \"PRINT\", \"PRINT\"\n" +
                    "SERIALCLOSE \"" + Harness.OtherPort + "\"\n" +
                    "SERIALCLOSE 3\n" +   // a port given by its number
                    "RUN \"BUSGET" + Harness.Serial + "\"\n");
                string converted = Harness.TempFile("convert.py");

                // The editor's Save As from .fcs to .py converts the script
                frmScriptEditor editor = h.OpenEditor(main, source);
                h.Post(() => Harness.Call(editor, "btnMenu_SaveAs_Click", null, EventArgs.Empty));
                h.AnswerFileDialog(converted);
                // The poll waits until the editor is enabled again and the converted file exists
                // before the editor is closed.
                h.PollUi(() => editor.Enabled && File.Exists(converted));
                h.Ui(() => editor.Close());

                Assert.Equal(0, Run(main, converted));
                Assert.Contains(Harness.OtherSerial, h.Log(main));
                Assert.Contains("converted line", File.ReadAllText(log));
                Assert.Contains(Harness.Serial, File.ReadAllText(log));   // a LOGON naming neither TX nor RX logs what is received

                // Altelix.Run('BUSGET<serial>') hands the bus to that device, as the typed command does
                Assert.True(Global.DaisyChainEnabled);
                Assert.Equal(Harness.Serial, Global.DaisyChainSN);
            }
            finally { Global.DaisyChainEnabled = false; Global.DaisyChainSN = ""; h.Close(main); }
        }

        [Fact]
        public void SerialSendEndsTheDataWithTheLineEndingItNames()
        {
            // A serial peer that records the bytes it receives
            const string link = "/dev/ttyUSB7";
            string received = Harness.TempFile("received.bin");
            // The peer opens a pseudo-terminal in raw mode, links its slave to the path given as
            // the first argument, and appends every byte from the master to the file given as the
            // second, unbuffered.
            string recorder = Harness.TempFile("recorder.py",
                "import os, sys, tty\nm, s = os.openpty()\ntty.setraw(s)\nif os.path.lexists(sys.argv[1]): os.unlink(sys.argv[1])\nos.symlink(os.ttyname(s), sys.argv[1])\n" +
                "out = open(sys.argv[2], 'wb', 0)\nwhile True:\n    out.write(os.read(m, 4096))\n");
            var peer = System.Diagnostics.Process.Start("python3", recorder + " " + link + " " + received);
            frmMain main = h.StartMain();
            try
            {
                // The connect must wait until the link exists and the output file has been opened.
                Harness.Poll(() => File.Exists(link) && File.Exists(received));
                h.Connect(main);
                // 'PING[LF]' names its line ending inside the data; the check below expects it
                // sent as one newline byte.
                string script = Harness.TempFile("send.py", "Altelix.SerialOpen('" + link + "', 57600, 0, 8, 0, 1)\n" +
                    "Altelix.SerialSend('" + link + "', 'PING[LF]')\nAltelix.Delayms(300)\nAltelix.SerialClose('" + link + "')\n");
                Assert.Equal(0, Run(main, script));
                Assert.EndsWith("PING\n", File.ReadAllText(received));   // after what detection sent
            }
            finally { File.Delete(link); peer.Kill(); h.Close(main); }
        }

        /// <summary>
        /// The layout is a two-byte big-endian type, then a two-byte big-endian length counting the
        /// 4 header bytes, then ASCII text; "RED;first" is 9 bytes, so its length field is 13, that
        /// is 0x00 0x0D.
        /// </summary>
        private static byte[] Packet(int type, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            int length = data.Length + 4;
            var packet = new List<byte> { (byte)(type >> 8), (byte)type, (byte)(length >> 8), (byte)length };
            packet.AddRange(data);
            return packet.ToArray();
        }

        [Fact]
        public void RelayServerRunsSerialCommandsAndPrints()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                // The receive timer stays off while the server runs, as in Run, and the inner
                // finally block turns it back on.
                h.Ui(() => Global.timerRx.Enabled = false);
                var printed = new List<string>();
                // The print callback records "<colour name>:<text>", and the lock guards the list
                // because the callback and Poll can run on different threads.
                var server = new PythonServer(new PythonScripting(null, (text, colour) => { lock (printed) printed.Add(colour.Name + ":" + text); }, null, false, true, true));
                server.Start();
                var client = new TcpClient();
                try
                {
                    client.Connect("127.0.0.1", 31980);
                    NetworkStream stream = client.GetStream();
                    byte[] command = Packet((int)cPacketData.ePacketType.SERIAL_COMMAND, "GETSERIAL");
                    stream.Write(command, 0, command.Length);

                    var answer = new byte[64];
                    stream.ReadTimeout = 10000;
                    // A single read of up to 64 bytes must hold the whole reply packet, since its
                    // length field has to equal the bytes read.
                    int read = stream.Read(answer, 0, answer.Length);
                    var packet = new cPacketData();
                    packet.fromByteArray(answer, read);
                    Assert.Equal(cPacketData.ePacketType.SERIAL_RESPONSE, packet.PacketType);
                    Assert.Equal(read, packet.Length);
                    Assert.StartsWith(Harness.Serial, packet.DecodePacket_SerialCommand());

                    // A PRINT payload is "<COLOUR>;<text>"; the callback receives a Color whose
                    // Name is "Red".
                    byte[] print = Packet((int)cPacketData.ePacketType.PRINT, "RED;from the client");
                    stream.Write(print, 0, print.Length);
                    Harness.Poll(() => { lock (printed) return printed.Contains("Red:from the client"); });

                    // A packet that arrives in two parts, then two packets that arrive together
                    byte[] parted = Packet((int)cPacketData.ePacketType.PRINT, "BLUE;in two parts");
                    // The first 6 bytes are the header plus two bytes of text; the pause makes
                    // them arrive apart from the rest, so the server must join the parts.
                    stream.Write(parted, 0, 6);
                    System.Threading.Thread.Sleep(300);
                    stream.Write(parted, 6, parted.Length - 6);
                    byte[] together = Packet((int)cPacketData.ePacketType.PRINT, "RED;first").Concat(Packet((int)cPacketData.ePacketType.PRINT, "RED;second")).ToArray();
                    stream.Write(together, 0, together.Length);
                    Harness.Poll(() => { lock (printed) return printed.Contains("Blue:in two parts") && printed.Contains("Red:first") && printed.Contains("Red:second"); }, 5000);

                    // The client closes the connection: the server stops receiving, it does not spin
                    client.Close();
                    System.Threading.Thread.Sleep(500);
                    // CPU time is measured over one second after the close; under 500 ms of it
                    // shows the server is not looping on the closed socket.
                    TimeSpan cpu = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;
                    System.Threading.Thread.Sleep(1000);
                    Assert.True(System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime - cpu < TimeSpan.FromMilliseconds(500));
                }
                finally
                {
                    server.Dispose();
                    client.Close();
                    h.Ui(() => Global.timerRx.Enabled = true);
                }
            }
            finally { h.Close(main); }
        }
    }
}
