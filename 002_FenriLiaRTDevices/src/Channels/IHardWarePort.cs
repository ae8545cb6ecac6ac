/*
 * Gives two implementations of IHardWarePort, one over a serial port and one over a TCP client
 * socket. Both use the same contract: Init takes string settings, Open and Close manage the
 * connection, and Read and Write move bytes held as an ArrayList of boxed bytes. Init must come
 * before Open, because it sets the port name and baud rate or the server endpoint. Open first
 * drops any connection that is already up. Read is non-blocking and returns only what has already
 * arrived. Most failures come back as false, except the TCP Open, which throws FenriLiaException
 * when the host is unreachable or the connect fails.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO.Ports;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace FenriLia.RTDevices.Channels
{
    /// <summary>
    /// One SerialPort object is created in Defaults and reused by every Init and Open call. Only
    /// its settings change between connections, and Port is never null after construction.
    /// </summary>
    public class cHardwarePort_COM :
        cLoggedObject,
        IHardWarePort
    {
        protected SerialPort Port;
        /// <summary>
        /// TestMode is set only by the fourth Init argument "TeSt". While it is set, Write keeps a
        /// copy of the last written list in TestIN.
        /// </summary>
        bool TestMode;
        ArrayList TestIN;

        protected override void FillNameID()
        {
            this._Name += ".COMport";
        }
        void Defaults()
        {
            TestMode = false;
            this.Port = new SerialPort();
            TestIN = new ArrayList();
        }
        public cHardwarePort_COM()
        {
            Defaults();
        }
        public cHardwarePort_COM(params string[] list)
        {
            Defaults();
            Init(list);
        }
        public cHardwarePort_COM(bool IsToBeOpen, params string[] list)
        {
            Defaults();
            Init(list);
            if (IsToBeOpen) Open();
        }
        /// <summary>
        /// The finalizer closes the port when the object is collected. Every constructor runs
        /// Defaults, so Port exists here.
        /// </summary>
        ~cHardwarePort_COM()
        {
            Port.Close();
        }
        public bool IsOpen()
        {
            return Port.IsOpen;
        }
        /// <summary>
        /// list needs at least two entries: list[0] is the port name and list[1] is the baud rate
        /// as a decimal string, parsed with Int32.Parse. An open port is closed first, because
        /// SerialPort refuses a PortName change while open.
        /// </summary>
        public bool Init(params string[] list)
        {
            if (Port.IsOpen == true)
                Close();
            Port.PortName = list[0];
            Port.BaudRate = Int32.Parse(list[1]);
            // A third argument of "TestMode" turns on both console and file test output from
            // cLoggedObject.
            if ((list.Length > 2) && list[2] == "TestMode" )
            {
                TestMode_Console = true;
                TestMode_File = true;
            }
            if ((list.Length > 3) && list[3] == "TeSt")
            {
                TestMode = true;
            }
            TestConsoleOut("Инициаллизация порта закончена");
            return true;
        }
        /// <summary>
        /// Calling Open on an open port gives a fresh connection, because the port is closed and
        /// reopened. Every exception SerialPort.Open can raise here becomes false, so callers only
        /// see the bool.
        /// </summary>
        public bool Open()
        {
            if (Port.IsOpen == true)
                Close();
            try
            {
                Port.Open();
                TestConsoleOut("порт открыл");
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true even when the port was already closed. cthChannel takes true as "closed"
        /// and clears its open flag.
        /// </summary>
        public bool Close()
        {
            try
            {
                if (Port.IsOpen == true)
                    Port.Close();
                TestConsoleOut("порт закрыл");
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads only the bytes already buffered and never waits. Output is always a new list, even
        /// when the result is false, so with nothing to read ReadStep gets an empty non-null list
        /// and decodes nothing.
        /// </summary>
        public bool Read(out ArrayList Output)
        {
            TestConsoleOut("Ща читать буду");
            int rb = Port.BytesToRead;
            TestConsoleOut("В порте " + rb.ToString() + "байт");
            Output = new ArrayList();
            if (rb > 0)
            {
                byte[] InArray = new byte[rb];
                int irb = Port.Read(InArray, 0, InArray.Length);
                // If Read returns fewer bytes than BytesToRead reported, the result is false and
                // Output stays empty.
                if (irb == InArray.Length)
                {
                    Output.AddRange(InArray);
                    TestConsoleOut("считали из порта " + Output.Count + "байтов");
                    return true;
                }
                else
                {
                    TestConsoleOut("Ошибка при чтении");
                    return false;
                }
            }
            else return false;
        }
        public bool Write(ArrayList Input)
        {
            TestConsoleOut("Ща писать буду");
            // ToArray(typeof(byte)) needs every element to be a boxed byte, otherwise it throws
            // InvalidCastException. Write returns true whenever no exception escapes.
            byte[] OutArray = (byte[])Input.ToArray(typeof(byte));
            Port.Write(OutArray, 0, Input.Count);
            TestConsoleOut("Пишем в порт");
            if (TestMode) TestIN = (ArrayList)Input.Clone();
            return true;
        }
    }



    public class cHardwarePort_TCPClient : cLoggedObject,
    IHardWarePort
    {
        /// <summary>
        /// Sock is null while not connected: Close sets it to null and Open creates a new one.
        /// epServer stays null until Init, and Open then returns false.
        /// </summary>
        Socket Sock;
        IPEndPoint epServer;
        
        private cLockedObject<TimeSpan> _timeout_Connect;

        protected override void FillNameID()
        {
            base.FillNameID();
            this._Name = "TCP Client";
        }


        public TimeSpan timeout_Connect
        {
            get { return _timeout_Connect.Get(); }
            // Each set replaces the locked wrapper with a new one that has its own lock object.
            // Defaults starts it at 1000 ms.
            set { _timeout_Connect = new cLockedObject<TimeSpan>(value, new object()); }
        }


        void Defaults() //для удобства и централизации
        {
            timeout_Connect = TimeSpan.FromMilliseconds(1000);
        }
        public cHardwarePort_TCPClient()
        {
            Defaults(); 
        }
        public cHardwarePort_TCPClient(params string[] list)
        {
            Defaults();
            Init(list);
        }

        public bool IsOpen()
        {
            return (Sock != null) && Sock.Connected;
        }

        public bool Init(params string[] list)
        {
            // IPAddress.Parse accepts only a literal address, with no name lookup. Bad text or
            // fewer than two entries throws. Init leaves any existing socket alone; the next Open
            // closes it.
            epServer = new IPEndPoint(IPAddress.Parse(list[0]), Int32.Parse(list[1]));
            if ((list.Length > 2) && (list[2] == "TestMode")) { TestMode_Console = true; TestMode_File = true; }
            TestConsoleOut("Инициаллизация порта закончена");
            return true;
        }

        /// <summary>
        /// Open pings the host before connecting. An unreachable host or a socket that is not
        /// connected throws FenriLiaException, which the SocketException handler below does not
        /// catch, so it reaches the caller. cthChannel catches it in InitThreadRun for Permanent
        /// connections.
        /// </summary>
        public bool Open()
        {
            // Like the serial port, Open first closes a socket left from an earlier open.
            if (Sock != null)
                Close();
            try
            {
                if (epServer != null)
                {
                    #region Проверка IP-адреса
                    Ping ChkAddress = new Ping();
                    PingOptions PngOptions = new PingOptions();
                    PngOptions.DontFragment = true;
                    // The ping sends 32 ASCII bytes with DontFragment set and uses its own fixed
                    // 1000 ms wait.
                    string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                    byte[] buffer = Encoding.ASCII.GetBytes(data);
                    int timeout = 1000;
                    PingReply reply = ChkAddress.Send(epServer.Address, timeout, buffer, PngOptions);
                    // A host that does not answer the ping is treated as unreachable, even if its
                    // TCP port would accept a connection.
                    if (reply.Status == IPStatus.Success)
                    {
                        #endregion
                        Sock = new Socket(epServer.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        // Connect blocks until it succeeds or fails. A failure raises
                        // SocketException, which is handled below.
                        Sock.Connect(epServer.Address, epServer.Port);
                        if (Sock.Connected)
                        {
                            TestConsoleOut("Соединились");
                            return true;
                        }
                        else
                        {
                            throw new FenriLiaException("Порт не открылся");
                        }
                    }
                    else { throw new FenriLiaException("the IP is unreachable"); }
                }
                else
                {
                    TestConsoleOut("Не инициирована точка для коннекта");
                    return false;
                }
            }
            catch (SocketException ex)
            {
                TestConsoleOut("Ошибка при установлении связи: " + ex.Message);
                // The socket that failed to connect is released.
                Close();
                return false;
            }
        }

        public bool Close()
        {
            try
            {
                // A socket whose peer has dropped is closed too. Close returns false only when
                // there is no socket, so the Permanent shutdown path then leaves IsOpenPut set.
                if (Sock != null)
                {
                    if (Sock.Connected) Sock.Disconnect(false);
                    Sock.Close(); // Возможно лишнее
                    Sock = null;
                    TestConsoleOut("Отсоединились");
                    return true;
                }
                else
                { TestConsoleOut("Не открыт сокет"); return false; }
            }
            catch (SocketException ex)
            {
                TestConsoleOut("Ошибка при разрыве связи: " + ex.Message);
                return false;
            }
        }

        public bool Write(ArrayList Input)
        {
            // Elements are cast to byte one at a time, outside the try. A non-byte element throws
            // InvalidCastException to the caller; only SocketException becomes false.
            byte[] TmpVarOut = new byte[Input.Count];
            for (int i = 0; i < TmpVarOut.Length; i++) TmpVarOut[i] = (byte)Input[i];
            try
            {
                if (Sock != null && Sock.Connected)
                {
                    // BytesSent is only logged, not compared with the buffer length.
                    int BytesSent = Sock.Send(TmpVarOut);
                    TestConsoleOut("Отправилось " + BytesSent + " байт из " + new cMessage(TmpVarOut).ToString());
                    return true;
                }
                else { TestConsoleOut("Не открыт сокет"); return false; }
            }
            catch (SocketException ex)
            {
                TestConsoleOut("Ошибка при отправке: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Output is null when there is no socket or nothing to read. ReadStep's null check treats
        /// that as "no data".
        /// </summary>
        public bool Read(out ArrayList Output)
        {
            try
            {
                Output = null;
                if (Sock != null && Sock.Connected)
                {
                    if (Sock.Available > 0)
                    {
                        Output = new ArrayList();
                        // The buffer is sized from a snapshot of Available. Receive may return
                        // fewer bytes, so only BytesRcvd bytes are copied into Output.
                        byte[] TmpVarIn = new byte[Sock.Available];
                        int BytesRcvd = Sock.Receive(TmpVarIn);
                        for (int i = 0; i < BytesRcvd; i++) Output.Add(TmpVarIn[i]);
                        TestConsoleOut("Получено " + BytesRcvd + " байт из " + TmpVarIn.Length + ": " + new cMessage(TmpVarIn).ToString());
                        return true;
                    }
                    else
                    { TestConsoleOut("Считывать нечего"); return false; }
                }
                else
                { TestConsoleOut("Не открыт сокет"); return false; }
            }
            catch (SocketException ex)
            {
                TestConsoleOut("Ошибка при отправке: " + ex.Message);
                Output = null;
                return false;
            }
        }
    }
}
