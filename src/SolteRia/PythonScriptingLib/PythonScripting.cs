using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using SolteRia;
using CIEchartLib;
using CIE1976chartLib;

namespace SolteRia.PythonScriptingLib
{

    /// <summary>
    /// Class that implements the Python scripting engine of the application
    /// </summary>

    [Obfuscation(Feature = "apply to member * when public and method: renaming", Exclude = true)]
    public class PythonScripting : IDisposable
    {
        /// <summary>
        /// Both callbacks may be null; Print, PrintTime and Cls then do nothing.
        /// </summary>
        Action<string, Color> PrintToOutputCallback;  // Callback function to print text in the TextBox
        Action ClearOutputCallback;                   // Callback function to clear the text in the TextBox

        public bool fQuitProgram = false;         // True when the script execution must be canceled by the user
        bool Commandline = false;                 // true if the script is executed in Commaline mode
        public bool SyntaxError = false;          // True when a syntax error is detected in the script or a response is not understood
        public bool TimeoutError = false;         // True when the timeout of the query elapsed and the response was not received
        public string Error_Description = "";     // Text with error description

        /// <summary>
        /// Snapshot taken at construction and restored by Dispose.
        /// </summary>
        private Boolean PrevStatus_Logging_Enabled;     // Previous value of the flag indicating that the Logging is enabled or disabled
        private Boolean PrevStatus_Logging_Rx;          // Previous value of the flag indicating that the Logging of the answers is enabled or disabled
        private Boolean PrevStatus_Logging_Tx;          // Previous value of the flag indicating that the Logging of the commands is enabled or disabled
        private String PrevStatus_Logging_File;         // Previous value of the file name in which the loggings will be stored

        private Form frmCIE1931 = null;
        private Form frmCIE1976 = null;

        /// <summary>
        /// Holds only ports opened through SerialOpen. Numeric names are stored in "COMn" form.
        /// </summary>
        List<Global.sOpenedPort> OpenedPorts = new List<Global.sOpenedPort>(); // ports opened with the serial port commands

        /// <summary>
        /// Response timeout in milliseconds, used by Run(command) and changed by
        /// SetResponseTimeout.
        /// </summary>
        int GlobalTimeout = 3000;
        /// <summary>
        /// Terminator that ends a normal reply. WaitForTrigger also waits for "OK" followed by it.
        /// </summary>
        string StringToWait = "\r\n";
        bool disposed = false;

        /// <summary>
        /// Set at construction, so elapsed readings taken before the first GrabTime count from when
        /// this object was built.
        /// </summary>
        DateTime cTime = DateTime.Now;
        IWin32Window Owner;

        private Boolean EchoCommands = true;        // True when the commands sent to the instrument must be displayed in the Output window.
        private Boolean EchoResponses = true;       // True when the responses received from the instrument must be displayed in the Output window.


        //***********************************
        // Constructor of the Scripting Class
        //***********************************
        public PythonScripting(IWin32Window Owner, Action<string, Color> PrintToOutputCallback, Action ClearOutputCallback, Boolean Commandline, Boolean EchoCommands, Boolean EchoResponses)
        {
            this.Owner = Owner;
            this.PrintToOutputCallback = PrintToOutputCallback;
            this.ClearOutputCallback = ClearOutputCallback;
            this.Commandline = Commandline;
            this.EchoCommands = EchoCommands;
            this.EchoResponses = EchoResponses;

            // Save preivous logging status
            PrevStatus_Logging_Enabled = Global.Logging_Enabled;
            PrevStatus_Logging_Rx = Global.Logging_Rx;
            PrevStatus_Logging_Tx = Global.Logging_Tx;
            PrevStatus_Logging_File = Global.Logging_File;
        }

        //*********************
        // Dispose all resources
        //*********************
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //****************************
        // Dispose all unmanaged memory when terminating the script
        //****************************
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (disposed)
                return;

            // Only the explicit Dispose path touches ports, global logging settings and forms. The
            // finalizer passes false and only marks the object disposed.
            if (disposing)
            {
                // close any port opened in the script
                if (OpenedPorts.Count > 0)
                {
                    for (int i = 0; i < OpenedPorts.Count; i++)
                    {
                        OpenedPorts[i].Comm.ClosePort();
                    }
                    // Ports are closed first and the list is emptied afterwards, so no entry is
                    // left pointing at a closed port.
                    OpenedPorts.RemoveRange(0, OpenedPorts.Count);
                }

                // Restore the logging parameters
                Global.Logging_Enabled = PrevStatus_Logging_Enabled;
                Global.Logging_Tx = PrevStatus_Logging_Tx;
                Global.Logging_Rx = PrevStatus_Logging_Rx;
                Global.Logging_File = PrevStatus_Logging_File;

                // Exceptions from disposing the diagram windows are swallowed, so disposed is
                // still set.
                try
                {
                    // Dispose resources taken by the CIE 1931 diagram window
                    if (frmCIE1931 != null)
                    {
                        frmCIE1931.Dispose();
                    }

                    // Dispose resources taken by the CIE 1976 diagram window
                    if (frmCIE1976 != null)
                    {
                        frmCIE1976.Dispose();
                    }
                }
                catch { }
            }
            disposed = true;
        }

        //*******************************************************
        // Finalizer - executed when process termination detected
        //*******************************************************
        ~PythonScripting()
        {
            Dispose(false);
        }

        //************************************************
        // Instruct the Application to abort script execution
        //************************************************
        public void Quit()
        {
            // The flag is set before the throw, since nothing after the throw runs; Quit never
            // returns to the script.
            fQuitProgram = true;
            throw new IronPython.Runtime.Exceptions.SystemExitException();  // ends the script here, as sys.exit() does
        }


