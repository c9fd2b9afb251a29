/*
 * Wraps one System.IO.Ports.SerialPort for a line-based device. It lists port names minus a filter
 * list, and opens a port at a given rate or by trying a list of rates, optionally keeping it only
 * when the device answers a bare line break or a probe command with recognizable text. It then
 * sends CRLF-terminated commands and collects replies in loops that call Application.DoEvents and
 * poll BytesToRead. OpenPort must succeed before SendCommand, the Receive methods or AutoReception
 * are used, because they all work on the ComPort field it creates. A successful open records the
 * rate in Baudrate, LastPortUsed and LastBaudrateUsed, which later probing on the same port
 * reuses.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Linq;

namespace SolteRia
{
    class clsComm : IDisposable
    {
        public delegate void F_DataReceivedHandler(object sender, SerialDataReceivedEventArgs e);

        /// <summary>
        /// Result of a receive call: Response is the text read, Elapsed is a millisecond count
        /// taken from the receive loop's timer, and SyntaxError is set when error text was
        /// detected.
        /// </summary>
        public struct sCommResponse
        {
            public int Elapsed;
            public bool SyntaxError;
            public string Response;
        }

        /// <summary>
        /// Name is the system port name that OpenPort expects; CName is the display form, such as
        /// "COM 3".
        /// </summary>
        public struct sPortInfo
        {
            public string Name;
            public string CName;
        }

        /// <summary>
        /// Becomes true on the first GetPortsToFilter or on any SetPortsToFilter; while it is
        /// false, the next GetPortsToFilter empties PortsToFilter.
        /// </summary>
        bool PortsToFilterDetected = false;
        public bool isHub;
        public int Baudrate;
        public List<sPortInfo> PortsAvailable = new List<sPortInfo>();
        public List<string> PortsToFilter = new List<string>();
        SerialPort ComPort;
        /// <summary>
        /// Port and rate of the last successful OpenPort, where -1 means no rate is remembered; the
        /// probe loop uses these to try the previous rate first on the same port.
        /// </summary>
        string LastPortUsed = "";
        int LastBaudrateUsed = -1;
        bool AutoRX = false;
        /// <summary>
        /// Must be assigned before AutoReception is set to true, because the setter wraps this
        /// delegate into the port's DataReceived handler.
        /// </summary>
        public F_DataReceivedHandler ReceiverHandler;

        /// <summary>
        /// Fills PortsAvailable at construction. Nothing has set the filter yet, so this pass also
        /// empties PortsToFilter and marks it decided; a list set later applies only after another
        /// UpdatePortsList.
        /// </summary>
        public clsComm()
        {
            UpdatePortsList();
        }



        /// <summary>
        /// The first call clears PortsToFilter and marks it decided; every later call, and any call
        /// after SetPortsToFilter, returns a copy of the current list.
        /// </summary>
        public string[] GetPortsToFilter()
        {
            if( PortsToFilterDetected )
                return PortsToFilter.ToArray();

            PortsToFilter.Clear();

            PortsToFilterDetected = true;

            return PortsToFilter.ToArray();
        }

        /// <summary>
        /// Replaces the filter with a copy of portsList; PortsAvailable changes only on the next
        /// UpdatePortsList.
        /// </summary>
        public void SetPortsToFilter(string[] portsList)
        {
            PortsToFilter = portsList.ToList();
            PortsToFilterDetected = true;
        }


        /// <summary>
        /// Rebuilds PortsAvailable from the system port names, skipping names in the filter and
        /// names already seen in this pass. Names containing "tty" are shown unchanged. For other
        /// names the digits are pulled out with ParseNumeric, so "COM12" gets CName "COM 12" while
        /// Name keeps "COM12".
        /// </summary>
        public void UpdatePortsList()
        {
            string[] Bufferlines = SerialPort.GetPortNames();
            List<string> PortsEliminate = new List<string>();
            sPortInfo PortInfo;

            if (!PortsToFilterDetected)
                GetPortsToFilter();

            PortsAvailable.Clear();

            for (int i = 0; i < Bufferlines.Length; i++)
            {
                if (PortsEliminate.Contains(Bufferlines[i]) || PortsToFilter.Contains(Bufferlines[i]))
                    continue;

                //Parse to find existing COM ports
                PortInfo = new sPortInfo();

                if (Bufferlines[i].Contains("tty"))
                {
                    PortInfo.CName = PortInfo.Name = Bufferlines[i];
                }
                else
                {
                    int PortNum = Convert.ToInt32(ParseNumeric(Bufferlines[i].ToString()));
                    PortInfo.CName = "COM " + PortNum.ToString();
                    PortInfo.Name = Bufferlines[i];
                }

                PortsAvailable.Add(PortInfo);
                PortsEliminate.Add(Bufferlines[i]);
            }
        }

        /// <summary>
        /// Linear search by exact Name, returning the index into PortsAvailable or -1; the index
        /// holds only until the next UpdatePortsList rebuilds the list.
        /// </summary>
        public int GetPortIDByName(string Name)
        {
            for(int i = 0; i < PortsAvailable.Count; i++)
            {
                if (PortsAvailable[i].Name == Name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Discards both buffers, closes the port, pumps the message loop until IsOpen turns false,
        /// then disposes. Every exception is swallowed, and the field keeps referring to the
        /// disposed object.
        /// </summary>
        public void ClosePort()
        {
            try
            {
                if (ComPort != null && ComPort.IsOpen)
                {
                    try
                    {
                        ComPort.DiscardInBuffer();
                    }
                    catch
                    {
                    }

                    try
                    {
                        ComPort.DiscardOutBuffer();
                    }
                    catch
                    {
                    }

                    ComPort.Close();
                    while (ComPort.IsOpen)
                    {
                        Application.DoEvents();
                    }
                    ComPort.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// With Baudrate nonzero, only that rate is tried and the device must answer GETHW with
        /// text containing "Altelix". With Baudrate zero, each rate in Baudrates is tried in turn
        /// and BUSFREE is the probe command. In both paths, error text in the reply to the first
        /// bare line break is accepted as an answer. On success the actual rate is written back to
        /// Baudrate, this.Baudrate and LastBaudrateUsed. On failure the port is closed and disposed
        /// and false is returned, and a port that is already open gives false without being
        /// touched.
        /// </summary>
        public bool OpenPort(string PortName, ref int Baudrate, Parity pParity, int pDataBits, Handshake pHandshake, StopBits pStopBits, bool CheckForAltelixDevice = true)
        {
            // Probe order; a rate remembered in Global.LastUsedBaudrates for this port is moved to
            // the front.
            List<int> Baudrates = new List<int>() { 57600, 460800, 115200, 38400, 9600, 230400, 19200, 921600 };

            // Byte count to wait for on the first read after the line break, per rate; it is
            // raised to at least 16 at use, and unlisted rates use 25.
            Dictionary<int, int> BytesPerBaudrateToTimeout = new Dictionary<int, int>() { { 57600, 28 }, { 460800, 100 }, { 115200, 58 }, { 38400, 20 }, { 9600, 5 }, { 230400, 100 }, { 19200, 10 }, { 921600, 100 } };

            if (ComPort != null && ComPort.IsOpen)
                return false;

            //try direct Baudrate
            if (Baudrate != 0)
            {
                try
                {
                    ComPort = new SerialPort(PortName, Baudrate, pParity, pDataBits, pStopBits);
                }
                catch
                {
                    // If the constructor throws, the assignment never happens, so this disposes
                    // the port object the field still held from an earlier call.
                    if (ComPort != null)
                        ComPort.Dispose();
                    return false;
                }

                try
                {
                    ComPort.ReadTimeout = -1;             //No Read Timeout
                    ComPort.WriteTimeout = 150;           //150ms write timeout
                    ComPort.Handshake = pHandshake;

                    ComPort.Open();
                    while (!ComPort.IsOpen)
                        Application.DoEvents();
                    Thread.Sleep(15);

                    try
                    {
                        ComPort.DiscardInBuffer();
                    }
                    catch
                    {
                    }

                    try
                    {
                        ComPort.DiscardOutBuffer();
                    }
                    catch
                    {
                    }

                    if (CheckForAltelixDevice)
                    {
                        // Milliseconds per byte at 10 bits per character (start, eight data,
                        // stop): 10000 / 9600 ≈ 1.042 ms and 10000 / 115200 ≈ 0.087 ms.
                        float TheoricalTimePerByte = 10000.0F / Convert.ToSingle(Baudrate);
                        // A bare line break already contains '\n', so SendCommand sends it
                        // unchanged; whatever comes back is the first sign of a device.
                        SendCommand("\r\n", true);

                        //Determine the minimum number of bytes to wait for based on the Baudrate
                        int MinimumBytesToWait = Math.Max(16, BytesPerBaudrateToTimeout.ContainsKey(Baudrate) ? BytesPerBaudrateToTimeout[Baudrate] : 25);

                        sCommResponse ReceivedData;
                        // Time to receive MinimumBytesToWait bytes, at least 16 ms. At 9600, 16 x
                        // 1.042 = 16.7, rounded up to 17 ms; at 115200, 58 x 0.087 = 5.03 gives 6,
                        // raised to 16 ms. ReceiveData restarts this timeout on each received
                        // chunk.
                        int Timeout = Math.Max(16, Convert.ToInt32(Math.Ceiling(MinimumBytesToWait * TheoricalTimePerByte)));

                        ReceivedData = ReceiveData(Timeout, MinimumBytesToWait, "", false);

                        // Once anything arrived, reading continues up to 50 characters at a time
                        // with a 50-byte timeout (53 ms at 9600). It stops when a read brings
                        // nothing, so the whole reply is checked at once.
                        if (ReceivedData.Response.Length > 0)
                        {
                            Timeout = Convert.ToInt32(Math.Ceiling(50 * TheoricalTimePerByte));
                            sCommResponse AdditionalData;
                            do
                            {
                                AdditionalData = ReceiveData(Timeout, 50, "", false);
                                ReceivedData.Response += AdditionalData.Response;
                            } while (AdditionalData.Response.Length > 0);
                        }

                        if (ReceivedData.Response.Contains("SYNTAX ERROR") || ReceivedData.Response.Contains("ERROR:"))
                        {
                            // Error text in reply to the bare line break counts as a device
                            // answer, and the port is accepted without the GETHW check.
                            this.Baudrate = Baudrate = ComPort.BaudRate;
                            LastPortUsed = PortName;
                            LastBaudrateUsed = ComPort.BaudRate;
                            return true;
                        }

                        if (SendCommand("GETHW", true))
                        {
                            // Time for about 16 bytes plus 10% and 20 ms: at 9600, 16 x 1.042 x
                            // 1.1 = 18.3, rounded up to 19, plus 20 gives 39 ms.
                            Timeout = Convert.ToInt32(Math.Ceiling(16 * TheoricalTimePerByte * 1.1f)) + 20;

                            ReceivedData = ReceiveData(Timeout, 0, "\r\n", false);
                            // The reply must be longer than four characters, must not contain the
                            // echoed GETHW line, and must contain "Altelix".
                            if (ReceivedData.Response.Length > 4 && !ReceivedData.Response.Contains("GETHW\r\n") && ReceivedData.Response.Contains("Altelix"))
                            {
                                //we already received the needed data. Wait until all is received / arrives.
                                Timeout = Convert.ToInt32(Math.Ceiling(2 * TheoricalTimePerByte * 1.1f)) + 20;
                                // Short wait for the end-of-transmission character: at 9600, 2 x
                                // 1.042 x 1.1 = 2.3, so 3 + 20 = 23 ms.
                                ReceivedData = ReceiveData(Timeout, 0, "\x04", false);

                                this.Baudrate = Baudrate = ComPort.BaudRate;
                                LastPortUsed = PortName;
                                LastBaudrateUsed = ComPort.BaudRate;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Without the device check the port is accepted as soon as it opens.
                        this.Baudrate = Baudrate = ComPort.BaudRate;
                        LastPortUsed = PortName;
                        LastBaudrateUsed = ComPort.BaudRate;
                        return true;
                    }
                }
                catch
                {
                }
            }
            else
            {
                //try all baudrates
                try
                {
                    // The probe path opens at 57600, then changes BaudRate on the open port for
                    // each attempt.
                    ComPort = new SerialPort(PortName, 57600, pParity, pDataBits, pStopBits);
                }
                catch
                {
                    if (ComPort != null)
                        ComPort.Dispose();
                    return false;
                }

                try
                {
                    ComPort.ReadTimeout = -1;             //No Read Timeout
                    ComPort.WriteTimeout = 150;           //150ms write timeout
                    ComPort.Handshake = pHandshake;

                    ComPort.Open();
                    while (!ComPort.IsOpen)
                    {
                        Application.DoEvents();
                        Thread.Sleep(15);
                    }

                    try
                    {
                        ComPort.DiscardInBuffer();
                    }
                    catch
                    {
                    }

                    try
                    {
                        ComPort.DiscardOutBuffer();
                    }
                    catch
                    {
                    }

                    // Remove takes out the first matching entry. If the remembered rate is not in
                    // the list, Remove does nothing and Insert still adds it, leaving nine rates.
                    if (Global.LastUsedBaudrates.ContainsKey(PortName))
                    {
                        Baudrates.Remove(Global.LastUsedBaudrates[PortName]);
                        Baudrates.Insert(0, Global.LastUsedBaudrates[PortName]);
                    }

                    for (int i = 0; i < Baudrates.Count; i++)
                    {
                        try
                        {
                            //avoid repeated baudrates
                            if (LastPortUsed == PortName && i == 0 && LastBaudrateUsed != -1)
                            {
                                // On the first pass for the same port, the rate from the last
                                // successful open is tried instead of Baudrates[0].
                                ComPort.BaudRate = LastBaudrateUsed;
                            }
                            else
                            {
                                ComPort.BaudRate = Baudrates[i];
                            }
                        }
                        catch
                        {
                            // A rate the driver refuses is skipped. On the first pass this also
                            // skips the reset further down, so index 0 is not retried with
                            // Baudrates[0].
                            continue;
                        }

                        Thread.Sleep(10);

                        if (CheckForAltelixDevice)
                        {
                            SendCommand("\r\n", true);

                            float TheoricalTimePerByte = 10000.0F / Convert.ToSingle(ComPort.BaudRate);

                            //Determine the minimum number of bytes to wait for based on the Baudrate
                            int MinimumBytesToWait = Math.Max(16, BytesPerBaudrateToTimeout.ContainsKey(ComPort.BaudRate) ? BytesPerBaudrateToTimeout[ComPort.BaudRate] : 25);

                            sCommResponse ReceivedData;
                            int Timeout = Math.Max(16, Convert.ToInt32(Math.Ceiling(MinimumBytesToWait * (double)TheoricalTimePerByte)));

                            ReceivedData = ReceiveData(Timeout, MinimumBytesToWait, "", false);

                            if (ReceivedData.Response.Length > 0)
                            {
                                Timeout = Convert.ToInt32(Math.Ceiling(50 * TheoricalTimePerByte));

                                sCommResponse AdditionalData;
                                do
                                {
                                    AdditionalData = ReceiveData(Timeout, 50, "", false);
                                    ReceivedData.Response += AdditionalData.Response;
                                } while (AdditionalData.Response.Length > 0);
                            }

                            if (ReceivedData.Response.Contains("SYNTAX ERROR") || ReceivedData.Response.Contains("ERROR:"))
                            {
                                //we already received the needed data. Wait until all is received / arrives.
                                Timeout = Convert.ToInt32(Math.Ceiling(2 * TheoricalTimePerByte * 1.1f)) + 20;
                                // In this path an error reply also waits briefly for the trailing
                                // end-of-transmission character before the rate is accepted.
                                ReceivedData = ReceiveData(Timeout, 0, "\x04", false);

                                this.Baudrate = Baudrate = ComPort.BaudRate;
                                LastPortUsed = PortName;
                                LastBaudrateUsed = ComPort.BaudRate;
                                return true;
                            }

                            if (SendCommand("BUSFREE", true))
                            {
                                Timeout = Convert.ToInt32(Math.Ceiling(16 * TheoricalTimePerByte * 1.1f)) + 20;

                                ReceivedData = ReceiveData(Timeout, 0, "\r\n", false);
                                // BUSFREE is accepted when at least four characters came back, the
                                // reply does not contain the echoed command, and it holds OK or
                                // error text.
                                if (ReceivedData.Response.Length >= 4 && !ReceivedData.Response.Contains("BUSFREE") && (ReceivedData.Response.Contains("OK") || ReceivedData.Response.Contains("SYNTAX ERROR") || ReceivedData.Response.Contains("ERROR:")))
                                {
                                    //we already received the needed data. Wait until all is received / arrives.
                                    Timeout = Convert.ToInt32(Math.Ceiling(2 * TheoricalTimePerByte * 1.1f)) + 20;
                                    ReceivedData = ReceiveData(Timeout, 0, "\x04", false);

                                    this.Baudrate = Baudrate = ComPort.BaudRate;
                                    LastPortUsed = PortName;
                                    LastBaudrateUsed = ComPort.BaudRate;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            this.Baudrate = Baudrate = ComPort.BaudRate;
                            LastPortUsed = PortName;
                            LastBaudrateUsed = ComPort.BaudRate;
                            return true;
                        }

                        //avoid repeated baudrates
                        if (LastPortUsed == PortName && i == 0 && LastBaudrateUsed != -1)
                        {
                            // After the remembered rate fails, it is forgotten and i steps back,
                            // so the next pass retries index 0 with Baudrates[0]. For example, a
                            // remembered 115200 is tried first, then 57600, and 115200 again at
                            // its own place. LastBaudrateUsed stays -1 unless a later rate
                            // succeeds.
                            LastBaudrateUsed = -1;
                            i--;
                        }
                    }

                    try
                    {
                        // Every rate failed; the buffers are dropped before the shared cleanup
                        // below closes the port.
                        ComPort.DiscardInBuffer();
                    }
                    catch
                    {
                    }

                    try
                    {
                        ComPort.DiscardOutBuffer();
                    }
                    catch
                    {
                    }
                }
                catch
                {  
                }
            }

            try
            {
                // Shared exit for every failure: close, wait for IsOpen to clear, then dispose,
                // while the field still refers to the disposed object.
                if (ComPort != null && ComPort.IsOpen)
                {
                    try
                    {
                        ComPort.DiscardInBuffer();
                    }
                    catch
                    {
                    }

                    try
                    {
                        ComPort.DiscardOutBuffer();
                    }
                    catch
                    {
                    }

                    ComPort.Close();
                    while (ComPort.IsOpen)
                    {
                        Application.DoEvents();
                    }

                    ComPort.Dispose();
                }
            }
            catch
            {
            }

            return false;
        }

        public bool OpenPort(string PortName, int Baudrate)
        {
            // Uses 8 data bits, no parity, one stop bit, no handshake and the device check.
            // Baudrate is passed by value, so a rate found by probing reaches the caller only
            // through this.Baudrate.
            return OpenPort(PortName, ref Baudrate, Parity.None, 8, Handshake.None, StopBits.One);
        }

        public bool OpenPort(string PortName, ref int Baudrate)
        {
            // Same settings, but the rate found is written back to the caller's variable.
            return OpenPort(PortName, ref Baudrate, Parity.None, 8, Handshake.None, StopBits.One);
        }

        /// <summary>
        /// Appends CRLF unless the command already holds a '\n', writes it, then polls up to 300 ms
        /// for the output buffer to drain. Returns false when Write throws, for example on a closed
        /// port or past the 150 ms WriteTimeout set in OpenPort, or when bytes are still queued
        /// after the wait.
        /// </summary>
        public bool SendCommand(string Command, bool AutoFormat = true)
        {
            DateTime Timedout = DateTime.Now;
            TimeSpan ElapsedTime = DateTime.Now - Timedout;

            if (!Command.Contains('\n'))
                Command += "\r\n";

            try
            {
                ComPort.Write(Command);
            }
            catch 
            {
                return false;
            }

            while (ElapsedTime.TotalMilliseconds < 300 && ComPort.BytesToWrite > 0)
            {
                Application.DoEvents();
                ElapsedTime = DateTime.Now - Timedout;
            }

            if (ComPort.BytesToWrite > 0)
                return false;

            return true;
        }

        /// <summary>
        /// With StringToWait empty, reads until LengthToWait characters arrived; otherwise reads
        /// until StringToWait appears. Both modes also stop on the timeout, which restarts after
        /// each received chunk, on Global.fStopScriptExecution, or once error text and a CRLF have
        /// both arrived, which sets SyntaxError. Afterwards CR and LF are optionally removed, EOT
        /// characters always are, and unread bytes are drained after 15 ms.
        /// </summary>
        public sCommResponse ReceiveData(int Timeout, int LengthToWait, string StringToWait, bool FilterCRLF, bool FlushBufferOnEnd = true)
        {
            char[] ComRespBuf;
            DateTime Timedout = DateTime.Now;
            TimeSpan ElapsedTime = DateTime.Now - Timedout;
            int RxCnt = 0, IndividualReceivedData = 0;
            string AsciiString = "";
            sCommResponse CommResponse;
            CommResponse.SyntaxError = false;

            if (StringToWait.Length == 0)
            {
                //Wait until LengthToWait or timeout
                ComRespBuf = new char[LengthToWait + 1];
                // The buffer has one spare slot beyond LengthToWait, and each Read is capped at
                // the free space, so RxCnt never passes the buffer length. With LengthToWait 0 the
                // loop does not run and only the final drain can supply data.
                Timedout = DateTime.Now;
                ElapsedTime = DateTime.Now - Timedout;

                while (ElapsedTime.TotalMilliseconds < Timeout && RxCnt < LengthToWait && !Global.fStopScriptExecution)
                {
                    Application.DoEvents();

                    try
                    {
                        //Wait until response
                        if (ComPort.BytesToRead > 0)
                        {
                            IndividualReceivedData = ComPort.Read(ComRespBuf, RxCnt, Math.Min(ComPort.BytesToRead, ComRespBuf.Length - RxCnt));

                            if (IndividualReceivedData > 0)
                            {
                                RxCnt += IndividualReceivedData;
                                AsciiString = new string(ComRespBuf, 0, RxCnt);

                                if (AsciiString.Contains("ERROR:") || AsciiString.Contains("SYNTAX ERROR"))
                                {
                                    //wait until all data comes
                                    if (AsciiString.Contains("\r\n"))
                                    {
                                        // Error text alone does not end the wait; the line must be
                                        // complete with a CRLF so the whole message is kept.
                                        CommResponse.SyntaxError = true;
                                        break;
                                    }
                                }

                                //If new characters received, timeout is relative to the time that the last character was received
                                Timedout = DateTime.Now;
                            }
                        }
                    }
                    catch
                    {
                    }

                    ElapsedTime = DateTime.Now - Timedout;
                }
            }
            else
            {
                //Wait until the expected string or timeout
                ComRespBuf = new char[512];
                Timedout = DateTime.Now;
                ElapsedTime = DateTime.Now - Timedout;

                while (ElapsedTime.TotalMilliseconds < Timeout && !AsciiString.Contains(StringToWait) && !Global.fStopScriptExecution)
                {
                    Application.DoEvents();

                    try
                    {
                        //Wait until response
                        if (ComPort.BytesToRead > 0)
                        {
                            // The buffer starts at 512 characters and grows when incoming data
                            // would fill it: by BytesToRead + 10 if more than 500 are waiting,
                            // otherwise by 512. For example, 400 held plus 200 waiting reaches
                            // 512, so the buffer grows to 1024.
                            if (RxCnt + ComPort.BytesToRead >= ComRespBuf.Length)
                            {
                                if (ComPort.BytesToRead > 500)
                                {
                                    Array.Resize(ref ComRespBuf, ComRespBuf.Length + ComPort.BytesToRead + 10);
                                }
                                else
                                {
                                    Array.Resize(ref ComRespBuf, ComRespBuf.Length + 512);
                                }
                            }

                            IndividualReceivedData = ComPort.Read(ComRespBuf, RxCnt, ComPort.BytesToRead);

                            if (IndividualReceivedData > 0)
                            {
                                RxCnt += IndividualReceivedData;
                                AsciiString = new string(ComRespBuf, 0, RxCnt);

                                if (AsciiString.Contains("ERROR:") || AsciiString.Contains("SYNTAX ERROR"))
                                {
                                    //wait until all data comes
                                    if (AsciiString.Contains("\r\n"))
                                    {
                                        CommResponse.SyntaxError = true;
                                        break;
                                    }
                                }

                                //If new characters received, timeout is relative to the time that the last character was received
                                Timedout = DateTime.Now;
                            }
                        }
                    }
                    catch
                    {
                    }

                    ElapsedTime = DateTime.Now - Timedout;
                }

                //Remove the expected string
                int StringIndex = AsciiString.IndexOf(StringToWait);
                if (StringIndex != -1)
                    AsciiString = AsciiString.Substring(0, StringIndex);
            }

            CommResponse.Elapsed = Convert.ToInt32(ElapsedTime.TotalMilliseconds);

            // Response is rebuilt from the whole buffer, not from the trimmed AsciiString, so in
            // string mode it still contains StringToWait and anything read in the same chunk.
            if (RxCnt > 0)
                CommResponse.Response = new string(ComRespBuf, 0, RxCnt);
            else
                CommResponse.Response = "";

            //Filter if necessary enter and line breaks
            if (FilterCRLF)
            {
                CommResponse.Response = CommResponse.Response.Replace("\n", "");
                CommResponse.Response = CommResponse.Response.Replace("\r", "");
            }

            //Remove EOT
            CommResponse.Response = CommResponse.Response.Replace("\x04", "");

            //Flush Rx Buffer
            if (FlushBufferOnEnd && ComPort.BytesToRead > 0)
            {
                // The drained bytes are appended only in length mode; in string mode they are read
                // and dropped, which clears them before the next command.
                Application.DoEvents();
                Thread.Sleep(15);
                AsciiString = ComPort.ReadExisting();

                //If we are not waiting for any response, also add the remaining data
                if (StringToWait.Length == 0)
                {
                    CommResponse.Response += AsciiString;
                }
            }

            return CommResponse;
        }

        /// <summary>
        /// Reads a multi-line reply that ends once at least NumberOfFibers '\n' characters arrived,
        /// the timeout passes with no new data, or error text appears. Unlike ReceiveData, it does
        /// not wait for a CRLF after error text and ignores Global.fStopScriptExecution. Unread
        /// bytes are always drained and dropped.
        /// </summary>
        public sCommResponse ReceiveDataSpecialCommand(int Timeout, int NumberOfFibers)
        {
            char[] ComRespBuf;
            DateTime Timedout = DateTime.Now;
            TimeSpan ElapsedTime = DateTime.Now - Timedout;
            int RxCnt = 0, IndividualReceivedData = 0;
            string AsciiString = "";
            sCommResponse CommResponse;
            string LastString;

            LastString = "\r\n";
            CommResponse.SyntaxError = false;

            ComRespBuf = new char[512];

            ElapsedTime = DateTime.Now - Timedout;
            while (ElapsedTime.TotalMilliseconds < Timeout)
            {
                Application.DoEvents();

                try
                {
                    //Wait until response
                    if (ComPort.BytesToRead > 0)
                    {
                        if (RxCnt + ComPort.BytesToRead >= ComRespBuf.Length)
                        {
                            if (ComPort.BytesToRead > 500)
                            {
                                Array.Resize(ref ComRespBuf, ComRespBuf.Length + ComPort.BytesToRead + 10);
                            }
                            else
                            {
                                Array.Resize(ref ComRespBuf, ComRespBuf.Length + 512);
                            }
                        }

                        IndividualReceivedData = ComPort.Read(ComRespBuf, RxCnt, ComPort.BytesToRead);

                        if (IndividualReceivedData > 0)
                        {
                            //If new characters received, timeout is relative to the time that the last character was received
                            Timedout = DateTime.Now;

                            RxCnt += IndividualReceivedData;
                            AsciiString = new string(ComRespBuf, 0, RxCnt);

                            if (AsciiString.Contains("ERROR:") || AsciiString.Contains("SYNTAX ERROR"))
                            {
                                CommResponse.SyntaxError = true;
                                break;
                            }

                            // Counts '\n' across everything received so far, not just the latest
                            // chunk.
                            if(AsciiString.Count(x => x == '\n') >= NumberOfFibers)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }

                ElapsedTime = DateTime.Now - Timedout;
            }



            //Remove additional strings or unnecessary chars
            int StringIndex = AsciiString.IndexOf(LastString);
            if (StringIndex != -1)
                AsciiString = AsciiString.Substring(0, StringIndex);

            CommResponse.Elapsed = Convert.ToInt32(ElapsedTime.TotalMilliseconds);

            if (RxCnt > 0)
                CommResponse.Response = new string(ComRespBuf, 0, RxCnt);
            else
                CommResponse.Response = "";

            StringIndex = CommResponse.Response.LastIndexOf('\r');
            // Cuts at the last '\r', so "A\r\nB\r\n" with NumberOfFibers 2 becomes "A\r\nB"; if no
            // '\r' arrived, the response stays whole.
            if (StringIndex != -1)
                CommResponse.Response = CommResponse.Response.Substring(0, StringIndex);

            //Flush Rx Buffer
            if (ComPort.BytesToRead > 0)
            {
                Application.DoEvents();
                Thread.Sleep(15);
                AsciiString = ComPort.ReadExisting();
            }

            return CommResponse;
        }

        /// <summary>
        /// Waits for StringToWait with no error detection, no stop flag and no EOT or CRLF removal,
        /// so Response is the raw buffer including StringToWait. The timeout runs from the start of
        /// the call, since Timedout is never reset on data. An empty StringToWait ends the wait at
        /// once, because every string contains it, and then only the optional drain runs, whose
        /// bytes are dropped.
        /// </summary>
        public sCommResponse ReceiveDataPlain(int Timeout, string StringToWait, bool FlushBufferOnEnd = true)
        {
            char[] ComRespBuf;
            DateTime Timedout = DateTime.Now;
            TimeSpan ElapsedTime = DateTime.Now - Timedout;
            int RxCnt = 0, IndividualReceivedData = 0;
            String AsciiString = "";
            sCommResponse CommResponse;

            CommResponse.SyntaxError = false;

            //Wait until the expected string or timeout
            ComRespBuf = new char[512];
            ElapsedTime = DateTime.Now - Timedout;
            while (ElapsedTime.TotalMilliseconds < Timeout && !AsciiString.Contains(StringToWait))
            {
                try
                {
                    //Wait until response
                    if (ComPort.BytesToRead > 0)
                    {
                        if (RxCnt + ComPort.BytesToRead >= ComRespBuf.Length)
                        {
                            if (ComPort.BytesToRead > 500)
                            {
                                Array.Resize(ref ComRespBuf, ComRespBuf.Length + ComPort.BytesToRead + 10);
                            }
                            else
                            {
                                Array.Resize(ref ComRespBuf, ComRespBuf.Length + 512);
                            }
                        }

                        IndividualReceivedData = ComPort.Read(ComRespBuf, RxCnt, ComPort.BytesToRead);

                        if (IndividualReceivedData > 0)
                        {
                            RxCnt += IndividualReceivedData;
                            AsciiString = new string(ComRespBuf, 0, RxCnt);
                        }
                    }
                }
                catch
                {
                }

                Application.DoEvents();

                ElapsedTime = DateTime.Now - Timedout;
            }

            //Remove additional strings or unnecessary chars
            int StringIndex = AsciiString.IndexOf(StringToWait);
            if (StringIndex != -1)
                AsciiString = AsciiString.Substring(0, StringIndex);

            CommResponse.Elapsed = Convert.ToInt32(ElapsedTime.TotalMilliseconds);

            if (RxCnt > 0)
                CommResponse.Response = new string(ComRespBuf, 0, RxCnt);
            else
                CommResponse.Response = "";


            //Flush Rx Buffer
            if (FlushBufferOnEnd && ComPort.BytesToRead > 0)
            {
                Application.DoEvents();
                Thread.Sleep(15);
                AsciiString = ComPort.ReadExisting();
            }

            return CommResponse;
        }

        /// <summary>
        /// Returns whatever is buffered right now without waiting, or "" when nothing is there or
        /// reading fails.
        /// </summary>
        public string ReceiveAllData()
        {
            Application.DoEvents();

            try
            {
                if (ComPort.BytesToRead > 0)
                {
                    return ComPort.ReadExisting();
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Attaches or detaches ReceiverHandler on the port's DataReceived event, which SerialPort
        /// raises on a worker thread. Each change wraps the current ReceiverHandler in a new
        /// delegate, so removal matches only while ReceiverHandler is the same delegate used when
        /// attaching. AutoRX changes only if the event update did not throw.
        /// </summary>
        public bool AutoReception
        {
            get
            {
                return AutoRX;
            }

            set
            {
                if (AutoRX != value)
                {
                    try
                    {
                        if (value)
                        {
                            ComPort.DataReceived += new SerialDataReceivedEventHandler(ReceiverHandler);
                        }
                        else
                        {
                            ComPort.DataReceived -= new SerialDataReceivedEventHandler(ReceiverHandler);
                        }

                        AutoRX = value;
                    }
                    catch 
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the ASCII digits, in order: "COM12" gives "12", and a string with no digits
        /// gives "".
        /// </summary>
        public string ParseNumeric(string NumericString)
        {
            string NumberParsed = "";

            if (NumericString.Length > 0)
            {
                char CharToConvert;

                for (int i = 0; i < NumericString.Length; i++)
                {
                    //Validate char
                    CharToConvert = NumericString.Substring(i, 1)[0];
                    if (CharToConvert >= '0' && CharToConvert <= '9')
                        NumberParsed += CharToConvert.ToString();
                }
            }

            return NumberParsed;
        }

        /// <summary>
        /// Closes and disposes the port and empties PortsAvailable. If no port was ever created,
        /// the IsOpen check throws and is swallowed, and the null check skips Dispose.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (ComPort.IsOpen)
                    ComPort.Close();
            }
            catch
            {
            }

            if (ComPort != null)
                ComPort.Dispose();

            PortsAvailable.Clear();
        }
    }
}
