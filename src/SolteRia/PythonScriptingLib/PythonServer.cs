/*
 * Runs a loopback TCP server that takes one client and trades length-prefixed packets with it for
 * a PythonScripting instance. Start binds and begins an asynchronous accept, and OnClientConnect
 * takes the first connection, closes the listener and hands the socket to WaitForData. WaitForData
 * and OnDataReceived then form a receive loop that re-arms itself after each read. Bytes build up
 * in a CSocketPacket buffer and cPacketData parses each whole frame: serial commands run through
 * the script and are answered with a SERIAL_RESPONSE packet, and print packets go to the script's
 * Print. Dispose closes both sockets, then disposes the script.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace SolteRia.PythonScriptingLib
{
    public class PythonServer : IDisposable
    {
        public Socket ListenerSocket = null;
        /// <summary>
        /// Set once the client is accepted; OnDataReceived sends every response on this socket.
        /// </summary>
        public Socket CommSocket = null;
        /// <summary>
        /// Created on the first WaitForData call and reused for every later BeginReceive, so each
        /// receive does not allocate a new delegate.
        /// </summary>
        public AsyncCallback pfnReceiveDataCallBack = null; // main receive data callback function
        public PythonScripting PythonScript = null;

        public PythonServer(PythonScripting PythonScript)
        {
            this.PythonScript = PythonScript;
        }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup happens only when called from Dispose(); the finalizer path just sets
        /// the flag. Each socket is shut down in its own try block so that a failure closing the
        /// client socket does not stop the listener from being closed or the script from being
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                try
                {
                    if (CommSocket != null)
                    {
                        if (CommSocket.Connected)
                            CommSocket.Disconnect(false);
                        CommSocket.Close();
                        CommSocket.Dispose();
                    }
                    
                }
                catch { }
                try
                {
                    if (ListenerSocket != null)
                    {
                        // The listener is normally already closed by OnClientConnect, so its
                        // errors here are swallowed along with any others.
                        if (ListenerSocket.Connected)
                            ListenerSocket.Disconnect(false);
                        ListenerSocket.Close();
                        ListenerSocket.Dispose();
                    }

                }
                catch { }
                    // The script is disposed after both sockets, once no further packets can reach
                    // it.
                    PythonScript.Dispose();
            }
            disposed = true;
        }

        ~PythonServer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Must be called once before any client can connect; a second call would try to bind the
        /// same port again.
        /// </summary>
        public void Start()
        {
            //We are using TCP sockets
            this.ListenerSocket = new Socket(AddressFamily.InterNetwork, 
                                    SocketType.Stream, 
                                    ProtocolType.Tcp);

            //Listen on the loopback address, port number 31980
            IPEndPoint  ipEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"),31980);

            //Bind this address to the server
            ListenerSocket.Bind(ipEndPoint);

            //Listen to the incomming connections
            ListenerSocket.Listen(4);

            //Accept the incomming clients
            ListenerSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
        }



        /// <summary>
        /// Only one client is served, because the listener is closed straight after the first
        /// accept. If the listener was closed before a client came (for example by Dispose),
        /// EndAccept throws ObjectDisposedException, which is only logged.
        /// </summary>
        public void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                //Here we complete/end the BeginAccept() asynchronous call
                //by calling EndAccept() - which returns the reference to
                //a new Socket object
                CommSocket = ListenerSocket.EndAccept (asyn);

                //Now we do not need the SocketListener
                //anymore because we got another connection
                ListenerSocket.Close();

                //Let the serverSocket Start Receiving Data
                WaitForData(CommSocket);
            }
            catch(ObjectDisposedException)
            {
                Debugger.Log(0,"1","\n OnClientConnection: Socket has been closed\n");
            }
            catch(SocketException se)
            {
                MessageBox.Show (se.Message );
            }
        }

        /// <summary>
        /// Receives into the free tail of the packet buffer, starting at byteCount, so a partly
        /// received frame is completed in place. Example: with 1024 bytes and 10 already held, the
        /// read goes to offset 10 with room for 1014.
        /// </summary>
        public void WaitForData(System.Net.Sockets.Socket soc, CSocketPacket theSocPkt = null)
        {
            try
            {
                if  (pfnReceiveDataCallBack == null)
                {
                    pfnReceiveDataCallBack = new AsyncCallback(OnDataReceived);
                }
                //A packet received in part goes on in the same buffer
                if (theSocPkt == null)
                {
                    theSocPkt = new CSocketPacket ();
                    theSocPkt.sckComm = soc;
                }
                //Start listening to the data asynchronously
                soc.BeginReceive (theSocPkt.dataBuffer, theSocPkt.byteCount, theSocPkt.dataBuffer.Length - theSocPkt.byteCount, 
                                        SocketFlags.None, 
                                        pfnReceiveDataCallBack, 
                                        theSocPkt);
            }
            catch(SocketException se)
            {
                MessageBox.Show (se.Message );
            }

        }

        /// <summary>
        /// Frame header is 2 bytes type then 2 bytes length, both big-endian, and the length counts
        /// the header itself. Example: 8 bytes held, first frame length 6: it is handled, byteCount
        /// drops to 2, those 2 bytes move to the front, and the loop stops to wait for more data.
        /// </summary>
        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                CSocketPacket theSockId = (CSocketPacket)asyn.AsyncState ;
                int iRx  = theSockId.sckComm.EndReceive (asyn);
                //The client closed the connection
                if (iRx == 0)
                    return;
                theSockId.byteCount += iRx;

                //Each whole packet received is processed, the rest waits for its remaining bytes
                while (theSockId.byteCount > 2 * sizeof(UInt16))
                {
                    cPacketData packetReceived = new cPacketData();
                    packetReceived.fromByteArray(theSockId.dataBuffer, theSockId.byteCount);
                    int PacketLength = packetReceived.Length;

                    // A frame is handled only when its declared length covers at least the header
                    // and all of its bytes have arrived; otherwise the else branch waits for more.
                    if (PacketLength >= 2 * sizeof(UInt16) && PacketLength <= theSockId.byteCount)
                    {
                        packetReceived = new cPacketData();
                        packetReceived.fromByteArray(theSockId.dataBuffer, PacketLength);

                        // perform actions here
                        if (packetReceived.PacketType == cPacketData.ePacketType.SERIAL_COMMAND)
                        {
                            string responseFromSerial = PythonScript.Run(packetReceived.DecodePacket_SerialCommand());

                            cPacketData packetToSend = new cPacketData();
                            packetToSend.EncodePacket_SerialResponse(responseFromSerial);

                            CommSocket.Send(packetToSend.ToByteArray());
                        }
                        else if (packetReceived.PacketType == cPacketData.ePacketType.PRINT)
                        {
                            string Color=""; 
                            string Text="";
                            packetReceived.DecodePacket_Print(out Text, out Color);
                            PythonScript.Print(Text, Color);
                        }

                        // Removing the handled frame and shifting the rest to the front keeps the
                        // next frame's header at offset 0, which fromByteArray requires.
                        theSockId.byteCount -= PacketLength;
                        System.Array.Copy(theSockId.dataBuffer, PacketLength, theSockId.dataBuffer, 0, theSockId.byteCount);
                    }
                    else
                    {
                        // A frame larger than the whole buffer could never fit, so the buffer is
                        // grown before waiting. Example: a declared length of 2000 with a
                        // 1024-byte buffer resizes it to 2001.
                        if (packetReceived.Length > theSockId.dataBuffer.Length)
                            System.Array.Resize<byte>(ref theSockId.dataBuffer, packetReceived.Length + 1);
                        break;
                    }

                }

                // Re-arms the receive with the same packet state so leftover bytes are kept.
                WaitForData(CommSocket, theSockId);
            }
            catch(ObjectDisposedException )
            {
                Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch(SocketException se)
            {
                MessageBox.Show (se.Message );
            }

        }


    }


    /// <summary>
    /// Per-connection receive state: the socket, a buffer that can grow, and the count of valid
    /// bytes held at its start.
    /// </summary>
    public class CSocketPacket
    {
        public System.Net.Sockets.Socket sckComm;
        public byte[] dataBuffer = new byte[1024];
        public int byteCount;
    }

    public class cPacketData
    {
        /// <summary>
        /// Values without an explicit number follow on from CONTROL, so ACK is 2 through PRINT at
        /// 6.
        /// </summary>
        public enum ePacketType
        {
            UNKNOWN = 0,
            CONTROL = 1,
            ACK,        // acknowledge previous packet
            NACK,       // negative acknowledge previous packet
            SERIAL_COMMAND, // command to be sent on serial port
            SERIAL_RESPONSE,    // Response received on serial port
            PRINT,      // Print command

            CONFIRMATION = 7
        }
        public ePacketType PacketType;
        /// <summary>
        /// Total frame size, header included, as read from or written to header bytes 2 and 3.
        /// </summary>
        public UInt16 Length;
        public byte[] Data;

        public cPacketData()
        {
            PacketType = ePacketType.UNKNOWN;
            Length = 0;
            Data = new byte[0];
        }

        /// <summary>
        /// Fields are filled only as far as size allows; if size exceeds the array nothing changes.
        /// Example: bytes 00 04 00 09 followed by 5 more, with size 9, give type 4
        /// (SERIAL_COMMAND), Length 9 and 5 data bytes.
        /// </summary>
        public void fromByteArray(byte[] data, int size)
        {
            if (size > data.Length)
                return;
            if (size > sizeof(ushort))
            {
                int i = (data[0] << 8);
                i |= data[1];
                PacketType = (ePacketType)i;
            }
            if (size > 2 * sizeof(ushort))
            {
                Length = (UInt16)(data[2] << 8);
                Length |= data[3];
            }
            if (size > 2 * sizeof(ushort))
            {
                Data = new byte[size - 2 * sizeof(ushort)];
                System.Array.Copy(data, 2 * sizeof(ushort), Data, 0, size - 2 * sizeof(ushort));
            }
        }
        /// <summary>
        /// The output is always 4 header bytes plus Data.Length, whatever Length holds.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[]result = new byte[2 * sizeof(ushort) + Data.Length];
            int i = (int)PacketType;
            result[0] = (byte)(i >> 8);
            result[1] = (byte)(i & 0xFF);
            result[2] = (byte)(Length >> 8);
            result[3] = (byte)(Length & 0xFF);
            // Copying at most Length bytes means the copy never runs past Data.
            System.Array.Copy(Data, 0, result, 2 * sizeof(ushort), Math.Min((int)Length, Data.Length));
            return result;
        }

        public string DecodePacket_SerialCommand()
        {
            // Decoding stops at the end of Data, even though Length also counts the header.
            return System.Text.Encoding.ASCII.GetString(Data, 0, Math.Min((int)Length, Data.Length));
        }

        public void EncodePacket_SerialResponse(string response)
        {
            // The string's bytes are followed by a zero byte. Example: a 2-character reply gives 3
            // data bytes and Length 7.
            Data = new byte[response.Length + 1];
            System.Text.Encoding.ASCII.GetBytes(response, 0, response.Length, Data, 0);
            Data[response.Length] = 0;
            PacketType = ePacketType.SERIAL_RESPONSE;
            Length = (UInt16)(2 * sizeof(ushort) + Data.Length);
        }

        /// <summary>
        /// The payload is split at the first ';': text before it is the colour and text after it is
        /// printed. Without a ';', the colour is empty and the whole payload is the text.
        /// </summary>
        public void DecodePacket_Print(out string Text, out string Color)
        {
            string DataString;
            int i;
            DataString = System.Text.Encoding.ASCII.GetString(Data, 0, Math.Min((int)Length, Data.Length));
            i = DataString.IndexOf(";");
            if (i < 0)
            {
                Color = "";
                Text = DataString;
                return;
            }
            Color = DataString.Substring(0, i);
            Text = DataString.Substring(i + 1);
        }

    }
}