        //***********************************
        // Show a message box blocking execution
        //***********************************
        public void Message(string message)
        {
            // Blocks the script until the box is dismissed; it is shown over Owner.
            MessageBox.Show(Owner, message, "Message");
        }


        //***********************************
        // Show a message box blocking execution
        // and returns true if OK is pressed
        //***********************************
        public Boolean AbortBox(string message)
        {
            // OK returns true; Cancel, or closing the box, returns false.
            return (MessageBox.Show(Owner, message, "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK);
        }

        //***********************************
        // Change global response timeout
        //***********************************
        public void SetResponseTimeout(int Timeout)
        {
            GlobalTimeout = Timeout;
        }

        //***********************************
        // Change string to wait
        //***********************************
        public Boolean SetStringToWait(string value)
        {
            // An empty terminator is rejected, and StringToWait keeps its previous value.
            if (value.Length == 0)
            {
                Error_Description = "Syntax error in command 'SetStringToWait()'. Value can't be empty.";
                return false;
            }

            // The tokens never overlap, so the replacement order does not matter. "[CRLFEOT]"
            // contains none of "[CRLF]", "[CR]", "[LF]" or "[EOT]" whole. For example, "OK[CRLF]"
            // becomes "OK\r\n".
            value = value.Replace("[CRLF]", "\r\n");
            value = value.Replace("[CR]", "\r");
            value = value.Replace("[LF]", "\n");
            value = value.Replace("[EOT]", "\u0004");
            value = value.Replace("[CRLFEOT]", "\r\n\u0004");

            StringToWait = value;

            return true;
        }

        //**************************
        // Function to enable logging of commands and responses
        //**************************
        public Boolean LogOn(string DestinationFilePath, Boolean LogTx, Boolean LogRx)
        {
            // The Tx and Rx flags change even when the call fails below.
            Global.Logging_Tx = LogTx;
            Global.Logging_Rx = LogRx;

            // An empty path is accepted only when a log file was set earlier; that file is then
            // reused.
            if (DestinationFilePath.Length == 0 && Global.Logging_File.Length == 0)
            {
                Error_Description = "Syntax error in command 'LogOn()'." + Environment.NewLine +
                                    "The destination path for the Logging file was not specified.";
                return false;
            }

            if (DestinationFilePath.Length > 0)
            {
                // Figure out documents path directory
                DestinationFilePath = DestinationFilePath.Replace("[MYDOCUMENTS]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                DestinationFilePath = DestinationFilePath.Replace("[DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

                // Use Unix path separators when not running on Windows
                if (!Global.isWindows)
                {
                    // Backslashes become slashes and doubled slashes collapse, so "logs\run.log"
                    // becomes "logs/run.log".
                    DestinationFilePath = DestinationFilePath.Replace("\\", "/").Replace("//", "/");
                }
                // Relative paths resolve against the process's current directory.
                DestinationFilePath = Path.GetFullPath(DestinationFilePath);

                // Check directory exists
                string Directory = Path.GetDirectoryName(DestinationFilePath);
                // The directory must already exist; it is never created here.
                if (!System.IO.Directory.Exists(Directory))
                {
                    Error_Description = "Unable to start Logging." + Environment.NewLine +
                                        "Bad file path '" + Directory + "'";
                    return false;
                }

                // check filename
                string FileName = Path.GetFileName(DestinationFilePath);
                // A path ending in a separator has an empty file name and is rejected.
                if (FileName.Trim().Length == 0)
                {
                    Error_Description = "Unable to start Logging." + Environment.NewLine +
                                        "Bad file name '" + FileName + "'";
                    return false;
                }

                Global.Logging_File = Path.Combine(Directory, FileName);

                // Remove any dot "." or dobule dot ".." in the path
                Global.Logging_File = Path.GetFullPath(Global.Logging_File);
            }

            // Enable Logging flag
            Global.Logging_Enabled = true;

            return true;
        }


        //**************************
        // Function to disable logging of commands and responses
        //**************************
        public void LogOff()
        {
            Global.Logging_Enabled = false;
        }


        //**************************
        // Function to log a message
        //**************************
        public Boolean Log(string message)
        {
            // The call fails unless logging is enabled and a file is set; nothing is written in
            // either case.
            if (Global.Logging_Enabled)
            {
                if (Global.Logging_File.Length > 0)
                {
                    if (!Global.LogDataToFile(message))
                    {
                        Error_Description = "Error in command 'Log()'" + Environment.NewLine +
                                            "The Logging file is being used by another program or you don't have enough permisions to work with it.";
                        return false;
                    }
                }
                else
                {
                    Error_Description = "Error in command 'Log()'" + Environment.NewLine +
                                        "The Logging file has not been set yet.";
                    return false;
                }
            }
            else
            {
                Error_Description = "Error in command 'Log()'" + Environment.NewLine +
                                    "The Logging is not enabled.";
                return false;
            }
            return true;
        }


        // Function to log a number
        public Boolean Log(int value)
        {
            return Log(value.ToString());
        }
        public Boolean Log(float value)
        {
            // Numbers are formatted with the current culture, so 1.5 may be logged as "1,5".
            return Log(value.ToString());
        }
        public Boolean Log(double value)
        {
            return Log(value.ToString());
        }
        public Boolean Log(decimal value)
        {
            return Log(value.ToString());
        }


        //*****************************
        // Function to delete the Log file
        //*****************************
        public Boolean EmptyLog()
        {
            // Only the enabled flag is checked before the file is opened.
            if (Global.Logging_Enabled)
            {
                try
                {
                    // open the file in writing mode (this will clear the file of data)
                    StreamWriter SW;
                    // Opening with append false truncates the file to zero length and creates it
                    // if missing.
                    SW = new StreamWriter(Global.Logging_File, false);
                    SW.Close();
                    return true;
                }
                catch
                {
                    Error_Description = "Error in command 'EmptyLog()'" + Environment.NewLine +
                                        "The Logging file is being used by another program or you don't have enough permisions to work with it.";
                    return false;
                }
            }
            else
            {
                Error_Description = "Error in command 'EmptyLog()'" + Environment.NewLine +
                                    "The Logging file has not been initialized yet.";
                return false;
            }
        }

        //**************************
        // Get current date/time
        //**************************
        public void PrintTime()
        {
            DateTime CurrentTime = DateTime.Now;

            // The time is printed in the culture's general date and long time format.
            if (PrintToOutputCallback != null)
                PrintToOutputCallback(String.Format("{0:G}", CurrentTime), Color.Gray);
        }

        //**************************
        // Start the timer marker (grab time)
        //**************************
        public void GrabTime()
        {
            cTime = DateTime.Now;        // get current date/time
        }
        
        //**************************
        // Gets the number of elapsed time since the last mark
        //**************************
        public string GetElapsed()
        {
            TimeSpan ts = DateTime.Now - cTime;
            return Global.GetNormalizedTime(ts.TotalSeconds);
        }


        //**************************
        // Gets the number of seconds elapsed since the last mark (Grab time)
        //**************************
        public float GetElapsedSeconds()
        {
            TimeSpan ts = DateTime.Now - cTime;
            // Adds up the parts of the span: 1 h 2 min 3.5 s gives 3600 + 120 + 3 + 0.5 = 3723.5.
            return ts.Hours * 60f * 60f + ts.Minutes * 60f + ts.Seconds + ts.Milliseconds / 1000f;
        }


        //**************************
        // Clear the output
        //**************************
        public void Cls()
        {
            if (ClearOutputCallback != null)
                ClearOutputCallback();
        }


        //**************************
        // Show a message in the output window
        //**************************
        public void Print(string message, string Color)
        {
            // Colour names are trimmed and matched case-insensitively. Unknown names fall back to
            // green, and "GREEN" itself reaches green through that fallback.
            Color = Color.Trim().ToUpper();

            if (PrintToOutputCallback != null)
            {
                System.Drawing.Color color;
                if (Color == "BLUE")
                    color = System.Drawing.Color.Blue;
                else if (Color == "RED")
                    color = System.Drawing.Color.Red;
                else if (Color == "YELLOW")
                    color = System.Drawing.Color.Yellow;

                else if (Color == "ORANGE")
                    color = System.Drawing.Color.Orange;
                else if (Color == "PURPLE")
                    color = System.Drawing.Color.Purple;
                else if (Color == "PINK")
                    color = System.Drawing.Color.Pink;
                else if (Color == "GRAY")
                    color = System.Drawing.Color.Gray;
                else if (Color == "BLACK")
                    color = System.Drawing.Color.Black;
                else
                    color = System.Drawing.Color.Green;

                PrintToOutputCallback(message, color);
            }
        }
        public void Print(string message)
        {
            Print(message, "GREEN");
        }
        public void Print(int number)
        {
            Print(number.ToString());
        }
        public void Print(int number, string Color)
        {
            Print(number.ToString(), Color);
        }
        public void Print(float number)
        {
            Print(number.ToString());
        }
        public void Print(float number, string Color)
        {
            Print(number.ToString(), Color);
        }
        public void Print(double number)
        {
            Print(number.ToString());
        }
        public void Print(double number, string Color)
        {
            Print(number.ToString(), Color);
        }
        public void Print(decimal number)
        {
            Print(number.ToString());
        }
        public void Print(decimal number, string Color)
        {
            Print(number.ToString(), Color);
        }


        //**************************
        // Stop execution some seconds
        //**************************
        public void Delay(int value)
        {
            // The value is in seconds: Delay(2) sleeps 2000 ms.
            System.Threading.Thread.Sleep(value * 1000);
        }


        //**************************
        // Stop execution some miliseconds
        //**************************
        public void Delayms(int value)
        {
            System.Threading.Thread.Sleep(value);
        }

        //******************************
        // Serial I/O functions
        //******************************

        // Open port
        public Boolean SerialOpen(String PortName, int Baudrate, int Parity, int DataBits, int Handshake, int StopBits)
        {
            int n;
            int PortNum;
            Global.sOpenedPort Port = new Global.sOpenedPort();
            Port.Comm = new clsComm();

            // A purely numeric name is taken as a COM number, so "3" becomes "COM3", limited here
            // to 1..255. Any other name is used exactly as given.
            if (Int32.TryParse(PortName, out PortNum))
            {
                int value = Convert.ToInt32(PortName);
                if (value < 1 || value > 255)
                {
                    Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                        "Parameter 1 value out of range";
                    return false;
                }
                Port.PortName = "COM" + value.ToString();
            }
            else
                Port.PortName = PortName;

            // If the port was opened before, return true
            Boolean PortWasAlreadyOpened = false;
            if (OpenedPorts.Count > 0)
            {
                for (n = 0; n < OpenedPorts.Count; n++)
                {
                    if (OpenedPorts[n].PortName == Port.PortName)
                    {
                        PortWasAlreadyOpened = true;
                        break;
                    }
                }
            }

            // Each port name can be open only once per script, and OpenedPorts is the only record
            // of it.
            if (PortWasAlreadyOpened)  // Port has been opened, so return error
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Port already opened";
                return false;
            }

            // Baudrate limits: from 200 to 1Mbps
            Port.Baudrate = Baudrate;
            if (Port.Baudrate < 200 || Port.Baudrate > 1000000)
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Parameter 2 value out of range";
                return false;
            }

            // Other Port parameters
            if (Parity < 0 || Parity > 2)
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Parameter 3 value out of range";
                return false;
            }
            // Script parity values: 0 none, 1 odd, 2 even.
            if (Parity == 0) Port.Parity = System.IO.Ports.Parity.None;
            else if (Parity == 1) Port.Parity = System.IO.Ports.Parity.Odd;
            else if (Parity == 2) Port.Parity = System.IO.Ports.Parity.Even;
            else Port.Parity = System.IO.Ports.Parity.None;

            Port.Databits = DataBits;
            if (Port.Databits < 5 || Port.Databits > 8)
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Parameter 4 value out of range";
                return false;
            }

            if (Handshake < 0 || Handshake > 2)
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Parameter 5 value out of range";
                return false;
            }
            // Script handshake values: 0 none, 1 RTS/CTS, 2 XON/XOFF.
            if (Handshake == 0) Port.Handshake = System.IO.Ports.Handshake.None;
            else if (Handshake == 1) Port.Handshake = System.IO.Ports.Handshake.RequestToSend;
            else if (Handshake == 2) Port.Handshake = System.IO.Ports.Handshake.XOnXOff;
            else Port.Handshake = System.IO.Ports.Handshake.None;

