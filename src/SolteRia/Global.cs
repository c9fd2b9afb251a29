/*
 * Holds the shared state and helpers of a serial terminal in one static class. It probes serial
 * ports to identify connected devices, runs line-based command scripts and IronPython scripts
 * against them, converts the line-based format into Python source, and saves and loads settings in
 * a sectioned text file. Detection fills AvailableDevices by copying, changing and writing back
 * its struct entries. RUN commands inside scripts later read and rewrite the entry at
 * Device_PortID and talk to the device through the shared Comm connection. RunFCSScript keeps
 * per-run state in locals but changes the Logging_*, ScriptExTime_* and DevEORF globals while it
 * runs, and restores only the logging fields at the end. LoadSpecialCommands fills the table that
 * RUN consults, so special-command handling only takes effect after it has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using System.Linq;
using System.Management;
using System.Security;
using System.Drawing;
using System.Reflection;
using IronPython.Hosting;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using SolteRia.PythonScriptingLib;

namespace SolteRia
{
    /// <summary>
    /// Every member is static, so all callers share one copy of each field. The only lock taken in
    /// this class guards PreviouslyDetectedDevices; the other lists and flags are read and written
    /// without synchronisation.
    /// </summary>
    static class Global
    {
        public const String AppDataFolder = "Terminal";
        /// <summary>
        /// Lower bounds for the saved window size. Settings_WinWidth and Settings_WinHeight start
        /// at these values, and ConfigLoad raises any smaller stored width or height back up to
        /// them with Math.Max.
        /// </summary>
        public const int MIN_WIN_WIDTH = 790;
        public const int MIN_WIN_HEIGHT = 500;

        //AUTODETECTION
        public static string StartUpPort = "";
        public static bool DeviceDetection = true;

        //USB device being used
        public static int Device_PortID = -1;
        public static string Device_Hw = null;
        public static string Device_SN = null;
        public static string Device_Fw = null;
        /// <summary>
        /// Fibre count of the active device. RUN hands it to ReceiveDataSpecialCommand for commands
        /// ending in ALL, and WAITFORTRIGGER does the same in its special mode, so those reads
        /// depend on it being current for the connected device.
        /// </summary>
        public static int Device_nFib = 0;
        /// <summary>
        /// Rewritten by a script's RUN SETBAUD&lt;rate&gt; command with the new rate. The port is
        /// then reopened on the same name at that rate, and the rate is copied into the device's
        /// AvailableDevices entry.
        /// </summary>
        public static int Device_Baudrate = 0;
        /// <summary>
        /// Starts as DISCONNECTED, because that member has the value 0 and an unassigned static
        /// enum field starts at 0.
        /// </summary>
        public static eDeviceType Device_Type;
        /// <summary>
        /// End-of-response sequence of the active device, such as CR LF or CR LF followed by
        /// U+0004. RUN bypasses the special-command table whenever this contains U+0004. The
        /// DISABLEEOT and ENABLEEOT commands remove or append that character and copy the result
        /// into the device's list entry.
        /// </summary>
        public static string DevEORF;

        /// <summary>
        /// Start and end of the current script run, set by both script runners. An end value of
        /// DateTime.MinValue marks a run that has not finished. RunFCSScript only stamps the end
        /// time at completion when it is still MinValue, so an error path that stamped it earlier
        /// keeps that earlier moment.
        /// </summary>
        public static DateTime ScriptExTime_Ini;
        public static DateTime ScriptExTime_End;

        public static object FormResponse;
        public static object FormResponse2;

        /// <summary>
        /// Detection progress of an AvailableDevices entry. DetectDevice only turns an entry into
        /// NOT_DETECTED at its end when the entry still reads DETECTING, so callers mark an entry
        /// DETECTING before probing it. DETECTED is set on a successful probe, and PROCESSED is not
        /// assigned anywhere in this class.
        /// </summary>
        public enum eDeviceStatus
        {
            DETECTING,
            NOT_DETECTED,
            DETECTED,
            PROCESSED
        }
        /// <summary>
        /// Device families returned by GetDeviceType from a hardware descriptor. The explicit 0 on
        /// DISCONNECTED makes it the default value of any unassigned field of this type.
        /// </summary>
        public enum eDeviceType
        {
            DISCONNECTED=0,
            UNKNOWN,
            FUNCTIONAL,
            ICT,
            LOWLIGHT,
            IR,
            LEGEND,
            DISPLAY_TESTER,
            SPECTROMETER,
            RGB_ANALYSER,
            RGB_BOARD,
            RGB_REFERENCE
        }

        /// <summary>
        /// Settings of one port opened by a script's SERIALOPEN command. RunFCSScript keeps these
        /// in a local list, searches it by PortName for SERIALSEND, SERIALWAITFORRESPONSE and
        /// SERIALCLOSE, and closes each entry when the script ends.
        /// </summary>
        public struct sOpenedPort
        {
            public string PortName;
            public int Baudrate;
            public Parity Parity;
            public int Databits;
            public Handshake Handshake;
            public StopBits StopBits;
            /// <summary>
            /// A reference held inside a struct. Copies of the struct read back from the list still
            /// reach the same open connection, so calls through Ports[i].Comm act on the live port
            /// even though Ports[i] is a copy.
            /// </summary>
            public clsComm Comm;
        };
        /// <summary>
        /// ConfigSave stores these as the words DEVICE, GLOBAL, ONCONNECT or ONSTART. ConfigLoad
        /// maps any other stored text to ON_START.
        /// </summary>
        public enum eSessionType
        {
            GLOBAL_SESSION,
            DEVICE_SESSION,
            ON_CONNECT,
            ON_START,
        }

        /// <summary>
        /// Connection to the active device, used by RUN and WAITFORTRIGGER in scripts. Probes and
        /// script-opened ports create their own clsComm instances and only copy this object's port
        /// filter list.
        /// </summary>
        public static clsComm Comm = new clsComm();

        /// <summary>
        /// Entry of AvailableDevices and PreviouslyDetectedDevices. Because it is a struct, the
        /// List indexer hands out copies, so every change in this file reads a copy, modifies it
        /// and writes it back to the same index. Assigning a field on the indexer result directly
        /// does not compile.
        /// </summary>
        public struct sDevice
        {
            public eDeviceStatus Status;
            public string PortName;
            public int BaudRate;
            public string SN;
            public string HwDescriptor;
            public int nFib;
            /// <summary>
            /// True when the descriptor passed CheckValidHub; every other accepted family stores
            /// false.
            /// </summary>
            public bool isHub;
            /// <summary>
            /// Terminator found at the end of the GETHW reply. It is reused as the expected end of
            /// the GETNFIB and GETSERIAL replies, and DISABLEEOT and ENABLEEOT rewrite it for the
            /// active device.
            /// </summary>
            public String EORF;
        }
        /// <summary>
        /// Candidate ports addressed by index. DetectDevice(id) reads and writes only the element
        /// at id, so the list length and order have to stay unchanged while probes are running
        /// against it.
        /// </summary>
        public static List<sDevice> AvailableDevices = new List<sDevice>();
        /// <summary>
        /// Every port that has probed successfully, holding its latest details. DetectDevice adds
        /// or replaces entries by PortName while holding a lock on this list.
        /// </summary>
        public static List<sDevice> PreviouslyDetectedDevices = new List<sDevice>();
        public static bool fDetectNewOnly = false;
        public static System.Threading.ManualResetEvent DetectionCompleted = new ManualResetEvent(false);

        /// <summary>
        /// Probes AvailableDevices[id] on a private clsComm. The port is opened, GETHW names the
        /// hardware, and the reply's terminator is cut off. The remaining descriptor must pass one
        /// of five Check methods, and then GETNFIB and GETSERIAL complete the entry, which is
        /// stored as DETECTED. A failure leaves NOT_DETECTED, provided the entry was DETECTING on
        /// entry. Before returning, the port is closed and the private clsComm disposed.
        /// </summary>
        public static void DetectDevice(int id)
        {
            // A separate clsComm keeps the probe from touching the shared Comm object and whatever
            // port it currently holds.
            clsComm tmpComm = new clsComm();
            sDevice tmpDevice;
            bool DeviceFound = false;
            //Proceed checking port

            tmpDevice = Global.AvailableDevices[id];
            // OpenPort takes the rate by reference, and the value it leaves there is what the
            // entry keeps. The field is cleared first so that a rate stored by an earlier probe is
            // not handed in.
            tmpDevice.BaudRate = 0;

            // On Windows only names containing COM are probed; on other systems every listed name
            // is tried.
            if ((Global.isWindows == true && tmpDevice.PortName.Contains("COM") == true) || Global.isWindows == false)
            {
                // The probe applies the same port filter list as the shared connection.
                tmpComm.SetPortsToFilter(Comm.GetPortsToFilter());
                // DeviceFound only reflects whether the port opened; the device is not accepted
                // until its descriptor passes a Check method below.
                DeviceFound = tmpComm.OpenPort(tmpDevice.PortName, ref tmpDevice.BaudRate);

                if (DeviceFound == true)
                {
                    try
                    {
                        // GetHardwareType returns an empty string when the send fails, nothing
                        // valid arrives, or the reply contains the GETHW command text. The length
                        // test below handles all of these cases.
                        tmpDevice.HwDescriptor = GetHardwareType(ref tmpComm);

                        // A blank or whitespace-only descriptor skips straight to the cleanup. The
                        // status is still DETECTING there, so it becomes NOT_DETECTED.
                        if (tmpDevice.HwDescriptor.Trim().Length > 0)
                        {
                            // CR LF followed by U+0004 is tested before plain CR LF, because any
                            // reply containing the longer sequence also contains CR LF. Testing CR
                            // LF first would leave U+0004 inside the descriptor and break the
                            // exact string comparisons that follow. If neither sequence is
                            // present, EORF keeps the value copied from the list entry.
                            if (tmpDevice.HwDescriptor.Contains("\r\n\u0004") == true)
                                tmpDevice.EORF = "\r\n\u0004";
                            else if (tmpDevice.HwDescriptor.Contains("\r\n") == true)
                                tmpDevice.EORF = "\r\n";

                            // Removing the terminator leaves the bare descriptor, which the Check
                            // methods compare mostly by exact string equality.
                            tmpDevice.HwDescriptor = tmpDevice.HwDescriptor.Replace(tmpDevice.EORF, "");

                            // The checks run in this order and the first match wins. Every family
                            // after the hub check stores false, so the order only changes the
                            // outcome for hubs.
                            if (CheckValidHub(tmpDevice.HwDescriptor))
                                tmpDevice.isHub = true;

                            else if (CheckValidLA(tmpDevice.HwDescriptor))
                                tmpDevice.isHub = false;

                            else if (CheckValidSpectrometer(tmpDevice.HwDescriptor))
                                tmpDevice.isHub = false;

                            else if (CheckValidRGBdemoBoard(tmpDevice.HwDescriptor))
                                tmpDevice.isHub = false;

                            else if (CheckValidRGBReferenceBoard(tmpDevice.HwDescriptor))
                                tmpDevice.isHub = false;

                            else
                            {
                                // This early return skips the shared cleanup at the end of the
                                // method. It therefore closes the port, blanks the descriptor,
                                // stores NOT_DETECTED and disposes the connection itself.
                                tmpComm.ClosePort();
                                tmpDevice.HwDescriptor = "";
                                tmpDevice.Status = Global.eDeviceStatus.NOT_DETECTED;
                                AvailableDevices[id] = tmpDevice;
                                tmpComm.Dispose();
                                return;
                            }

                            // Both follow-up queries wait for the terminator just learned from
                            // GETHW. GetNumFibers yields -1 and GetSerial an empty string on
                            // failure, and neither failure stops DETECTED from being stored.
                            tmpDevice.nFib = GetNumFibers(ref tmpComm, tmpDevice.EORF);
                            tmpDevice.SN = GetSerial(ref tmpComm, tmpDevice.EORF);
                            tmpDevice.Status = eDeviceStatus.DETECTED;
                            // The entry is written back to AvailableDevices before
                            // PreviouslyDetectedDevices is updated, so the detection result is
                            // visible even if the next step fails.
                            AvailableDevices[id] = tmpDevice;

                            //Add Device to previous detected devices list
                            int DevID = Global.GetPreviouslyDetectedDevice(tmpDevice.PortName);
                            // Replacing or adding by port name keeps at most one record per port
                            // from this method.
                            lock (PreviouslyDetectedDevices)
                            {
                                if (DevID == -1)
                                    PreviouslyDetectedDevices.Add(tmpDevice);
                                else
                                    PreviouslyDetectedDevices[DevID] = tmpDevice;
                            }
                        }
                    }
                    catch { }

                    // Any exception raised between reading the descriptor and storing the result
                    // is swallowed by the empty catch. The port is closed either way, and the
                    // status test below turns a half-finished probe into NOT_DETECTED.
                    tmpComm.ClosePort();
                }
            }

            // Still DETECTING means neither the success path nor the rejection path ran. The name
            // was filtered out, the port did not open, the descriptor was blank, or an exception
            // occurred.
            if (tmpDevice.Status == eDeviceStatus.DETECTING)
            {
                tmpDevice.Status = eDeviceStatus.NOT_DETECTED;
                AvailableDevices[id] = tmpDevice;
            }
            // Disposal happens here for every path except the rejection branch above, which
            // disposes before its own return.
            tmpComm.Dispose();
        }

        /// <summary>
        /// Linear search that returns the index of the first entry whose PortName equals portName
        /// (case-sensitive ordinal comparison), or -1 when there is none.
        /// </summary>
        public static int GetPreviouslyDetectedDevice(string portName)
        {
            for (int i = 0; i < PreviouslyDetectedDevices.Count(); i++)
            {
                if (PreviouslyDetectedDevices[i].PortName == portName)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Windows-only list of serial ports that belong to USB adapters. Each Plug and Play entity
        /// from WMI whose Name contains a current port name in parentheses, such as (COM5), is kept
        /// when its DeviceID or Name mentions USB or the other vendor marker tested below. The
        /// parentheses stop COM1 from matching an entity named (COM10). The result follows WMI
        /// enumeration order, not port-name order.
        /// </summary>
        public static string[] GetListOfUSBComPorts()
        {            
            int i = 0;
            bool found = false;
            string _DeviceName;
            string _DeviceID;

            List<string> ListCOMPorts = new List<string>();

            // Port names the serial-port subsystem reports right now; an entity is only kept if it
            // maps to one of these.
            String[] ListPortNames = System.IO.Ports.SerialPort.GetPortNames();

            // Queries every Plug and Play device in the root\CIMV2 namespace through
            // System.Management, which relies on the Windows WMI service.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
            foreach (ManagementObject mo in searcher.Get())
            {
                found = false;
                _DeviceName = (string)mo["Name"];
                _DeviceID = (string)mo["DeviceID"];

                // Entities without a Name cannot carry a port name and are skipped.
                if (_DeviceName != null)
                {
                    // The break keeps i at the matching index. That index is used after the loop,
                    // so the name added comes from ListPortNames rather than from text parsed out
                    // of the WMI name.
                    for (i = 0; i < ListPortNames.Length; i++)
                    {
                        if (_DeviceName.Contains("(" + ListPortNames[i] + ")") == true)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == true)
                    {
                        // Either field mentioning either marker is enough; a match on the Name
                        // alone qualifies the port.
                        if ((_DeviceID.Contains("USB") == true) || (_DeviceID.Contains("FTDI") == true) || (_DeviceName.Contains("FTDI") == true) || (_DeviceName.Contains("USB") == true))
                        {
                            ListCOMPorts.Add(ListPortNames[i]);
                        }
                    }
                }
            }

            return ListCOMPorts.ToArray();
        }

        /// <summary>
        /// Splits a script line at its first space. Index 0 returns everything up to and including
        /// that space. Any other index returns the rest, starting with that space. A line without
        /// spaces comes back whole for every index. Example: DELAY 5 gives "DELAY " for index 0 and
        /// " 5" for index 1, which is why callers trim both parts.
        /// </summary>
        public static string GetScriptParameter(string Text, int ParameterIndex)
        {
            for(int i = 0; i < Text.Length; i++)
            {
                if (Text[i] == ' ')
                {
                    if (ParameterIndex == 0)
                        return Text.Substring(0, i + 1);
                    else
                        return Text.Substring(i);
                }
            }
            // No space found: the whole text is returned regardless of ParameterIndex. A bare
            // command such as CLS therefore yields CLS as its own argument text.
            return Text;
        }

        /// <summary>
        /// Runs a Python file with IronPython and returns a code. It returns -1 on a non-Windows
        /// system or on any read or execution error. It returns 0 or -1 passed through from
        /// DecryptScript when decryption does not succeed, and 99 when the PythonScripting object's
        /// fQuitProgram flag is set at the end. Otherwise it returns 0. Files ending in .pye are
        /// decrypted first; all others are read as plain text. Errors are shown in a message box,
        /// or printed to the console when Commandline is true.
        /// </summary>
        public static int RunPythonScript(System.Windows.Forms.IWin32Window Owner, string ScriptPath, Action<string, Color> PrintToOutputCallback, Action ClearOutputCallback, bool Commandline = false, bool EchoCommands = true, bool EchoResponses = true)
        {
            // The Python runner is limited to Windows here, so other systems stop before the file
            // is touched.
            if (isWindows == false)
            {
                if (Commandline == false)
                    MessageBox.Show("This feature is not available on Linux", "SO error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    Console.WriteLine("ERROR: This feature is not available on Linux");
                return -1;
            }

            //Read the script (encrypted scripts are decrypted the way FCS scripts are)
            string ScriptSource = "";
            try
            {
                // The extension test is case-insensitive, so .PYE and .pye both go through
                // DecryptScript.
                if (Path.GetExtension(ScriptPath).ToLower() == ".pye")
                {
                    int Loaded = DecryptScript(Owner, ScriptPath, Commandline, ref ScriptSource);
                    // DecryptScript's 0 (no password entered) and -1 (error already reported) are
                    // returned unchanged.
                    if (Loaded != 1)
                        return Loaded;
                }
                else
                    ScriptSource = File.ReadAllText(ScriptPath);
            }
            catch
            {
                // Any exception while reading or decrypting lands here, and the message names only
                // the path.
                if (Commandline == false)
                    MessageBox.Show(Owner, "Unable to open script file '" + ScriptPath, "Unknown error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    Console.WriteLine("ERROR: Unable to open script file '" + ScriptPath + "'");
                return -1;
            }

            //Run it with the Altelix API in its scope
            using (PythonScripting Altelix = new PythonScripting(Owner, PrintToOutputCallback, ClearOutputCallback, Commandline, EchoCommands, EchoResponses))
            {
                // A new engine per run means imported modules and globals from a previous script
                // do not carry over.
                ScriptEngine Engine = Python.CreateEngine();
                ICollection<string> SearchPaths = Engine.GetSearchPaths();
                // The script's own folder goes on the import path, so modules placed beside the
                // script can be imported by name. This also serves the import lines that FCS2PY
                // emits for INCLUDE.
                SearchPaths.Add(Path.GetDirectoryName(Path.GetFullPath(ScriptPath)));
                // GetPythonDirectory returns an empty string when no local Python installation is
                // found. In that case only the script folder is added to the engine's default
                // paths.
                string PythonDirectory = GetPythonDirectory();
                if (PythonDirectory.Length > 0)
                    SearchPaths.Add(Path.Combine(PythonDirectory, "Lib"));
                Engine.SetSearchPaths(SearchPaths);

                ScriptScope Scope = Engine.CreateScope();
                // The PythonScripting instance is visible to the script as a global under this
                // variable name. It carries the output callbacks and echo flags passed in, and the
                // using block disposes it when the run ends.
                Scope.SetVariable("Altelix", Altelix);

                // The end time is set to MinValue as a not-finished marker and is overwritten on
                // both the error path and the normal path.
                ScriptExTime_Ini = DateTime.Now;
                ScriptExTime_End = DateTime.MinValue;
                try
                {
                    // Passing ScriptPath as the source path lets stack frames report the script
                    // file. SourceCodeKind.File parses the text as a whole module rather than a
                    // single statement.
                    Engine.CreateScriptSourceFromString(ScriptSource, ScriptPath, SourceCodeKind.File).Execute(Scope);
                }
                catch (SystemExitException)
                {
                    //sys.exit() ends the script normally
                }
                catch (Exception e)
                {
                    // Stamped before the message box, so the recorded run time does not include
                    // the time the box stays open.
                    ScriptExTime_End = DateTime.Now;

                    // The line comes from the syntax error itself when parsing failed, otherwise
                    // from the first dynamic stack frame of the runtime error. It stays 0 when
                    // neither is available.
                    int ScriptLine = e is SyntaxErrorException ? ((SyntaxErrorException)e).Line : 0;
                    IList<Microsoft.Scripting.Runtime.DynamicStackFrame> Frames = Engine.GetService<ExceptionOperations>().GetStackFrames(e);
                    if (ScriptLine == 0 && Frames.Count > 0)
                        ScriptLine = Frames[0].GetFileLineNumber();

                    if (Commandline == false)
                        MessageBox.Show(Owner, "Error while executing the script on line " + ScriptLine + Environment.NewLine + e.Message, "Script error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    else
                        Console.WriteLine("ERROR: Error while executing the script on line " + ScriptLine + ": " + e.Message);
                    return -1;
                }
                // Reached both after a normal end and after sys.exit(), whose SystemExitException
                // is caught above as a normal end.
                ScriptExTime_End = DateTime.Now;

                // A quit request travels back as 99, the same code RunFCSScript returns for QUIT.
                return Altelix.fQuitProgram ? 99 : 0;
            }
        }

        /// <summary>
        /// Looks for a local Python installation whose Lib folder can join the IronPython search
        /// path. Version-numbered folder names are tried from 100 down to 1, so the highest number
        /// present wins. An empty string means none was found.
        /// </summary>
        private static string GetPythonDirectory()
        {
            for (Int32 i = 100; i > 0; i--)
            {
                if (isWindows)
                {
                    // For i of 10 or more both names are identical. For i below 10 the second form
                    // adds a leading zero, so both Python7 and Python07 are recognised.
                    if (Directory.Exists("C:\\Python" + i.ToString()))
                        return "C:\\Python" + i.ToString();
                    else if (Directory.Exists("C:\\Python" + i.ToString("00")))
                        return "C:\\Python" + i.ToString("00");
                }
                else
                {
                    // Non-Windows systems try python<number> folders first. They then try
                    // python/<major>.<minor> folders, with majors from 10 down to 1 and minors
                    // from 20 down to 1, again highest first.
                    if (Directory.Exists(Path.Combine("usr", "lib", "python" + i.ToString())))
                        return Path.Combine("usr", "lib", "python" + i.ToString());
                }
            }
            if (!isWindows)
            {
                for (Int32 i = 10; i > 0; i--)
                {
                    for(Int32 j = 20; j > 0; j--)
                    {
                        if (Directory.Exists(Path.Combine("usr", "lib", "python", i.ToString() + "." + j.ToString())))
                            return Path.Combine("usr", "lib", "python", i.ToString() + "." + j.ToString());
                    }
                }
            }
            // No candidate folder exists; callers skip adding a library path.
            return "";
        }

        /// <summary>
        /// Interprets a line-based command script. The first line must be the header, and every
        /// later line is trimmed; its upper-cased first word selects the command, and
        /// Parse_CheckParameters checks the arguments. Per-run settings (response timeout, expected
        /// terminator, echo flags, saved time, opened ports) live in locals, while logging settings
        /// are changed in the globals and restored on exit. Returns -1 after a reported error, 99
        /// after QUIT, and 0 otherwise, including END, cancellation and a user stop from a dialog.
        /// Decryption results other than 1 are returned directly.
        /// </summary>
        public static int RunFCSScript(System.Windows.Forms.IWin32Window Owner, string ScriptPath, ref RichTextBox LogBox, bool Commandline = false, bool EchoCommands = true, bool EchoResponses = true, bool PrintScriptInfo=true)
        {
            // One struct reused by every SERIALOPEN. It is copied into Ports when the open
            // succeeds, so later changes to this variable do not affect stored entries.
            sOpenedPort tmpPort;
            // Ports opened by this run only. The list is closed and cleared after the loop, so
            // script-opened ports are released when the script finishes.
            List<sOpenedPort> Ports = new List<sOpenedPort>();

            string ScriptSource="";
            // Starts at 1 for the header and is increased before each read, so it equals the
            // number of the line being executed when error messages quote it.
            int ScriptLine = 1;
            bool Exit_with_Errors = false;
            bool Exit_Normal = false;
            // Snapshot of the four logging globals, which LOGON and LOGOFF change during the run.
            // They are written back after the script ends, so logging returns to its previous
            // state.
            bool tmpLogging_Enabled = Logging_Enabled;
            bool tmpLogging_Rx = Logging_Rx;
            bool tmpLogging_Tx = Logging_Tx;
            string tmpLogging_File = Logging_File;
            StreamReader Script;
            // Tracks whether the in-memory reader is still open, so the error handler closes it
            // only once.
            bool ScriptOpened = false;
            // SHOWRX and SHOWTX toggle these two flags. They only affect echoing of RUN commands
            // and printing of RUN and WAITFORTRIGGER responses.
            bool Print_Responses = true;
            bool Print_Echo = true;

            try
            {
                //Try to open script
                if (ScriptPath.Contains(".fce"))
                {
                    // No global or port has been changed yet at this point, so returning 0 or -1
                    // directly needs no cleanup.
                    int Loaded = DecryptScript(Owner, ScriptPath, Commandline, ref ScriptSource);
                    if (Loaded != 1)
                        return Loaded;

                    
                }
                else
                {
                    // Plain scripts are read completely into memory first and the file is closed
                    // before execution starts.
                    Script = new StreamReader(ScriptPath);
                    ScriptSource = Script.ReadToEnd();
                    Script.Close();
                }

                //Convert the string to Stream to avoid inconsistency when reading with non multiple os line feed (different OS use different values: CRLF,LF, etc)
                MemoryStream ScriptStream = new MemoryStream();
                StreamWriter ScriptStreamWriter = new StreamWriter(ScriptStream);
                ScriptStreamWriter.Write(ScriptSource);
                ScriptStreamWriter.Flush();
                ScriptStream.Position = 0;
                // ReadLine on this reader ends a line at CR, LF or CR LF, so scripts saved with
                // any of these line endings execute the same way.
                Script = new StreamReader(ScriptStream);
                try
                {
                    //Timeout for device responses
                    int ResponseTimeout = 3000;
                    //By default expect CRLF as end of response
                    string ExpectedResponse = "\r\n";
                    // Baseline for GETELAPSED until GRABTIME replaces it; without GRABTIME the
                    // elapsed time counts from here. The 3000 ms default above applies to RUN
                    // until RESPONSETIMEOUT changes it. CR LF is the terminator RUN and
                    // WAITFORTRIGGER wait for until STRINGTOWAIT changes it.
                    DateTime SavedTime = DateTime.Now;

                    // From here on, the handler below has to close the reader itself if an
                    // exception escapes.
                    ScriptOpened = true;

                    //Check if it is a valid script file
                    ScriptSource = Script.ReadLine();
                    // The header must be the whole first line, matched exactly and
                    // case-sensitively. An empty file yields null here and fails the same way.
                    // This branch only reports the problem and sets no error flag, so the run ends
                    // with code 0.
                    if(ScriptSource != "@ALTELIX SCRIPT")
                    {
                        if (Commandline == false)
                            MessageBox.Show(Owner, "Bad scripting file!" + Environment.NewLine + "The Scripting identifier was not found in line 1.", "Script error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        else
                            Console.WriteLine("ERROR: Bad scripting file!" + Environment.NewLine + "The Scripting identifier was not found in line 1.");
                    }
                    else
                    {
                        //Print script info
                        if (LogBox != null)
                        {
                            // Included scripts are run with PrintScriptInfo false, so the banner
                            // only appears for the outermost script.
                            if (PrintScriptInfo == true)
                            {
                                LogBox.SelectionColor = Color.Green;
                                LogBox.SelectionStart = LogBox.Text.Length;
                                LogBox.SelectedText = Environment.NewLine + "------------------------------------------------------------" + Environment.NewLine + "Executing Altelix Commands Script" + Environment.NewLine + "File:" + ScriptPath + Environment.NewLine + "------------------------------------------------------------" + Environment.NewLine;
                                LogBox.ScrollToCaret();
                            }
                        }

                        // Timing starts after the header check, so a rejected file does not touch
                        // the run-time fields.
                        ScriptExTime_Ini = DateTime.Now;
                        ScriptExTime_End = DateTime.MinValue;
                        // Each pass handles one line; any break leaves the loop and goes to the
                        // run-time report and cleanup below.
                        while (!Script.EndOfStream)
                        {
                            //Check if execution has to be cancelled
                            if (fStopScriptExecution == true)
                                break;
                            ScriptLine += 1;
                            ScriptSource = Script.ReadLine();
                            // Leading and trailing whitespace is removed before the empty test, so
                            // whitespace-only lines are skipped too.
                            ScriptSource = ScriptSource.Trim();

                            //Ignore empty lines
                            if (ScriptSource.Length == 0)
                                continue;

                            // Function is the upper-cased first word. The line is non-empty and
                            // trimmed, so Function has at least one character and [0] is in range.
                            // Lines starting with @ are directives, such as the @PORT line read by
                            // FCS_GetDefaultPort, and are ignored during execution.
                            string Function = GetScriptParameter(ScriptSource, 0).ToUpper().Trim();
                            if(Function[0] == '@')
                                continue;

                            //Check if the script should end
                            if (Function == "END")
                                break;
                            //It is a comment
                            else if (ScriptSource[0] == '#')
                                continue;
                            else if (Function == "QUIT")
                            {
                                // QUIT ends the loop just like END but makes the run return 99
                                // instead of 0.
                                Exit_Normal = true;
                                break;
                            }
                            else if (Function == "INCLUDE")
                            {
                                string strScriptPath;
                                string strScriptDir;

                                // Every command below follows the same contract.
                                // Parse_CheckParameters returns the converted arguments followed
                                // by a success flag. On failure, the element before the flag is a
                                // format string whose {0} and {1} receive the command text and the
                                // line number.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // strScriptDir holds the path of the file to include, and
                                // strScriptPath only its directory part.
                                strScriptDir = (string)Parameters[0];
                                // A directory part of two characters or fewer is treated as
                                // relative; this includes the empty string returned for a bare
                                // file name. Such a path is resolved against the including
                                // script's folder, so common.fcs next to C:\scripts\main.fcs
                                // becomes C:\scripts\common.fcs.
                                strScriptPath = Path.GetDirectoryName((string)Parameters[0]);

                                //If its a relative path, use script folder
                                if (strScriptPath.Length <= 2)
                                    strScriptDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ScriptPath), strScriptDir));

                                // The resolved file must exist before recursing; a missing file
                                // stops the outer script with an error.
                                if (File.Exists(strScriptDir) == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "File not found on line " + ScriptLine.ToString(), "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: File not found on line " + ScriptLine.ToString());
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // The nested run starts with fresh locals (timeout, terminator,
                                // echo flags, ports) and shares only LogBox, the mode flags and
                                // the globals. Its return code is discarded, so an error inside
                                // the included file does not stop this script. On return it has
                                // also restored the logging globals to their values at its own
                                // start, cleared fStopScriptExecution and rewritten
                                // ScriptExTime_Ini and ScriptExTime_End.
                                Global.RunFCSScript(Owner, strScriptDir, ref LogBox, Commandline, EchoCommands, EchoResponses, false);

                            }
                            else if (Function == "MESSAGE" || Function == "MESSAGEBOX")
                            {
                                // MESSAGE and MESSAGEBOX take one quoted string and show it in a
                                // dialog, or print it in command-line mode.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                if (Commandline == false)
                                    MessageBox.Show(Owner, (string)Parameters[0], "Message");
                                else
                                    Console.WriteLine((string)Parameters[0]);

                            }
                            else if (Function == "ABORTBOX")
                            {
                                // ABORTBOX asks whether to continue. Answering Cancel, n or no
                                // leaves the loop without setting the error flag, so the run
                                // returns 0.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                if (Commandline == false)
                                {
                                    if (MessageBox.Show(Owner, (string)Parameters[0], "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                                        break;
                                }
                                else
                                {
                                    // The console prompt repeats until the reply is exactly y,
                                    // yes, n or no. Any other spelling, such as Y or an empty
                                    // line, asks again.
                                    string UserInput = "";
                                    do
                                    {
                                        Console.WriteLine((string)Parameters[0] + " (y=yes, n=no)?");
                                        UserInput = Console.ReadLine();
                                    }
                                    while (UserInput != "y" & UserInput != "yes" & UserInput != "n" & UserInput != "no");
                                    if ((UserInput == "n") || (UserInput == "no"))
                                        break;
                                }

                            }
                            else if (Function == "SHOWTX")
                            {
                                // SHOWTX 1 turns command echo on; any other integer turns it off.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }
                                if ((int)Parameters[0] == 1)
                                    Print_Echo = true;
                                else
                                    Print_Echo = false;
                            }
                            else if (Function == "SHOWRX")
                            {
                                // SHOWRX 1 turns response printing on; any other integer turns it
                                // off.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                if ((int)Parameters[0] == 1)
                                    Print_Responses = true;
                                else
                                    Print_Responses = false;
                            }

                            else if (Function == "RESPONSETIMEOUT")
                            {
                                // The new timeout in milliseconds is taken as given, with no range
                                // check, and applies to every following RUN on the non-special
                                // path.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                ResponseTimeout = (int)Parameters[0];

                            }

                            else if (Function == "STRINGTOWAIT")
                            {
                                // STRINGTOWAIT replaces the terminator that RUN and WAITFORTRIGGER
                                // wait for. The argument is a quoted string that may contain the
                                // bracket tokens expanded below.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                //String comes in format: CRLF
                                string NewExpected = (string)Parameters[0];
                                // A quoted empty string such as '' passes the type check, because
                                // its delimiters are valid, but is rejected here.
                                if (NewExpected.Length == 0)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // Token expansion: [CRLF] becomes CR LF, [CR] becomes CR, [LF]
                                // becomes LF, and [EOT] becomes U+0004. None of the shorter tokens
                                // occurs inside [CRLFEOT], so that token survives until its own
                                // replacement at the end. Example: OK[CRLF] becomes OK followed by
                                // CR LF.
                                NewExpected = NewExpected.Replace("[CRLF]", "\r\n");
                                NewExpected = NewExpected.Replace("[CR]", "\r");
                                NewExpected = NewExpected.Replace("[LF]", "\n");
                                NewExpected = NewExpected.Replace("[EOT]", "\u0004");
                                NewExpected = NewExpected.Replace("[CRLFEOT]", "\r\n\u0004");

                                ExpectedResponse = NewExpected;

                            }
                            else if (Function.IndexOf("LOGON:") == 0 || Function == "LOGON")
                            {
                                // The LOGON:path spelling is rewritten into the LOGON path form so
                                // one parser handles both. The replacement is case-sensitive and
                                // only applies to the upper-case prefix in the original text.
                                if (Function.IndexOf("LOGON:") == 0)
                                {
                                    ScriptSource = ScriptSource.Replace("LOGON:", "LOGON ");
                                    Function = "LOGON";
                                }
                                // One required file name and up to two optional direction words;
                                // missing optional slots come back as empty strings.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 3, "string,string(optional),string(optional)");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }
                                // All three values are strings here, because empty optional slots
                                // are filled with empty strings rather than null.
                                string txtFile = (string)Parameters[0];
                                string txtSpec1 = (string)Parameters[1];
                                string txtSpec2 = (string)Parameters[2];

                                //Check if need to only record transmitted data
                                if (txtSpec1.Length == 0 && txtSpec2.Length == 0)
                                {
                                    Logging_Tx = false;
                                    Logging_Rx = true;
                                }
                                else
                                {
                                    if (txtSpec1.Length > 0)
                                    {
                                        if (txtSpec1.ToUpper() == "TX")
                                            Logging_Tx = true;
                                        else if (txtSpec1.ToUpper() == "RX")
                                            Logging_Rx = true;
                                    }
                                    if (txtSpec2.Length > 0)
                                    {
                                        if (txtSpec2.ToUpper() == "TX")
                                            Logging_Tx = true;
                                        else if (txtSpec2.ToUpper() == "RX")
                                            Logging_Rx = true;
                                    }
                                }

                                // Reached by a quoted empty name such as '', which passes the type
                                // check but cannot name a file.
                                if (txtFile.Length == 0)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }
                                // [MYDOCUMENTS] and [DESKTOP] expand to the current user's special
                                // folders.
                                txtFile = txtFile.Replace("[MYDOCUMENTS]", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                                txtFile = txtFile.Replace("[DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

                                // On other systems backslashes become slashes, and each resulting
                                // // pair becomes a single slash.
                                if (!isWindows)
                                    txtFile = txtFile.Replace("\\", "/").Replace("//", "/");

                                // GetFullPath resolves a relative name against the current working
                                // directory.
                                txtFile = Path.GetFullPath(txtFile);

                                string txtPath = Path.GetDirectoryName(txtFile);

                                // The folder must exist; the log file itself is created by the
                                // first append in LogDataToFile.
                                if (!Directory.Exists(txtPath))
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Unable to start Logging." + Environment.NewLine + "Bad file path '" + txtPath + "' on line " + ScriptLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Unable to start Logging." + Environment.NewLine + "Bad file path '" + txtPath + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                string txtFileName = Path.GetFileName(txtFile);
                                // A path ending in a separator has an empty file name and is
                                // rejected.
                                if (txtFileName.Trim().Length == 0)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Unable to start Logging." + Environment.NewLine + "Bad file name '" + txtFileName + "' on line " + ScriptLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Unable to start Logging." + Environment.NewLine + "Bad file name '" + txtFileName + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // The log target is stored in the global, where LogDataToFile and
                                // RUN's logging read it. The snapshot taken at entry restores the
                                // old target after the script.
                                Logging_File = Path.Combine(txtPath, txtFileName);

                                Logging_File = Path.GetFullPath(Logging_File);

                                // Logging stays on for the rest of the run, including inside
                                // included scripts, until LOGOFF or the restore at the end.
                                Logging_Enabled = true;
                            }
                            else if (Function == "LOGOFF")
                            {
                                // Only disables logging. The file name stays set for a later LOGON
                                // and for the restore at the end.
                                Logging_Enabled = false;
                            }
                            else if (Function == "LOG")
                            {
                                // [DATE] and [TIME] are substituted into the raw argument text
                                // before parsing. [TIME] keeps the first eight characters of the
                                // time of day, for example 14:03:07. [DATE] uses the current
                                // culture's format of the date at midnight.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1).Replace("[DATE]", DateTime.Now.Date.ToString()).Replace("[TIME]", DateTime.Now.TimeOfDay.ToString().Substring(0, 8)), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // With logging disabled, LOG does nothing and reports nothing.
                                if (Logging_Enabled == true)
                                {
                                    if (Logging_File.Length > 0)
                                    {
                                        // A failed append, for example because another program
                                        // holds the file, stops the script with an error.
                                        if (LogDataToFile((string)Parameters[0]) == false)
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                                MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            else
                                                Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.");
                                            Exit_with_Errors = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been set yet.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been set yet.");
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                }

                            }
                            else if (Function == "EMPTYLOG")
                            {
                                // Opening the file with append set to false truncates it to zero
                                // length. EMPTYLOG requires logging to be enabled.
                                if (Logging_Enabled == true)
                                {
                                    try
                                    {
                                        StreamWriter LogFile = new StreamWriter(Logging_File, false);
                                        LogFile.Close();
                                    }
                                    catch
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.");
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been initialized yet.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been initialized yet.");
                                    Exit_with_Errors = true;
                                    break;
                                }

                            }
                            else if (Function == "PRINTTIME")
                            {
                                // The G format prints the short date and long time of the current
                                // culture.
                                DateTime currtime = DateTime.Now;
                                if(LogBox != null)
                                {
                                    LogBox.SelectionColor = Color.Gray;
                                    LogBox.SelectionStart = LogBox.Text.Length;
                                    LogBox.SelectedText = String.Format("{0:G}", currtime) + "\r\n";
                                    LogBox.ScrollToCaret();
                                }
                                if(Commandline == true)
                                    Console.WriteLine(String.Format("{0:G}", currtime));

                            }
                            else if (Function == "GRABTIME")
                            {
                                // Only this run's local baseline changes; included scripts keep
                                // their own.
                                SavedTime = DateTime.Now;
                            }
                            else if (Function == "GETELAPSED")
                            {
                                // Elapsed time since GRABTIME, or since the script started when
                                // GRABTIME was never used, formatted by GetNormalizedTime. When
                                // logging is on it is also appended to the log, and a failed write
                                // is ignored here.
                                TimeSpan ts = DateTime.Now - SavedTime;
                                string txt = GetNormalizedTime(ts.TotalSeconds);
                                if (LogBox != null)
                                {
                                    LogBox.SelectionColor = Color.Gray;
                                    LogBox.SelectionStart = LogBox.Text.Length;
                                    LogBox.SelectedText = String.Format(txt) + "\r\n";
                                    LogBox.ScrollToCaret();
                                }
                                if (Commandline == true)
                                    Console.WriteLine(txt);

                                if(Logging_Enabled == true)
                                {
                                    LogDataToFile(txt);
                                }
                            }
                            else if (Function == "CLS")
                            {
                                // In the GUI only LogBox is cleared. Console.Clear throws when
                                // there is no console window, for example with redirected output,
                                // and that exception is ignored.
                                if (Commandline == false)
                                {
                                    if (LogBox != null)
                                        LogBox.Clear();
                                }
                                else
                                {
                                    try
                                    {
                                        System.Console.Clear();
                                    }
                                    catch { }
                                }
                            }
                            else if (Function == "PRINT")
                            {
                                // PRINT writes the text in green to LogBox, with the same [DATE]
                                // and [TIME] substitution as LOG, and also to the console in
                                // command-line mode.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1).Replace("[DATE]", DateTime.Now.Date.ToString()).Replace("[TIME]", DateTime.Now.TimeOfDay.ToString().Substring(0, 8)), 1, "string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }
                                if (LogBox != null)
                                {
                                    LogBox.SelectionColor = Color.Green;
                                    LogBox.SelectionStart = LogBox.Text.Length;
                                    LogBox.SelectedText = (string)Parameters[0] + "\r\n";
                                    LogBox.ScrollToCaret();
                                }
                                if (Commandline == true)
                                    Console.WriteLine((string)Parameters[0]);

                            }
                            else if (Function == "DELAY")
                            {
                                // DELAY takes whole seconds and blocks this thread for that long.
                                // The cancel flag is only checked when the next line starts.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // Seconds are converted to milliseconds by multiplying by 1000, so
                                // DELAY 5 sleeps 5000 ms.
                                System.Threading.Thread.Sleep((int)Parameters[0] * 1000);

                            }
                            else if (Function == "DELAYMS")
                            {
                                // DELAYMS takes milliseconds and blocks the thread the same way.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }
                                System.Threading.Thread.Sleep((int)Parameters[0]);

                            }
                            else if (Function == "SERIALOPEN")
                            {
                                // SERIALOPEN port, baud, parity, databits, handshake, stopbits.
                                // The port is a number 1..255, turned into COMn, or a quoted name.
                                // Parity 0..2 means None, Odd, Even; handshake 0..2 means None,
                                // RTS, XOn/XOff; stop bits 0..3 means None, One, OnePointFive,
                                // Two. Example: SERIALOPEN 3, 9600, 0, 8, 0, 1 opens COM3 at 9600
                                // baud, no parity, 8 data bits, no handshake and one stop bit.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 6, "int|string,int,int,int,int,int");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                tmpPort.Comm = new clsComm();
                                // Script ports apply the same filter list as the main connection.
                                tmpPort.Comm.SetPortsToFilter(Comm.GetPortsToFilter());

                                int i, j;
                                //If user provided an integer for comPort, convert it to string
                                if (Int32.TryParse(Parameters[0].ToString(), out j))
                                {
                                    int port = Convert.ToInt32(Parameters[0]);
                                    if ((port < 1) || (port > 255))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 1 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 1 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                    tmpPort.PortName = "COM" + port.ToString();
                                }
                                else
                                    tmpPort.PortName = (string)Parameters[0];

                                // Opening a port name that is already in this run's list is an
                                // error, not a no-op.
                                bool AlreadyOpened = false;

                                //Check if port has been previously opened
                                if (Ports.Count > 0)
                                {
                                    for (i = 0; i < Ports.Count; i++)
                                    {
                                        if (Ports[i].PortName == tmpPort.PortName)
                                        {
                                            AlreadyOpened = true;
                                            break;
                                        }
                                    }
                                }

                                if (AlreadyOpened == false)
                                {
                                    // Rate, data bits and the three coded settings are only
                                    // validated for a port that is not yet open.
                                    tmpPort.Baudrate = (int)Parameters[1];

                                    // The accepted baud range is 200 to 1,000,000 inclusive;
                                    // values outside it stop the script.
                                    if ((tmpPort.Baudrate < 200) || (tmpPort.Baudrate > 1000000))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 2 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 2 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                    i = (int)Parameters[2];

                                    // Only 0, 1 and 2 pass, so the final else branch below is not
                                    // reached with a valid value.
                                    if ((i < 0) || (i > 2))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 3 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 3 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                    else if (i == 0)
                                        tmpPort.Parity = Parity.None;
                                    else if (i == 1)
                                        tmpPort.Parity = Parity.Odd;
                                    else if (i == 2)
                                        tmpPort.Parity = Parity.Even;
                                    else
                                        tmpPort.Parity = Parity.None;

                                    tmpPort.Databits = (int)Parameters[3];

                                    // Data bits must be 5 to 8 inclusive.
                                    if ((tmpPort.Databits < 5) || (tmpPort.Databits > 8))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 4 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 4 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                    i = (int)Parameters[4];

                                    if ((i < 0) || (i > 2))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 5 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 5 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                    else if (i == 0)
                                        tmpPort.Handshake = Handshake.None;
                                    else if (i == 1)
                                        tmpPort.Handshake = Handshake.RequestToSend;
                                    else if (i == 2)
                                        tmpPort.Handshake = Handshake.XOnXOff;
                                    else
                                        tmpPort.Handshake = Handshake.None;

                                    i = (int)Parameters[5];

                                    // Stop-bit codes run from 0 to 3, one more than the parity and
                                    // handshake codes.
                                    if ((i < 0) || (i > 3))
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 6 value out of range", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Parameter 6 value out of range");
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                    else if (i == 0)
                                        tmpPort.StopBits = StopBits.None;
                                    else if (i == 1)
                                        tmpPort.StopBits = StopBits.One;
                                    else if (i == 2)
                                        tmpPort.StopBits = StopBits.OnePointFive;
                                    else if (i == 3)
                                        tmpPort.StopBits = StopBits.Two;
                                    else
                                        tmpPort.StopBits = StopBits.One;

                                    //Open the port and add it to the list
                                    if (tmpPort.Comm.OpenPort(tmpPort.PortName, ref tmpPort.Baudrate, tmpPort.Parity, tmpPort.Databits, tmpPort.Handshake, tmpPort.StopBits, false) == true)
                                        Ports.Add(tmpPort);
                                    else
                                    {
                                        // A port that fails to open ends the script with an error
                                        // and is not added to Ports.
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Unable to open port!", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Unable to open port!");
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                }
                                else
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port already opened", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port already opened");
                                    Exit_with_Errors = true;
                                    break;
                                }
                            }

                            else if (Function == "SERIALSEND")
                            {
                                // SERIALSEND port, text: the port must have been opened by
                                // SERIALOPEN in this run. tmpInt first receives the TryParse
                                // result and is then reused as the loop index, so after the search
                                // it holds the position of the matching port.
                                int tmpInt = 0;

                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 2, "int|string,string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                string PortName;
                                //Try with Integer
                                if (Int32.TryParse(Parameters[0].ToString(), out tmpInt))
                                {
                                    int port = Convert.ToInt32(Parameters[0]);
                                    PortName = "COM" + port.ToString();
                                }
                                //Otherwise is string
                                else
                                    PortName = (string)Parameters[0];

                                //Check if port is opened
                                bool PortOpened = false;
                                if (Ports.Count > 0)
                                {
                                    for (tmpInt = 0; tmpInt < Ports.Count; tmpInt++)
                                    {
                                        if (Ports[tmpInt].PortName == PortName)
                                        {
                                            PortOpened = true;
                                            break;
                                        }
                                    }
                                }

                                // Sending to a port this run has not opened is an error, even if
                                // the shared connection uses that name.
                                if (PortOpened == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port " + PortName + " has not been opened yet", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port " + PortName + " has not been opened yet");
                                    Exit_with_Errors = true;
                                    break;
                                }
                                else
                                {
                                    string txtToSend = (string)Parameters[1];

                                    // Trimming happens before the tokens are expanded, so a
                                    // trailing [CRLF] survives as CR LF instead of being trimmed
                                    // away.
                                    txtToSend = txtToSend.Trim().Replace("[CRLF]", "\r\n");
                                    txtToSend = txtToSend.Replace("[CR]", "\r");
                                    txtToSend = txtToSend.Replace("[LF]", "\n");
                                    txtToSend = txtToSend.Replace("[EOT]", "\u0004");
                                    txtToSend = txtToSend.Replace("[CRLFEOT]", "\r\n\u0004");

                                    // Sent through the script's own connection for that port, not
                                    // through the shared Comm.
                                    Ports[tmpInt].Comm.SendCommand(txtToSend, false);
                                }
                            }

                            else if (Function == "SERIALWAITFORRESPONSE")
                            {
                                // SERIALWAITFORRESPONSE port, expected, timeout, onError,
                                // onSuccess: waits on a script-opened port and compares the reply.
                                // onError and onSuccess are searched for POPUP (a dialog, GUI mode
                                // only) and PRINT (a line in LogBox). A mismatch or timeout does
                                // not set the error flag here; only answering No in a dialog stops
                                // the script, and the run then returns 0.
                                int tmpInt = 0;

                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 5, "int|string,string,int,string,string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                string PortName;
                                //Try with Integer
                                if (Int32.TryParse(Parameters[0].ToString(), out tmpInt))
                                {
                                    int port = Convert.ToInt32(Parameters[0]);
                                    PortName = "COM" + port.ToString();
                                }
                                //Otherwise is string
                                else
                                    PortName = (string)Parameters[0];

                                //Check if port is opened
                                bool PortOpened = false;
                                if (Ports.Count > 0)
                                {
                                    for (tmpInt = 0; tmpInt < Ports.Count; tmpInt++)
                                    {
                                        if (Ports[tmpInt].PortName == PortName)
                                        {
                                            PortOpened = true;
                                            break;
                                        }
                                    }
                                }

                                if (PortOpened == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port " + PortName + " has not been opened", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Port " + PortName + " has not been opened");
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // The unexpanded text is kept as well, so messages show the tokens
                                // as the user wrote them.
                                string UserExpectedResponse = (string)Parameters[1];

                                //Just for printing outside
                                string UserExpectedResponse2 = UserExpectedResponse;
                                
                                UserExpectedResponse = UserExpectedResponse.Replace("[CRLF]", "\r\n");
                                UserExpectedResponse = UserExpectedResponse.Replace("[CR]", "\r");
                                UserExpectedResponse = UserExpectedResponse.Replace("[LF]", "\n");
                                UserExpectedResponse = UserExpectedResponse.Replace("[EOT]", "\u0004");
                                UserExpectedResponse = UserExpectedResponse.Replace("[CRLFEOT]", "\r\n\u0004");

                                // A leading * switches from an exact comparison to a contains
                                // test. Example: *READY accepts a reply of xx READY plus CR LF,
                                // while OK[CRLF] accepts only the exact reply OK plus CR LF.
                                bool SampleMode = true;
                                if (UserExpectedResponse[0] == '*')
                                {
                                    UserExpectedResponse = UserExpectedResponse.Substring(1);
                                    SampleMode = false;
                                }

                                int timeout = (int)Parameters[2];
                                string ExtError = (string)Parameters[3];
                                string ExtSuccess = (string)Parameters[4];
                                clsComm.sCommResponse Response;

                                // The expanded expected text is also handed to ReceiveDataPlain
                                // together with the timeout; the reply text and elapsed time come
                                // back in Response.
                                Response = Ports[tmpInt].Comm.ReceiveDataPlain(timeout, UserExpectedResponse, true);

                                //Verify expected response
                                if ((SampleMode == true && (Response.Response != UserExpectedResponse)) || (SampleMode == false && !(Response.Response.Contains(UserExpectedResponse))))
                                {
                                    //If timeout elapsed and expected response not received
                                    if (Response.Elapsed > timeout)
                                    {
                                        // Elapsed time above the timeout is treated as no matching
                                        // reply in time; otherwise the reply arrived in time but
                                        // differed.
                                        ScriptExTime_End = DateTime.Now;

                                        // POPUP is only honoured in GUI mode and takes precedence
                                        // over PRINT. In command-line mode the failure passes
                                        // silently unless PRINT is present and LogBox is set.
                                        if (ExtError.Contains("POPUP") == true && Commandline == false)
                                        {
                                            if (MessageBox.Show(Owner, "Serial port timeout detected in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Do you want to continue?", "Timeout error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                                                break;
                                        }
                                        else if (ExtError.Contains("PRINT") == true && LogBox != null)
                                        {
                                            LogBox.SelectionColor = Color.Red;
                                            LogBox.SelectionStart = LogBox.Text.Length;
                                            LogBox.SelectedText = "Serial port timeout detected in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine;
                                            LogBox.ScrollToCaret();
                                        }
                                    }
                                    //If data was received but did not match
                                    else
                                    {
                                        if (ExtError.Contains("POPUP") == true && Commandline == false)
                                        {
                                            if (MessageBox.Show(Owner, "Text received from serial port <" + Response.Response + "> does not match expected response <" + UserExpectedResponse2 + "> in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Do you want to continue?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                                                break;
                                        }
                                        else if (ExtError.Contains("PRINT") == true && LogBox != null)
                                        {
                                            LogBox.SelectionColor = Color.Red;
                                            LogBox.SelectionStart = LogBox.Text.Length;
                                            LogBox.SelectedText = "Text received from serial port <" + Response.Response + "> does not match expected response <" + UserExpectedResponse2 + "> in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine;
                                            LogBox.ScrollToCaret();
                                        }
                                    }
                                }
                                //Show response
                                else
                                {
                                    // On success the reply can be shown in a dialog, where No
                                    // stops the script, or printed to LogBox in green.
                                    if (ExtSuccess.Contains("POPUP") == true && Commandline == false)
                                    {
                                        if (MessageBox.Show(Owner, "Serial port response:" + Environment.NewLine + Response.Response + Environment.NewLine + "Continue?", "Response", MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.No)
                                            break;
                                    }
                                    else if (ExtSuccess.Contains("PRINT") == true && LogBox != null)
                                    {
                                        LogBox.SelectionColor = Color.Green;
                                        LogBox.SelectionStart = LogBox.Text.Length;
                                        LogBox.SelectedText = "Serial port response:" + Environment.NewLine + Response.Response + Environment.NewLine;
                                        LogBox.ScrollToCaret();
                                    }
                                }

                            }

                            else if (Function == "SERIALCLOSE")
                            {
                                // SERIALCLOSE closes the named port and removes it from the list;
                                // naming a port that is not open is silently ignored.
                                int tmpInt = 0;

                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int|string");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }

                                string PortName;
                                //Try with Integer
                                if (Int32.TryParse(Parameters[0].ToString(), out tmpInt))
                                {
                                    int port = Convert.ToInt32(Parameters[0]);
                                    PortName = "COM" + port.ToString();
                                }
                                //Otherwise is string
                                else
                                    PortName = (string)Parameters[0];

                                //Check if port is opened
                                if (Ports.Count > 0)
                                {
                                    for (tmpInt = 0; tmpInt < Ports.Count; tmpInt++)
                                    {
                                        if (Ports[tmpInt].PortName == PortName)
                                        {
                                            // The port is closed before its entry is removed, and
                                            // the break ends the search, so at most one entry is
                                            // removed per command.
                                            Ports[tmpInt].Comm.ClosePort();
                                            Ports.RemoveAt(tmpInt);
                                            break;
                                        }
                                    }
                                }
                            }

                            else if (Function == "SHELLEXEC")
                            {
                                // SHELLEXEC program, arguments, wait: starts an existing
                                // executable, with the same placeholder and separator handling as
                                // LOGON. The wait argument is parsed by bool.TryParse, so only
                                // true or false in any letter case are accepted.
                                List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 3, "string,string,bool");
                                if ((bool)Parameters[Parameters.Count - 1] == false)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                    Exit_with_Errors = true;
                                    break;
                                }
                                string txtCommand = (string)Parameters[0];
                                string txtArgs = (string)Parameters[1];
                                bool Wait = (bool)Parameters[2];

                                if (txtCommand.Length == 0)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                txtCommand = txtCommand.Replace("[MYDOCUMENTS]", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                                txtCommand = txtCommand.Replace("[DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));


                                if (!isWindows)
                                    txtCommand = txtCommand.Replace("\\", "/").Replace("//", "/");

                                // The program path is made absolute before its folder and file are
                                // checked.
                                txtCommand = Path.GetFullPath(txtCommand);

                                string txtPath = Path.GetDirectoryName(txtCommand);

                                if (txtCommand.Length == 0)
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                // Both the folder and the file must exist before anything is
                                // started.
                                if (!Directory.Exists(txtPath))
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Unable to execute external program." + Environment.NewLine + "Bad file path '" + txtPath + "' on line " + ScriptLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Unable to execute external program." + Environment.NewLine + "Bad file path '" + txtPath + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                                if (!File.Exists(txtCommand))
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Unable to execute external program." + Environment.NewLine + "Wrong file name '" + txtCommand + "' on line " + ScriptLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Unable to execute external program." + Environment.NewLine + "Wrong file name '" + txtCommand + "' on line " + ScriptLine);

                                    Exit_with_Errors = true;
                                    break;
                                }

                                try
                                {
                                    // With wait set, the script thread blocks until the program
                                    // exits. Without it the program runs on its own and the script
                                    // continues with the next line.
                                    if (Wait == true)
                                        Process.Start(txtCommand, txtArgs).WaitForExit();
                                    else
                                        Process.Start(txtCommand, txtArgs);
                                }
                                catch
                                {
                                    // A start failure, such as a file that cannot be executed,
                                    // stops the script with an error.
                                    ScriptExTime_End = DateTime.Now;

                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Error detected while running file '" + txtCommand + "' on line " + ScriptLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("ERROR: Error detected while running file '" + txtCommand + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }

                            }

                            else
                            {
                                // WAITFORTRIGGER timeout, special: waits on the shared device
                                // connection without sending anything first. With special true it
                                // reads the multi-fibre reply sized by Device_nFib. Otherwise it
                                // waits for OK followed by the current terminator.
                                if (Function == "WAITFORTRIGGER")
                                {
                                    List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 2, "int,bool");
                                    if ((bool)Parameters[Parameters.Count - 1] == false)
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: " + String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine));
                                        Exit_with_Errors = true;
                                        break;
                                    }
                                    int timeout = (Int32)Parameters[0];

                                    // Timeouts below 200 ms are raised to 200 ms.
                                    if (timeout < 200)
                                        timeout = 200;

                                    clsComm.sCommResponse Response;

                                    if ((bool)Parameters[1] == true)
                                        Response = Comm.ReceiveDataSpecialCommand(timeout, Device_nFib);
                                    else
                                        Response = Comm.ReceiveData(timeout, 0, "OK" + ExpectedResponse, true, false);

                                    // Here an elapsed time equal to the timeout already counts as
                                    // timed out, and a timeout always ends the script with an
                                    // error.
                                    if (Response.Elapsed >= timeout)
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Timeout Error detected when executing command '" + ScriptSource + "' on line " + ScriptLine, "Timeout error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Timeout Error detected when executing command '" + ScriptSource + "' on line " + ScriptLine);
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                    if (LogBox != null & Print_Responses == true)
                                    {
                                        LogBox.SelectionColor = Color.Blue;
                                        LogBox.SelectionStart = LogBox.Text.Length;
                                        // A CR LF is appended only when the reply's last three
                                        // characters contain none. Replies ending in CR LF, or in
                                        // CR LF plus U+0004, are therefore not followed by a blank
                                        // line, while a reply of 123 becomes 123 plus CR LF.
                                        if (!Response.Response.Substring(Math.Max(0, Response.Response.Length - 3)).Contains("\r\n"))
                                            LogBox.SelectedText = Response.Response + "\r\n";
                                        else
                                            LogBox.SelectedText = Response.Response;
                                        LogBox.ScrollToCaret();
                                    }

                                    // Pumps pending window messages so LogBox repaints while the
                                    // script keeps this thread busy.
                                    Application.DoEvents();
                                    if (Commandline == true && EchoResponses == true && Print_Responses == true)
                                    {
                                        Console.WriteLine(Response.Response);
                                    }
                                }

                                else if (Function == "RUN")
                                {
                                    // Set when a SETBAUD command requires reopening the port at
                                    // the new rate. The reopen happens after the command and its
                                    // reply have been handled.
                                    bool DevEORF_NeedsReset = false;

                                    // Unlike the other commands, RUN accepts its argument with or
                                    // without quotes; matching single or double quotes around it
                                    // are removed.
                                    string TxtRun = GetScriptParameter(ScriptSource, 1).Trim();
                                    if (TxtRun.Length == 0)
                                    {
                                        ScriptExTime_End = DateTime.Now;

                                        if (Commandline == false)
                                            MessageBox.Show(Owner, "Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Missing parameter", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        else
                                            Console.WriteLine("ERROR: Syntax error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Missing parameter");
                                        Exit_with_Errors = true;
                                        break;
                                    }

                                    //Remove string delimiters if present
                                    if (TxtRun[0] == '"')
                                    {
                                        if (TxtRun[TxtRun.Length - 1] == '"')
                                            TxtRun = TxtRun.Substring(1, TxtRun.Length - 2);
                                        else
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                                MessageBox.Show(Owner, "Syntax error in command 'RUN' on line " + ScriptLine + ":" + Environment.NewLine + "Missing string delimiter", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            else
                                                Console.WriteLine("ERROR: Syntax error in command 'RUN' on line " + ScriptLine + ":" + Environment.NewLine + "Missing string delimiter");
                                            Exit_with_Errors = true;
                                            break;
                                        }
                                    }
                                    else if (TxtRun[0] == '\'')
                                    {
                                        if (TxtRun[TxtRun.Length - 1] == '\'')
                                            TxtRun = TxtRun.Substring(1, TxtRun.Length - 2);
                                        else
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                                MessageBox.Show(Owner, "Syntax error in command 'RUN' on line " + ScriptLine + ":Missing String delimiter", "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            else
                                                Console.WriteLine("ERROR: Syntax error in command 'RUN' on line " + ScriptLine + ":Missing String delimiter");
                                            Exit_with_Errors = true;
                                            break;
                                        }
                                    }

                                    clsComm.sCommResponse Response;

                                    //Verify device commands that need some special attention
                                    if (TxtRun == "BUSFREE" || TxtRun.Contains("BUSGET"))
                                    {
                                        if (TxtRun == "BUSFREE")
                                        {
                                            DaisyChainEnabled = false;
                                            DaisyChainSN = "";
                                        }
                                        else
                                        {
                                            DaisyChainEnabled = true;
                                            // The serial is everything after the first six
                                            // characters, so BUSGET 1234 stores 1234.
                                            DaisyChainSN = TxtRun.Substring(6).Trim();
                                        }
                                    }
                                    else if (TxtRun.ToUpper() == "DISABLEEOT")
                                    {
                                        //Update global variable
                                        DevEORF = DevEORF.Replace("\u0004", "");
                                        // DISABLEEOT has just removed U+0004 from the active
                                        // terminator; the change is copied into the active
                                        // device's list entry. This requires Device_PortID to be a
                                        // valid index into AvailableDevices.
                                        sDevice tmpDev = Global.AvailableDevices[Global.Device_PortID];
                                        tmpDev.EORF = DevEORF;
                                        AvailableDevices[Global.Device_PortID] = tmpDev;
                                    }

                                    else if (TxtRun.ToUpper() == "ENABLEEOT")
                                    {
                                        // ENABLEEOT appends U+0004 only when it is absent, so
                                        // repeating the command does not add it twice.
                                        if (Global.DevEORF.Contains("\u0004") == false)
                                        {
                                            //Update global variable
                                            Global.DevEORF += "\u0004";
                                            sDevice tmpDev = Global.AvailableDevices[Global.Device_PortID];
                                            tmpDev.EORF = DevEORF;
                                            AvailableDevices[Global.Device_PortID] = tmpDev;
                                        }
                                    }

                                    else if (TxtRun.ToUpper().Contains("SETBAUD") == true)
                                    {
                                        // Only the exact forms SETBAUD9600 through SETBAUD921600,
                                        // without a space, trigger the reconnect. SETBAUD 115200
                                        // with a space is sent unchanged, but the port stays at
                                        // its old rate.
                                        string[] ValidBauds = new string[8] { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };
                                        bool ExpectedAccordingToCommand = false;
                                        int i;
                                        for (i = 0; i < ValidBauds.Count(); i++)
                                        {
                                            if (TxtRun.ToUpper().Trim() == ("SETBAUD" + ValidBauds[i]))
                                            {
                                                ExpectedAccordingToCommand = true;
                                                break;
                                            }
                                        }

                                        // For a match, the digits after the seventh character are
                                        // the new rate; SETBAUD115200 yields 115200.
                                        if ((ExpectedAccordingToCommand == true) && (TxtRun.Length > 7))
                                        {
                                            int tmpBaudrate;
                                            //Verify if it is valid baudrate
                                            if (int.TryParse(TxtRun.Substring(7), out tmpBaudrate))
                                            {
                                                DevEORF_NeedsReset = true;
                                            }
                                        }
                                    }

                                    // The echo goes to LogBox in black. In command-line mode
                                    // EchoCommands must also be true for the echo to print.
                                    if (LogBox != null & Print_Echo == true)
                                    {
                                        LogBox.SelectionColor = Color.Black;
                                        LogBox.SelectionStart = LogBox.Text.Length;
                                        LogBox.SelectedText = TxtRun + Environment.NewLine;
                                        LogBox.ScrollToCaret();
                                    }

                                    if (Commandline == true && EchoCommands == true && Print_Echo == true)
                                    {
                                        Console.WriteLine(TxtRun);
                                    }

                                    // Index into SpecialCommands, or -1 when the command is not in
                                    // the table.
                                    int index = FindSpecialCommand(TxtRun);

                                    //Special commands are not used when responses end with EOT
                                    if (DevEORF.Contains('\u0004') == true)
                                        index = -1;

                                    // Normal path: the user's text is sent and the reply is read
                                    // with the script's timeout and terminator.
                                    if (index == -1)
                                    {
                                        //This command will determine the end of the response, normal usage
                                        Comm.SendCommand(TxtRun, true);

                                        //This command will receive all the response for user facilities
                                        string CommandToSend = TxtRun.ToUpper();
                                        // A command containing GET and ending in ALL, such as
                                        // GETCCTALL, is read as a multi-fibre reply sized by
                                        // Device_nFib. Everything else waits for ExpectedResponse.
                                        bool IfGetAllRespVariation = false;

                                        //If user sent a Get Command, is easier to detect
                                        if (CommandToSend.Contains("GET") && CommandToSend.Contains("ALL") &&
                                            CommandToSend.Substring(CommandToSend.Length - 3) == "ALL")
                                            IfGetAllRespVariation = true;

                                        if (IfGetAllRespVariation == true)
                                            Response = Comm.ReceiveDataSpecialCommand(ResponseTimeout, Device_nFib);
                                        else
                                        {
                                            if (CommandToSend.Contains("GETSTATUS"))
                                                Response = Comm.ReceiveData(ResponseTimeout, 0, ExpectedResponse, false, true);
                                            else
                                                Response = Comm.ReceiveData(ResponseTimeout, 0, ExpectedResponse, false, true);
                                        }

                                        // A timeout here does not always stop the script. In the
                                        // GUI, answering Yes stops the run with an error and No
                                        // continues. In command-line mode the error is printed and
                                        // the script continues.
                                        if (Response.Elapsed > ResponseTimeout)
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                            {
                                                if (MessageBox.Show(Owner, "Timeout Error detected when executing command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "Do you want to interrupt the execution of the script?", "Timeout error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                                                {
                                                    Exit_with_Errors = true;
                                                    break;
                                                }
                                            }
                                            else
                                                Console.WriteLine("ERROR: Timeout Error detected when executing command '" + ScriptSource + "' on line " + ScriptLine);
                                        }
                                    }
                                    //If it is a special command, use a customized response reading config
                                    else
                                    {
                                        // Special path: the table's own spelling of the command is
                                        // sent, and the reply is read with that entry's timeout,
                                        // character count, terminator and CRLF filter. No timeout
                                        // check follows on this path.
                                        Comm.SendCommand(Global.SpecialCommands[index].Command, true);

                                        // For hubs the table timeout is multiplied by 57600 and
                                        // then divided by 9600, which scales it by six. An entry
                                        // of 500 gives 500 * 57600 = 28,800,000, divided by 9600 =
                                        // 3000.
                                        if (Comm.isHub == true)
                                        {
                                            //From 9600bps to 57600bps
                                            //Just multiply the Timeout value in order to scale it
                                            Response = Comm.ReceiveData(Global.SpecialCommands[index].TimeOut * 57600 / 9600, Global.SpecialCommands[index].NumCharsToWait, Global.SpecialCommands[index].CharsToWait, Global.SpecialCommands[index].FilterCRLF, true);
                                        }
                                        else
                                            Response = Comm.ReceiveData(Global.SpecialCommands[index].TimeOut, Global.SpecialCommands[index].NumCharsToWait, Global.SpecialCommands[index].CharsToWait, Global.SpecialCommands[index].FilterCRLF, true);
                                    }

                                    // Same response printing as WAITFORTRIGGER, applied to RUN.
                                    if (LogBox != null && Print_Responses == true)
                                    {
                                        LogBox.SelectionColor = Color.Blue;
                                        LogBox.SelectionStart = LogBox.Text.Length;
                                        if (!Response.Response.Substring(Math.Max(0, Response.Response.Length - 3)).Contains("\r\n"))
                                            LogBox.SelectedText = Response.Response + "\r\n";
                                        else
                                            LogBox.SelectedText = Response.Response;
                                        LogBox.ScrollToCaret();
                                    }
                                    // Lets LogBox repaint before the response is logged and the
                                    // next line runs.
                                    Application.DoEvents();
                                    if (Commandline == true && EchoResponses == true && Print_Responses == true)
                                    {
                                        Console.WriteLine(Response.Response);
                                    }

                                    //Log if needed
                                    if (Logging_Enabled == true)
                                    {
                                        // With logging on, TX writes the command text and RX the
                                        // reply. A failed write, or logging enabled without a file
                                        // name, stops the script with an error.
                                        if (Logging_File.Length > 0)
                                        {
                                            if (Logging_Tx == true)
                                            {
                                                if (LogDataToFile(TxtRun) == false)
                                                {
                                                    ScriptExTime_End = DateTime.Now;

                                                    if (Commandline == false)
                                                        MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                                    else
                                                        Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.");
                                                    Exit_with_Errors = true;
                                                    break;
                                                }
                                            }

                                            if (Logging_Rx == true)
                                            {
                                                if (LogDataToFile(Response.Response) == false)
                                                {
                                                    ScriptExTime_End = DateTime.Now;

                                                    if (Commandline == false)
                                                        MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                                    else
                                                        Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file is being used by another program or you don't have enough permisions to work with it.");
                                                    Exit_with_Errors = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                                MessageBox.Show(Owner, "Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been set yet.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            else
                                                Console.WriteLine("ERROR: Error in command '" + ScriptSource + "' on line " + ScriptLine + Environment.NewLine + "The Logging file has not been set yet.");
                                            Exit_with_Errors = true;
                                            break;

                                        }
                                    }

                                    // Reconnect sequence after SETBAUD. The new rate is stored,
                                    // pending receive events are processed, and the port is
                                    // closed. The device entry is then updated, the port is
                                    // reopened at the new rate under the same name, and a status
                                    // line is printed. Failure to reopen stops the script.
                                    if (DevEORF_NeedsReset == true)
                                    {
                                        Device_Baudrate = int.Parse(TxtRun.Substring(7));

                                        //PROCESS RX EVENTS
                                        for (int i = 0; i < 10; i++)
                                        {
                                            // Ten rounds of message pumping with 30 ms pauses,
                                            // about 300 ms, let receive events already queued at
                                            // the old rate be handled before the port closes.
                                            Application.DoEvents();
                                            Thread.Sleep(30);
                                        }

                                        if (Global.isWindows == false)
                                        {
                                            //HERE LIES A MONO BUG
                                            //If Baudrate is changed while the timer is receiving data, the CP210X driver crashes. Wait for communication to be idle.
                                            Thread.Sleep(100);
                                            timerRx.Enabled = false;
                                            timerRx.Enabled = false;
                                        }

                                        // The shared connection is closed here and reopened below,
                                        // so nothing can be read from the device in between.
                                        Comm.ClosePort();

                                        //Update baudrate in globals
                                        sDevice tmpDev = AvailableDevices[Global.Device_PortID];
                                        // The list entry takes the new rate before reopening, so
                                        // the status line below reports the rate actually used.
                                        tmpDev.BaudRate = Device_Baudrate;
                                        AvailableDevices[Global.Device_PortID] = tmpDev;

                                        //Give some time for PORT to reset
                                        Thread.Sleep(200);

                                        // Reopens with the entry's port name and the new rate,
                                        // after a 200 ms pause.
                                        if (Comm.OpenPort(AvailableDevices[Device_PortID].PortName, Device_Baudrate) == false)
                                        {
                                            ScriptExTime_End = DateTime.Now;

                                            if (Commandline == false)
                                                MessageBox.Show(Owner, "Failed to communicate with the connected device." + Environment.NewLine + "Check power supply and Communication cables", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            else
                                                Console.WriteLine("ERROR: Failed to communicate with the connected device." + Environment.NewLine + "Check power supply and Communication cables");
                                            Exit_with_Errors = true;
                                            break;
                                        }

                                        //Reenable timer
                                        if (Global.isWindows == false)
                                            timerRx.Enabled = true;


                                        //Print connection status
                                        if (Settings_PrintConnectionStatus == true && Commandline == false)
                                        {
                                            // This status line is only written in GUI mode with
                                            // the connection-status setting on.
                                            LogBox.SelectionColor = Color.Green;
                                            LogBox.SelectionStart = LogBox.Text.Length;
                                            LogBox.SelectedText = "[RECONNECTED TO " + AvailableDevices[Device_PortID].HwDescriptor + " in " + AvailableDevices[Device_PortID].PortName + " @ " + AvailableDevices[Device_PortID].BaudRate + " baud]" + Environment.NewLine;
                                            LogBox.ScrollToCaret();
                                        }
                                    }

                                }
                                else
                                {
                                    ScriptExTime_End = DateTime.Now;

                                    // Any first word not handled above is an unknown command and
                                    // stops the script.
                                    if (Commandline == false)
                                        MessageBox.Show(Owner, "Unknown command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    else
                                        Console.WriteLine("SYNTAX ERROR: Unknown command '" + ScriptSource + "' on line " + ScriptLine);
                                    Exit_with_Errors = true;
                                    break;
                                }
                            }

                        }

                        // Normal completion, END, QUIT and user aborts leave the end time unset,
                        // so it is stamped here.
                        if (ScriptExTime_End == DateTime.MinValue)
                            ScriptExTime_End = DateTime.Now;

                        //Print script execution time
                        if (Settings_PrintScriptExecTime == true)
                        {
                            // The run time is printed as whole seconds plus the millisecond
                            // component. 2.345 s gives 2s 345ms, and a run under one millisecond
                            // gives 0ms.
                            TimeSpan ExTime = ScriptExTime_End - ScriptExTime_Ini;
                            string txt = "";
                            
                            if ((int)ExTime.TotalSeconds > 0)
                            {
                                txt = txt + ((int)ExTime.TotalSeconds).ToString() + "s";
                            }
                            if (txt.Length > 0)
                                txt = txt + " ";
                            if (ExTime.Milliseconds > 0)
                            {
                                txt = txt + Math.Ceiling(Convert.ToDouble(ExTime.Milliseconds)).ToString() + "ms"; 
                            }

                            if (txt.Length == 0)
                                txt = "0ms";

                            txt = Environment.NewLine + "------------------------------------------------------------" + Environment.NewLine + "Execution time: " + txt + Environment.NewLine + "------------------------------------------------------------" + Environment.NewLine;

                            // Command-line runs print to the console; otherwise the text is
                            // appended to LogBox in green.
                            if (Commandline == true)
                                Console.WriteLine(txt);
                            else
                            {
                                LogBox.SelectionColor = Color.Green;
                                LogBox.SelectionStart = LogBox.Text.Length;
                                LogBox.SelectedText = txt;
                                LogBox.ScrollToCaret();
                            }
                        }
                    }

                    if (ScriptExTime_End == DateTime.MinValue)
                        ScriptExTime_End = DateTime.Now;
                    //Exit try/catch structure
                    Script.Close();
                    ScriptOpened = false;
                }
                catch
                {                    
                    // Any exception from the loop ends the run here. This includes the
                    // ArgumentException that Parse_CheckParameters throws for surplus arguments,
                    // and failures inside a connection. When fStopScriptExecution is set, the
                    // exception is treated as part of cancelling: no message is shown and no error
                    // flag is set.
                    ScriptExTime_End = DateTime.Now;

                    if (fStopScriptExecution == false)
                    {
                        if (Commandline == false)
                            MessageBox.Show(Owner, "Unexpected error while executing command '" + ScriptSource + "' on line " + ScriptLine, "Unknown error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        else
                            Console.WriteLine("ERROR: Unexpected error while executing command '" + ScriptSource + "' on line " + ScriptLine);
                        Exit_with_Errors = true;

                        if (ScriptOpened == true)
                        {
                            Script.Close();
                            ScriptOpened = false;
                        }
                    }
                }
            }
            //End script reading/execution
            catch
            {
                // Reached when the file cannot be read or decrypted, or when setting up the
                // in-memory reader fails.
                if(Commandline == false)
                    MessageBox.Show(Owner, "Unable to open script file '" + ScriptPath, "Unknown error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    Console.WriteLine("ERROR: Unable to open script file '" + ScriptPath + "'");
            }

            //Close all opened ports
            if(Ports.Count > 0)
            {
                // Every port opened by the script is closed and the list emptied, whether the run
                // ended normally or not.
                for (int i = 0; i < Ports.Count; i++)
                {
                    Ports[i].Comm.ClosePort();
                }
                Ports.RemoveRange(0, Ports.Count);
            }

            //Restore global settings
            Logging_Enabled = tmpLogging_Enabled;
            // The logging settings go back to the values captured at entry, undoing LOGON, LOGOFF
            // and any changed file name.
            Logging_Tx = tmpLogging_Tx;
            Logging_Rx = tmpLogging_Rx;
            Logging_File = tmpLogging_File;

            // The cancel request is consumed here, so the next run starts uncancelled.
            fStopScriptExecution = false;

            if (Exit_with_Errors == true)
                return -1;

            // QUIT maps to 99 only when no error was flagged earlier in the checks above.
            if (Exit_Normal == true)
                return 99;

            return 0;
        }


        //Decrypts an encrypted script (.fce, .pye), asking for the password when the file is protected.
        //Returns 1 when decrypted, 0 when no password was given, -1 on errors (already reported)
        private static int DecryptScript(System.Windows.Forms.IWin32Window Owner, string ScriptPath, bool Commandline, ref string ScriptSource)
        {
            StreamReader Script;

            // Starting key. Without a password this value is passed to Encryption unchanged.
            uint DecKey = 8260;
            int ProtectedPass = 0;

            //Check if is passProtected
            using (Script = new StreamReader(ScriptPath))
            {
                // Only the last marker-length bytes are read. Files no longer than the marker are
                // read whole, so a file consisting only of the marker also counts as protected.
                if (Script.BaseStream.Length > "[PASSPROTECTED]".Length)
                    Script.BaseStream.Seek(-"[PASSPROTECTED]".Length, SeekOrigin.End);
                if (Script.ReadToEnd() == "[PASSPROTECTED]")
                {
                    //Ask for password
                    string pass = "";
                    // Cancelling the dialog or entering nothing returns 0, which both script
                    // runners pass back to their callers unchanged.
                    using (Inputbox inputBox = new Inputbox())
                    {
                        if (inputBox.Show(Owner, "Password protect", "Enter password", FormStartPosition.CenterParent, true) != DialogResult.OK)
                            return 0;
                        pass = inputBox.Value;
                        if (pass.Length == 0)
                            return 0;
                    }

                    //Calculate Decryption Key
                    for (Int32 i = 0; i < pass.Length; i++)
                    {
                        // Each character is added to the key, and then the key is XORed with the
                        // character code shifted left by its position. For the password AB the key
                        // becomes ((seed + 65) XOR 65), then (that + 66) XOR 132. C# masks a uint
                        // shift count to five bits, so the character at position 32 is shifted by
                        // 0 again.
                        DecKey += pass[i];
                        DecKey ^= (uint)(pass[i]) << i;
                    }

                    // For a protected file this is the byte count before the marker, and it is
                    // passed to DecryptFile; for unprotected files it stays 0.
                    ProtectedPass = (Int32)Script.BaseStream.Length - "[PASSPROTECTED]".Length;
                }
            }

            Encryption encryption = new Encryption(DecKey);

            // A false result from DecryptFile is reported here and turns into -1.
            if (encryption.DecryptFile(ref ScriptSource, Path.GetFullPath(ScriptPath), ProtectedPass) == false)
            {
                if (Commandline == false)
                    MessageBox.Show(Owner, "An error occurred while trying to load the Script.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    Console.WriteLine("ERROR: An error occurred while trying to load the Script.");
                return -1;
            }

            //Verify that password is correct (Content should not be crypted)
            int UnreadableChars = 0;
            // Plausibility check of the decrypted text. Any character below code 4 rejects it. So
            // does a text where more than a quarter of the characters are above 127 while neither
            // the header keyword nor RUN appears. Example: 400 characters with 120 above 127 and
            // no keyword are rejected, because 120 > 400 / 4 = 100.
            bool SomeCharactersLessThan4Found = false;
            for (Int32 i = 0; i < ScriptSource.Length; i++)
            {
                if (ScriptSource[i] < 4)
                    SomeCharactersLessThan4Found = true;
                if (ScriptSource[i] > 127)
                    UnreadableChars += 1;
            }
            if ((UnreadableChars) > (ScriptSource.Length / 4) && !ScriptSource.Contains("@ALTELIX") && !ScriptSource.Contains("RUN"))
                SomeCharactersLessThan4Found = true;

            if (SomeCharactersLessThan4Found == true)
            {
                if (Commandline == false)
                    MessageBox.Show(Owner, "Unable to decrypt file properly.", "Decryption error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    Console.WriteLine("ERROR: Unable to decrypt file properly");
                return -1;
            }
            // 1 means ScriptSource now holds the readable script text.
            return 1;
        }


        public static string FCS_GetDefaultPort(string ScriptPath)
        {
            string sLine = "";

            try
            {
                //Try to open script
                if (ScriptPath.Contains(".fce"))
                {
                    // Encrypted files are opened here with the unmodified starting key only. No
                    // password is asked for, and 0 is passed as the length argument.
                    uint DecKey = 8260;

                    Encryption encryption = new Encryption(DecKey);

                    if (encryption.DecryptFile(ref sLine, Path.GetFullPath(ScriptPath),0) == false)
                    {
                        // This function has no owner window, so the box is shown without a parent.
                        System.Windows.Forms.MessageBox.Show("An error occurred while trying to load the Script.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }
                }
                else
                {
                    StreamReader Script = new StreamReader(ScriptPath);
                    sLine = Script.ReadToEnd();
                    Script.Close();
                }

                //Convert the string to Stream to avoid inconsistency when reading with non multiple os line feed (different OS use different values: CRLF,LF, etc)
                MemoryStream ScriptStream = new MemoryStream();
                StreamWriter ScriptStreamWriter = new StreamWriter(ScriptStream);
                ScriptStreamWriter.Write(sLine);
                ScriptStreamWriter.Flush();
                ScriptStream.Position = 0;

                using (StreamReader Script = new StreamReader(ScriptStream))
                {
                    try
                    {
                        int ScriptLine = 0;
                        while (Script.EndOfStream == false)
                        {
                            sLine = Script.ReadLine().Trim();

                            // The counter only records that the header has been seen; later lines
                            // are then searched for @PORT.
                            if (ScriptLine == 0)
                            {
                                if (sLine == "@ALTELIX SCRIPT")
                                    ScriptLine += 1;
                            }
                            else
                            {
                                if (sLine.Contains("@PORT"))
                                {
                                    // Splitting on single spaces means two spaces between the
                                    // words produce an empty middle element and three parts in
                                    // total, and such a line is ignored.
                                    string[] Parameters = sLine.Split(new char[] { ' ' });
                                    if (Parameters.Length == 2)
                                        return Parameters[1];
                                }
                            }
                        }
                        // Header seen but no usable @PORT line found.
                        if (ScriptLine != 0)
                            return "";
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            //Not a valid script or an error occurred
            return null;
        }

        /// <summary>
        /// Translates a line-based script into Python source that calls the scripting object used
        /// by RunPythonScript. Each recognised command becomes one or a few lines appended to
        /// PythonOutputText. On a syntax error, an unknown command or an exception it shows a
        /// message and returns false without touching pOutputCode. SHOWTX and SHOWRX emit nothing
        /// themselves; their state at conversion time decides whether later commands get Print
        /// lines.
        /// </summary>
        public static bool FCS2PY(System.Windows.Forms.IWin32Window Owner, string ScriptCode, ref string pOutputCode)
        {
            string ScriptSource = "";
            int ScriptLine = 1;
            bool Print_Responses = true;
            bool Print_Echo = true;
            string PythonOutputText = "";

            try
            {
                //Convert the string to Stream to avoid inconsistency when reading with non multiple os line feed (different OS use different values: CRLF,LF, etc)
                MemoryStream ScriptStream = new MemoryStream();
                StreamWriter ScriptStreamWriter = new StreamWriter(ScriptStream);
                ScriptStreamWriter.Write(ScriptCode);
                ScriptStreamWriter.Flush();
                ScriptStream.Position = 0;
                StreamReader Script = new StreamReader(ScriptStream);
                bool ScriptOpened = false;

                try
                {
                    ScriptOpened = true;

                    //Convert file
                    while (!Script.EndOfStream)
                    {
                        // Counts lines as the interpreter does, so messages quote the same line
                        // numbers.
                        ScriptLine += 1;
                        ScriptSource = Script.ReadLine();
                        ScriptSource = ScriptSource.Trim();

                        //Empty lines are added to the Python script without processing
                        if (ScriptSource.Length == 0)
                        {
                            // Blank lines are kept, so the output keeps the source's spacing.
                            PythonOutputText += Environment.NewLine;
                            continue;
                        }

                        // Same first-word extraction as the interpreter; ScriptSource is non-empty
                        // here, so Function has at least one character.
                        string Function = GetScriptParameter(ScriptSource, 0).ToUpper().Trim();

                        //Script header
                        if (ScriptSource == "@ALTELIX SCRIPT")
                        {
                            // Only the exact header line becomes a Python comment; any other line
                            // starting with @ falls through to the unknown-command branch.
                            PythonOutputText += "# File converted to Python using the Altelix (tm) Terminal (c)" + Environment.NewLine;
                            continue;
                        }
                        //Check if the script should end
                        else if (Function == "END")
                        {
                            // sys is imported once, at the very top of the output, and END becomes
                            // sys.exit(). RunPythonScript catches the resulting
                            // SystemExitException as a normal end.
                            if (PythonOutputText.Contains("import sys") == false)
                                PythonOutputText = "import sys" + Environment.NewLine + PythonOutputText;

                            PythonOutputText += "sys.exit()" + Environment.NewLine;
                            continue;
                        }
                        //It is a comment
                        else if (Function[0] == '#')
                        {
                            // Comment lines are copied verbatim; # also starts a comment in
                            // Python.
                            PythonOutputText += ScriptSource + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "QUIT")
                        {
                            PythonOutputText += "Altelix.Quit()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "MESSAGE" || Function == "MESSAGEBOX")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            // The argument is placed between single quotes exactly as written,
                            // with no escaping added.
                            PythonOutputText += "Altelix.Message('" + (string)Parameters[0] + "')" + Environment.NewLine;
                            continue;

                        }
                        else if (Function == "ABORTBOX")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            // ABORTBOX becomes a call whose truthy result runs Quit() inside a
                            // tab-indented if block.
                            PythonOutputText += "resp = Altelix.AbortBox('" + (string)Parameters[0] + "')" + Environment.NewLine;
                            PythonOutputText += "if resp:" + Environment.NewLine;
                            PythonOutputText += "\tAltelix.Quit()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "SHOWTX")
                        {
                            // SHOWTX produces no code. It only decides whether later RUN and
                            // SERIALWAITFORRESPONSE lines get an echo Print.
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            if ((int)Parameters[0] == 1)
                                Print_Echo = true;
                            else
                                Print_Echo = false;
                            continue;
                        }
                        else if (Function == "SHOWRX")
                        {
                            // SHOWRX likewise only decides whether replies and elapsed times are
                            // printed by the generated code.
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            if ((int)Parameters[0] == 1)
                                Print_Responses = true;
                            else
                                Print_Responses = false;
                            continue;
                        }

                        else if (Function == "RESPONSETIMEOUT")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            // The timeout is emitted as an integer literal.
                            PythonOutputText += "Altelix.SetResponseTimeout(" + ((int)Parameters[0]).ToString() + ")" + Environment.NewLine;
                            continue;

                        }

                        else if (Function == "STRINGTOWAIT")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            // The terminator is passed with its bracket tokens unexpanded; this
                            // converter performs no expansion.
                            PythonOutputText += "Altelix.SetStringToWait('" + (string)Parameters[0] + "')" + Environment.NewLine;
                            continue;
                        }
                        else if (Function.IndexOf("INCLUDE") == 0)
                        {
                            // Because the test is IndexOf == 0, any first word starting with
                            // INCLUDE is handled here.
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            string strScriptDir = (string)Parameters[0];
                            // The quoted text is emitted verbatim after import, so only a Python
                            // module name such as common produces a working import.
                            // RunPythonScript puts the script folder on the search path, where
                            // such a module is looked up.
                            PythonOutputText += "import " + strScriptDir + Environment.NewLine;
                            continue;
                        }
                        else if (Function.IndexOf("LOGON:") == 0 || Function == "LOGON")
                        {
                            if (Function.IndexOf("LOGON:") == 0)
                            {
                                ScriptSource = ScriptSource.Replace("LOGON:", "LOGON ");
                                Function = "LOGON";
                            }
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 3, "string,string(optional),string(optional)");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            string txtFile = (string)Parameters[0];
                            string Spec1 = (string)Parameters[1];
                            string Spec2 = (string)Parameters[2];

                            //Check if need to only record transmitted data
                            bool Tx = false, Rx = false;
                            // Tx and Rx start false here instead of from the current globals, and
                            // with no direction words only Rx is set. bool.ToString() gives True
                            // or False, which are also Python's literals.
                            if (Spec1.Length > 0 || Spec2.Length > 0)
                            {
                                if (Spec1.Length > 0)
                                {
                                    if (Spec1.ToUpper() == "TX")
                                        Tx = true;
                                    else if (Spec1.ToUpper() == "RX")
                                        Rx = true;
                                }
                                if (Spec2.Length > 0)
                                {
                                    if (Spec2.ToUpper() == "TX")
                                        Tx = true;
                                    else if (Spec2.ToUpper() == "RX")
                                        Rx = true;
                                }
                            }
                            else
                                Rx = true;

                            PythonOutputText += "Altelix.LogOn('" + txtFile + "', " + Tx.ToString() + ", " + Rx.ToString() + ")" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "LOGOFF")
                        {
                            PythonOutputText += "Altelix.LogOff()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "LOG")
                        {
                            // [DATE] and [TIME] are expanded at conversion time, so the generated
                            // script logs the moment of conversion as fixed text.
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1).Replace("[DATE]", DateTime.Now.Date.ToString()).Replace("[TIME]", DateTime.Now.TimeOfDay.ToString().Substring(0, 8)), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            PythonOutputText += "Altelix.Log('" + Parameters[0] + "')" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "EMPTYLOG")
                        {
                            PythonOutputText += "Altelix.EmptyLog()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "PRINTTIME")
                        {
                            PythonOutputText += "Altelix.PrintTime()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "GRABTIME")
                        {
                            PythonOutputText += "Altelix.GrabTime()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "GETELAPSED")
                        {
                            // GETELAPSED prints its result only when SHOWRX was on at this point
                            // in the source.
                            if (Print_Responses == true)
                            {
                                PythonOutputText += "etime = Altelix.GetElapsed()" + Environment.NewLine;
                                PythonOutputText += "Altelix.Print(etime)" + Environment.NewLine;
                            }
                            else
                            {
                                PythonOutputText += "Altelix.GetElapsed()" + Environment.NewLine;
                            }
                            continue;
                        }
                        else if (Function == "CLS")
                        {
                            PythonOutputText += "Altelix.Cls()" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "PRINT")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1).Replace("[DATE]", DateTime.Now.Date.ToString()).Replace("[TIME]", DateTime.Now.TimeOfDay.ToString().Substring(0, 8)), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            PythonOutputText += "Altelix.Print('" + (string)Parameters[0] + "')" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "DELAY")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            // The int argument is concatenated as a plain number literal.
                            PythonOutputText += "Altelix.Delay(" + (int)Parameters[0] + ")" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "DELAYMS")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            PythonOutputText += "Altelix.Delayms(" + (int)Parameters[0] + ")" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "SERIALOPEN")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 6, "int|string,int,int,int,int,int");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            // The port is always emitted as a quoted string, so port 3 becomes
                            // '3', followed by the five integers.
                            PythonOutputText += "Altelix.SerialOpen('" + Parameters[0].ToString() + "', " + (int)Parameters[1] + ", " + (int)Parameters[2] + ", " + (int)Parameters[3] + ", " + (int)Parameters[4] + ", " + (int)Parameters[5] + ")" + Environment.NewLine;
                            continue;

                        }
                        else if (Function == "SERIALSEND")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 2, "int|string,string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            PythonOutputText += "Altelix.SerialSend('" + Parameters[0].ToString() + "', '" + (string)Parameters[1] + "')" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "SERIALWAITFORRESPONSE")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 5, "int|string,string,int,string,string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }

                            // With echo on, a Print of the port argument comes before the wait.
                            if(Print_Echo == true)
                                PythonOutputText += "Altelix.Print('" + Parameters[0].ToString() + "')" + Environment.NewLine;

                            if (Print_Responses == true)
                            {
                                // Only the port, expected text and timeout are emitted; the
                                // onError and onSuccess words are dropped.
                                PythonOutputText += "resp = Altelix.SerialWaitForResponse('" + Parameters[0].ToString() + "', '" + (string)Parameters[1] + "', " + (int)Parameters[2] + ")" + Environment.NewLine;
                                PythonOutputText += "Altelix.Print(resp)" + Environment.NewLine;
                            }
                            else
                            {
                                PythonOutputText += "Altelix.SerialWaitForResponse('" + Parameters[0].ToString() + "', '" + (string)Parameters[1] + "', " + (int)Parameters[2] + ")" + Environment.NewLine;
                            }
                            continue;

                        }
                        else if (Function == "SERIALCLOSE")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "int|string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            // The port is emitted as a quoted string, as for SerialOpen.
                            PythonOutputText += "Altelix.SerialClose('" + Parameters[0].ToString() + "')" + Environment.NewLine;
                            continue;
                        }
                        else if (Function == "SHELLEXEC")
                        {
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 3, "string,string,bool");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            // The wait flag appears as True or False.
                            PythonOutputText += "Altelix.ShellExec('" + (string)Parameters[0] + "', '" + (string)Parameters[1] + "', " + ((bool)Parameters[2]).ToString() + ")" + Environment.NewLine;
                            continue;

                        }
                        else if (Function == "RUN")
                        {
                            // Here RUN needs a quoted argument, unlike in the interpreter, so an
                            // unquoted RUN GETHW fails conversion with the must-be-string message.
                            List<object> Parameters = Parse_CheckParameters(GetScriptParameter(ScriptSource, 1), 1, "string");
                            if ((bool)Parameters[Parameters.Count - 1] == false)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format((String)Parameters[Parameters.Count - 2], ScriptSource, ScriptLine), "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                            if (Print_Echo == true)
                                PythonOutputText += "Altelix.Print('" + (string)Parameters[0] + "')" + Environment.NewLine;

                            if (Print_Responses == true)
                            {
                                // The reply is captured in resp only when it is printed
                                // afterwards.
                                PythonOutputText += "resp = Altelix.Run('" + (string)Parameters[0] + "')" + Environment.NewLine;
                                PythonOutputText += "Altelix.Print(resp)" + Environment.NewLine;
                                continue;
                            }
                            else
                            {
                                PythonOutputText += "Altelix.Run('" + (string)Parameters[0] + "')" + Environment.NewLine;
                                continue;
                            }


                        }

                        //Unknown command
                        else
                        {
                            // Commands without a branch here, including WAITFORTRIGGER and @
                            // directive lines, end the conversion as unknown.
                            System.Windows.Forms.MessageBox.Show(Owner, "Unknown command '" + ScriptSource + "' on line " + ScriptLine, "Syntax error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }

                    }

                    //Exit try/catch structure
                    Script.Close();
                    ScriptOpened = false;
                }
                catch
                {
                    // An exception during conversion returns false; the message is suppressed when
                    // a cancel is pending.
                    if (fStopScriptExecution == false)
                    {
                        System.Windows.Forms.MessageBox.Show(Owner, "Unexpected error while processing command '" + ScriptSource + "' on line " + ScriptLine, "Unknown error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        if (ScriptOpened == true)
                        {
                            Script.Close();
                            ScriptOpened = false;
                        }
                    }
                    return false;
                }
            }
            //End script reading/execution
            catch
            {
                System.Windows.Forms.MessageBox.Show(Owner, "Unable to read script", "Unknown error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // The output parameter is only assigned after the whole text converted without error.
            pOutputCode = PythonOutputText;
            return true;
        }

        /// <summary>
        /// Appends one line to Logging_File, opening and closing the file on each call so no handle
        /// is kept between writes. The trimmed name is stored back into the global. Returns false
        /// for an empty name or for any exception while opening or writing.
        /// </summary>
        public static bool LogDataToFile(string txtdata)
        {
            Logging_File = Logging_File.Trim();
            if (Logging_File.Length == 0)
                return false;

            //Try opening the Log File
            try
            {
                StreamWriter LogFile = new StreamWriter(Logging_File, true);

                //Print data to log file
                LogFile.WriteLine(txtdata);

                //Close the file
                LogFile.Close();

                return true;
            }
            catch
            {
                //Unable to open the file
                return false;
            }
        }



        /// <summary>
        /// Extracts quoted text. Characters are kept while inside a quoted section and before any
        /// quote has been seen; after the first quote, text outside quotes is dropped. Only the
        /// quote character that opened a section closes it. Examples: 'abc' gives abc, x'ab'y gives
        /// xab, and 'a"b' gives a"b. Text without quotes comes back unchanged.
        /// </summary>
        public static string ParseParamInQuotes(string param)
        {
            bool InsideQuotes = false;
            char QuoteChar = '\0';
            string text = "";
            for (int i = 0; i < param.Length; i++)
            {
                if ((param[i] == '\'' || param[i] == '\"') && (InsideQuotes == false))
                {
                    QuoteChar = param[i];
                    InsideQuotes = !InsideQuotes;
                    continue;
                }

                if ((param[i] == QuoteChar) && (InsideQuotes == true))
                {
                    InsideQuotes = !InsideQuotes;
                    continue;
                }

                if ((InsideQuotes == true) || (QuoteChar == '\0'))
                    text += param[i].ToString();
            }
            return text;
        }

        /// <summary>
        /// Splits an argument string on commas outside quotes and converts each piece with
        /// Parse_CheckParameterType. Format is a comma list of types, where | separates accepted
        /// alternatives and (optional) marks slots that may be empty or absent. On success the list
        /// holds one value per format slot, with an empty string for absent slots, followed by
        /// true; on failure it holds a message format followed by false. More arguments than format
        /// slots throw ArgumentException. Example: 3, 9600 against int,int gives [3, 9600, true].
        /// </summary>
        public static List<object> Parse_CheckParameters(string Parameters, int ParameterCount, string Format)
        {
            string[] FormatArray = Format.Split(',');
            string[] ParametersArray = new string[0];

            List<object> ReturnParams = new List<object>();
            ReturnParams.Clear();

            // With ParameterCount 0 no splitting happens, and the argument array stays empty.
            if (ParameterCount > 0)
            {
                //Split parameters
                List<string> ListParameters = new List<string>();
                bool InsideQuotes = false;
                string tmpstr = "";
                for (int i = 0; i < Parameters.Length; i++)
                {
                    // Either quote character toggles the quoted state, so a comma inside 'a,b'
                    // stays part of one argument.
                    if (Parameters[i] == '\'' || Parameters[i] == '"')
                        InsideQuotes = !InsideQuotes;

                    if (InsideQuotes == false)
                    {
                        if (Parameters[i] == ',')
                        {
                            ListParameters.Add(tmpstr);
                            tmpstr = "";
                        }
                        else
                            tmpstr += Parameters[i].ToString();
                    }
                    else
                    {
                        tmpstr += Parameters[i].ToString();
                    }
                }
                // The last piece is always added, so an empty argument string yields one empty
                // argument. A one-argument command then fails the type check with Missing
                // parameter rather than the count check.
                ListParameters.Add(tmpstr);

                if (ListParameters.Count() == 0)
                {
                    ReturnParams.Add("Syntax error in command '{0}' on line {1}" + Environment.NewLine + "Wrong number of parameters");
                    ReturnParams.Add(false);
                    return ReturnParams;
                }

                ParametersArray = ListParameters.ToArray();
            }


            //Check number of parameters
            int OptionalParams = 0;
            // Optional slots are counted by the marker text in the format list, not by their
            // position.
            for(int i = 0; i < FormatArray.Length; i++)
            {
                if (FormatArray[i].Contains("(optional)"))
                    OptionalParams += 1;
            }

            // Thrown rather than reported. In RunFCSScript it lands in the unexpected-error
            // handler, which stops the run.
            if (FormatArray.Length < ParametersArray.Length)
                throw new System.ArgumentException("Number of parameters, formats and argument count do not match", "parameter");

            // The minimum count is ParameterCount minus the optional slots. LOGON with only a file
            // gives 1 argument against 3 - 2 = 1, and passes.
            if(ParametersArray.Length < (ParameterCount-OptionalParams))
            {
                ReturnParams.Add("Syntax error in command '{0}' on line {1}" + Environment.NewLine + "Wrong number of parameters");
                ReturnParams.Add(false);
                return ReturnParams;
            }

            for(int i = 0; i < FormatArray.Length; i++)
            {
                // Slots past the supplied arguments receive empty strings, so callers can index
                // every slot, such as LOGON's two optional direction words.
                if (i < ParametersArray.Length)
                {
                    // Each argument is trimmed before checking, so spaces after the separating
                    // commas do not matter.
                    ParametersArray[i] = ParametersArray[i].Trim();
                    bool ParamIsValid = false;

                    string[] Formats = FormatArray[i].Split('|');

                    string ErrDesc="";
                    object RetValue = "";

                    // Every alternative is tried without short-circuit. A later success overwrites
                    // RetValue, while a later failure leaves it alone. For int|string, a bare 5
                    // stays the int 5 and 'COM3' becomes the string COM3.
                    for (int j = 0; j < Formats.Length; j++)
                        ParamIsValid |= Parse_CheckParameterType(Formats[j], ParametersArray[i], ref ErrDesc, ref RetValue);

                    if (ParamIsValid == false)
                    {
                        // #PARAMNUMBER# is replaced with the zero-based position, so a bad second
                        // argument is reported as parameter 1. When every alternative fails, the
                        // message comes from the last one tried.
                        ReturnParams.Add(ErrDesc.Replace("#PARAMNUMBER#", i.ToString()));
                        ReturnParams.Add(false);
                        return ReturnParams;
                    }
                        
                    ReturnParams.Add(RetValue);

                }
                else
                    ReturnParams.Add("");
            }

            ReturnParams.Add(true);
            return ReturnParams;
        }

        /// <summary>
        /// Checks one argument against one type name: int, float, decimal, bool or string,
        /// case-insensitive, optionally followed by (optional). On success RetValue receives the
        /// converted value and the method returns true. On failure ErrorDesc receives a message
        /// format and the method returns false. An empty argument in an optional slot succeeds with
        /// RetValue set to an empty string. An unknown type name returns false without setting
        /// ErrorDesc.
        /// </summary>
        public static bool Parse_CheckParameterType(string FormatType, string ParameterToCheck, ref string ErrorDesc, ref object RetValue)
        {
            bool OptionalParameter = false;

            FormatType = FormatType.Trim().ToLower();


            // The marker is removed so the remaining text compares equal to the plain type name.
            if (FormatType.Contains("(optional)"))
            {
                FormatType = FormatType.Replace("(optional)", "");
                OptionalParameter = true;
            }

            //Check data type
            if (FormatType == "int")
            {
                if (ParameterToCheck.Length == 0)
                {
                    if (OptionalParameter == true)
                    {
                        RetValue = "";
                        return true;
                    }

                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing parameter";
                    return false;
                }

                int tmpint;
                // Int32.TryParse uses the current culture and accepts a leading sign, so -5 passes
                // while 5.0 fails.
                if (Int32.TryParse(ParameterToCheck, out tmpint) == true)
                {
                    RetValue = tmpint;
                    return true;
                }
                else
                {
                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Parameter #PARAMNUMBER# must be integer";
                    return false;
                }
            }
            else if (FormatType == "float")
            {
                if (ParameterToCheck.Length == 0)
                {
                    if (OptionalParameter == true)
                    {
                        RetValue = "";
                        return true;
                    }

                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing parameter";
                    return false;
                }

                float tmpfloat;
                // Float and decimal parsing follow the current culture's decimal separator.
                if (float.TryParse(ParameterToCheck, out tmpfloat) == true)
                {
                    RetValue = tmpfloat;
                    return true;
                }
                else
                {
                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Parameter #PARAMNUMBER# must be decimal";
                    return false;
                }
            }
            else if (FormatType == "decimal")
            {
                if (ParameterToCheck.Length == 0)
                {
                    if (OptionalParameter == true)
                    {
                        RetValue = "";
                        return true;
                    }

                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing parameter";
                    return false;
                }

                decimal tmpdec;
                if (decimal.TryParse(ParameterToCheck, out tmpdec) == true)
                {
                    RetValue = tmpdec;
                    return true;
                }
                else
                {
                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Parameter #PARAMNUMBER# must be decimal";
                    return false;
                }
            }
            else if (FormatType == "bool")
            {
                if (ParameterToCheck.Length == 0)
                {
                    if (OptionalParameter == true)
                    {
                        RetValue = "";
                        return true;
                    }

                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing parameter";
                    return false;
                }

                bool tmpbool;
                // bool.TryParse accepts only true or false, ignoring letter case; 1 and 0 are
                // rejected.
                if (bool.TryParse(ParameterToCheck, out tmpbool) == true)
                {
                    RetValue = tmpbool;
                    return true;
                }
                else
                {
                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Parameter #PARAMNUMBER# must be boolean";
                    return false;
                }
            }

            else if (FormatType == "string")
            {
                // A string argument must start and end with the same kind of quote. The quotes are
                // removed and nothing inside is unescaped, so 'abc' gives abc while abc or 'abc
                // fails.
                string tmpstring = ParameterToCheck;

                if (ParameterToCheck.Length == 0)
                {
                    if (OptionalParameter == true)
                    {
                        RetValue = "";
                        return true;
                    }

                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing parameter";
                    return false;
                }
                else if (tmpstring[0] == '\"')
                {
                    if (tmpstring[tmpstring.Length - 1] == '\"')
                    {
                        RetValue = tmpstring.Substring(1, tmpstring.Length - 2);
                        return true;
                    }
                    else
                    {
                        ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Missing string delimiter";
                        return false;
                    }
                }
                else if (tmpstring[0] == '\'')
                {
                    if (tmpstring[tmpstring.Length - 1] == '\'')
                    {
                        RetValue = tmpstring.Substring(1, tmpstring.Length - 2);
                        return true;
                    }
                    else
                    {
                        ErrorDesc = "Syntax error in command '{0}' on line {1}:Missing String delimiter";
                        return false;
                    }
                }
                else
                {
                    ErrorDesc = "Syntax error in command '{0}' on line {1}:" + Environment.NewLine + "Parameter #PARAMNUMBER# must be string";
                    return false;
                }
            }


            // Reached only for a type name none of the branches recognise.
            return false;
        }

        /// <summary>
        /// Lenient integer reader. Every character except digits, comma and dot is discarded; the
        /// rest is parsed in the invariant culture and truncated toward zero. Examples: 12.7V gives
        /// 12, 1,234 gives 1234, -5 gives 5 because the sign is discarded, and 1.2.3 fails to parse
        /// and gives 0. An empty string returns 0 at once, and a value beyond the int range makes
        /// the final cast throw OverflowException.
        /// </summary>
        public static int ParseInt(string NumericString)
        {
            string Digits = "";

            if (NumericString.Length <= 0)
                return 0;

            //Keep only digits and separators
            for (int i = 0; i < NumericString.Length; i++)
            {
                char c = NumericString[i];
                if ((c >= '0' && c <= '9') || c == ',' || c == '.')
                    Digits += c.ToString();
            }

            //',' groups thousands and '.' marks decimals
            decimal Value = 0;
            // A failed parse leaves Value at 0, which is then returned.
            decimal.TryParse(Digits, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Value);
            return (int)Value;
        }

        /// <summary>
        /// Formats a duration given in seconds as hours, minutes, seconds and milliseconds. Leading
        /// zero units are omitted, but every unit below the first non-zero one is printed.
        /// Examples: 125.25 gives 2m 5s 250ms, 60 gives 1m 0s 0ms, 0.0015 gives 1.5ms, and 0 gives
        /// 0s. Milliseconds are rounded to two decimals and printed in the current culture.
        /// </summary>
        public static string GetNormalizedTime(double tt)
        {
            double Milliseconds = tt*1000;
            int Seconds = 0;
            int Minutes = 0;
            int Hours = 0;

            string Result = "";

            // Only values of one second or more are split; below that, the whole value stays in
            // Milliseconds.
            if (Milliseconds >= 1000)
            {
                double tmpptime = Milliseconds / 1000.0;
                Seconds = (int)Math.Floor(tmpptime);
                Milliseconds = (tmpptime - Seconds) * 1000;
            }

            if (Seconds >= 60)
            {
                double tmpptime = Seconds / 60.0;
                Minutes = (int)Math.Floor(tmpptime);
                // The remaining seconds are recovered from the fractional part of the division and
                // truncated to an int. For 125 seconds: 125 / 60 = 2.0833, so Minutes is 2 and
                // Seconds is 5.
                Seconds = (int)((tmpptime - Minutes) * 60);
            }

            if (Minutes >= 60)
            {
                double tmpptime = Minutes / 60.0;
                Hours = (int)Math.Floor(tmpptime);
                Minutes = (int)((tmpptime - Hours) * 60);
            }

            if (Hours > 0)
                Result += Hours.ToString() + "h";
            if (Minutes > 0)
            {
                if (Result.Length > 0)
                    Result += " ";
                Result += Minutes.ToString() + "m";
            }
            if (Seconds > 0 || Result.Length > 0)
            {
                if (Result.Length > 0)
                    Result += " ";
                Result += Seconds.ToString() + "s";
            }
            if (Milliseconds > 0 || Result.Length > 0)
            {
                if (Result.Length > 0)
                    Result += " ";
                Result += Math.Round(Milliseconds,2).ToString() + "ms";
            }

            // All-zero input reaches this point with an empty result and gets 0s.
            if (Milliseconds == 0 && Seconds == 0 && Minutes == 0 && Hours == 0)
                Result = "0s";

            return Result;
        }

        /// <summary>
        /// Case-insensitive exact lookup of a trimmed command in the loaded part of
        /// SpecialCommands. Returns the first matching index, or -1 when nothing is loaded or
        /// nothing matches.
        /// </summary>
        public static int FindSpecialCommand(string Command)
        {
            if (nSpecialCommands == 0)
                return -1;

            Command = Command.Trim().ToUpper();

            for (int i = 0; i < nSpecialCommands; i++)
            {
                if (SpecialCommands[i].Command.ToUpper() == Command)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// One row of scommands.dat: the command text to send, a timeout, a terminator to wait for,
        /// a character count used only when the terminator is empty, and a CRLF filter flag. RUN
        /// passes all of them to Comm.ReceiveData.
        /// </summary>
        public struct sSpecialCommands
        {
            public string Command;
            public int TimeOut;
            public string CharsToWait;
            public int NumCharsToWait;
            public bool FilterCRLF;
        };
        /// <summary>
        /// Fixed capacity of 40 rows. A 41st data line raises an index exception that
        /// LoadSpecialCommands swallows, so loading stops after the first 40 rows.
        /// </summary>
        public static sSpecialCommands[] SpecialCommands = new sSpecialCommands[40];
        /// <summary>
        /// Number of valid rows at the front of SpecialCommands; FindSpecialCommand ignores
        /// everything beyond it.
        /// </summary>
        public static int nSpecialCommands = 0;

        /// <summary>
        /// Reads scommands.dat from the program folder. Each non-blank line not starting with #
        /// holds five comma-separated fields: command, timeout, terminator, count, filter. Rows are
        /// appended after any already loaded, because the counter is not reset here. Any exception,
        /// such as a missing file or a line with fewer than five fields, silently ends loading and
        /// keeps the rows completed before it.
        /// </summary>
        public static void LoadSpecialCommands()
        {
            try
            {
                StreamReader myfile = new StreamReader(Path.Combine(System.Windows.Forms.Application.StartupPath, "scommands.dat"));

                while (myfile.EndOfStream == false)
                {
                    string strrecv = myfile.ReadLine();

                    strrecv = strrecv.Trim();

                    if (strrecv.Length > 0)
                    {
                        //If the line is not a comment
                        if (strrecv.Substring(0, 1) != "#")
                        {
                            char[] Delimiter = new char[] { ',' };
                            // A plain comma split means none of the five fields can itself contain
                            // a comma.
                            string[] Parameters = strrecv.Split(Delimiter);

                            SpecialCommands[nSpecialCommands].Command = Parameters[0].Trim();

                            SpecialCommands[nSpecialCommands].TimeOut = System.Convert.ToInt32(Comm.ParseNumeric(Parameters[1].Trim()));
                            // Terminator tokens use the same bracket names as scripts.
                            SpecialCommands[nSpecialCommands].CharsToWait = Parameters[2].Trim().Replace("[CR]", "\r").Replace("[LF]", "\n").Replace("[CRLF]", "\r\n").Replace("[EOT]", "\u0004").Replace("[CRLFEOT]", "\r\n\u0004");

                            // The count only matters when no terminator is given. With a
                            // terminator it is stored as 0, and the fourth field is not parsed at
                            // all.
                            if (SpecialCommands[nSpecialCommands].CharsToWait.Length == 0)
                                SpecialCommands[nSpecialCommands].NumCharsToWait = System.Convert.ToInt32(Comm.ParseNumeric(Parameters[3].Trim()));
                            else
                                SpecialCommands[nSpecialCommands].NumCharsToWait = 0;

                            // Only the text true, in any letter case, enables the filter.
                            if (Parameters[4].Trim().ToLower() == "true")
                                SpecialCommands[nSpecialCommands].FilterCRLF = true;
                            else
                                SpecialCommands[nSpecialCommands].FilterCRLF = false;

                            // The counter advances only after all five fields were read, so a
                            // failing line is not counted as a row.
                            nSpecialCommands = nSpecialCommands + 1;
                        }
                    }
                }

                myfile.Close();
            }
            catch { }
        }

        public static int Settings_WinWidth = MIN_WIN_WIDTH;
        public static int Settings_WinHeight = MIN_WIN_HEIGHT;
        public static int Settings_WinTop = 0;
        public static int Settings_WinLeft = 0;
        public static bool Settings_PrintTimestampOnSend = false;
        public static bool Settings_PrintConnectionStatus = true;
        public static bool Settings_PrintSpecialChars = false;
        /// <summary>
        /// Logging settings live in globals so that LogDataToFile and scripts share them.
        /// ConfigSave persists them, and RunFCSScript restores them after each run.
        /// </summary>
        public static bool Logging_Enabled = false;
        public static bool Logging_Tx = false;
        public static bool Logging_Rx = false;
        public static string Logging_File = "";
        /// <summary>
        /// ON_START is the default session type, and also what ConfigLoad falls back to for
        /// unrecognised text.
        /// </summary>
        public static eSessionType Settings_SessionType = eSessionType.ON_START;
        public static bool Settings_EchoCommands = true;
        public static bool Settings_ShowRecentCommandsList = true;
        /// <summary>
        /// Saved and loaded one path per line under [RECENT_SCRIPTS]; ConfigLoad clears it before
        /// reading.
        /// </summary>
        public static List<string> RecentScripts = new List<string>();
        public static bool Settings_PrintScriptInfo = true;
        public static bool Settings_PrintScriptExecTime = true;
        public static bool Settings_AutoComplete = true;
        public static bool Settings_ScriptExtCall_Run = true;
        public static string Settings_LastPortUsed = "";

        /// <summary>
        /// Set by RUN BUSGET and cleared by RUN BUSFREE.
        /// </summary>
        public static bool DaisyChainEnabled = false;
        public static string DaisyChainSN = "";

        //"In-Development" functions
        public static bool UART_CR_pending = false;

        /// <summary>
        /// Maps a port name to a baud rate and is persisted under [RECENT_CONNECTIONS]. ConfigLoad
        /// keeps an existing key instead of overwriting it.
        /// </summary>
        public static Dictionary<string, int> LastUsedBaudrates = new Dictionary<string, int>();

        /// <summary>
        /// Writes all settings to settings.ini in AppData, in four sections each closed by [END],
        /// which is the layout ConfigLoad reads back. Returns false when AppData is empty or
        /// writing fails. When access is denied, the user may let it take ownership of the file
        /// with elevated rights, grant the current user full control and try again; each further
        /// denial asks again.
        /// </summary>
        public static bool ConfigSave(System.Windows.Forms.IWin32Window Owner)
        {
            string txtsettings = Path.Combine(AppData, "settings.ini");

            if (AppData.Length > 0)
            {
                //Try saving the settings
                try
                {
                    using (StreamWriter sw = new StreamWriter(txtsettings))
                    {
                        string tmpstr="";
                        sw.WriteLine("[GENERAL]");
                        sw.WriteLine("WinWidth=" + Global.Settings_WinWidth.ToString());
                        sw.WriteLine("WinHeight=" + Global.Settings_WinHeight.ToString());
                        sw.WriteLine("WinTop=" + Global.Settings_WinTop.ToString());
                        sw.WriteLine("WinLeft=" + Global.Settings_WinLeft.ToString());
                        // Session types are stored as words rather than numbers, matching
                        // ConfigLoad's comparisons.
                        switch (Global.Settings_SessionType)
                        {
                            case eSessionType.DEVICE_SESSION:
                                tmpstr = "DEVICE";
                                break;
                            case eSessionType.GLOBAL_SESSION:
                                tmpstr = "GLOBAL";
                                break;
                            case eSessionType.ON_CONNECT:
                                tmpstr = "ONCONNECT";
                                break;
                            default:
                                tmpstr = "ONSTART";
                                break;
                        }
                        sw.WriteLine("SessionType=" + tmpstr);
                        sw.WriteLine("EchoCommands=" + Global.Settings_EchoCommands.ToString());
                        sw.WriteLine("PrintConnectionStatus=" + Global.Settings_PrintConnectionStatus.ToString());
                        sw.WriteLine("PrintSpecialChars=" + Global.Settings_PrintSpecialChars.ToString());
                        sw.WriteLine("PrintTimestampOnSend=" + Global.Settings_PrintTimestampOnSend.ToString());
                        sw.WriteLine("ShowRecentCommandsList=" + Global.Settings_ShowRecentCommandsList.ToString());
                        sw.WriteLine("PrintScriptInfo=" + Global.Settings_PrintScriptInfo.ToString());
                        sw.WriteLine("PrintScriptExecTime=" + Global.Settings_PrintScriptExecTime.ToString());
                        sw.WriteLine("ScriptExtCall_Run=" + Global.Settings_ScriptExtCall_Run.ToString());
                        sw.WriteLine("AutoComplete=" + Global.Settings_AutoComplete.ToString());
                        sw.WriteLine("LastPortUsed=" + Global.Settings_LastPortUsed.ToString());
                        sw.WriteLine("[END]");
                        sw.WriteLine("[LOGGING]");
                        sw.WriteLine("LoggingFile=" + Global.Logging_File.ToString());
                        // Logging direction flags are written as 1 or 0, which ConfigLoad reads
                        // back by comparing with 1.
                        tmpstr = Global.Logging_Tx ? "1" : "0";
                        sw.WriteLine("LoggingTx=" + tmpstr);
                        tmpstr = Global.Logging_Rx ? "1" : "0";
                        sw.WriteLine("LoggingRx=" + tmpstr);
                        sw.WriteLine("[END]");
                        sw.WriteLine("[RECENT_SCRIPTS]");
                        for (int i = 0; i < RecentScripts.Count(); i++)
                        {
                            sw.WriteLine(RecentScripts[i]);
                        }
                        sw.WriteLine("[END]");
                        sw.WriteLine("[RECENT_CONNECTIONS]");
                        // One port=baud line per dictionary entry, read back by GetParameter
                        // splitting at the equals sign.
                        foreach (var Port in LastUsedBaudrates)
                        {
                            sw.WriteLine(Port.Key.ToString() + "=" + Port.Value.ToString());
                        }
                        sw.WriteLine("[END]");
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                    DialogResult res;
                    res = MessageBox.Show(Owner, "Settings file <" + txtsettings + "> was created as Administrator and is not writable." + System.Environment.NewLine + "Would you like to try to change the ownership of the file to the current user?" + System.Environment.NewLine + System.Environment.NewLine + " - If you click YES you will get window asking for Administratior permission (click Accept)" + System.Environment.NewLine + " - If you click NO you will have to delete the file or change the ownership manually to avoid this error in the future", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    if (res == DialogResult.Yes)
                    {
                        // takeown /F makes the current user the owner of the settings file. It is
                        // started through the shell so the runas verb can request elevation.
                        ProcessStartInfo processInfo = new ProcessStartInfo("takeown", "/F \"" + txtsettings + "\"");
                        processInfo.UseShellExecute = true;
                        processInfo.Verb = "runas"; //This can be used to run as administrator
                        Process takeOwn = new Process
                        {
                            StartInfo = processInfo
                        };
                        // Start returns false when no new process was started, and the user is
                        // then asked to delete the file manually.
                        if (!takeOwn.Start())
                        {
                            System.Windows.Forms.MessageBox.Show(Owner, "Unable to change ownership of file!" + System.Environment.NewLine + "Please, delete the file <" + txtsettings + "> manually and the program will create it again in the next session.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                        takeOwn.WaitForExit();
                        // icacls then grants the current user full control of the file before the
                        // save is retried from the beginning.
                        System.Diagnostics.Process.Start("icacls", "\"" + txtsettings + "\" /grant " + Environment.UserName + ":F").WaitForExit();
                        return ConfigSave(Owner);
                    }
                    else
                        return false;
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(Owner, "An error occurred while trying to save the Program Settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // Reached after the writer closed without an exception.
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads settings.ini with a small state machine: 0 is outside a section, 1 is [GENERAL], 2
        /// is [LOGGING], 3 is [RECENT_SCRIPTS] and 4 is [RECENT_CONNECTIONS], and [END] returns to
        /// 0. Section names are matched case-insensitively, keys case-sensitively, and unknown keys
        /// are ignored. Returns false when AppData is empty, the file is missing, or reading fails.
        /// </summary>
        public static bool ConfigLoad(System.Windows.Forms.IWin32Window Owner)
        {
            string txtInput, Param, Value;
            int txtIniSect=0;

            string txtsettings = Path.Combine(AppData, "settings.ini");

            if (AppData.Length == 0)
                return false;

            if (!File.Exists(txtsettings))
                return false;

            //Try loading the settings
            try
            {
                using (StreamReader sr = new StreamReader(txtsettings))
                {
                    RecentScripts.Clear();
                    // The first line is read before the loop and the next one at the end of each
                    // pass, and the loop stops once the reader reaches the end. The file's last
                    // line is therefore not processed; in files written by ConfigSave that line is
                    // the closing [END].
                    txtInput = sr.ReadLine();
                    while (!sr.EndOfStream)
                    {
                        txtInput = txtInput.Trim();
                        // Outside a section only header lines matter; anything else is skipped.
                        if (txtIniSect == 0) //Check section
                        {
                            Param = txtInput.ToUpper();
                            if (Param == "[GENERAL]")
                                txtIniSect = 1;
                            else if (Param == "[LOGGING]")
                                txtIniSect = 2;
                            else if (Param == "[RECENT_SCRIPTS]")
                                txtIniSect = 3;
                            else if (Param == "[RECENT_CONNECTIONS]")
                                txtIniSect = 4;
                        }
                        else if (txtInput.ToUpper() == "[END]")
                        {
                            txtIniSect = 0;
                        }
                        else if (txtIniSect == 1) //General
                        {
                            // Keys are compared exactly. Boolean settings use bool.TryParse
                            // directly on the field, which stores false when the text is neither
                            // true nor false.
                            Param = GetParameter(txtInput, 0);
                            Value = GetParameter(txtInput, 1);
                            if (Param == "WinWidth")
                            {
                                // TryParse writes 0 into the field when the value is not a number,
                                // and Math.Max then raises it to the minimum size.
                                int.TryParse(Value, out Global.Settings_WinWidth);
                                Global.Settings_WinWidth = Math.Max(Global.Settings_WinWidth, MIN_WIN_WIDTH);
                            }
                            else if (Param == "WinHeight")
                            {
                                int.TryParse(Value, out Global.Settings_WinHeight);
                                Global.Settings_WinHeight = Math.Max(Global.Settings_WinHeight, MIN_WIN_HEIGHT);
                            }
                            else if (Param == "WinTop")
                                int.TryParse(Value, out Global.Settings_WinTop);
                            else if (Param == "WinLeft")
                                int.TryParse(Value, out Global.Settings_WinLeft);
                            else if (Param == "SessionType")
                            {
                                if (Value == "DEVICE")
                                    Settings_SessionType = eSessionType.DEVICE_SESSION;
                                else if (Value == "GLOBAL")
                                    Settings_SessionType = eSessionType.GLOBAL_SESSION;
                                else if (Value == "ONCONNECT")
                                    Settings_SessionType = eSessionType.ON_CONNECT;
                                else
                                    Settings_SessionType = eSessionType.ON_START;
                            }
                            else if (Param == "EchoCommands")
                                bool.TryParse(Value, out Global.Settings_EchoCommands);
                            else if (Param == "PrintConnectionStatus")
                                bool.TryParse(Value, out Global.Settings_PrintConnectionStatus);
                            else if (Param == "PrintSpecialChars")
                                bool.TryParse(Value, out Global.Settings_PrintSpecialChars);
                            else if (Param == "PrintTimestampOnSend")
                                bool.TryParse(Value, out Global.Settings_PrintTimestampOnSend);
                            else if (Param == "ShowRecentCommandsList")
                                bool.TryParse(Value, out Global.Settings_ShowRecentCommandsList);
                            else if (Param == "PrintScriptInfo")
                                bool.TryParse(Value, out Global.Settings_PrintScriptInfo);
                            else if (Param == "PrintScriptExecTime")
                                bool.TryParse(Value, out Global.Settings_PrintScriptExecTime);
                            else if (Param == "ScriptExtCall_Run")
                                bool.TryParse(Value, out Global.Settings_ScriptExtCall_Run);
                            else if (Param == "AutoComplete")
                                bool.TryParse(Value, out Global.Settings_AutoComplete);
                            else if (Param == "LastPortUsed")
                                Global.Settings_LastPortUsed = Value.Trim();
                        }
                        else if (txtIniSect == 2) //Logging
                        {
                            Param = GetParameter(txtInput, 0);
                            Value = GetParameter(txtInput, 1);
                            if (Param == "LoggingFile")
                            {
                                // The file read here becomes the default logging target that
                                // scripts restore after running.
                                Global.Logging_File = Value.Trim();
                            }
                            else if (Param == "LoggingTx")
                            {
                                Global.Logging_Tx = Value == "1";
                            }
                            else if (Param == "LoggingRx")
                            {
                                Global.Logging_Rx = Value == "1";
                            }
                        }
                        else if (txtIniSect == 3) //Recent scripts
                        {
                            // Each line, already trimmed, is one recent script path; blank lines
                            // become empty entries.
                            RecentScripts.Add(txtInput);
                        }
                        else if (txtIniSect == 4) //Recent connections
                        {
                            Param = GetParameter(txtInput, 0);
                            Value = GetParameter(txtInput, 1);
                            int recbaud = 57600;
                            int.TryParse(Value, out recbaud);
                            // Only the first occurrence of a port name is kept.
                            if (LastUsedBaudrates.ContainsKey(Param) == false)
                                LastUsedBaudrates.Add(Param, recbaud);
                        }

                        txtInput = sr.ReadLine(); //Get the next line
                    }
                }
            }
            catch
            {
                // A read failure leaves every setting parsed before it in place.
                System.Windows.Forms.MessageBox.Show(Owner, "An error occurred while trying to load the Settings file." + Environment.NewLine + "Please, check that the file is not being used.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns the trimmed piece of txt at the given position after splitting on every equals
        /// sign, or an empty string for blank input or a position past the end. Index 1 covers only
        /// the text between the first and second equals sign, so a value that itself contains one
        /// is cut there.
        /// </summary>
        public static string GetParameter(string txt, int parameter)
        {
            txt = txt.Trim();
            if (txt.Length == 0)
                return "";
            string[] txtParams = txt.Split(new char[] { '=' });
            if (parameter > txtParams.Length - 1)
                return "";
            return txtParams[parameter].Trim();
        }

        /// <summary>
        /// Hub descriptors: any text containing the Hub- form, the two unnumbered -H spellings, or
        /// the prefix followed by a two-digit number from 01 to 20 and -H. An empty descriptor is
        /// rejected first.
        /// </summary>
        public static bool CheckValidHub(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return false;

            if (HwDescription.Contains("Altelix Hub-"))
                return true;

            if (HwDescription == "Altelix -H" || HwDescription == "Altelix-H")
                return true;

            for (int i = 1; i <= 20; i++)
            {
                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-H")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts the two fixed model names and the numbered forms 01 to 20 with suffixes -I, -F,
        /// -IR, -IRP, -A, -B, -D, -FB, -IB and -RGB. The -I and -F forms also accept the number
        /// without its leading zero; for 10 to 20 the unpadded and padded forms are the same
        /// string.
        /// </summary>
        public static bool CheckValidLA(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return false;

            if (HwDescription == "FLAVICT" || HwDescription == "LAV4FUNC")
                return true;

            for (int i = 1; i <= 20; i++)
            {
                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-I")
                    return true;
                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-F")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-IR")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-IRP")
                    return true;

                if (HwDescription == "Altelix " + String.Format("{0:0}", i) + "-I")
                    return true;
                if (HwDescription == "Altelix " + String.Format("{0:0}", i) + "-F")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-A")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-B")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-D")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-FB")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-IB")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-RGB")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Numbered forms 01 to 20 with the suffix -S or -S2.
        /// </summary>
        public static bool CheckValidSpectrometer(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return false;

            for (int i = 1; i <= 20; i++)
            {
                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-S")
                    return true;

                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-S2")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts the fixed demo name, any text containing both the prefix word and DEMO_RGB in
        /// any letter case, or the numbered -RGB form, which CheckValidLA already accepts earlier
        /// in DetectDevice's chain.
        /// </summary>
        public static bool CheckValidRGBdemoBoard(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return false;

            if (HwDescription == "Altelix RGB_demo")
                return true;

            if (HwDescription.ToUpper().Contains("ALTELIX") && HwDescription.ToUpper().Contains("DEMO_RGB"))
                return true;

            for (int i = 1; i <= 20; i++)
            {
                if (HwDescription == "Altelix " + string.Format("{0:00}", i) + "-RGB")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts the fixed reference name in any letter case, or any text containing both the
        /// prefix word and REF_RGB in any letter case.
        /// </summary>
        public static bool CheckValidRGBReferenceBoard(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return false;

            if (HwDescription.ToUpper() == "ALTELIX RGB_REF1")
                return true;

            if (HwDescription.ToUpper().Contains("ALTELIX") && HwDescription.ToUpper().Contains("REF_RGB"))
                return true;

            return false;
        }

        /// <summary>
        /// Sends GETHW and reads the descriptor in two steps. First it reads up to CR LF within a
        /// timeout derived from the baud rate, then whatever follows within a much shorter wait, so
        /// a trailing U+0004 is included. Returns the two parts concatenated, or an empty string
        /// when sending fails, no valid reply arrives, or the reply contains GETHW.
        /// </summary>
        public static string GetHardwareType(ref clsComm Comm)
        {
            //Send
            if (Comm.SendCommand("GETHW", true) == true)
            {
                clsComm.sCommResponse Response;

                // 17 divided by the baud rate, in milliseconds, plus 10 percent, rounded up, plus
                // 40 ms. At 9600 baud: 17 / 9600 * 1000 = 1.77, times 1.1 = 1.95, rounded up to 2,
                // plus 40 gives 42 ms. At 115200 baud the result is 41 ms.
                int timeout = System.Convert.ToInt32(System.Math.Ceiling(17f / System.Convert.ToSingle(Comm.Baudrate) * 1000f * 1.1f)) + 40;

                Response = Comm.ReceiveDataPlain(timeout, "\r\n", false);
                if (Response.SyntaxError == false && Response.Response.Length > 0)
                {
                    //Verify first if It has a command echo (device does not echo the started character, so it will check for the command received
                    if (Response.Response.Contains("GETHW"))
                        return "";

                    //Wait for the rest of the response (end of transmission character, if any)
                    timeout = System.Convert.ToInt32(System.Math.Ceiling(2f / System.Convert.ToSingle(Comm.Baudrate) * 1000f * 1.1f)) + 20;

                    //From normal response SERIAL-C will generate CRLFEOT, LABAVERAGE no
                    clsComm.sCommResponse ResponseEnd = Comm.ReceiveDataPlain(timeout, "\u0004", false);

                    // The second wait used 2 instead of 17 and added 20 ms, which gives 21 ms at
                    // 9600 baud.
                    return Response.Response + ResponseEnd.Response;
                }
            }

            return "";
        }

        /// <summary>
        /// Maps a descriptor to a device family. Substring tests run first: hub and legend names
        /// map to LEGEND, and the demo and reference board names to RGB_BOARD and RGB_REFERENCE.
        /// Numbered forms 1 to 20 are tried next, padded or unpadded as listed. Anything else gives
        /// UNKNOWN, as does any exception; this includes an empty string and the -S and -IRP forms
        /// that the Check methods accept.
        /// </summary>
        public static eDeviceType GetDeviceType(string HwDescription)
        {
            if (HwDescription.Length == 0)
                return eDeviceType.UNKNOWN;

            try
            {
                if (HwDescription == "FLAVICT")
                    return eDeviceType.ICT;

                if (HwDescription == "LAV4FUNC")
                    return eDeviceType.FUNCTIONAL;

                //From here comes Semantic Versioning (2.0.0)
                if (HwDescription.Contains("Altelix Hub"))
                    return eDeviceType.LEGEND;

                if(HwDescription.Contains("Altelix Legend"))
                    return eDeviceType.LEGEND;

                // This test is case-sensitive, while the DEMO_RGB and reference tests below
                // compare upper-cased text.
                if (HwDescription.Contains("RGB_demo"))
                    return eDeviceType.RGB_BOARD;

                if (HwDescription.ToUpper().Contains("DEMO_RGB"))
                    return eDeviceType.RGB_BOARD;

                if (HwDescription.ToUpper().Contains("RGB_REF"))
                    return eDeviceType.RGB_REFERENCE;

                if (HwDescription.ToUpper().Contains("REF_RGB"))
                    return eDeviceType.RGB_REFERENCE;

                for (int i = 1; i <= 20; i++)
                {
                    if (String.Format("Altelix {0:0}-I", i) == HwDescription)
                        return eDeviceType.ICT;
                    if (String.Format("Altelix {0:00}-I", i) == HwDescription)
                        return eDeviceType.ICT;
                    if (String.Format("Altelix {0:0}-F", i) == HwDescription)
                        return eDeviceType.FUNCTIONAL;
                    if (String.Format("Altelix {0:00}-F", i) == HwDescription)
                        return eDeviceType.FUNCTIONAL;
                    if (String.Format("Altelix Hub{0:0}", i) == HwDescription)
                        return eDeviceType.LEGEND;
                    if (String.Format("Altelix Hub{0:00}", i) == HwDescription)
                        return eDeviceType.LEGEND;
                    if (String.Format("Altelix {0:0}-IR", i) == HwDescription)
                        return eDeviceType.IR;
                    if (String.Format("Altelix {0:00}-IR", i) == HwDescription)
                        return eDeviceType.IR;
                    if (String.Format("Altelix {0:00}-A", i) == HwDescription)
                        return eDeviceType.LOWLIGHT;
                    if (String.Format("Altelix {0:00}-B", i) == HwDescription)
                        return eDeviceType.FUNCTIONAL;
                    if (String.Format("Altelix {0:00}-D", i) == HwDescription)
                        return eDeviceType.DISPLAY_TESTER;
                    if (String.Format("Altelix {0:00}-IB", i) == HwDescription)
                        return eDeviceType.ICT;
                    if (String.Format("Altelix {0:00}-FB", i) == HwDescription)
                        return eDeviceType.FUNCTIONAL;
                    if (String.Format("Altelix {0:00}-S2", i) == HwDescription)
                        return eDeviceType.SPECTROMETER;
                    if (String.Format("Altelix {0:00}-RGB", i) == HwDescription)
                        return eDeviceType.RGB_ANALYSER;

                }

                return Global.eDeviceType.UNKNOWN;
            }
            catch
            {
                return Global.eDeviceType.UNKNOWN;
            }
        }

        /// <summary>
        /// Sends GETSERIAL and returns the reply read within 200 ms up to the given terminator, or
        /// an empty string on failure.
        /// </summary>
        public static string GetSerial(ref clsComm Comm, string ResponseFormat)
        {
            if(Comm.SendCommand("GETSERIAL", true) == true)
            {
                clsComm.sCommResponse Response = Comm.ReceiveData(200, 0, ResponseFormat, true, true);

                if (Response.SyntaxError == false && Response.Response.Length > 0)
                {
                    return Response.Response;
                }
            }
            return "";
        }

        /// <summary>
        /// Sends GETNFIB and converts the reply, read within 300 ms, to an int through
        /// Comm.ParseNumeric; -1 means no usable reply.
        /// </summary>
        public static int GetNumFibers(ref clsComm Comm, string ResponseFormat)
        {

            if (Comm.SendCommand("GETNFIB", true) == true)
            {
                clsComm.sCommResponse Response = Comm.ReceiveData(300, 0, ResponseFormat, true, true);

                if (Response.SyntaxError == false && Response.Response.Length > 0)
                {
                    return System.Convert.ToInt32(Comm.ParseNumeric(Response.Response));
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds a free name by appending _1, _2 and so on before the extension, so log.txt becomes
        /// log_1.txt or, if that exists, log_2.txt. The given name itself is not returned. Once _1
        /// through _499 are taken, _500 is returned whether it exists or not.
        /// </summary>
        public static string GetUnusedFileName(string filepath)
        {
            string filename = Path.GetFileNameWithoutExtension(filepath);
            string directory = Path.GetDirectoryName(filepath);
            string extension = Path.GetExtension(filepath);


            int i = 1;
            while (File.Exists(Path.Combine(directory, filename + "_" + i.ToString() + extension)) && (i < 500)) { i++; }

            return Path.Combine(directory, filename + "_" + i.ToString() + extension);
        }

        //Called to fix the color of some controls when placed inside a transparent panel
        public static void ColorizeControls(System.Windows.Forms.Control.ControlCollection Controls)
        {
            //For everycontrol inside the Panel
            foreach (System.Windows.Forms.Control ctrl in Controls)
            {
                //If control belongs to one of the default Linux classes, change its color
                if (ctrl.GetType() == typeof(System.Windows.Forms.TextBox) || ctrl.GetType() == typeof(System.Windows.Forms.NumericUpDown) || ctrl.GetType() == typeof(System.Windows.Forms.ListBox) || ctrl.GetType() == typeof(System.Windows.Forms.ToolStripComboBox))
                {
                    //that were black fill to white
                    if (ctrl.BackColor == System.Drawing.SystemColors.Control)
                        ctrl.BackColor = System.Drawing.SystemColors.Window;
                }
                else if (ctrl.GetType() == typeof(System.Windows.Forms.ComboBox))
                    ctrl.BackColor = System.Drawing.Color.White;
                else if (ctrl.GetType() == typeof(System.Windows.Forms.Button) || ctrl.GetType() == typeof(System.Windows.Forms.StatusBar) || ctrl.GetType() == typeof(System.Windows.Forms.StatusBarPanel))
                {
                    //Button and StatusBar use a gray color highlighting a blue boder when the cursor is over it, we want to avoid this.
                    if (ctrl.BackColor == System.Drawing.SystemColors.Control)
                        ctrl.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
                }
                //Other controls that also have the same inconsistency
                else if (ctrl.GetType() == typeof(System.Windows.Forms.Panel))
                {
                    // Exact type comparison means only plain Panel instances match, not
                    // subclasses. The colour is replaced only while it is still the default system
                    // control colour.
                    if (ctrl.BackColor == System.Drawing.SystemColors.Control)
                        ctrl.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);

                    // Panels and group boxes are recursed into here and again by the child check
                    // at the end of the loop. The second pass changes nothing further, because
                    // every rule leaves an already recoloured control as it is.
                    ColorizeControls(ctrl.Controls);
                }
                //If a panel is placed on top of this one, do the same with its controls
                else if (ctrl.GetType() == typeof(System.Windows.Forms.TabControl))
                {
                    System.Windows.Forms.TabControl tempTabControl = ctrl as System.Windows.Forms.TabControl;
                    foreach (System.Windows.Forms.TabPage tempTabPag in tempTabControl.TabPages)
                    {
                        // Tab pages are recoloured unconditionally, unlike panels and group boxes.
                        tempTabPag.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
                        ColorizeControls(tempTabPag.Controls);
                    }
                }
                else if (ctrl.GetType() == typeof(System.Windows.Forms.GroupBox))
                {
                    if (ctrl.BackColor == System.Drawing.SystemColors.Control)
                        ctrl.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);

                    ColorizeControls(ctrl.Controls);
                }

                //When had childs, its the easier way to fix its color for Linux

                try
                {
                    //Does the control have child controls? GROUPBOX & PANEL
                    if (ctrl.Controls.Count > 0)
                    {
                        // Generic recursion for any control that has children; this reaches tab
                        // pages and their contents a second time.
                        ColorizeControls(ctrl.Controls);
                    }
                }
                catch { }

            }
        }

        //Returns a name that could be used like a Linux filename
        public static string getPlainFileName(string text)
        {
            // Builds a name by keeping ASCII letters, digits and the bytes listed in
            // validSpecialChars, and replacing every other character with an underscore.
            // Characters the ASCII encoder cannot represent arrive as its replacement byte and are
            // replaced as well.
            string retval = string.Empty;

            //Resulting string
            byte[] rawASCII = System.Text.Encoding.ASCII.GetBytes(text);

            byte[] validSpecialChars = { 40, 41, 45, 91, 93, 95, 123, 125, 126 }; //space not included. This version becomes difficult with white spaces

            for (int i = 0; i < text.Length; i++)
            {
                // The three ranges are the ASCII digits, the upper-case letters and the lower-case
                // letters.
                if ((rawASCII[i] >= 48 && rawASCII[i] <= 57) || (rawASCII[i] >= 65 && rawASCII[i] <= 90) || (rawASCII[i] >= 97 && rawASCII[i] <= 122) || validSpecialChars.Contains(rawASCII[i]))
                    retval += text[i].ToString();
                else
                    retval += "_";
            }

            return retval;
        }

        /// <summary>
        /// Rebuilds the autocomplete list for one device family. It starts from the base list for
        /// spectrometers, RGB analysers or all other devices, adds extra groups for functional,
        /// low-light, IR, ICT and RGB analyser devices, and then sorts. Duplicates are not removed,
        /// so a command present both in an extra group and in the base list appears twice.
        /// </summary>
        public static void LoadAutocompletionDictionary(eDeviceType DeviceType)
        {
            CommandsDic.Clear();

            string[] Device_Commands;
            //Populate available commands

            //Spectrometer
            if (DeviceType == eDeviceType.SPECTROMETER)
            {
                Device_Commands = new string[] { "BUSC", "BUSCC", "BUSCE", "BUSCDE", "BUSGET", "BUSFREE", "BUSSETBAUD", "CAPTURE", "CAPTUREDARK", "CAPTURESEQUENCE", "DISABLETRIGGER", "ENABLETRIGGER", "GET", "GET1960UV", "GET1976UV", "GETAVERAGE", "GETBAUD", "GETCAPTURETIME", "GETCCT", "GETCQS", "GETCRI", "GETDOMINANTWAVELENGTH", "GETFREQUENCY", "GETGAI", "GETHW", "GETLUMINOUSFLUX", "GETLUMINOUSINTENSITY", "GETLUMINANCE", "GETMAXINTENSITY", "GETMIN", "GETMININTENSITY", "GETAVGINTENSITY", "GETPEAKWAVELENGTH", "GETPOWER", "GETRADIANCE", "GETRADIANTINTENSITY", "GETSEQUENCE", "GETSEQUENCECAPTURE", "GETSEQUENCECHANNEL", "GETSEQUENCEMODE", "GETSEQUENCENUMBER", "GETSEQUENCESTARTDELAY", "GETSEQUENCESTORED", "GETSEQUENCETHRESHOLD", "GETSEQUENCETIMES", "GETSEQUENCETIMESALL", "GETSEQUENCEWAIT", "GETSERIAL", "GETSIGNALLEVEL", "GETSPD", "GETSPECTRALWIDTH", "GETSTATUS", "GETTRIGGERTIME", "GETVERSION", "GETXY", "IDENTIFYSEQUENCE", "PUT", "PUTAVERAGE", "PUTCUSTOMTIME", "PUTFREQUENCY", "PUTPWM", "PUTSEQUENCE", "PUTSEQUENCECAPTURE", "PUTSEQUENCECHANNEL", "PUTSEQUENCEMODE", "PUTSEQUENCENUMBER", "PUTSEQUENCESTARTDELAY", "PUTSEQUENCETHRESHOLD", "PUTSEQUENCEWAIT", "PUTWAVE", "PUTWAVERANGEMAX", "PUTWAVERANGEMIN", "PUTWAVERESOLUTION", "SET", "SETAVERAGE", "SETBAUD", "SETCUSTOMTIME", "SETPWM", "SETSEQUENCE", "SETSEQUENCECAPTURE", "SETSEQUENCECHANNEL", "SETSEQUENCEMODE", "SETSEQUENCENUMBER", "SETSEQUENCESTARTDELAY", "SETSEQUENCETHRESHOLD", "SETSEQUENCEWAIT", "SETTRIGGERTIME", "SETWAVE", "SETWAVERANGEMAX", "SETWAVERANGEMIN", "SETWAVERESOLUTION", "STORESEQUENCE" };
            }
            //RGB Analyser
            else if (DeviceType == eDeviceType.RGB_ANALYSER)
            {
                Device_Commands = new string[] { "BUSC", "BUSCC", "BUSCE", "BUSGET", "BUSFREE", "BUSSETBAUD", "CAPTURE", "CAPTUREMULTI", "CAPTUREPWM", "GET", "GETABSINT", "GETABSINTMULT", "GETBAUD", "GETCALIBRATION", "GETCALIBRATIONDATE", "GETCCT", "GETCIEXYZ", "GETFACTOR", "GETHSI", "GETHW", "GETINTENSITY", "GETINTGAIN", "GETMAXINTENSITY", "GETMIN", "GETMININTENSITY", "GETSERIAL", "GETSIGNALLEVEL", "GETSTATUS", "GETUV", "GETVERSION", "GETWAVELENGTH", "GETWAVELENGTHOFFSET", "GETWI", "GETWSI", "GETXOFFSET", "GETXY", "GETXYI", "GETYOFFSET", "PUT", "PUTABSINTMULT", "PUTAVERAGE", "PUTCALIBRATION", "PUTEXTERNALCAPTURE", "PUTEXTERNALOUTPUT", "PUTFACTOR", "PUTINTGAIN", "PUTLIN", "PUTLOG", "PUTWAVE", "PUTWAVELENGTHOFFSET", "PUTXOFFSET", "PUTYOFFSET", "SET", "SETABSINTMULT", "SETAVERAGE", "SETBAUD", "SETCALIBRATION", "SETCALIBRATIONDATE", "SETEXTERNALCAPTURE", "SETEXTERNALOUTPUT", "SETFACTOR", "SETINTGAIN", "SETLIN", "SETLOG", "SETWAVE", "SETWAVELENGTHOFFSET", "SETXOFFSET", "SETYOFFSET" };
            }
            else //All other devices
            {
                Device_Commands = new string[] { "CAPTURE", "CAPTUREMULTI", "CAPTUREPWM", "CAPTURESEQUENCE", "DISABLEEOT", "ENABLEEOT", "GET", "GET7SEG", "GETABSINT", "GETABSINTALL", "GETABSINTMULT", "GETAUTOPWM", "GETAVERAGE", "GETAVGINTENSITY", "GETBAUD", "GETCALIBRATION", "GETCALIBRATIONSET", "GETCALIBRATIONDATE", "GETCCT", "GETCCTALL", "GETCIEXYZ", "GETCIEXYZALL", "GETEXTERNALCAPTURE", "GETEXTERNALOUTPUT", "GETFACTOR", "GETFLICKER", "GETFREQUENCY", "GETHW", "GETINTENSITY", "GETINTGAIN", "GETINTENSITYMODE", "GETMAXINTENSITY", "GETMIN", "GETMININTENSITY", "GETNFIB", "GETPHOTOPIC", "GETSEQUENCE", "GETSEQUENCECAPTURE", "GETSEQUENCECHANNEL", "GETSEQUENCEMODE", "GETSEQUENCENUMBER", "GETSEQUENCESTARTDELAY", "GETSEQUENCESTORED", "GETSEQUENCETHRESHOLD", "GETSEQUENCETIMES", "GETSEQUENCETIMESALL", "GETSEQUENCEWAIT", "GETSERIAL", "GETSIGNALLEVEL", "GETSIGNALLEVELALL", "GETSTATUS", "GETVERSION", "GETWAVELENGTH", "GETWAVELENGTHALL", "GETWAVELENGTHOFFSET", "GETWI", "GETWIALL", "GETWSI", "GETWSIALL", "IDENTIFYSEQUENCE", "PUT", "PUTABSINTMULT", "PUTAVERAGE", "PUTCALIBRATION", "PUTEXTERNALCAPTURE", "PUTEXTERNALOUTPUT", "PUTFACTOR", "PUTINTGAIN", "PUTLIN", "PUTLOG", "PUTSEQUENCE", "PUTSEQUENCECAPTURE", "PUTSEQUENCECHANNEL", "PUTSEQUENCEMODE", "PUTSEQUENCENUMBER", "PUTSEQUENCESTARTDELAY", "PUTSEQUENCETHRESHOLD", "PUTSEQUENCEWAIT", "PUTWAVE", "PUTWAVELENGTHOFFSET", "RESETSEQUENCE", "RESETSEQUENCEALL", "RESETUSERCAL", "SET", "SETABSINTMULT", "SETAUTOPWM", "SETAVERAGE", "SETBAUD", "SETCALIBRATION", "SETCALIBRATIONDATE", "SETEXTERNALCAPTURE", "SETEXTERNALOUTPUT", "SETFACTOR", "SETINTGAIN", "SETLIN", "SETLOG", "SETPHOTOPIC", "SETSEQUENCE", "SETSEQUENCECAPTURE", "SETSEQUENCECHANNEL", "SETSEQUENCEMODE", "SETSEQUENCENUMBER", "SETSEQUENCESTARTDELAY", "GETSEQUENCESTORED", "SETSEQUENCETHRESHOLD", "SETSEQUENCEWAIT", "SETWAVE", "SETWAVELENGTHOFFSET", "STORESEQUENCE" };
            }

            if (DeviceType == eDeviceType.FUNCTIONAL)
            {
                CommandsDic.Add("RESETRGBM");
            }

            //Special command for devices using XY coordinates
            if (DeviceType == eDeviceType.FUNCTIONAL || DeviceType == eDeviceType.LOWLIGHT || DeviceType == eDeviceType.RGB_ANALYSER)
            {
                CommandsDic.AddRange(new String[] { "GETHSI", "GETHSIALL", "GETRGBI", "GETRGBIALL", "GETUV", "GETUVALL", "GETXOFFSET", "GETXY", "GETXYALL", "GETXYI", "GETXYIALL", "GETYOFFSET", "PUTXOFFSET", "PUTYOFFSET", "SETXOFFSET", "SETYOFFSET"});
            }

            //Commands that are on for ICTs
            //NEW: Now this device supports most commands
            if (DeviceType == eDeviceType.ICT)
            {
                CommandsDic.Add("GETICTSTATUS");
                CommandsDic.Add("GETCONTINUOUS");
                CommandsDic.Add("GETCONTINUOUSCAPTURE");
                CommandsDic.Add("GETCONTINUOUSCHANNEL");
                CommandsDic.Add("GETCONTINUOUSMODE");
                CommandsDic.Add("SETFREQUENCY");
                CommandsDic.Add("SETSYNCSERIAL");
                CommandsDic.Add("SETCONTINUOUS");
                CommandsDic.Add("SETCONTINUOUSCAPTURE");
                CommandsDic.Add("SETCONTINUOUSCHANNEL");
                CommandsDic.Add("SETCONTINUOUSMODE");
            }

            //Commands for RGB analyser
            if (DeviceType == eDeviceType.RGB_ANALYSER)
            {
                CommandsDic.Add("GETXYZ");
            }
            

            if (DeviceType == eDeviceType.FUNCTIONAL || DeviceType == eDeviceType.LOWLIGHT || DeviceType == eDeviceType.IR)
                CommandsDic.AddRange(new String[] { "BUSC","BUSCC","BUSC0PWM", "BUSC1PWM", "BUSC2PWM", "BUSC3PWM", "BUSC4PWM", "BUSC5PWM", "BUSCCPWM", "BUSCM", "BUSCE", "BUSGET", "BUSFREE", "BUSSETBAUD", "GETBUSID", "SETBUSID" });

            if (DeviceType == eDeviceType.FUNCTIONAL)
                CommandsDic.AddRange(new String[] { "GETRANGE", "SETRANGE", "PUTRANGE" });

            CommandsDic.AddRange(Device_Commands);

            // List.Sort uses the default culture-aware string comparison.
            CommandsDic.Sort();
        }

        /// <summary>
        /// Opens an ebook. On Windows the file is handed to the shell's associated program.
        /// Elsewhere the path, wrapped in single quotes, is passed to the first of three viewers
        /// found under /usr/bin. A missing file on Windows falls through to the no-viewer message,
        /// while on other systems it returns silently; any exception is shown in an error box.
        /// </summary>
        public static void OpenEbook(System.Windows.Forms.IWin32Window owner, string ebookPath)
        {
            try
            {
                if (isWindows)
                {
                    if (File.Exists(ebookPath))
                    {
                        System.Diagnostics.Process.Start(ebookPath);
                        return;
                    }
                }
                else
                {
                    if (!File.Exists(ebookPath))
                        return;
                    
                    // The single quotes wrap the path into one argument string for the viewer.
                    ebookPath = "'" + ebookPath + "'";
                    string tmpPath;

                    tmpPath = Path.Combine(new String[] { "/", "usr", "bin", "ebook-viewer" }); //Needs Calibre
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, ebookPath);
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr", "bin", "foliate" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, ebookPath);
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr", "bin", "fbreader" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, ebookPath);
                        return;
                    }

                }
                System.Windows.Forms.MessageBox.Show(owner, "No known PDF viewers found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(owner, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens a PDF the same way. Windows uses the shell. Elsewhere three flatpak application
        /// entries are checked first and launched through flatpak without the file path, and then
        /// four /usr/bin viewers are tried in order with the quoted path.
        /// </summary>
        public static void OpenPDF(System.Windows.Forms.IWin32Window owner, string pdfPath)
        {
            try
            {
                if (isWindows)
                {
                    if (File.Exists(pdfPath))
                    {
                        System.Diagnostics.Process.Start(pdfPath);
                        return;
                    }
                }
                else
                {
                    if (!File.Exists(pdfPath))
                        return;

                    pdfPath = "'" + pdfPath + "'";
                    string tmpPath;

                    tmpPath = Path.Combine(new String[] { "/", "var", "lib", "flatpak", "app", "com.adobe.Reader" }); //Needs Adobe Reader
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start("/usr/bin/flatpak", "run com.adobe.Reader");
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "var", "lib", "flatpak", "app", "com.github.ahrm.sioyek" }); //best, needs flatpak
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start("/usr/bin/flatpak", "run com.github.ahrm.sioyek");
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "var", "lib", "flatpak", "app", "com.cubocore.CorePDF" }); //second best, needs flatpak
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start("/usr/bin/flatpak", "run com.cubocore.CorePDF");
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr","bin","evince" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, pdfPath);
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr","bin","qpdfview" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, pdfPath);
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr","bin","mupdf" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, pdfPath);
                        return;
                    }

                    tmpPath = Path.Combine(new String[] { "/", "usr","bin","xpdf" });
                    if (System.IO.File.Exists(tmpPath))
                    {
                        System.Diagnostics.Process.Start(tmpPath, pdfPath);
                        return;
                    }

                }
                System.Windows.Forms.MessageBox.Show(owner, "No known PDF viewers found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(owner, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Folder that holds settings.ini; while it is empty, ConfigSave and ConfigLoad return
        /// false without touching the disk.
        /// </summary>
        public static string AppData = "";

        /// <summary>
        /// False by default. It controls COM-name filtering during detection, the Python runner,
        /// separator conversion in scripts, the timer handling around baud changes, and the viewer
        /// lookup.
        /// </summary>
        public static bool isWindows = false;
        public static bool isPortable = false;

        public static List<string> RecentCommands = new List<string>();

        /// <summary>
        /// Autocomplete entries, rebuilt from scratch by LoadAutocompletionDictionary.
        /// </summary>
        public static List<string> CommandsDic = new List<string>();

        //Script execution cancellation
        public static bool fStopScriptExecution = false;

        //Engineer configurations
        public static bool fEngineerMode = false;
        /// <summary>
        /// Receive timer that RUN's SETBAUD handling switches off before closing the port and back
        /// on after reopening, on non-Windows systems only.
        /// </summary>
        public static System.Windows.Forms.Timer timerRx = new System.Windows.Forms.Timer();

        //Scripts from command line
        public static string StartUpScript_Path = "";
        public static string StartUpScript_PortName = "";

    }
}
