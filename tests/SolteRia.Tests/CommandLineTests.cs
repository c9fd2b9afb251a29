using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>The built SolteRia.exe started with arguments, as a user starts it</summary>
    [Collection("App")]
    public class CommandLineTests
    {
        /// <summary>
        /// The fixture is only taken so the shared collection setup exists before these runs.
        /// </summary>
        public CommandLineTests(Harness harness) { }

        [Fact]
        public void HelpPrintsTheUsage()
        {
            var output = new StringBuilder();
            // Only one usage line is checked, the one stating the required port or serial option.
            Assert.Contains("Either -port or -sn must be set", Harness.WaitForEnd(Harness.StartProgram("-help", output), output));
        }

        [Fact]
        public void ConsoleRunsAScriptOnTheDeviceWithTheSerialNumber()
        {
            // The header line comes first. GETNFIB is expected to answer 20 on the test device.
            string script = Harness.TempFile("console.fcs", "@ALTELIX SCRIPT\nPRINT \"from the script\"\nRUN \"GETNFIB\"\nRUN \"GETSERIAL\"\nEND\n");
            var output = new StringBuilder();
            string printed = Harness.WaitForEnd(Harness.StartProgram("-sn " + Harness.Serial + " -script " + script, output), output);
            Assert.Contains("from the script\n", printed);
            Assert.Contains("GETNFIB\n20", printed);
            Assert.Contains("GETSERIAL\n" + Harness.Serial, printed);
        }

        [Fact]
        public void ConsoleTakesTypedCommandsAndNamesTheRateItOpenedAt()
        {
            var output = new StringBuilder();
            var program = Harness.StartProgram("-sn " + Harness.Serial, output);
            // The output is appended while the program runs, so it is read under a lock on the
            // builder.
            string Printed() { lock (output) return output.ToString(); }

            // Input is sent only after the prompt appears, so the first command is not lost.
            Harness.Poll(() => Printed().Contains("type QUIT to exit"), 30000, Printed);
            Assert.Matches(new Regex(@"Connected to " + Harness.Port + @" @ [1-9]\d* baud"), Printed());
            program.StandardInput.WriteLine("GETSERIAL");
            Harness.Poll(() => Printed().Contains("\n" + Harness.Serial + "\n"), 15000, Printed);

            // A log in a folder that is not there is refused and the session goes on; a plain file name logs beside
            program.StandardInput.WriteLine("LOGON:/no/such/folder/console.log");
            Harness.Poll(() => Printed().Contains("ERROR: Unable to start Logging. Bad file path '/no/such/folder'"), 15000, Printed);
            // The relative name resolves against the test's working directory. Deleting the file
            // first stops an old log from satisfying the poll.
            string log = Path.GetFullPath("console-test.log");
            File.Delete(log);
            program.StandardInput.WriteLine("LOGON:console-test.log");
            program.StandardInput.WriteLine("GETNFIB");
            Harness.Poll(() => File.Exists(log) && File.ReadAllText(log).Contains("20"), 15000, Printed);

            // The end of the input ends the session as QUIT does
            program.StandardInput.Close();
            Harness.WaitForEnd(program, output);
            Assert.Equal(0, program.ExitCode);
            File.Delete(log);
        }

        [Fact]
        public void WindowConnectsToTheStartUpPortAndRunsTheScript()
        {
            // The script logs what it sends and receives, then QUIT ends the program
            foreach (string header in new[] { "", "@PORT " + Harness.Port + "\n" })
            {
                string log = Harness.TempFile("startup.log");
                string script = Harness.TempFile("startup.fcs", "@ALTELIX SCRIPT\n" + header + "LOGON \"" + log + "\", \"TX\", \"RX\"\nRUN \"GETSERIAL\"\nLOGOFF\nQUIT\n");

                // -port and -script, or a single .fcs argument whose @PORT line names the port
                var output = new StringBuilder();
                // An empty header starts the program with -port and -script. Otherwise the script
                // path alone is passed.
                Harness.WaitForEnd(Harness.StartProgram(header.Length == 0 ? "-port " + Harness.Port + " -script " + script : script, output), output);
                // Carriage returns are removed so the match works with either line ending.
                Assert.Contains("GETSERIAL\n" + Harness.Serial, File.ReadAllText(log).Replace("\r", ""));
            }
        }
    }
}