            // Script stop-bit values: 1 one, 2 one and a half, 3 two.
            if (StopBits < 1 || StopBits > 3)
            {
                Error_Description = "Syntax error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Parameter 6 value out of range";
                return false;
            }
            if (StopBits == 0) Port.StopBits = System.IO.Ports.StopBits.None;
            else if (StopBits == 1) Port.StopBits = System.IO.Ports.StopBits.One;
            else if (StopBits == 2) Port.StopBits = System.IO.Ports.StopBits.OnePointFive;
            else if (StopBits == 3) Port.StopBits = System.IO.Ports.StopBits.Two;
            else Port.StopBits = System.IO.Ports.StopBits.One;

            // A port enters OpenedPorts only after it opened, so Dispose closes only real ports.
            // The entry is added after the call, so any baud rate written back through ref is
            // kept.
            if (Port.Comm.OpenPort(Port.PortName, ref Port.Baudrate, Port.Parity, Port.Databits, Port.Handshake, Port.StopBits, false))
            { // port opened sucessfuly
                // add the port to the opened list
                OpenedPorts.Add(Port);
            }
            else
            { // unable to open port
                Error_Description = "Error in command 'SerialOpen()'" + Environment.NewLine +
                                    "Unable to open port!";
                return false;
            }

            return true;
        }



        // Send data
        public Boolean SerialSend(String PortName, String DataToSend)
        {
            int n = 0, PortNum;
            Boolean PortWasOpen;

            // The numeric name maps to "COMn" as in SerialOpen, so "3" and "COM3" find the same
            // entry.
            if (Int32.TryParse(PortName, out PortNum))
            {
                int value = Convert.ToInt32(PortName);
                PortName = "COM" + value.ToString();
            }

            // Search if the port was opened before
            PortWasOpen = false;
            // The loop leaves n at the matching entry, which is used below to send.
            if (OpenedPorts.Count > 0)
            {
                n = 0;
                for (; n < OpenedPorts.Count; n++)
                {
                    if (OpenedPorts[n].PortName == PortName)
                    {
                        PortWasOpen = true;
                        break;
                    }
                }
            }
            if (!PortWasOpen)
            {
                Error_Description = "Syntax error in command 'SerialSend()'" + Environment.NewLine +
                                    "Port " + PortName + " has not been opened yet";
                return false;
            }

            // Process and send the data
            DataToSend = DataToSend.Trim().Replace("[CRLF]", "\r\n");
            DataToSend = DataToSend.Replace("[CR]", "\r");
            DataToSend = DataToSend.Replace("[LF]", "\n");
            DataToSend = DataToSend.Replace("[EOT]", "\u0004");
            DataToSend = DataToSend.Replace("[CRLFEOT]", "\r\n\u0004");
            OpenedPorts[n].Comm.SendCommand(DataToSend, false);

            return true;
        }


        // Wait for response
        public string SerialWaitForResponse(String PortName, string ExpectedResponse, int Timeout)
        {
            TimeoutError = false;
            int n = 0, PortNum;
            string ExpResp, PortResp;
            Boolean PortWasOpen;
            Boolean ComparisonReturningTrue = true;

            if (Int32.TryParse(PortName, out PortNum))
            {
                int value = Convert.ToInt32(PortName);
                PortName = "COM" + value.ToString();
            }

            // Search if the port was opened before
            PortWasOpen = false;
            if (OpenedPorts.Count > 0)
            {
                n = 0;
                for (; n < OpenedPorts.Count; n++)
                {
                    if (OpenedPorts[n].PortName == PortName)
                    {
                        PortWasOpen = true;
                        break;
                    }
                }
            }
            if (!PortWasOpen)
            {
                Error_Description = "Syntax error in command 'SerialWaitForResponse()'" + Environment.NewLine +
                                    "Port " + PortName + " has not been opened";
                return "";
            }

            // Get the expected response string
            ExpResp = ExpectedResponse;
            ExpectedResponse = ExpectedResponse.Replace("[CRLF]", "\r\n");
            ExpectedResponse = ExpectedResponse.Replace("[CR]", "\r");
            ExpectedResponse = ExpectedResponse.Replace("[LF]", "\n");
            ExpectedResponse = ExpectedResponse.Replace("[EOT]", "\u0004");
            ExpectedResponse = ExpectedResponse.Replace("[CRLFEOT]", "\r\n\u0004");

            // Check if it is a comparison returnig true or exact comparison
            if (ExpectedResponse.StartsWith("*"))
            {
                ExpectedResponse = ExpectedResponse.Substring(1);
                ComparisonReturningTrue = false;
            }

            // Wait for the response from the port
            clsComm.sCommResponse resp = OpenedPorts[n].Comm.ReceiveDataPlain(Timeout, ExpectedResponse, true);
            PortResp = resp.Response;
            if ((ComparisonReturningTrue && PortResp != ExpectedResponse) ||
                (!ComparisonReturningTrue && !PortResp.Contains(ExpectedResponse)))
            {
                // A mismatch counts as a timeout only when the wait ran past Timeout.
                // Error_Description is then empty, and callers tell the two cases apart by
                // TimeoutError. Both cases return "".
                if (resp.Elapsed > Timeout)
                {
                    Error_Description = "";
                    TimeoutError = true;
                    return "";
                }
                else
                {
                    Error_Description = "Text received from serial port <" + PortResp +
                                        "> does not match expected response <" + ExpResp + "> in command SerialWaitForResponse()'";
                    return "";
                }
            }

            return PortResp;
        }


        // Wait for response with specific length
        public string SerialWaitForResponseLength(String PortName, int ExpectedResponseLength, int Timeout)
        {
            TimeoutError = false;
            int n = 0, PortNum;
            string PortResp;
            Boolean PortWasOpen;

            if (Int32.TryParse(PortName, out PortNum))
            {
                int value = Convert.ToInt32(PortName);
                PortName = "COM" + value.ToString();
            }

            // Search if the port was opened before
            PortWasOpen = false;
            if (OpenedPorts.Count > 0)
            {
                n = 0;
                for (; n < OpenedPorts.Count; n++)
                {
                    if (OpenedPorts[n].PortName == PortName)
                    {
                        PortWasOpen = true;
                        break;
                    }
                }
            }
            if (!PortWasOpen)
            {
                Error_Description = "Syntax error in command 'SerialWaitForResponseLength()'" + Environment.NewLine +
                                    "Port " + PortName + " has not been opened";
                return "";
            }

            // Get the response
            clsComm.sCommResponse resp = OpenedPorts[n].Comm.ReceiveData(Timeout, ExpectedResponseLength, "", true, true);
            PortResp = resp.Response;
            // The reply must have exactly the requested length. A short reply after the timeout is
            // a timeout; any other mismatch is reported together with the text received.
            if (PortResp.Length != ExpectedResponseLength)
            {
                if (resp.Elapsed > Timeout)
                {
                    Error_Description = "";
                    TimeoutError = true;
                    return "";
                }
                else
                {
                    Error_Description = "Text received from serial port <" + PortResp +
                                        "> does not match expected response length <" + ExpectedResponseLength.ToString() + "> in command SerialWaitForResponseLength()'";
                    return "";
                }
            }

            return PortResp;
        }



        // Close port
        public void SerialClose(String PortName)
        {
            int n = 0;
            int PortNum;
            Boolean PortWasOpen;

            if (Int32.TryParse(PortName, out PortNum))
            {
                int value = Convert.ToInt32(PortName);
                PortName = "COM" + value.ToString();
            }

            // Search if the port was opened before
            PortWasOpen = false;
            if (OpenedPorts.Count > 0)
            {
                n = 0;
                for (; n < OpenedPorts.Count; n++)
                {
                    if (OpenedPorts[n].PortName == PortName)
                    {
                        PortWasOpen = true;
                        break;
                    }
                }
            }
            // Closing a port that is not open is silently ignored.
            if (!PortWasOpen)
                return; // Port has not been opened, so return

            // Port found, process and close  port
            OpenedPorts[n].Comm.ClosePort();

            // remove the port item from the opened ports list
            OpenedPorts.RemoveAt(n);
        }

        // Execute External program or shell command
        public Boolean ShellExec(string ProgramPath, string Arguments, Boolean WaitToComplete)
        {
            // The path gets the same placeholder and separator handling as LogOn.
            if (ProgramPath.Length == 0)
            {
                Error_Description = "Syntax error in command 'ShelExec()'. Path not set.";
                return false;
            }

            // Figure out documents path directory
            ProgramPath = ProgramPath.Replace("[MYDOCUMENTS]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            ProgramPath = ProgramPath.Replace("[DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

            // Use Unix path separators when not running on Windows
            if (!Global.isWindows)
            {
                ProgramPath = ProgramPath.Replace("\\", "/").Replace("//", "/");
            }
            ProgramPath = Path.GetFullPath(ProgramPath);

            // Check directory exists
            string Directory = Path.GetDirectoryName(ProgramPath);
            // Both the directory and the file must exist, so a bare program name is rejected even
            // if the shell could find it.
            if (!System.IO.Directory.Exists(Directory))
            {
                Error_Description = "Unable to execute external program." + Environment.NewLine +
                                    "Bad file path '" + Directory + "' on command 'ShelExec()'";
                return false;
            }

            // check file exists
            if (!File.Exists(ProgramPath))
            {
                Error_Description = "Unable to execute external program." + Environment.NewLine +
                                    "Wrong file name '" + ProgramPath + "' on command 'ShelExec()'";
                return false;
            }

            try
            {
                // Execute external process
                using (Process External = Process.Start(ProgramPath, Arguments))
                    if (WaitToComplete)
                        External.WaitForExit();

                return true;
            }
            catch
            {
                Error_Description = "Error detected while running file '" + ProgramPath + "' on command 'ShelExec()'";
                return false;
            }
        }

        // Wait for "OK" from the instruments
        public string WaitForTrigger(int Timeout, Boolean WaitForResponse)
        {
            clsComm.sCommResponse resp;
            // Returns "" on timeout or syntax error without setting TimeoutError or SyntaxError.
            // Without WaitForResponse it waits for "OK" followed by StringToWait.
            if (WaitForResponse)
                resp = Global.Comm.ReceiveDataSpecialCommand(Timeout, Global.Device_nFib);
            else
                resp = Global.Comm.ReceiveData(Timeout, 0, "OK" + StringToWait, true, false);

            if (resp.Elapsed >= Timeout)
                return "";

            if (resp.SyntaxError)
                return "";

            return resp.Response;
        }


        // Run command
        public string Run(String command)
        {
            return RunT(null, command, GlobalTimeout);
        }
        public string Run(String command, int Timeout)
        {
            return RunT(null, command, Timeout);
        }
        public string RunT(IWin32Window Owner, String command, int Timeout)
        {
            Boolean fAutomaticSetBaud = false;
            clsComm.sCommResponse Resp;

            // Reset the flags
            TimeoutError = false;
            SyntaxError = false;

            // These bus and EOT commands only update local state here. Afterwards they are still
            // sent to the device like any other command.
            if (command == "BUSFREE" || command.Contains("BUSGET"))
            {
                if (command == "BUSFREE")
                {
                    Global.DaisyChainEnabled = false;
                    Global.DaisyChainSN = "";
                }
                else
                {
                    Global.DaisyChainEnabled = true;
                    // "BUSGET" has six characters; the rest, trimmed, becomes the daisy-chain
                    // serial number. For example, "BUSGET 12345" gives "12345".
                    Global.DaisyChainSN = command.Substring(6).Trim();
                }
            }

            else if (command.ToUpper() == "DISABLEEOT")
            {
                // Removing EOT from the marker re-enables the special-command table below, which
                // is skipped only while the marker holds EOT.
                Global.DevEORF = Global.DevEORF.Replace("\u0004", "");
                Global.sDevice Dev = Global.AvailableDevices[Global.Device_PortID];
                // The global marker and the active device's record are kept in step.
                Dev.EORF = Global.DevEORF;
                Global.AvailableDevices[Global.Device_PortID] = Dev;
            }

            else if (command.ToUpper() == "ENABLEEOT")
            {
                // EOT is appended only when absent, so repeated ENABLEEOT calls never stack EOT
                // characters.
                if (!Global.DevEORF.Contains("\u0004"))
                {
                    Global.DevEORF += "\u0004";
                    Global.sDevice Dev = Global.AvailableDevices[Global.Device_PortID];
                    Dev.EORF = Global.DevEORF;
                    Global.AvailableDevices[Global.Device_PortID] = Dev;
                }
            }

            else if (command.ToUpper().Contains("SETBAUD"))
            {
                String[] allowedBaudrates = new String[] { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

                // check baudrate is a valid value
                bool isValidBaudrate = false;
                for (int n = 0; n < allowedBaudrates.Count(); n++)
                {
                    // The match ignores case and surrounding spaces.
                    if (command.ToUpper().Trim() == "SETBAUD" + allowedBaudrates[n])
                    {
                        isValidBaudrate = true;
                        break;
                    }
                }
                // Get new baudrate
                int Result;
                // Only an exact match against the list, such as "SETBAUD57600", switches the PC
                // port after the reply. Any other SETBAUD text is still sent, but the local port
                // keeps its speed.
                if (isValidBaudrate && command.Length > 7 && Int32.TryParse(command.Substring(7), out Result))
                {
                    fAutomaticSetBaud = true;
                }
            }

            // Check if the command requires special timeout or response string to be waited
            int Idx = Global.FindSpecialCommand(command);

            // Check if EOT will be disabled globally
            if (Global.DevEORF.Contains("\u0004"))        // Check if EORF has EOT. If so, no special timeout or response will be used
                Idx = -1;

            int CommandGlobalTimeout = Timeout; // default command timeout 

            if (Idx == -1)
            {
                Global.Comm.SendCommand(command, true);    // Send command
                string cmdUpperCase = command.ToUpper();
                bool isGetAllCommand = false;
                // A "get all" command contains GET and ends in ALL. Contains("GET") is tested
                // first, so the string has at least three characters when Substring(Length - 3)
                // runs.
                if (cmdUpperCase.Contains("GET") && cmdUpperCase.Contains("ALL") && cmdUpperCase.Substring(cmdUpperCase.Length - 3) == "ALL")
                    isGetAllCommand = true;
                if (isGetAllCommand)
                    Resp = Global.Comm.ReceiveDataSpecialCommand(CommandGlobalTimeout, Global.Device_nFib);                 // Wait for response
                else if (cmdUpperCase.Contains("GETSTATUS") )
                    Resp = Global.Comm.ReceiveData(CommandGlobalTimeout, 0, StringToWait, false, true);      // Wait for response
                else
                    Resp = Global.Comm.ReceiveData(CommandGlobalTimeout, 0, StringToWait, true, true);       // Wait for response
            }
            else
            {
                // The table's own command text is sent, not the text the script passed.
                Global.Comm.SendCommand(Global.SpecialCommands[Idx].Command, true);    // Send command

                // Adjust the timeout to the communication speed when working through a hub
                if (Global.Comm.isHub)
                    CommandGlobalTimeout = Global.SpecialCommands[Idx].TimeOut * 57600 / Global.Device_Baudrate;
                else
                    CommandGlobalTimeout = Global.SpecialCommands[Idx].TimeOut;
                // A 30 ms floor stops a fast link from scaling the timeout to almost nothing. For
                // example, 20 ms at 115200 baud gives 10 ms, which is raised to 30.
                if (CommandGlobalTimeout < 30)
                    CommandGlobalTimeout = 30;

                Resp = Global.Comm.ReceiveData(CommandGlobalTimeout, Global.SpecialCommands[Idx].NumCharsToWait,
                                       Global.SpecialCommands[Idx].CharsToWait,
                                       Global.SpecialCommands[Idx].FilterCRLF, true);                          // Wait for response

            }

            // Check if Response is correct or timeout error detected
            if (Resp.Elapsed > CommandGlobalTimeout)
            {
                TimeoutError = true;
                Error_Description = "Timeout";
                if (Resp.Response.Length == 0)
                    return "";
            }
            else if (Resp.SyntaxError)
            {
                SyntaxError = true;
                Error_Description = "Syntax Error";
                return "";
            }

            // Logging
            if (Global.Logging_Enabled)
            {
                if (Global.Logging_File.Length > 0)
                {
                    if (Global.Logging_Tx && !Global.LogDataToFile(command))
                    {
                        Error_Description = "Error in command 'Run(" + command + ")'" + Environment.NewLine +
                                            "The Logging file is being used by another program or you don't have enough permisions to work with it.";
                        return "";
                    }

                    if (Global.Logging_Rx && !Global.LogDataToFile(Resp.Response))
                    {
                        Error_Description = "Error in command 'Run(" + command + ")'" + Environment.NewLine +
                                            "The Logging file is being used by another program or you don't have enough permisions to work with it.";
                        return "";
                    }
                }
                else
                {
                    Error_Description = "Error in command 'Run(" + command + ")'" + Environment.NewLine +
                                        "The Logging file has not been set yet.";
                    return "";
                }
            }

            // This is reached only after a non-empty reply with no syntax error and successful
            // logging. So the PC changes speed only after the instrument answered the command.
            if (fAutomaticSetBaud)
            {
                // "SETBAUD" has seven characters, so "SETBAUD115200" yields 115200. The check
                // above guarantees the suffix is one of the allowed rates.
                Global.Device_Baudrate = int.Parse(command.Substring(7));

                // The Global.Comm.ReceiveData() method above may release the communication port receive thread BEFORE
                // the instrument has processed the OK response and sent it to the PC.
                // Then, also the notification of OK flag may be executed BEFORE receiving the proper speed response. Then before recieveing the proper
                // speed response, the program would close the port with the wrong baud rate, causing the serial port comm error
                // To fix this, I add some delay here:
                for (int z = 0; z < 10; z++)
                {
                    Application.DoEvents();
                    Thread.Sleep(30);       // wait for OK command be sent back by the instrument and arrive to PC
                }

                // The receive timer is stopped while the port is closed and reopened. It is
                // restarted only after a successful reopen.
                if (!Global.isWindows)    // disable Unix usb receive timer
                {
                    Thread.Sleep(100);
                    Global.timerRx.Enabled = false;
                    Global.timerRx.Enabled = false;
                }


                // close port
                Global.Comm.ClosePort();

                // update port values
                Global.sDevice Dev = Global.AvailableDevices[Global.Device_PortID];
                // The reopen below and the reconnected message both read the speed from this
                // device record.
                Dev.BaudRate = Global.Device_Baudrate;
                Global.AvailableDevices[Global.Device_PortID] = Dev;

                // open port again
                Thread.Sleep(200); // wait for instrument before issuing first command
                // If the reopen fails, the device record already holds the new baud rate. In
                // command-line mode the error goes to the console instead of a dialog.
                if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, Global.Device_Baudrate))
                {
                    // show error message
                    if (!Commandline)
                        MessageBox.Show(Owner, "Failed to communicate with the connected device." + Environment.NewLine +
                                                   "Check power supply and Communication cables", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        Console.WriteLine("ERROR: Failed to communicate with the connected device." + Environment.NewLine +
                                                   "Check power supply and Communication cables");
                    return "";
                }

                if (!Global.isWindows) // enable Unix usb receive timer 
                    Global.timerRx.Enabled = true;

                // Print reconnected message
                if (Global.Settings_PrintConnectionStatus)
                {
                    PrintToOutputCallback("[" + "RECONNECTED TO " + Global.AvailableDevices[Global.Device_PortID].HwDescriptor.ToString() + " in " +
                                                   Global.AvailableDevices[Global.Device_PortID].PortName + " @ " +
                                                   Global.AvailableDevices[Global.Device_PortID].BaudRate.ToString() + " baud]", Color.Green);
                }
            }

            return Resp.Response;
        }


        //***************************
        // Show optional CIE diagram
        //***************************
        public void CIE1931_Show()
        {
            if (frmCIE1931 == null)
            {
                frmCIE1931 = new Form();
                frmCIE1931.Name = "frmCIE_Script";
                frmCIE1931.Text = "CIE 1931 xy diagram";
                frmCIE1931.Size = new Size(380, 380);
                frmCIE1931.Enabled = true;
                frmCIE1931.Visible = true;
                frmCIE1931.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                // Clearing the field when the user closes the window lets the next Show or Plot
                // build a new form instead of using a disposed one.
                frmCIE1931.FormClosed += (s, e) => frmCIE1931 = null;  // closed by the user: shown anew when needed
                frmCIE1931.StartPosition = FormStartPosition.CenterScreen;

                CIEchartCtrl OpenCIE = new CIEchartCtrl();
                OpenCIE.BackgroundImageLayout = ImageLayout.None;
                OpenCIE.Name = "CIE1931ctrl";
                OpenCIE.Dock = DockStyle.Fill;
                OpenCIE.MouseDown += new MouseEventHandler(this.CIE1931_ZoomOut); // click with the mouse to zoom out;
     
                frmCIE1931.Controls.Add(OpenCIE);
            }
            frmCIE1931.Show();
        }

        //***************************
        // Zoom out the the optional CIE diagram by clicking the mouse
        //***************************
        private void CIE1931_ZoomOut(object sender, MouseEventArgs e)
        {
            if (frmCIE1931 == null)
                return;

            // Only the right button zooms out.
            if (e.Button == MouseButtons.Right)
            {
                (frmCIE1931.Controls["CIE1931ctrl"] as CIEchartCtrl).ZoomOut();
            }
        }

        //***************************
        // Plot a point in the optional CIE diagram
        //***************************
        public void CIE1931_Plot(float x, float y)
        {
            // Plotting opens the window when needed, while Clear and PlanckianLocus do nothing
            // without one.
            if (frmCIE1931 == null)
                CIE1931_Show();

            (frmCIE1931.Controls["CIE1931ctrl"] as CIEchartCtrl).AddMarker(x, y, true);

            frmCIE1931.Show();
        }


        //***************************
        // Clear the optional CIE diagram
        //***************************
        public void CIE1931_Clear()
        {
            if (frmCIE1931 == null)
                return;

            CIEchartCtrl cie = (CIEchartCtrl)(frmCIE1931.Controls["CIE1931ctrl"] as CIEchartCtrl);
            cie.ClearMarkers();
            cie.Refresh();

            frmCIE1931.Show();
        }


        //***************************
        // Plot/Unplot the planckian locus into CIE 1931 xy diagram
        // True to plot the planckian locus
        // False to hide de planckian locus
        //***************************
        public void CIE1931_PlanckianLocus(bool status)
        {
            if (frmCIE1931 == null)
                return;

            CIEchartCtrl cie = (CIEchartCtrl)(frmCIE1931.Controls["CIE1931ctrl"] as CIEchartCtrl);
            // Toggling the locus also removes the plotted markers.
            cie.ClearMarkers();
            cie.ShowPlanckianLocus = status;
          
        }


        //***************************
        // Close the CIE diagram window
        //***************************
        public void CIE1931_Close()
        {
            if (frmCIE1931 != null)
            {
                frmCIE1931.Close();
                frmCIE1931 = null;
            }
        }

        //***************************
        // Show optional CIE 1976 diagram
        //***************************
        public void CIE1976_Show()
        {
            if (frmCIE1976 == null)
            {
                frmCIE1976 = new Form();
                frmCIE1976.Name = "frmCIE_Script";
                frmCIE1976.Text = "CIE 1976 u'v' diagram";
                frmCIE1976.Size = new Size(380, 380);
                frmCIE1976.Enabled = true;
                frmCIE1976.Visible = true;
                frmCIE1976.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                // Clearing the field when the user closes the window lets the next Show or Plot
                // build a new form.
                frmCIE1976.FormClosed += (s, e) => frmCIE1976 = null;  // closed by the user: shown anew when needed
                frmCIE1976.StartPosition = FormStartPosition.CenterScreen;

                CIE1976chartCtl OpenCIE = new CIE1976chartCtl();
                OpenCIE.BackgroundImageLayout = ImageLayout.None;
                OpenCIE.Name = "CIE1976ctrl";
                OpenCIE.Dock = DockStyle.Fill;
                OpenCIE.MouseDown += new MouseEventHandler(this.CIE1976_ZoomOut); // click with the mouse to zoom out;

                frmCIE1976.Controls.Add(OpenCIE);
            }
            frmCIE1976.Show();
        }

        //***************************
        // Zoom out the the optional CIE diagram by clicking the mouse
        //***************************
        private void CIE1976_ZoomOut(object sender, MouseEventArgs e)
        {
            if (frmCIE1976 == null)
                return;

            if (e.Button == MouseButtons.Right)
            {
                (frmCIE1976.Controls["CIE1976ctrl"] as CIE1976chartCtl).ZoomOut();
            }
        }

        //***************************
        // Plot a point in the optional CIE diagram
        //***************************
        public void CIE1976_Plot(float up, float vp)
        {
            // Plotting opens the window when needed, while Clear and PlanckianLocus do nothing
            // without one.
            if (frmCIE1976 == null)
                CIE1976_Show();

            (frmCIE1976.Controls["CIE1976ctrl"] as CIE1976chartCtl).AddMarker(up, vp, true);

            frmCIE1976.Show();
        }


        //***************************
        // Clear the optional CIE diagram
        //***************************
        public void CIE1976_Clear()
        {
            if (frmCIE1976 == null)
                return;

            CIE1976chartCtl cie = (CIE1976chartCtl)(frmCIE1976.Controls["CIE1976ctrl"] as CIE1976chartCtl);
            cie.ClearMarkers();
            cie.Refresh();

            frmCIE1976.Show();
        }

        //***************************
        // Plot/Unplot the planckian locus into CIE 1976 u'v' diagram
        // True to plot the planckian locus
        // False to hide de planckian locus
        //***************************
        public void CIE1976_PlanckianLocus(bool status)
        {
            if (frmCIE1976 == null)
                return;

            CIE1976chartCtl cie = (CIE1976chartCtl)(frmCIE1976.Controls["CIE1976ctrl"] as CIE1976chartCtl);
            // Toggling the locus also removes the plotted markers.
            cie.ClearMarkers();
            cie.ShowPlanckianLocus = status;

        }


        //***************************
        // Close the CIE 1976 u'v' diagram window
        //***************************
        public void CIE1976_Close()
        {
            if (frmCIE1976 != null)
            {
                frmCIE1976.Close();
                frmCIE1976 = null;
            }
        }

    }
}
