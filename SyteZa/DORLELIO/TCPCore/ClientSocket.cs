/*
 * Keeps one TCP connection to a fixed IPv4 server address and port and exchanges messages over it,
 * each framed as a 4-byte length followed by that many payload bytes. ConnectToServer opens the
 * socket, checks it for a pending error and starts a background thread running StartReceive. That
 * loop reads frames and passes each payload to OnRemoteCommand until the peer closes or a read
 * fails, then calls Disconnected to close the socket and report it. SendCommand frames outgoing
 * bytes the same way. Errors are not thrown to callers but reported through OnSocketException, and
 * the socket and thread fields are shared between the caller's thread and the receive thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mitevo.Common.Threading;
using SyteZa.MiteVo.Enums;

namespace SyteZa.DORLELIO.TCPCore
{
    /// <summary>
    /// Each instance holds at most one socket at a time; a new ConnectToServer call replaces the
    /// previous one.
    /// </summary>
    public class ClientSocket
    {
        #region Variables

        /// <summary>
        /// Upper bound on a payload in bytes. It is checked on each incoming length prefix and
        /// before each send, so a bad prefix cannot make the receiver allocate an oversized buffer.
        /// </summary>
        private const int MaxCommandLength = 9437184;

        private readonly int m_portListener;
        private readonly IPAddress m_serverAddr;
        /// <summary>
        /// Current connection. Only Disconnected and a failed connect set it to null, which is what
        /// Connected and Disconnected test.
        /// </summary>
        private Socket m_socketClient;
        /// <summary>
        /// Thread running StartReceive for the current socket. ConnectToServer joins it before
        /// opening a replacement.
        /// </summary>
        private Thread m_thdRecv;

        #endregion

        #region Delegate Events

        public delegate void NotifyClientExceptionsSocket(Exception exception);
        public delegate void NotifyClientEventSocket(ClientCommand sckCommand);
        public delegate void NotifyClientEventCommand(ReceiveCommand cmd);
        /// <summary>
        /// In this class the received, current and total arguments are all the payload length,
        /// because a message is read completely before this fires.
        /// </summary>
        public delegate void NotifyClientReceive(int receive, int current, int total);
        public delegate void NotifyClientSend(int send, int current, int total);

        #endregion

        #region Events

        public event NotifyClientExceptionsSocket OnSocketException;
        public event NotifyClientEventSocket OnSocketEvent;
        public event NotifyClientEventCommand OnCommand;
        /// <summary>
        /// Receives the payload alone, without the 4-byte length prefix.
        /// </summary>
        public event Action<byte[]> OnRemoteCommand;
        public event NotifyClientReceive OnReceive;
        public event NotifyClientSend OnSend;
        #endregion

        #region Constructor

        /// <summary>
        /// constructor for ClientSocket
        /// <param name="address">IP Address</param>
        /// <param name="port">Port number of the server</param>
        /// </summary>
        public ClientSocket(IPAddress address, int port)
        {
            m_serverAddr = address;
            m_portListener = port;
        }
        #endregion

        #region Properties
        public bool Connected
        {
            // Socket.Connected reflects the last operation on the socket, so it can stay true
            // after the peer has gone; the receive loop's poll detects that case.
            get { return m_socketClient != null && m_socketClient.Connected; }
        }

        public Socket RealSocket
        {
            get { return m_socketClient; }
        }

        #endregion

        #region Connection Methods

        public void ConnectToServer()
        {
            try
            {
                // Closing any earlier socket first means a reconnect never leaves two live
                // sockets. Its receive thread is let finish first, so that it neither reads the
                // new socket nor clears it when it reports its own disconnection.
                Disconnect();
                Thread oldReceive = m_thdRecv;
                if (oldReceive != null && oldReceive != Thread.CurrentThread)
                    oldReceive.Join();
                m_socketClient = new Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Stream,
                    ProtocolType.Tcp);

                IPEndPoint endPoint = new IPEndPoint(m_serverAddr, m_portListener);
                m_socketClient.Connect(endPoint);

                // The timeout is in microseconds, so this waits up to 5 seconds. True means an
                // error is pending, and the connection is dropped without starting the receive
                // thread.
                bool blockingState = m_socketClient.Poll(5000000, SelectMode.SelectError);
                if (blockingState)
                {
                    OnSocketEvent?.Invoke(ClientCommand.Disconnected);
                    m_socketClient = null;
                }
                else
                {
                    // The thread is created here but started only after keep-alive is set, and
                    // before Connected is raised.
                    m_thdRecv = new MonitoredThread(StartReceive).Thread;

                    try
                    {
                        // A failure here is reported but does not abort the connection.
                        m_socketClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
                    }
                    catch (Exception e)
                    {
                        InvokeSocketException(e);
                    }

                    m_thdRecv.Start();
                    OnSocketEvent?.Invoke(ClientCommand.Connected);
                }
            }
            catch (Exception exc)
            {
                InvokeSocketException(exc);
            }

        }

        /// <summary>
        /// Leaves m_socketClient set; only Disconnected clears it. Shutdown and Close are tried
        /// separately so that Close still runs when Shutdown throws.
        /// </summary>
        public void Disconnect()
        {
            if (m_socketClient == null) return;

            try
            {
                m_socketClient.Shutdown(SocketShutdown.Both);
            }
            catch (Exception exc)
            {
                InvokeSocketException(exc);
            }

            try
            {
                m_socketClient.Close();
            }
            catch (Exception exc)
            {
                InvokeSocketException(exc);
            }
        }

        /// <summary>
        /// Runs on the receive thread once its loop ends. The null check skips the event when the
        /// field has already been cleared.
        /// </summary>
        private void Disconnected()
        {
            Disconnect();
            if (m_socketClient == null) return;

            OnSocketEvent?.Invoke(ClientCommand.Disconnected);

            m_socketClient = null;
            m_thdRecv = null;
        }
        #endregion

        #region Receive/Send Methods

        private void StartReceive()
        {
            while (true)
            {
                // Becomes false after Disconnect closes the socket, which ends the loop.
                if (!Connected) break;

                try
                {
                    // Nothing is read until bytes are waiting. Poll waits up to 100 ms for them;
                    // readable with nothing to read means the server closed the connection.
                    if (m_socketClient.Available == 0)
                    {
                        if (m_socketClient.Poll(100000, SelectMode.SelectRead) && m_socketClient.Available == 0)
                            break;
                        continue;
                    }

                    // Both reads block until their byte count has fully arrived.
                    int commandLength = GetCommandLength(m_socketClient);
                    byte[] totalCommand = GetCommandData(m_socketClient, commandLength);
                    OnReceive?.Invoke(commandLength, commandLength, commandLength);

                    OnRemoteCommand?.Invoke(totalCommand);
                }
                catch (Exception exc)
                {
                    InvokeSocketException(exc);
                    break;
                }
            }

            Disconnected();
        }

        /// <summary>
        /// Reads one byte and casts it to DriverCommandType without checking that the value is
        /// defined.
        /// </summary>
        static DriverCommandType GetCommandType(Socket socket)
        {
            byte[] bytCommandType = new byte[1];

            // Receive the command type
            int countRead = socket.Receive(bytCommandType);

            // Did we really receive something?
            if (countRead <= 0)
                throw new InvalidDataException(
                    "The client's command has an incorrect size: DriverCommandType");

            return (DriverCommandType)bytCommandType[0];
        }

        static int GetCommandLength(Socket socket)
        {
            // Receive the command length; one Receive may return fewer than 4 bytes, so it is
            // read in a loop like the payload (which throws when the peer has closed)
            byte[] bytCommandLength = GetCommandData(socket, 4);

            // On a little-endian machine, the bytes 10 00 00 00 give 16. A length of 0 passes, and
            // GetCommandData then returns an empty array.
            int commandLength = BitConverter.ToInt32(bytCommandLength, 0);
            if (commandLength < 0 || commandLength > MaxCommandLength)
                throw new InvalidDataException(
                    "The client's command has an incorrect size: Command Length");

            return commandLength;
        }

        static bool IsCompressed(Socket socket)
        {
            byte[] bytIsCompressed = new byte[1];

            // Receive the compression flag
            int countRead = socket.Receive(bytIsCompressed);

            // Did we really receive something?
            if (countRead <= 0)
                throw new InvalidDataException(
                    "The client's command has an incorrect size: Is Compressed");

            // Only the value 2 means compressed; every other byte gives false.
            return bytIsCompressed[0] == 2;
        }

        static byte[] GetCommandData(Socket socket, int commandLength)
        {
            byte[] bytCommand = new byte[commandLength];

            // Now get the command itself
            int totalCountRead = 0;
            
            // Receive may return fewer bytes than requested. For example, a 100-byte payload
            // arriving as 60 and then 40 makes the second call ask for 40 bytes at offset 60.
            while (totalCountRead < commandLength)
            {
                int currentCommandSize = commandLength - totalCountRead;
                int countRead = socket.Receive(bytCommand, totalCountRead, currentCommandSize, SocketFlags.None);
                if (countRead <= 0)
                    throw new InvalidDataException(
                        "The client's command has an incorrect size: Is Compressed");

                totalCountRead += countRead;
            }

            return bytCommand;
        }

        //Function to send the messages from client to server
        public bool SendCommand(byte[] cmd)
        {
            // Empty or oversized payloads are refused with false rather than an exception.
            if (cmd.Length == 0 || cmd.Length > MaxCommandLength)
                return false;

            if (!Connected) return false;

            try
            {
                // For a 3-byte command this builds a 7-byte frame: the length as 03 00 00 00 on a
                // little-endian machine, then the payload.
                byte[] clength = new byte[4 + cmd.Length];
                byte[] length = BitConverter.GetBytes(cmd.Length);
                length.CopyTo(clength, 0);
                cmd.CopyTo(clength, 4);

                SendMessage(clength);

                OnSend?.Invoke(cmd.Length, cmd.Length, cmd.Length);

                return true;
            }
            catch (Exception exc)
            {
                InvokeSocketException(exc);
                return false;
            }
        }

        /// <summary>
        /// Loops because Send may accept only part of the buffer. Exceptions go to SendCommand's
        /// catch.
        /// </summary>
        private void SendMessage(byte[] message)
        {
            int totalLen = message.Length;

            int totalCountWrite = 0;
            while (totalCountWrite < totalLen)
            {
                int available = totalLen - totalCountWrite;
                int countWrite = m_socketClient.Send(message, totalCountWrite, available, 0);
                
                totalCountWrite += countWrite;
            }
        }

        /// <summary>
        /// Writes one raw byte with no length prefix and reports only whether Send threw. Before
        /// any connect the field is null, so the call throws and false is returned.
        /// </summary>
        public bool PingServer()
        {
            try
            {
                m_socketClient.Send(new byte[] { 1 });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Single reporting point for all caught exceptions; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void InvokeSocketException(Exception exception)
        {
            OnSocketException?.Invoke(exception);
        }
        #endregion
    }
}
