/*
 * Checks the driver protocol two ways. Byte commands built by SendCommand are parsed back through
 * ReceiveCommand. The TCP client, ServerProxy and QueueSender are run against an in-process Peer
 * that acts as the dispatch server. Peer reads and writes frames made of a four-byte length
 * followed by a RemoteCommand payload. Socket tests call Peer.Connect before the client is used,
 * and several tests re-point ServerProxy.Instance with InitializeProxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Service;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Server.Drivers;
using SyteZa.DORLELIO.TCPCore;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.Enums;
using Xunit;

namespace DraroDor.Tests
{
    public class ProtocolTests
    {
        // The loopback address is looked up by name, so no address is written here.
        static readonly IPAddress Local = Dns.GetHostAddresses("localhost").First(a => a.AddressFamily == AddressFamily.InterNetwork);

        /// <summary>
        /// The first byte of a sent command is a marker and the rest is the body; plain commands
        /// start with 1 and zipped ones with 2, and a marker of 2 tells ReceiveCommand to unzip.
        /// </summary>
        static ReceiveCommand Read(byte[] sent)
        {
            return new ReceiveCommand(sent.Skip(1).ToArray(), sent[0] == 2);
        }

        [Fact]
        public void OldCommandsAreReadBackPlainAndZipped()
        {
            var time = new DateTime(2020, 5, 1, 10, 0, 0);
            // CommandNumber is set to 42 so its round trip can be checked; the message below
            // leaves it unset and reads back as -1.
            var plain = new SendCommand("dev", 7, "A001") { CommandNumber = 42 }.SetGeoLocationData(55.5f, 37.25f, 40f, 1, time);
            Assert.Equal(1, plain[0]);
            var rc = Read(plain);
            Assert.Equal(DorlelioCommand.SetGeoLocationData, rc.Command);
            Assert.Equal(42, rc.CommandNumber);
            Assert.Equal(7, rc.DriverID);
            Assert.False(rc.IsLogin);
            float lat, lon, speed; byte gps; DateTime utc;
            Assert.True(rc.GetGeoLocationData(out lat, out lon, out speed, out gps, out utc));
            Assert.Equal(new object[] { 55.5f, 37.25f, 40f, (byte)1, time }, new object[] { lat, lon, speed, gps, utc });

            // SendMessage output carrying Cyrillic text and a voice byte array comes out with
            // marker 2, so this half checks the zipped path through Read.
            var zipped = new SendCommand("dev").SendMessage(7, 123m, "Привет", new byte[] { 1, 2, 3 });
            Assert.Equal(2, zipped[0]);
            rc = Read(zipped);
            Assert.Equal(DorlelioCommand.SendMessage, rc.Command);
            Assert.Equal("dev", rc.DeviceID);
            Assert.Equal(-1, rc.CommandNumber);
            int driver; decimal id; string text; byte[] voice;
            Assert.True(rc.SendMessage(out driver, out id, out text, out voice));
            Assert.Equal(new object[] { 7, 123m, "Привет" }, new object[] { driver, id, text });
            Assert.Equal(new byte[] { 1, 2, 3 }, voice);
        }

        [Fact]
        public void OrderLocationKeepsItsPosition()
        {
            var address = new AddressInfo { CityName = "Town", StreetName = "Main" };
            address.GeoPoint.Latitude = 55.5;
            address.GeoPoint.Longitude = 37.25;
            AddressInfo read;
            Assert.True(Read(new SendCommand("dev").OrderLocationToBytes(address)).ReceiveOnOrderLocation(out read));
            Assert.Equal(new object[] { "Town", "Main", 55.5, 37.25 }, new object[] { read.CityName, read.StreetName, read.GeoPoint.Latitude, read.GeoPoint.Longitude });
        }

        /// <summary>A dispatch server end: takes one client and reads its framed RemoteCommands.</summary>
        sealed class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, and Port reads back the one chosen.
            /// </summary>
            readonly TcpListener m_listener = new TcpListener(Local, 0);
            Socket m_socket;
            public Peer() { m_listener.Start(); }
            public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

            public ClientSocket Connect(ClientSocket client = null)
            {
                // The accept is started before the client connects so Connect does not block; its
                // Result is waited on only after ConnectToServer returns.
                var accept = m_listener.AcceptSocketAsync();
                if (client == null)
                {
                    client = new ClientSocket(Local, Port);
                    // Only a client made here gets a RemoteCommandReceiver handler; a client
                    // passed in keeps the handlers its test attached.
                    client.OnRemoteCommand += new RemoteCommandReceiver().Handle;
                }
                client.ConnectToServer();
                m_socket = accept.Result;
                // The 10 s receive timeout makes Next fail rather than hang if the client never
                // sends the expected frame.
                m_socket.ReceiveTimeout = 10000;
                return client;
            }

            byte[] ReadBytes(int n)
            {
                var data = new byte[n];
                for (int read = 0; read < n; )
                {
                    // Receive may return fewer bytes than asked, so the loop resumes at the offset
                    // already read; a return of zero means the client closed, and it becomes a
                    // SocketException.
                    int got = m_socket.Receive(data, read, n - read, SocketFlags.None);
                    if (got <= 0) throw new SocketException();
                    read += got;
                }
                return data;
            }

            public RemoteCommand Next()
            {
                // The inner call reads the four-byte length prefix in BitConverter's byte order,
                // and the outer call reads exactly that many payload bytes; a prefix of 20, for
                // example, leads to a 20-byte read.
                return RemoteCommandHelper.GetCommand(ReadBytes(BitConverter.ToInt32(ReadBytes(4), 0)));
            }

            // The frame goes out in two parts split inside the length, as a slow link may deliver it.
            public void Send(byte[] payload)
            {
                // A 5-byte payload gives a 9-byte frame, sent as bytes 0–1 and then bytes 2–8
                // after a 100 ms pause, so the client must join a split length.
                var frame = BitConverter.GetBytes(payload.Length).Concat(payload).ToArray();
                m_socket.Send(frame, 0, 2, SocketFlags.None);
                Thread.Sleep(100);
                m_socket.Send(frame, 2, frame.Length - 2, SocketFlags.None);
            }

            public void Dispose()
            {
                // m_socket is null when Connect was never called, and then only the listener is
                // stopped.
                if (m_socket != null) m_socket.Close();
                m_listener.Stop();
            }
        }

        [Fact]
        public void ServerProxyCallReturnsThePeersTypedAnswer()
        {
            using (var peer = new Peer())
            {
                var socket = peer.Connect();
                ServerProxy.Instance.InitializeProxy(socket);
                // The peer answers on its own thread because GetCars blocks the test thread until
                // the reply arrives.
                var server = new Thread(() =>
                {
                    var request = peer.Next();
                    var driverId = request.GetParameter<int>("driverId");
                    // The reply carries the request's CommandId, and driverId*10 and "A"+driverId
                    // tie the result to the parameter sent, so 3 gives ShortCarInfo(30, "A3").
                    peer.Send(RemoteCommandHelper.GetBinaryCommandResult(request.CommandId,
                        new[] { new ShortCarInfo(driverId * 10, "A" + driverId) }, string.Empty));
                }) { IsBackground = true };
                server.Start();

                var cars = ServerProxy.Instance.GetCars(3);

                Assert.Equal(new[] { new ShortCarInfo(30, "A3") }, cars);
                // After the call the client reports its duration in a separate
                // SendExecuteCommandTime frame that names the command.
                var timing = peer.Next();
                Assert.Equal(new object[] { "SendExecuteCommandTime", "GetCars" }, new object[] { timing.Command, timing.GetParameter<string>("commandName") });
                socket.Disconnect();
            }
        }

        [Fact]
        public void ASecondConnectKeepsItsNewConnection()
        {
            using (var peer = new Peer())
            {
                var socket = new ClientSocket(Local, peer.Port);
                var handling = new ManualResetEvent(false);
                var release = new ManualResetEvent(false);
                // The handler signals that a command is being handled and then blocks, holding the
                // first connection's receive thread inside the command until release is set.
                socket.OnRemoteCommand += command => { handling.Set(); release.WaitOne(); };
                peer.Connect(socket);
                var events = new List<ClientCommand>();
                // This is subscribed after the first connect, so only events from the reconnect
                // are recorded; the lock guards the list in case they are raised on another
                // thread.
                socket.OnSocketEvent += command => { lock (events) events.Add(command); };
                // The first connection's receive thread is still in a command when the client connects again; it
                // ends with its own socket and does not go on to read the new one.
                peer.Send(new byte[] { 1 });
                Assert.True(handling.WaitOne(5000));
                // Release comes 300 ms later, while the second Connect is under way, so the old
                // receive thread resumes while the new connection is live.
                new Thread(() => { Thread.Sleep(300); release.Set(); }) { IsBackground = true }.Start();
                peer.Connect(socket);
                // The 500 ms wait outlasts that release and gives the old thread time to finish,
                // so any effect it had on the new socket would show in Connected or in the event
                // list.
                Thread.Sleep(500);
                Assert.True(socket.Connected);
                // Exactly one Disconnected and then one Connected are expected, so the old
                // thread's end must add no further event.
                lock (events) Assert.Equal("Disconnected Connected", string.Join(" ", events));
                socket.Disconnect();
            }
        }

        [Fact]
        public void CallWithoutConnectionThrowsAtOnce()
        {
            // Port 1 with no ConnectToServer leaves the client unconnected.
            ServerProxy.Instance.InitializeProxy(new ClientSocket(Local, 1));
            var watch = Stopwatch.StartNew();
            // The driver's own TimeoutException is named in full because System also declares one.
            Assert.Throws<SyteZa.DORLELIO.Server.Drivers.TimeoutException>(() => ServerProxy.Instance.GetCars(3));
            // A result under 5 s shows the call fails at once instead of waiting out a reply
            // timeout.
            Assert.True(watch.ElapsedMilliseconds < 5000);
        }

        [Fact]
        public void QueueSenderResendsUntilConfirmed()
        {
            using (var peer = new Peer())
            {
                var socket = peer.Connect();
                ServerProxy.Instance.InitializeProxy(socket);
                // The sender reads the connection from the application, which holds the socket it connected.
                var app = new AppInstance();
                // m_clientSocket is private, so reflection puts the connected client into the
                // AppInstance.
                typeof(AppInstance).GetField("m_clientSocket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, socket);
                var queue = new QueueSender { AppInstance = app };
                queue.Start();
                var item = new SendCommandItem { Type = DorlelioCommand.OrderConfirmation, NeedConfirmation = true, Data = new object[] { 5, OrderChoice.Accept } };
                // With NeedConfirmation set, the item stays queued after sending until
                // CommandConfirmationReceived gets its command number.
                queue.Add(item, true, "dev", 7, "A001");

                // Queued commands reach the peer wrapped in a SendOldCommand frame, and Read
                // unwraps the marked bytes held in its command parameter.
                Func<ReceiveCommand> nextOld = () =>
                {
                    var frame = peer.Next();
                    Assert.Equal("SendOldCommand", frame.Command);
                    return Read(frame.GetParameter<byte[]>("command"));
                };
                var first = nextOld();
                Assert.Equal(DorlelioCommand.OrderConfirmation, first.Command);
                int orderId; OrderChoice choice;
                Assert.True(first.OrderConfirmation(out orderId, out choice));
                Assert.Equal(new object[] { 5, OrderChoice.Accept }, new object[] { orderId, choice });

                // Unconfirmed, it is sent again once its wait is over (Reset ends the wait).
                Assert.Equal(1, queue.Count);
                Thread.Sleep(300);
                queue.Reset();
                // A resend reuses the command number, which is what lets a single confirmation
                // clear it.
                Assert.Equal(first.CommandNumber, nextOld().CommandNumber);

                queue.CommandConfirmationReceived(first.CommandNumber);
                // Removal happens on the sender's own thread, so Count is polled for up to 50 ×
                // 100 ms = 5 s.
                for (int i = 0; i < 50 && queue.Count > 0; i++) Thread.Sleep(100);
                Assert.Equal(0, queue.Count);
                // The sender is stopped before the socket is closed.
                queue.Stop();
                socket.Disconnect();
            }
        }
    }
}
