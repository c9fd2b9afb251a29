/*
 * Starts the program either as a windowed application or as a console serial terminal, depending
 * on the command-line arguments. Main sends any run that names -help, /help or -sn to ConsoleMain.
 * Otherwise it reads a lone .fcs script, or a set of switches, into Global startup fields and then
 * runs the main form. ConsoleMain checks its own switches through CheckCommandLineParam, opens a
 * device with OpenPort, and then either runs a script or reads commands typed on standard input.
 * Received data reaches the console through Rx_Listener on Windows or RxThread elsewhere; both
 * strip EOT characters. Shared state lives in Global, chiefly Global.Comm, AvailableDevices, the
 * Device_* fields and the logging flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace SolteRia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            // Only the console branch clears this, so the form is not started after a console
            // session ends.
            bool ExecuteApp = true;
            OperatingSystem osInfo = Environment.OSVersion;

            // Any of the three substring tests marks the system as Windows. Global.isWindows later
            // decides whether ConsoleMain receives data through a port event or through a polling
            // thread.
            if (osInfo.Platform.ToString().Contains("Win") || osInfo.VersionString.Contains("Microsoft") || osInfo.VersionString.Contains("Windows"))
            {
                Global.isWindows = true;
            }
            else
            {
                Global.isWindows = false;
            }

            // Both start empty, so the form sees no startup script or port unless an argument
            // below sets one.
            Global.StartUpScript_Path = "";
            Global.StartUpPort = "";

            // Try to execute script in the parameters specified by user in the command line
            // https://msdn.microsoft.com/en-us/library/bb386035.aspx

            if (args.Contains("-help") || args.Contains("/help") || args.Contains("-sn"))
            {
                // Parameters that only the console mode knows: run without a window
                ExecuteApp = false;
                // Contains on the array compares whole arguments with exact case. "-SN" or "-Help"
                // therefore does not reach this branch; it goes to the switch loop below, where
                // unmatched switches are ignored.
                ConsoleMain(args);
            }
            else if (args.Count() > 0)
            {
                bool oneArgOnly = false;

                // A single argument counts as a script only if it contains ".fcs" in any letter
                // case. "Test.FCS" qualifies, while a lone "-port" goes through the switch loop
                // instead.
                if (args.Count() == 1 && (args[0].ToLower().Contains(".fcs")))
                {
                    oneArgOnly = true;
                }

                if (oneArgOnly)
                {
                    // A single argument passed to the terminal, it could be ONLY an script file
                    // otherwise, use command line parameters

                    // Try to read 'frt' comments from file
                    string port = Global.FCS_GetDefaultPort(args[0]);
                    // Null from FCS_GetDefaultPort ends the process with exit code 1 before any
                    // window appears. An empty string is allowed and leaves StartUpPort empty.
                    if (port == null)
                    {
                        Environment.Exit(1);
                    }

                    Global.StartUpScript_Path = args[0];
                    Global.StartUpPort = port.Length > 0 ? port : "";
                }
                else
                {
                    // Use command-line parameters

                    for (int i = 0; i < args.Count(); i++)
                    {
                        // Switch names are compared in lower case, while the value keeps its case.
                        string param = args[i].ToLower();
                        string param_value = "";

                        // The next argument is taken as the value only when one exists and it
                        // doesn't start with '-'. For "-port COM3 -echo all", "-port" gets "COM3"
                        // and the loop skips COM3 through i++. The last argument always gets an
                        // empty value.
                        if (i < args.Count() - 1)
                        {
                            if (!args[i + 1].StartsWith("-"))  // might not be a ']-"
                            {
                                param_value = args[i + 1];
                            }
                        }

                        // -port stores the value only when it is non-empty; otherwise StartUpPort
                        // keeps its earlier value.
                        if (param == @"-port")
                        {
                            if (param_value.Length > 0)
                            {
                                Global.StartUpPort = param_value;
                            }
                            i++;
                            continue;
                        }

                        // -disabledetection takes no value, so it doesn't skip the next argument.
                        if (param == @"-disabledetection")
                        {
                            Global.DeviceDetection = false;
                            continue;
                        }

                        if (param == @"-script")
                        {
                            param_value = param_value.Trim();

                            // Values shorter than three characters after trimming are rejected.
                            // Each error in this loop shows a message and returns from Main, so
                            // Application.Run is never reached.
                            if (param_value.Length < 3)
                            {
                                MessageBox.Show("Wrong value for command-line parameter -script", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Application.Exit();
                                return;
                            }

                            // The value passes through ParseParamInQuotes, then [MYDOCUMENTS] and
                            // [DESKTOP] are replaced with those special folder paths. For example,
                            // "[DESKTOP]\run.fcs" becomes the desktop folder followed by \run.fcs.
                            param_value = Global.ParseParamInQuotes(param_value);

                            param_value = param_value.Replace("[MYDOCUMENTS]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
                            param_value = param_value.Replace("[DESKTOP]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

                            Global.StartUpScript_Path = param_value;

                            // The path is stored before the existence check, but a missing file
                            // ends startup anyway.
                            if (!File.Exists(Global.StartUpScript_Path))
                            {
                                MessageBox.Show("File does not exists for command-line parameter -script", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Application.Exit();
                                return;
                            }

                            i++;
                            continue;
                        }

                        if (param == @"-baudrate")
                        {
                            // TryParse writes straight into Global.Device_Baudrate, so a parsed
                            // number is stored even before the list check below.
                            if (!int.TryParse(param_value, out Global.Device_Baudrate))
                            {
                                MessageBox.Show("Wrong value for command-line parameter -baudrate", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Application.Exit();
                                return;
                            }

                            // Only these eight standard rates pass. For example, 115200 is
                            // accepted, while 4800 or 100000 ends startup.
                            int[] br = { 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

                            if (!br.Contains(Global.Device_Baudrate))
                            {
                                MessageBox.Show("Wrong value for command-line parameter -baudrate", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Application.Exit();
                                return;
                            }

                            i++;
                            continue;
                        }

                        if (param == @"-echo")
                        {
                            // Echo is reset first. Both tx and all turn it on; rx or any other
                            // value, including a missing one, ends startup with a warning.
                            Global.Settings_EchoCommands = false;

                            param_value = param_value.ToLower();

                            if (param_value == "tx")
                            {
                                Global.Settings_EchoCommands = true;
                            }
                            else if (param_value == "all")
                            {
                                Global.Settings_EchoCommands = true;
                            }
                            else
                            {
                                MessageBox.Show("Wrong value for parameter -echo", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Application.Exit();
                                return;
                            }

                            i++;
                            continue;
                        }
                    }
                }
            }


            // The loop above ignored unmatched arguments, so the form starts with whichever
            // startup fields were set.
            if (ExecuteApp)
            {
                // The text rendering default is set before the first form is created;
                // Application.Run then shows that form until it closes.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.EnableVisualStyles();
                Application.Run(new frmMain());
            }

        }

        static void ConsoleMain(String[] args)
        {
            string script_file = "";
            string port_sn = "";
            string command_line_port = "";
            // Zero means no -baudrate was given, and it is passed to OpenPort as is.
            int opened_baudrate = 0;

            // Both echo directions are on unless -echo narrows them.
            bool enable_echo_tx = true;
            bool enable_echo_rx = true;

            // Trim all parameters
            for (int i = 0; i < args.Count(); i++)
            {
                // Arguments are trimmed in place, so the help check and the value lookups below
                // see no surrounding spaces.
                args[i] = args[i].Trim();
            }

            // If '-help' was passed in the command line, show help
            if ((Array.IndexOf(args, "-help") != -1) || (Array.IndexOf(args, "/help") != -1))
            {
                // Help wins over every other switch: it prints the usage text and ends without
                // touching any port.
                PrintCommandLineUsage();
                return;
            }

            for (int i = 0; i < args.Count(); i++)
            {
                string param = args[i].ToLower();
                string param_value = "";

                if (i < args.Count() - 1)
                {
                    // The same lookahead as in Main applies: a following argument that starts with
                    // '-' is not taken as this switch's value.
                    if (!args[i + 1].StartsWith("-"))
                    {
                        param_value = args[i + 1];
                    }
                }

                #region "-port"
                if (param == @"-port")
                {
                    // -port must be 4 to 20 characters long. CheckCommandLineParam prints the
                    // error and the usage text itself, so this only returns.
                    if (!CheckCommandLineParam("string", param, param_value, 4, 20))
                    {
                        return;
                    }

                    command_line_port = param_value;
                    i++;
                    continue;
                }
                #endregion
                #region "-baudrate"
                if (param == @"-baudrate")
                {
                    // The value must parse as an integer between 9600 and 921600 and also be one
                    // of the eight listed rates. For example, 14400 passes the range check but not
                    // the list, and the run ends without printing anything.
                    if (!CheckCommandLineParam("int", param, param_value, 9600, 921600))
                    {
                        return;
                    }

                    int[] br = { 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

                    int.TryParse(param_value, out opened_baudrate);

                    if (!br.Contains(opened_baudrate))
                    {
                        return;
                    }

                    i++;
                    continue;
                }
                #endregion
                #region "-sn"
                if (param == @"-sn")
                {
                    // -sn values must be exactly four characters after trimming, such as "A1B2";
                    // three or five characters are rejected.
                    if (!CheckCommandLineParam("string", param, param_value, 4, 4))
                    {
                        return;
                    }

                    port_sn = param_value;
                    i++;
                    continue;
                }
                #endregion
                #region "-script"
                if (param == @"-script")
                {
                    // Script paths need at least three characters. Whether the file exists is
                    // checked only after all switches are read.
                    if (!CheckCommandLineParam("string", param, param_value, 3, 9999))
                    {
                        return;
                    }

                    param_value = Global.ParseParamInQuotes(param_value);

                    param_value = param_value.Replace("[MYDOCUMENTS]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
                    param_value = param_value.Replace("[DESKTOP]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

                    script_file = param_value;

                    i++;
                    continue;
                }
                #endregion
                #region "-echo"
                if (param == @"-echo")
                {
                    // Both directions are cleared first, so "tx" means transmit echo only and "rx"
                    // means receive echo only.
                    enable_echo_tx = false;
                    enable_echo_rx = false;

                    // Read and validate
                    param_value = param_value.ToLower();
                    // The value is lower-cased before the check, so "TX" and "tx" behave alike.
                    // Lengths other than 2 or 3 fail here, and any three-letter word other than
                    // "all" fails below.
                    if (!CheckCommandLineParam("string", param, param_value, 2, 3))
                    {
                        return;
                    }

                    if (param_value == "tx")
                    {
                        enable_echo_tx = true;
                    }
                    else if (param_value == "rx")
                    {
                        enable_echo_rx = true;
                    }
                    else if (param_value == "all")
                    {
                        enable_echo_tx = true;
                        enable_echo_rx = true;
                    }
                    else
                    {
                        Console.WriteLine("");
                        Console.WriteLine("ERROR: Wrong value for parameter -echo");

                        return;
                    }

                    i++;
                    continue;
                }
                #endregion
                #region unknown parameter
                // Any argument that matched none of the switches stops the run, including an extra
                // word after a switch's value.
                Console.WriteLine("");
                Console.WriteLine("ERROR: Unknown parameter " + param);
                return;
                #endregion
            }

            // Validate restrictions..
            if ((script_file.Length > 0) && (!File.Exists(script_file)))
            {
                // An empty script_file skips this check and leads to interactive mode later.
                Console.WriteLine("");
                Console.WriteLine("ERROR: The specified script file doesn't exists or can't be opened.");
                return;
            }

            // Try to open port
            if (!OpenPort(command_line_port, port_sn, opened_baudrate))
            {
                // OpenPort fills AvailableDevices and the Global.Device_* fields, which the banner
                // in ParseCommandsFromInputStream reads. The message names the -port value even
                // when -sn chose the device.
                Console.WriteLine("");
                Console.WriteLine("ERROR: Unable to open port " + command_line_port);
                return;
            }

            // Execute script
            RichTextBox rt = null;

            // First execute the script has been provided
            if (script_file.Length > 0)
            {
                // With a script, the console never reads typed commands. A null text box reference
                // is passed by ref, and the echo choices are passed through.
                Global.RunFCSScript(null, script_file, ref rt, true, enable_echo_tx, enable_echo_rx, true);
            }
            else
            {

                // Switch to 'Console' mode based on keyboard input
                if (Global.isWindows)
                {
                    // On Windows, the port event pushes received data to Rx_Listener once
                    // AutoReception is on, so the main thread can block on Console.ReadLine.
                    Global.Comm.ReceiverHandler = new clsComm.F_DataReceivedHandler(Rx_Listener);
                    Global.Comm.AutoReception = true;

                    ParseCommandsFromInputStream();
                }
                else
                {
                    // Use an additional thread for Rx while the main thread read the Console
                    Thread[] thr = new Thread[2];

                    // Elsewhere, RxThread polls the port while the other thread reads input. The
                    // receive thread starts first and is aborted once the input thread returns
                    // after QUIT, CLOSE, end of input or an error.
                    thr[0] = new Thread(() => ParseCommandsFromInputStream());
                    thr[1] = new Thread(() => RxThread());

                    thr[1].Start();
                    thr[0].Start();

                    thr[0].Join();
                    thr[1].Abort();
                }

                // Reception is stopped the same way it was started, before the port is closed
                // below.
                if (Global.isWindows)
                {
                    Global.Comm.AutoReception = false;
                }
                else
                {
                    Global.timerRx.Enabled = false;
                }
            }

            // Reached after either the script run or the interactive session.
            Global.Comm.ClosePort();
        }

        /// <summary>
        /// Polling receive loop for non-Windows console sessions. It has no exit condition, and
        /// ConsoleMain ends it with Abort. Each pass calls DoEvents, reads whatever ReceiveAllData
        /// returns, removes EOT and prints the rest. It also appends that text to the log when
        /// logging is enabled, a file is set and Rx logging is on.
        /// </summary>
        static void RxThread()
        {
            while (true)
            {
                Application.DoEvents();

                // Read data from port
                string Data = Global.Comm.ReceiveAllData();

                // While terminal is on a script...
                if (Data.Length > 0)
                {
                    // Always remove EOT
                    Data = Data.Replace("\u0004", "");

                    // Output to console
                    Console.Write(Data);

                    //Save to file if logging is active
                    if (!Global.Logging_Enabled)
                    {
                        // Each of the three logging conditions moves on to the next poll when it
                        // fails, without sleeping.
                        continue;
                    }

                    if (Global.Logging_File.Length <= 0)
                    {
                        continue;
                    }

                    if (!Global.Logging_Rx)
                    {
                        continue;
                    }

                    // Open file for appending text 
                    try
                    {
                        // The file is opened in append mode and closed again for every chunk. A
                        // failure to open or write drops that chunk silently.
                        StreamWriter LogFile = new StreamWriter(Global.Logging_File, true);
                        LogFile.Write(Data);
                        LogFile.Close();
                    }
                    catch
                    {
                        continue;
                    }
                }
                else
                {
                    // The loop sleeps 50 ms only when nothing arrived, so a burst of data is read
                    // pass after pass with no pause.
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Try to open the port with the specified SerialNumber or com port
        /// </summary>
        static bool OpenPort(string portname, string SN, int baudrate)
        {
            // Rebuilds Global.AvailableDevices from the current port list and opens the first
            // entry that matches the given name and/or serial number. It returns false when there
            // are no ports, no candidate or no match.
            Global.Comm.UpdatePortsList();

            if (Global.Comm.PortsAvailable.Count() == 0)
            {
                return false;
            }

            Global.AvailableDevices = new List<Global.sDevice>();

            for (int i = 0; i < Global.Comm.PortsAvailable.Count; i++)
            {
                Global.sDevice Device = default(Global.sDevice);

                Device.PortName = Global.Comm.PortsAvailable[i].Name;
                Device.HwDescriptor = "";
                Device.BaudRate = 0;

                // With a serial number, every port becomes a candidate. Otherwise only ports whose
                // name equals portname ignoring case are kept, so "com3" keeps "COM3". With
                // neither set, the list stays empty and false is returned.
                if (SN.Length > 0 || (Device.PortName.ToUpper() == portname.ToUpper()))
                {
                    Global.AvailableDevices.Add(Device);
                }
            }

            if (Global.AvailableDevices.Count == 0)
            {
                return false;
            }

            if (SN.Length > 0)
            {
                // Serial-number mode ignores any -baudrate and takes the rate from detection
                // below.
                baudrate = 0;

                // One detection thread per port runs in parallel. Each gets its own copy of i
                // through id, because the lambda would otherwise read the loop variable after it
                // changed. In this mode every port was added, so the array and the port list have
                // the same length.
                Thread[] tr_dd = new Thread[Global.AvailableDevices.Count()];

                // Show all devices in available ports
                for (int i = 0; i < Global.Comm.PortsAvailable.Count; i++)
                {
                    int id = i;
                    tr_dd[i] = new Thread(() => Global.DetectDevice(id));
                    tr_dd[i].Start();
                }

                // Wait until all threads finish
                for (int i = 0; i < Global.AvailableDevices.Count(); i++)
                {
                    tr_dd[i].Join();
                }

                // Remove unknown devices
                for (int i = Global.AvailableDevices.Count() - 1; i >= 0; i--)
                {
                    // Entries that DetectDevice left with an empty HwDescriptor are removed. The
                    // loop walks backwards so that RemoveAt does not shift entries still to be
                    // checked.
                    if (Global.AvailableDevices[i].HwDescriptor == "")
                    {
                        Global.AvailableDevices.RemoveAt(i);
                    }
                }
            }

            if (Global.AvailableDevices.Count == 0)
            {
                return false;
            }

            // Initial port will be the matching port
            for (int i = 0; i < Global.AvailableDevices.Count(); i++)
            {
                // The leading false only lets each real case begin with ||. Port only needs an
                // exact, case-sensitive name match; serial only needs the SN to match; both needs
                // both to match. The first matching entry decides the result, and the loop is left
                // either way.
                if
                (
                    (false) ||
                    ((portname.Length > 0) && (SN.Length == 0) && (portname == Global.AvailableDevices[i].PortName)) ||
                    ((portname.Length == 0) && (SN.Length > 0) && (Global.AvailableDevices[i].SN == SN)) ||
                    ((portname.Length > 0) && (SN.Length > 0) && (Global.AvailableDevices[i].SN == SN) && (portname == Global.AvailableDevices[i].PortName))
                )
                {
                    // Device_PortID is the index in AvailableDevices, not in the port list. The
                    // banner and the SETBAUD reconnect look the device up by it.
                    Global.Device_nFib = Global.AvailableDevices[i].nFib;
                    Global.Device_PortID = i;
                    Global.Device_Hw = Global.AvailableDevices[i].HwDescriptor;
                    Global.Device_SN = Global.AvailableDevices[i].SN;
                    Global.Device_Baudrate = Global.AvailableDevices[i].BaudRate;
                    Global.DevEORF = Global.AvailableDevices[i].EORF;

                    if (SN.Length > 0)
                    {
                        // SN has been supplied in the call line, port must be opened using the original
                        // baudrate on which the device was
                        baudrate = Global.AvailableDevices[i].BaudRate;
                    }

                    // Comm.OpenPort takes the rate by ref, and the value it leaves is stored as
                    // Device_Baudrate.
                    if (Global.Comm.OpenPort(Global.AvailableDevices[i].PortName, ref baudrate) == true)
                    {
                        Global.Device_Baudrate = baudrate;
                        // Without a serial number no detection ran, so the device is queried here
                        // after the port is open.
                        if (SN.Length == 0)
                        {
                            Global.Device_Hw = Global.GetHardwareType(ref Global.Comm);

                            // An all-blank reply leaves the fibre count and serial as they were
                            // copied from the list entry.
                            if (Global.Device_Hw.Trim().Length > 0)
                            {

                                if (Global.Device_Hw.Contains("\r\n\u0004"))
                                {
                                    Global.DevEORF = "\r\n\u0004";
                                }
                                else if (Global.Device_Hw.Contains("\r\n"))
                                {
                                    Global.DevEORF = "\r\n";
                                }

                                Global.Device_Hw = Global.Device_Hw.Replace(Global.DevEORF, "");

                                Global.Device_nFib = Global.GetNumFibers(ref Global.Comm, Global.DevEORF);
                                Global.Device_SN = Global.GetSerial(ref Global.Comm, Global.DevEORF);
                            }
                        }

                        return true;
                    }

                    // If the first match fails to open, false is returned without trying later
                    // entries.
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Serial-port event handler for Windows console sessions. It returns at once when nothing
        /// is buffered; otherwise it reads all available text, removes EOT characters and writes
        /// the rest to the console. Unlike RxThread, it never writes to the log file.
        /// </summary>
        static void Rx_Listener(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;

            if (sp.BytesToRead == 0)
            {
                return;
            }

            string Data = sp.ReadExisting();

            if (Data.Length > 0)
            {
                // Always remove EOT
                Data = Data.Replace("\u0004", "");

                // Output to console
                Console.Write(Data);
            }
        }

        /// <summary>
        /// Timer tick that sends received data to the console and the log, and adapts the timer
        /// interval to the amount just read. The timer is off while the handler works and is
        /// switched on again at the end. Calling it directly, as the SETBAUD reconnect does,
        /// therefore also re-enables the timer.
        /// </summary>
        static void timerRx_Console_Tick(object sender, EventArgs e)
        {
            Global.timerRx.Enabled = false;

            // Read data from port
            string Data = Global.Comm.ReceiveAllData();

            int LenData = Data.Length;

            if (LenData > 0)
            {
                // Larger reads shorten the next wait: 350 characters give 20 ms, 150 give 32 ms,
                // 50 give 40 ms, and an empty read gives 60 ms.
                if (LenData >= 300)
                {
                    Global.timerRx.Interval = 20;
                }
                else if (LenData >= 100)
                {
                    Global.timerRx.Interval = 32;
                }
                else
                {
                    Global.timerRx.Interval = 40;
                }

                // Always remove EOT
                Data = Data.Replace("\u0004", "");

                // Output to console
                Console.Write(Data);

                //Save to file if logging is active
                if (Global.Logging_Enabled && Global.Logging_File.Length > 0 && Global.Logging_Rx)
                {
                    // Open file for appending text 
                    try
                    {
                        // Log write failures are ignored because the data has already been
                        // printed.
                        StreamWriter LogFile = new StreamWriter(Global.Logging_File, true);
                        LogFile.Write(Data);
                        LogFile.Close();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                Global.timerRx.Interval = 60;
            }

            Global.timerRx.Enabled = true;

        }

        /// <summary>
        /// Interactive console loop. It prints a banner, then reads lines until QUIT, CLOSE, end of
        /// input, a send failure or a failed reconnect. CLS, LOGON: and LOGOFF are handled locally.
        /// BUSFREE, BUSGET and SETBAUD change local state and are still sent, and every other line
        /// goes to the device as typed.
        /// </summary>
        static void ParseCommandsFromInputStream()
        {
            string InputLine;
            bool Logging_NoTx;
            bool RebootedExternal;

            Console.WriteLine("");
            Console.WriteLine("**********************************************");
            Console.WriteLine("  Altelix(tm) Terminal - v" + Application.ProductVersion);
            Console.WriteLine("  (c) Altelix Enterprises Ltd");
            Console.WriteLine("");
            // The banner indexes AvailableDevices with Device_PortID, so OpenPort must have
            // succeeded first.
            Console.WriteLine("  Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud");
            Console.WriteLine("  " + Global.Device_SN + " (" + Global.Device_nFib + " fib), " + Global.Device_Hw);
            Console.WriteLine("**********************************************");


            Console.WriteLine(" Enter commands here (type QUIT to exit):");
            Console.WriteLine("");

            while (true)
            {
                // Both flags apply to one line only. Logging_NoTx keeps a local command from being
                // sent, and RebootedExternal triggers the reconnect after sending.
                Logging_NoTx = false;
                RebootedExternal = false;

                // Read from input stream (like keyboard)
                InputLine = Console.ReadLine();

                // End of the input stream ends the session as QUIT does
                if (InputLine == null)
                {
                    return;
                }

                // Line-break characters are removed and the line is trimmed. An empty result sends
                // nothing and is not logged.
                InputLine = InputLine.Replace("\n", "").Replace("\r", "").Trim();

                if (InputLine.Length > 0)
                {
                    // Commands are matched case-insensitively through ToUpper, but the line is
                    // sent with its original case.
                    if (InputLine.ToUpper() == "QUIT")
                    {
                        return;
                    }

                    if ((InputLine.ToUpper() == "BUSFREE") || (InputLine.ToUpper().Contains("BUSGET")))
                    {
                        // BUSGET only needs to appear somewhere in the line, and the serial is
                        // everything after the first six characters. For example, "BUSGET1234"
                        // sets DaisyChainSN to "1234". Both bus commands are still sent to the
                        // device.
                        if (InputLine.ToUpper() == "BUSFREE")
                        {
                            Global.DaisyChainEnabled = false;
                            Global.DaisyChainSN = "";
                        }
                        else
                        {
                            Global.DaisyChainEnabled = true;
                            Global.DaisyChainSN = InputLine.Substring(6);
                        }
                    }
                    else if (InputLine.ToUpper().Contains("SETBAUD"))
                    {
                        // This commans can change the baudrate of the unit and as we're communicating with the device
                        // that unit will also change its baudrate and we must change ours.
                        string[] valbr = { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };
                        bool is_baud_valid = false;
                        int val;
                        for (val = 0; val < valbr.Count(); val++)
                        {
                            // Only "SETBAUD" directly followed by one of the listed rates counts,
                            // such as "setbaud115200"; "SETBAUD 115200" with a space does not.
                            if (InputLine.ToUpper().Trim() == ("SETBAUD" + valbr[val]))
                            {
                                is_baud_valid = true;
                                break;
                            }
                        }

                        int newbaud;

                        // The reconnect is offered only when the new rate parses and differs from
                        // the current one; otherwise the command is just sent.
                        if (is_baud_valid && (InputLine.Length > 7) && int.TryParse(InputLine.Substring(7), out newbaud) && newbaud != Global.Device_Baudrate)
                        {
                            // Will reconnect Terminal to the device with the new Baudrate and 
                            // also when the command has been sent..
                            string YNResponse = "";

                            // The prompt repeats until the answer is exactly "Y" or "N" in
                            // capitals. End of input stops it and counts as no.
                            do
                            {
                                Console.WriteLine("A Command to change the baudrate was detected. Do you want to reconnect using this new baudrate settings? (Y/N)");
                                YNResponse = Console.ReadLine();
                            }
                            while (YNResponse != null && YNResponse != "Y" && YNResponse != "N");

                            RebootedExternal = (YNResponse == "Y");
                        }
                    }
                    else if (InputLine.ToUpper() == "LOGOFF")
                    {
                        // LOGOFF only stops logging locally and is not sent. Logging is off first,
                        // so the LOGOFF line itself is not logged.
                        Global.Logging_Enabled = false;
                        Logging_NoTx = true;
                    }
                    else if (InputLine.ToUpper().IndexOf("LOGON:") == 0)
                    {
                        // Parse all parameters
                        string LogFileName = InputLine.Substring(6);
                        string txt2save;

                        // Quotes are stripped so a quoted path works, e.g.
                        // LOGON:"[DESKTOP]\log.txt",TX.
                        LogFileName = LogFileName.Replace("\"", "");
                        LogFileName = LogFileName.Replace("'", "");

                        // After the file name, comma-separated options choose what is logged. Both
                        // start off, and only exact upper-case TX and RX turn them on, so
                        // "LOGON:a.txt,TX" logs sent lines only. Without a comma, only received
                        // data is logged.
                        if (LogFileName.Contains(","))
                        {
                            // By default, if not specified, transmited commands are not logged
                            Global.Logging_Tx = false;
                            Global.Logging_Rx = false;

                            string[] parms = LogFileName.Split(',');
                            LogFileName = parms[0];

                            for (int i = 1; i < parms.Count(); i++)
                            {
                                string par = parms[i].Trim();

                                if (par.Length > 0)
                                {
                                    if (par == "TX")
                                    {
                                        Global.Logging_Tx = true;
                                    }
                                    else if (par == "RX")
                                    {
                                        Global.Logging_Rx = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // By default log De Rx Data only
                            Global.Logging_Tx = false;
                            Global.Logging_Rx = true;

                        }

                        LogFileName = LogFileName.Replace("[MYDOCUMENTS]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
                        LogFileName = LogFileName.Replace("[DESKTOP]", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
                        // GetFullPath resolves a relative name against the current working
                        // directory, so "log.txt" becomes an absolute path there.
                        LogFileName = Path.GetFullPath(LogFileName);

                        string dir_path = Path.GetDirectoryName(LogFileName);
                        // The folder must already exist and is not created. On failure the session
                        // goes on without logging.
                        if (!Directory.Exists(dir_path))
                        {
                            Console.WriteLine("ERROR: Unable to start Logging. Bad file path '" + dir_path + "'");
                            continue;
                        }

                        // Validate file name for future file writings
                        txt2save = LogFileName;
                        string filename = Path.GetFileName(txt2save);

                        if (filename.Trim().Length == 0)
                        {
                            Console.WriteLine("ERROR: Unable to start Logging. Bad file name '" + filename + "'");
                            continue;
                        }

                        // The stored path is rebuilt from the checked folder and file name. LOGON
                        // is not sent to the device, but the line is logged below when Tx logging
                        // is on.
                        Global.Logging_File = Path.GetFullPath(Path.Combine(dir_path, filename));
                        Global.Logging_Enabled = true;
                        Logging_NoTx = true;
                    }
                    else
                    {
                        // CLOSE ends the session like QUIT. CLS clears the screen and skips both
                        // sending and logging.
                        if (InputLine.ToUpper() == "CLOSE")
                        {
                            return;
                        }
                        else if (InputLine.ToUpper() == "CLS")
                        {
                            Console.Clear();
                            continue;
                        }
                    }

                    // Log new Data to file
                    if (Global.Logging_Enabled && Global.Logging_File.Length > 0)
                    {
                        // Only lines that reach this point are logged as transmitted. A failed log
                        // write prints a warning but doesn't stop the send.
                        if (Global.Logging_Tx)
                        {
                            if (!Global.LogDataToFile(InputLine))
                            {
                                Console.WriteLine("ERROR: The Logging file is being used by another program or you don't have enough permisions to work with it.");
                            }
                        }
                    }

                    try
                    {
                        // A send exception breaks out of the read loop, which ends the session and
                        // returns control to ConsoleMain.
                        if (Logging_NoTx == false)
                        {
                            Global.Comm.SendCommand(InputLine, true);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("ERROR: An error was detected while transmitting data to the port. Connection must be reestablished.");
                        break;
                    }

                    if (RebootedExternal)
                    {
                        // Command SETBAUD
                        Global.Device_Baudrate = int.Parse(InputLine.Substring(7));

                        // Wait for unit to reboot and change the baudrate
                        for (int p = 0; p < 10; p++)
                        {
                            // The SETBAUD line has already been sent, so the new rate is taken
                            // from its text. The loop then waits about 300 ms (10 × 30 ms) while
                            // processing events.
                            Application.DoEvents();
                            Thread.Sleep(30);
                        }

                        // Reception is stopped before closing. On Windows this clears
                        // AutoReception. Elsewhere, one direct tick prints whatever is still
                        // pending; that tick turns the timer back on, so it is disabled again.
                        if (Global.isWindows)
                        {
                            // UNREGISTER DATA LISTENER................
                            Global.Comm.AutoReception = false;
                            Thread.Sleep(100);
                        }
                        else
                        {
                            // Give time to the unit to reboot the USB-serial converter if needed
                            Thread.Sleep(100);

                            Global.timerRx.Enabled = false;

                            timerRx_Console_Tick(new object(), new EventArgs());

                            Global.timerRx.Enabled = false;
                        }

                        // Close port
                        Global.Comm.ClosePort();

                        // Update baudrate in the list of available devices
                        Global.sDevice d = Global.AvailableDevices[Global.Device_PortID];
                        // The entry is read, given the new rate and stored back into the list, so
                        // later lookups by Device_PortID see the new rate.
                        d.BaudRate = Global.Device_Baudrate;
                        Global.AvailableDevices[Global.Device_PortID] = d;

                        // give some time for leftover startup strings to arrive
                        Thread.Sleep(200);


                        // Together with the waits above, about 600 ms pass between sending SETBAUD
                        // and reopening. This OpenPort overload takes the rate by value, and a
                        // failure ends the session.
                        if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, Global.Device_Baudrate))
                        {
                            Console.WriteLine("ERROR: Failed to communicate with the connected device. Check power supply and Communication cables");
                            return;
                        }

                        // Reception resumes the same way it was stopped.
                        if (Global.isWindows)
                        {
                            // REGISTER DATA LISTENER................
                            Global.Comm.AutoReception = true;
                        }
                        else
                        {
                            Global.timerRx.Enabled = true;
                        }


                        // The confirmation line depends on Comm.isHub: it shows the hardware for a
                        // hub and the serial and firmware otherwise, both with the new rate.
                        if (Global.Comm.isHub)
                        {
                            Console.WriteLine("Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + ", " + Global.Device_Hw + ", Baudrate:" + Global.Device_Baudrate.ToString());
                        }
                        else
                        {
                            Console.WriteLine("Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + ", SN:" + Global.Device_SN + ", FWv:" + Global.Device_Fw + ", Baudrate:" + Global.Device_Baudrate.ToString());
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Prints the switch list, with the application domain's friendly name as the program name.
        /// CheckCommandLineParam also calls it after each validation error.
        /// </summary>
        static void PrintCommandLineUsage()
        {
            Console.WriteLine("");
            Console.WriteLine("Usage:");
            Console.WriteLine("");
            Console.WriteLine("  " + AppDomain.CurrentDomain.FriendlyName + " parameters");
            Console.WriteLine("");
            Console.WriteLine("  Parameters list:");
            Console.WriteLine("    -help > Shows this help");
            Console.WriteLine("    -port com_port_number > Comm port number of the target device");
            Console.WriteLine("    -sn device_serial > port will be opened based on the device serial number");
            Console.WriteLine("    -baudrate baudarate_value > communication baud-rate used by the device");
            Console.WriteLine("                                auto baud-rate used if parameter is omited");
            Console.WriteLine("    -script \"path_to_the_script\" > path to the script to be executed");
            Console.WriteLine("                                 wildcards accepted: [DESKTOP], [MYDOCUMENTS]");
            Console.WriteLine("    -echo tx|rx|all > decide what data will be print to console");
            Console.WriteLine("                      use");
            Console.WriteLine("");
            Console.WriteLine("    * Either -port or -sn must be set. If -sn is set, -port will be ignored");
        }

        /// <summary>
        /// Checks one switch value and returns true when it is acceptable. The type name is
        /// compared case-insensitively. "string" checks the trimmed length and "int" the parsed
        /// number against minsize and maxsize, both inclusive, and any other type name passes
        /// unchecked. On failure it prints an error plus the usage text, so callers only need to
        /// return.
        /// </summary>
        static bool CheckCommandLineParam(string DataType, string parameter, string value, int minsize = 0, int maxsize = 9999)
        {
            // type can be "string or "int"

            DataType = DataType.ToUpper();

            // remove leading and trailing spaces. By default nothing has been parsed and all is empty or spaces
            value = value.Trim();

            if (DataType == "STRING")
            {
                // A missing value arrives as an empty string and fails any minimum above zero. For
                // example, -sn with "ABC" has length 3 and fails the 4..4 range.
                if ((value.Length < minsize) || (value.Length > maxsize))
                {
                    Console.WriteLine("");
                    Console.WriteLine("ERROR: Wrong or missing value for parameter " + parameter);
                    PrintCommandLineUsage();
                    return false;
                }
            }
            else if (DataType == "INT")
            {
                int val = 0;
                if (!int.TryParse(value, out val))
                {
                    Console.WriteLine("");
                    Console.WriteLine("ERROR: numneric value expected for parameter " + parameter);
                    PrintCommandLineUsage();
                    return false;
                }

                // The range is checked only after parsing: 4800 parses but is below 9600, so it
                // fails.
                if ((val < minsize) || (val > maxsize))
                {
                    Console.WriteLine("");
                    Console.WriteLine("ERROR: Wrong or missing value for parameter " + parameter);
                    PrintCommandLineUsage();
                    return false;
                }
            }

            return true;
        }
    }
}
