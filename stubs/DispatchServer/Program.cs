// Stand-in for the taxi dispatch server, the server that commands the drivers' devices; none can
// be had here. A console program (run with mono) that listens on 127.0.0.1, port 4020 or the port given as its first
// argument, and talks to the client with the project's own protocol classes: frames of [Int32 length][TinyFormatter
// (RemoteCommand)] as ClientSocket writes them, RemoteCommands of IServerProxy answered by name as ServerService does it
// on the client, and old commands (SendOldCommand) read with ReceiveCommand and answered with SendCommand's builders.
// Its answers come from data.xml beside it (or the file given as the second argument) and from what the client sent;
// changes stay in memory. It prints each command it receives, and the operator pushes commands to the connected
// drivers by typing them into its console ("help" lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using MiteVo.DRABETRO.DriverClient.Service;
using Mitevo.Drabetro.Tariffs2;
using Mitevo.Update.IO;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Server.Drivers;
using SyteZa.DORLELIO.TCPCore;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.GeoUtils;
using SyteZa.MiteVo.Tariffs2;

namespace DispatchServer
{
    public static class Program
    {
        internal static readonly object Lock = new object(); // guards the data and the sessions
        internal static readonly List<Session> Sessions = new List<Session>();
        internal static XElement Data;
        internal static string Folder;

        const string Help = @"Operator's commands (pushed to every connected device):
  offer ORDER                 order offer              yours ORDER [TEXT]   the order is the driver's
  change ORDER [TEXT]         order changed (TEXT becomes its message)
  take ORDER [TEXT]           order taken away         status STATUS [ORDER]  driver status (ClientStatus name)
  msg TEXT                    text message from the dispatcher     info TEXT   notice (general command)
  bourse ORDER / unbourse ORDER   order put on / taken off the exchange     auction AUCTION   auction
  external ORDER / unexternal ORDER   external order offered / withdrawn    remind ORDER   preliminary order reminder
  qiwi TEXT                   QIWI result              notify / delivered   notify the customer / customer notified
  show ELEMENT                the data (Driver, Order, Auction, ...)       help";

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4020;
            string file = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
            Folder = Path.GetDirectoryName(file);
            Data = XElement.Load(file);
            // StartTime "+N" is N minutes from the start.
            foreach (var a in Data.Descendants().Attributes("StartTime").Where(a => a.Value.StartsWith("+")).ToList())
                a.Value = DateTime.Now.AddMinutes(int.Parse(a.Value, Db.Inv)).ToString("yyyy-MM-dd HH:mm", Db.Inv);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Dispatch server on 127.0.0.1:{0}, data {1}. Type help for the operator's commands.", port, file);
            new Thread(() => { while (true) new Session(listener.AcceptTcpClient()); }) { IsBackground = true }.Start();
            for (string line; (line = Console.ReadLine()) != null; )
            {
                try { lock (Lock) Run(line.Trim()); }
                catch (Exception ex) { Console.WriteLine("error: " + (ex.InnerException ?? ex).Message); }
            }
            Thread.Sleep(Timeout.Infinite); // no console (started in the background): serve until stopped
        }

        static void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string verb = words[0].ToLowerInvariant(), arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
            if (verb == "help") Console.WriteLine(Help + "\nConnected devices: " + Sessions.Count);
            else if (verb == "show") foreach (var e in Data.Elements(arg)) Console.WriteLine(e.ToString(SaveOptions.DisableFormatting));
            else if (Sessions.Count == 0) Console.WriteLine("no device is connected");
            else foreach (var session in Sessions.ToArray()) session.Operate(verb, arg, rest, line.Substring(words[0].Length).Trim());
        }
    }

    /// <summary>
    /// The data file: elements whose attributes are named as the properties of the types built from them.
    /// </summary>
    static class Db
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static IEnumerable<XElement> All(string name) { return Program.Data.Elements(name); }
        public static XElement Get(string name, string key, object value) { return All(name).FirstOrDefault(e => Str(e, key) == Convert.ToString(value, Inv)); }
        public static XElement Find(string name, string key, string value) { return Get(name, key, value) ?? throw new Exception("no " + name + " " + value); }
        public static string Str(XElement e, string name) { return (string)e?.Attribute(name) ?? string.Empty; }
        public static int Int(XElement e, string name) { int i; return int.TryParse(Str(e, name), out i) ? i : 0; }
        public static bool Bool(XElement e, string name) { return Str(e, name).ToLowerInvariant() == "true"; }
        public static List<string> List(XElement e, string name) { return Str(e, name).Split(';').Where(s => s != string.Empty).ToList(); }
        public static IEnumerable<T> Take<T>(IEnumerable<T> items, int max) { return max > 0 ? items.Take(max) : items; }
        public static LatLong Point(XElement e, string name) { return Str(e, name) == string.Empty ? new LatLong() : (LatLong)Parse(Str(e, name), typeof(LatLong)); }
        public static string Text(LatLong p) { return p.Latitude.ToString(Inv) + "," + p.Longitude.ToString(Inv); }

        public static bool OnDevice(XElement driver, string deviceId) { var l = List(driver, "Devices"); return l.Contains("*") || l.Contains(deviceId); }
        public static ShortNameInfo Short(XElement driver) { return new ShortNameInfo { Id = Int(driver, "Id"), Name = Str(driver, "Name") }; }
        public static IEnumerable<XElement> Cars(XElement driver) { return List(driver, "Cars").Select(id => Get("Car", "CarID", id)).Where(c => c != null); }
        public static IEnumerable<XElement> Orders(XElement driver) { return All("Order").Where(o => driver != null && Int(o, "Driver") == Int(driver, "Id")); }
        // The order the driver is on: the one taken last, or named by the operator's status command.
        public static int CurrentOrder(XElement driver) { return Orders(driver).Where(o => Bool(o, "Current")).Select(o => Int(o, "OrderId")).DefaultIfEmpty(-1).First(); }
        public static ClientStatus Status(XElement driver) { return driver == null ? ClientStatus.Unknown : Str(driver, "Status") == string.Empty ? ClientStatus.Offline : (ClientStatus)Parse(Str(driver, "Status"), typeof(ClientStatus)); }
        public static OrderType Type(XElement order) { return Str(order, "Type") == string.Empty ? OrderType.Unknown : (OrderType)Parse(Str(order, "Type"), typeof(OrderType)); }
        public static Phone[] Phones(XElement driver)
        {
            return List(driver, "Phones").Select(p => p.Split(':')).Select(p => new Phone(p[0], p.Length > 1 ? (PhoneType)Parse(p[1], typeof(PhoneType)) : PhoneType.MobileWork)).ToArray();
        }
        public static ActiveDriverInfo Active(XElement d) { return new ActiveDriverInfo(Int(d, "Id"), Str(d, "Name"), Status(d), Phones(d), Point(d, "GeoPoint")); }
        public static EmployeeInfo Employee(XElement driver) { var info = Make<EmployeeInfo>(driver); info.Phones = Phones(driver); return info; }

        /// <summary>
        /// The tariff of the driver's current order, else the first one, in RawTariffParameter text.
        /// </summary>
        public static string Tariff(XElement driver)
        {
            var tariff = Get("Tariff", "Id", Int(Get("Order", "OrderId", CurrentOrder(driver)), "BasicTariffId")) ?? All("Tariff").FirstOrDefault();
            return tariff == null ? string.Empty : tariff.Value.Trim();
        }

        /// <summary>
        /// The files of the latest version that the client lacks or has with another checksum.
        /// </summary>
        public static AppFileChangeInfo[] Changes(AppFileInfo[] have)
        {
            var files = Program.Data.Element("Version")?.Elements("File") ?? Enumerable.Empty<XElement>();
            return files.Select(f => new AppFileInfo(Path.Combine(Program.Folder, Str(f, "Source")), Str(f, "RelativePath"), new Uri(Path.Combine(Program.Folder, Str(f, "Source"))).AbsoluteUri))
                .Select(f => new { f, old = (have ?? new AppFileInfo[0]).FirstOrDefault(h => h.ComparePath(f)) })
                .Where(x => x.old == null || !x.old.Compare(x.f))
                .Select(x => new AppFileChangeInfo(x.f, x.old == null ? AppFileChangeType.AddFile : AppFileChangeType.UpdateFile)).ToArray();
        }

        /// <summary>
        /// Builds a T from the attributes named as its properties (any setter). A value that does not fit the
        /// property (e.g. a route given as text) is left out.
        /// </summary>
        public static T Make<T>(XElement e)
        {
            var item = (T)Activator.CreateInstance(typeof(T), true);
            foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var a = e.Attributes().FirstOrDefault(x => string.Equals(x.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase));
                if (a == null || p.GetSetMethod(true) == null) continue;
                try { p.GetSetMethod(true).Invoke(item, new[] { Parse(a.Value, p.PropertyType) }); }
                catch (Exception) { }
            }
            return item;
        }

        public static object Parse(string s, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(LatLong)) { var p = s.Split(','); return new LatLong(double.Parse(p[0], Inv), double.Parse(p[1], Inv)); }
            if (type == typeof(List<LatLong>)) return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => (LatLong)Parse(x, typeof(LatLong))).ToList();
            if (type == typeof(LatLong[])) return ((List<LatLong>)Parse(s, typeof(List<LatLong>))).ToArray();
            return Convert.ChangeType(s, type, Inv);
        }
    }

    /// <summary>
    /// One connected device: its frames, its login and the commands for it.
    /// </summary>
    public class Session
    {
        readonly TcpClient m_tcp;
        readonly NetworkStream m_stream;
        readonly List<Action> m_after = new List<Action>(); // pushes that follow the answer of the command in hand
        int m_number; // numbers of the old commands pushed with a confirmation asked
        string m_deviceId = string.Empty, m_carNumber = string.Empty;
        XElement m_driver;
        ClientStatus m_beforeAlarm = ClientStatus.Free;

        public Session(TcpClient tcp)
        {
            m_tcp = tcp;
            m_stream = tcp.GetStream();
            lock (Program.Lock) Program.Sessions.Add(this);
            Print("connected");
            new Thread(Receive) { IsBackground = true }.Start();
        }

        int DriverId { get { return Db.Int(m_driver, "Id"); } }

        void Print(string text)
        {
            Console.WriteLine("{0:HH:mm:ss} [{1}] {2}", DateTime.Now, m_driver != null ? Db.Str(m_driver, "Login") : m_deviceId, text);
        }

        #region Frames

        void Receive()
        {
            try
            {
                while (true)
                {
                    var command = RemoteCommandHelper.GetCommand(ReadBytes(BitConverter.ToInt32(ReadBytes(4), 0)));
                    lock (Program.Lock) Handle(command);
                }
            }
            catch (Exception ex)
            {
                Print("disconnected (" + ex.Message + ")");
            }
            lock (Program.Lock) Program.Sessions.Remove(this);
            m_tcp.Close();
        }

        byte[] ReadBytes(int length)
        {
            var data = new byte[length];
            for (int done = 0, count; done < length; done += count)
                if ((count = m_stream.Read(data, done, length - done)) <= 0) throw new EndOfStreamException("closed by the client");
            return data;
        }

        void Write(byte[] payload)
        {
            var frame = BitConverter.GetBytes(payload.Length).Concat(payload).ToArray();
            lock (m_stream) m_stream.Write(frame, 0, frame.Length);
        }

        void Push(RemoteCommands command, params RemoteParameter[] parameters)
        {
            Write(RemoteCommandHelper.GetBinaryCommand(command, parameters));
        }

        void PushOld(Func<SendCommand, byte[]> build, bool confirm = false)
        {
            var sc = m_driver != null ? new SendCommand(m_deviceId, DriverId, m_carNumber) : new SendCommand(m_deviceId);
            if (confirm) sc.CommandNumber = ++m_number;
            var command = build(sc);
            if (command.Length == 0) Print("  SendCommand could not build the answer");
            else Push(RemoteCommands.SendOldCommand, new RemoteParameter("command", command));
        }

        /// <summary>
        /// Runs the method of this class named as the command, with the parameters matched by name as the
        /// client's RemoteCommandReceiver does, and answers when the command has an id.
        /// </summary>
        void Handle(RemoteCommand command)
        {
            if (command.IsResult) { Print("result " + command.CommandId + ": " + Show(command.Result) + " " + command.Exception); return; }
            object result = null;
            string error = string.Empty;
            try
            {
                var method = Enum.IsDefined(typeof(RemoteCommands), command.Command ?? string.Empty) ? GetType().GetMethod(command.Command) : null;
                if (method == null) throw new NotSupportedException("Unknown command " + command.Command);
                var parameters = method.GetParameters();
                var args = parameters.Select(p => command.GetParameter(p.Name, p.ParameterType)).ToArray();
                if (method.Name != "SendOldCommand")
                    Print(command.Command + "(" + string.Join(", ", parameters.Select((p, i) => p.Name + "=" + Show(args[i]))) + ")");
                result = method.Invoke(this, args);
                if (method.ReturnType != typeof(void)) Print("  -> " + Show(result));
            }
            catch (Exception ex)
            {
                error = (ex.InnerException ?? ex).Message;
                Print("  error: " + error);
            }
            if (!string.IsNullOrEmpty(command.CommandId))
                Write(RemoteCommandHelper.GetBinaryCommandResult(command.CommandId, result, error));
            foreach (var action in m_after) action();
            m_after.Clear();
        }

        static string Show(object value, int depth = 0)
        {
            if (value == null) return "null";
            if (value is byte[]) return ((byte[])value).Length + " bytes";
            if (value is LatLong) return Db.Text((LatLong)value);
            if (value is string || value.GetType().IsPrimitive || value is Enum || value is decimal || value is DateTime) return Convert.ToString(value, Db.Inv);
            if (value is System.Collections.IEnumerable)
                return "[" + string.Join("; ", ((System.Collections.IEnumerable)value).Cast<object>().Select(v => Show(v, depth + 1))) + "]";
            if (depth > 1) return value.GetType().Name;
            return "{" + string.Join(", ", value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                                                  .Select(p => p.Name + "=" + Show(p.GetValue(value, null), depth + 1))) + "}";
        }

        #endregion

        #region Login and orders

        XElement AddToDevice(string login, string password)
        {
            var driver = Db.All("Driver").FirstOrDefault(d => Db.Str(d, "Login") == login && Db.Str(d, "Password") == password);
            if (driver != null && !Db.OnDevice(driver, m_deviceId))
                driver.SetAttributeValue("Devices", string.Join(";", Db.List(driver, "Devices").Concat(new[] { m_deviceId })));
            return driver;
        }

        RegistrationResult Authenticate(string deviceId, int driverId, string carNumber, out AuthenticationForbiddenReason reason)
        {
            m_deviceId = deviceId ?? string.Empty;
            reason = AuthenticationForbiddenReason.None;
            var driver = Db.Get("Driver", "Id", driverId);
            if (driver == null || !Db.OnDevice(driver, m_deviceId)) return RegistrationResult.RegistrationDriver;
            if (!Db.Cars(driver).Any(c => Db.Str(c, "CarNumber") == carNumber)) return RegistrationResult.RegistrationCar;
            if (Db.Str(driver, "Name") == string.Empty) reason |= AuthenticationForbiddenReason.NameIsEmpty;
            if (Db.Phones(driver).Length == 0) reason |= AuthenticationForbiddenReason.PhoneIsEmpty;
            if (reason != AuthenticationForbiddenReason.None) return RegistrationResult.RegistrationFail;
            m_driver = driver;
            m_carNumber = carNumber;
            if (Db.Status(driver) == ClientStatus.Offline) driver.SetAttributeValue("Status", ClientStatus.Free);
            m_after.Add(PushState);
            return RegistrationResult.RegistrationOk;
        }

        void PushState()
        {
            if (m_driver != null)
                Push(RemoteCommands.SetDriverState, new RemoteParameter("currentOrderId", Db.CurrentOrder(m_driver)), new RemoteParameter("newStatus", Db.Status(m_driver).ToString()));
        }

        /// <summary>
        /// A free order, or one the driver has, becomes the driver's.
        /// </summary>
        bool Take(XElement order)
        {
            if (order == null || m_driver == null || (Db.Int(order, "Driver") != 0 && Db.Int(order, "Driver") != DriverId)) return false;
            order.SetAttributeValue("Driver", DriverId);
            order.SetAttributeValue("Bourse", null);
            return true;
        }

        void SetCurrent(int orderId, ClientStatus status)
        {
            foreach (var o in Db.Orders(m_driver)) o.SetAttributeValue("Current", Db.Int(o, "OrderId") == orderId ? (object)true : null);
            m_driver.SetAttributeValue("Status", status);
        }

        bool GiveBack(XElement order)
        {
            if (order == null || m_driver == null || Db.Int(order, "Driver") != DriverId) return false;
            order.SetAttributeValue("Driver", 0);
            return true;
        }

        XElement Order(int orderId) { return Db.Get("Order", "OrderId", orderId); }

        XElement Mine(int orderId) { var order = Order(orderId); return m_driver != null && Db.Int(order, "Driver") == DriverId ? order : null; }

        IEnumerable<XElement> Bourse() { return Db.All("Order").Where(o => Db.Bool(o, "Bourse") && Db.Int(o, "Driver") == 0); }

        #endregion

        #region RemoteCommands of IServerProxy (methods and parameters named as ServerProxy sends them)

        public ShortNameInfo[] Login(string deviceId, string platform, string version, ClientType clientType)
        {
            m_deviceId = deviceId ?? string.Empty;
            return Db.All("Driver").Where(d => Db.OnDevice(d, m_deviceId)).Select(Db.Short).ToArray();
        }

        public ShortNameInfo Autorization(string deviceId, string login, string password, string version, string platform, ClientType clientType)
        {
            m_deviceId = deviceId ?? string.Empty;
            var driver = AddToDevice(login, password);
            return driver == null ? null : Db.Short(driver);
        }

        public bool CheckSession(string deviceId, string version, int driverId, string carNumber, ClientType clientType)
        {
            AuthenticationForbiddenReason reason;
            return Authenticate(deviceId, driverId, carNumber, out reason) == RegistrationResult.RegistrationOk;
        }

        public ShortCarInfo[] GetCars(int driverId)
        {
            return Db.Cars(Db.Get("Driver", "Id", driverId)).Select(Db.Make<ShortCarInfo>).ToArray();
        }

        public bool SendStatus(ClientStatus status)
        {
            if (m_driver == null) return false;
            if (status == ClientStatus.Alarm && Db.Status(m_driver) != ClientStatus.Alarm) m_beforeAlarm = Db.Status(m_driver);
            m_driver.SetAttributeValue("Status", status);
            return true;
        }

        public OrderConfirmationResultInfo ConfirmOrder(int orderId)
        {
            var order = Order(orderId);
            bool taken = Take(order);
            // The driver is on the way to the customer of the order taken.
            if (taken) { SetCurrent(orderId, ClientStatus.InWayToPoint); m_after.Add(PushState); }
            return new OrderConfirmationResultInfo(orderId, Db.Type(order),
                order == null ? "Заказ не найден" : taken ? Db.Str(order, "OfferOrderMessage") : "Заказ взят другим водителем",
                taken ? OrderConfirmationResult.Ok : OrderConfirmationResult.Fail);
        }

        public bool RefuseOrder(int orderId)
        {
            var order = Order(orderId);
            return GiveBack(order) || (order != null && Db.Int(order, "Driver") == 0);
        }

        public void UpdateDriverState()
        {
            m_after.Add(PushState);
        }

        public bool SetOrderStatus(int orderId, OrderStatus status)
        {
            var order = Mine(orderId);
            order?.SetAttributeValue("Status", status);
            // The driver's status that goes with the order's (as the client's status menu pairs them); a failed order closes.
            var driverStatus = new Dictionary<OrderStatus, ClientStatus> { { OrderStatus.WaitingTender, ClientStatus.WaitingClient },
                { OrderStatus.ClientOnBoard, ClientStatus.InWayToClient }, { OrderStatus.Completing, ClientStatus.FreeButGetOrder }, { OrderStatus.MobileFailure, ClientStatus.Free } };
            if (order != null && driverStatus.ContainsKey(status)) m_driver.SetAttributeValue("Status", driverStatus[status]);
            if (status == OrderStatus.MobileFailure) order?.Remove();
            return order != null;
        }

        public bool CompleteOrder(int orderId, double cost, ReasonChangeCost reason, string taximeterDetails)
        {
            var order = Mine(orderId);
            order?.Remove();
            // The order is done: the driver is free again.
            if (order != null) { m_driver.SetAttributeValue("Status", ClientStatus.Free); m_after.Add(PushState); }
            return order != null;
        }

        public ClientStatusResult CancelAlarm()
        {
            if (Db.Status(m_driver) == ClientStatus.Alarm) m_driver.SetAttributeValue("Status", m_beforeAlarm);
            return new ClientStatusResult(Db.CurrentOrder(m_driver), Db.Status(m_driver));
        }

        public void UpdateGpsData(LatLong position, int speed, DateTime gpsDate, GPSStatus gpsStatus)
        {
            if (position != null) m_driver?.SetAttributeValue("GeoPoint", Db.Text(position));
        }

        public MobileOrderInfo[] GetAllDriverOrders()
        {
            return Db.Orders(m_driver).Select(Db.Make<MobileOrderInfo>).ToArray();
        }

        /// <summary>
        /// The stand-in tells the customer of the current order at once, and so reports the delivery.
        /// </summary>
        public bool SendMessageToCustomer()
        {
            if (Db.CurrentOrder(m_driver) == -1) return false;
            m_after.Add(() => Push(RemoteCommands.MessageDeliveredToClient));
            return true;
        }

        public void TakeBourseOrder(int orderId, bool filterByWorkingTime)
        {
            var order = Order(orderId);
            bool taken = Bourse().Contains(order) && Take(order);
            // A taken order leaves the exchange of every device.
            if (taken) foreach (var session in Program.Sessions.ToArray()) m_after.Add(() => session.Push(RemoteCommands.RemoveBourseOrder, new RemoteParameter("orderId", orderId)));
            m_after.Add(() => Push(taken ? RemoteCommands.SendOrderIsYoursMessage : RemoteCommands.SendOrderIsNotYoursMessage,
                                   new RemoteParameter("orderId", orderId), new RemoteParameter("typeOrder", Db.Type(order).ToString()),
                                   new RemoteParameter("orderMessage", taken ? Db.Str(order, "OfferOrderMessage") : "Заказ взят другим водителем")));
        }

        public AuctionOfferResult MakeAuctionOffer(int auctionId, double offeredValue, AuctionUnit unit, int waitingTime)
        {
            var auction = Db.Get("Auction", "AuctionId", auctionId);
            if (auction == null || m_driver == null) return AuctionOfferResult.Error;
            if (auction.Attribute("DriverOffer") != null && (double)auction.Attribute("DriverOffer") == offeredValue) return AuctionOfferResult.DuplicateOffer;
            auction.SetAttributeValue("DriverOffer", offeredValue);
            auction.SetAttributeValue("WasOfferFromDriver", true);
            auction.SetAttributeValue("TakingPart", true);
            m_after.Add(() => Push(RemoteCommands.AddAuction, new RemoteParameter("mobileAuction", Db.Make<MobileAuction>(auction)))); // the auction as it stands now
            double best = (double)auction.Attribute("OfferedValue");
            if (Db.Str(auction, "AuctionType") == "BiddingUp" ? offeredValue <= best : offeredValue >= best) return AuctionOfferResult.Accepted;
            auction.SetAttributeValue("OfferedValue", offeredValue);
            return AuctionOfferResult.AcceptedAsTheBest;
        }

        public MobileBourseOrder[] LoadBourseOrders(int maxBourseOrders)
        {
            return Db.Take(Bourse(), maxBourseOrders).Select(Db.Make<MobileBourseOrder>).ToArray();
        }

        public MobileAuction[] LoadAuctions(int maxAuctions)
        {
            return Db.Take(Db.All("Auction"), maxAuctions).Select(Db.Make<MobileAuction>).ToArray();
        }

        public void IssueQiwiBill(double amount)
        {
            // The operator answers with "qiwi TEXT".
        }

        public void SendServiceDiagnosticsData(ServiceDiagnosticsItem[] diagnosticsItems)
        {
        }

        public string GetTaximeterTariff()
        {
            return Db.Tariff(m_driver);
        }

        public void SendExecuteCommandTime(string commandName, int executeMilliseconds)
        {
        }

        public long Ping(long millisecond)
        {
            return millisecond;
        }

        public void SendOldCommand(byte[] command)
        {
            Old(new ReceiveCommand(command.Skip(1).ToArray(), command[0] == 2));
        }

        public void RemoveDriverFromDevice()
        {
            if (m_driver != null)
                m_driver.SetAttributeValue("Devices", string.Join(";", Db.List(m_driver, "Devices").Where(d => d != "*" && d != m_deviceId)));
            m_driver = null;
        }

        public void ConfirmExternalOrder(int orderId, ExternalSystem system)
        {
            var order = Db.Get("ExternalOrder", "OrderId", orderId);
            bool taken = order != null && m_driver != null && (Db.Int(order, "Driver") == 0 || Db.Int(order, "Driver") == DriverId);
            if (taken) order.SetAttributeValue("Driver", DriverId);
            string result = order == null ? "Заказ не найден" : taken ? "Заказ принят" : "Заказ принят другим водителем";
            m_after.Add(() => Push(RemoteCommands.ResultConfirmExternalOrder, new RemoteParameter("orderId", orderId), new RemoteParameter("result", result)));
        }

        #endregion

        #region Old commands

        /// <summary>
        /// Reads a body of strings that ReceiveCommand has no reader for, from its own reader; null when it can't.
        /// </summary>
        static string[] ReadStrings(ReceiveCommand c, int count)
        {
            var reader = (BinaryReader)typeof(ReceiveCommand).GetField("m_binReader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            try { return Enumerable.Range(0, count).Select(i => reader.ReadString()).ToArray(); }
            catch (IOException) { return null; }
        }

        bool Read(ReceiveCommand c, bool read, params object[] values)
        {
            Print("old " + c.Command + "(" + string.Join(", ", values.Select(v => Show(v))) + ")" + (read ? string.Empty : " unreadable"));
            return read;
        }

        /// <summary>
        /// An old command inside SendOldCommand: confirmed when it asks for it, read with ReceiveCommand and
        /// answered with the SendCommand builder of the answer the client reads.
        /// </summary>
        void Old(ReceiveCommand c)
        {
            if (c.CommandNumber > 0) PushOld(sc => sc.CommandConfirmation(c.CommandNumber));
            XElement group = Program.Data.Element("Group");
            switch (c.Command)
            {
                case DorlelioCommand.Authentication:
                {
                    if (Read(c, c.GetAuthentication(out var deviceId, out var driverId, out var car), deviceId, driverId, car))
                    {
                        var result = Authenticate(deviceId, driverId, car, out var reason);
                        PushOld(sc => sc.AnswerGetAuthentication(driverId, ClientPermissions.Driver, result, reason));
                    }
                    break;
                }
                case DorlelioCommand.Drivers:
                {
                    Read(c, true, c.DeviceID);
                    m_deviceId = c.DeviceID;
                    var drivers = Login(c.DeviceID, null, null, ClientType.Pocket);
                    PushOld(sc => sc.AnswerDrivers(drivers.Select(d => d.Id).ToArray(), drivers.Select(d => d.Name).ToArray(), true));
                    break;
                }
                case DorlelioCommand.AddDriverToDevice:
                {
                    if (Read(c, c.AddDriverToDevice(out var login, out var password), login, password))
                    {
                        var driver = AddToDevice(login, password);
                        PushOld(sc => sc.AnswerAddDriverToDevice(driver != null ? DorlelioAnswer.Ok : DorlelioAnswer.Fail, driver != null ? Db.Int(driver, "Id") : -1, Db.Str(driver, "Name")));
                    }
                    break;
                }
                case DorlelioCommand.AddCarToDriver:
                {
                    if (Read(c, c.AddCarToDriver(out var driverId, out var number), driverId, number))
                    {
                        var car = Db.Get("Car", "CarNumber", number);
                        var driver = Db.Get("Driver", "Id", driverId);
                        if (car != null && driver != null && !Db.Cars(driver).Contains(car))
                            driver.SetAttributeValue("Cars", string.Join(";", Db.List(driver, "Cars").Concat(new[] { Db.Str(car, "CarID") })));
                        PushOld(sc => sc.AnswerAddCarToDriver(car != null && driver != null ? DorlelioAnswer.Ok : DorlelioAnswer.Fail, car != null ? Db.Int(car, "CarID") : -1));
                    }
                    break;
                }
                case DorlelioCommand.SendDelDriverCar:
                {
                    // The body is one Int32 (the car id), which GetRemoveOrderParams reads.
                    if (Read(c, c.GetRemoveOrderParams(out var carId), carId) && m_driver != null)
                        m_driver.SetAttributeValue("Cars", string.Join(";", Db.List(m_driver, "Cars").Where(id => id != carId.ToString(Db.Inv))));
                    break;
                }
                case DorlelioCommand.RegisterDriver:
                {
                    if (Read(c, c.RegisterDriver(out var phone), phone))
                    {
                        bool known = Db.All("Driver").Any(d => Db.Phones(d).Any(p => p.Number == phone));
                        if (!known)
                        {
                            string password = new Random().Next(1000, 10000).ToString(Db.Inv);
                            Program.Data.Add(new XElement("Driver", new XAttribute("Id", Db.All("Driver").Max(d => Db.Int(d, "Id")) + 1), new XAttribute("Name", phone),
                                new XAttribute("Login", phone), new XAttribute("Password", password), new XAttribute("Devices", m_deviceId), new XAttribute("Phones", phone),
                                new XAttribute("Status", ClientStatus.Offline), new XAttribute("Cars", string.Empty)));
                            Print("  registered: login " + phone + ", password " + password + " (sent to the phone)");
                        }
                        PushOld(sc => sc.AnswerRegisterDriver(known ? DorlelioAnswer.Fail : DorlelioAnswer.Ok));
                    }
                    break;
                }
                case DorlelioCommand.SendRecoveryDriverPassword:
                {
                    if (Read(c, c.GetRecoverDriverPassword(out var name), name))
                    {
                        var driver = Db.All("Driver").FirstOrDefault(d => Db.Str(d, "Login") == name || Db.Str(d, "Name") == name || Db.Phones(d).Any(p => p.Number == name));
                        if (driver != null) Print("  password " + Db.Str(driver, "Password") + " sent to " + string.Join(", ", Db.Phones(driver).Select(p => p.Number)));
                        PushOld(sc => sc.AnswerRecoverPassword(driver != null ? DorlelioAnswer.Ok : DorlelioAnswer.Fail));
                    }
                    break;
                }
                case DorlelioCommand.SendRemoveDriverFromDevice:
                {
                    if (Read(c, c.GetRemoveDriverFromDevice(out var deviceId, out var driverId), deviceId, driverId))
                    {
                        var driver = Db.Get("Driver", "Id", driverId);
                        bool removed = driver != null && Db.OnDevice(driver, deviceId);
                        if (removed)
                        {
                            m_deviceId = deviceId;
                            driver.SetAttributeValue("Devices", string.Join(";", Db.List(driver, "Devices").Where(d => d != "*" && d != deviceId)));
                        }
                        PushOld(sc => sc.AnswerRemoveDriverFromDevice(removed));
                        if (driver == m_driver) m_driver = null;
                    }
                    break;
                }
                case DorlelioCommand.ChangePassword:
                {
                    if (Read(c, c.ChangePassword(out var oldPassword, out var newPassword), oldPassword, newPassword))
                    {
                        bool changed = m_driver != null && Db.Str(m_driver, "Password") == oldPassword && newPassword != string.Empty;
                        if (changed) m_driver.SetAttributeValue("Password", newPassword);
                        PushOld(sc => sc.AnswerChangePassword(changed ? DorlelioAnswer.Ok : DorlelioAnswer.Fail));
                    }
                    break;
                }
                case DorlelioCommand.PersonalInfo:
                    Read(c, true);
                    if (m_driver != null) PushOld(sc => sc.AnswerGetPersonalInfo(Db.Employee(m_driver)));
                    break;
                case DorlelioCommand.SetPersonalInfo:
                {
                    // The body is the one AnswerGetPersonalInfo writes, so AnswerPersonalInfo reads it.
                    if (Read(c, c.AnswerPersonalInfo(out var info), info) && m_driver != null)
                    {
                        m_driver.SetAttributeValue("Login", info.Login);
                        m_driver.SetAttributeValue("FirstName", info.FirstName);
                        m_driver.SetAttributeValue("SecondName", info.SecondName);
                        m_driver.SetAttributeValue("NickName", info.NickName);
                        m_driver.SetAttributeValue("Gender", info.Gender);
                        m_driver.SetAttributeValue("Phones", string.Join(";", (info.Phones ?? new Phone[0]).Select(p => p.Number + ":" + p.Type)));
                    }
                    PushOld(sc => sc.AnswerSetPersonalInfo(m_driver != null ? DorlelioAnswer.Ok : DorlelioAnswer.Fail));
                    break;
                }
                case DorlelioCommand.SetDriversCarProperties:
                {
                    if (Read(c, c.SetDriversCarProperties(out var properties), properties))
                    {
                        m_driver?.SetAttributeValue("CarProperties", properties);
                        PushOld(sc => sc.AnswerSetDriversCarProperties(m_driver != null ? DorlelioAnswer.Ok : DorlelioAnswer.Fail));
                    }
                    break;
                }
                case DorlelioCommand.BalanceCreditRequest:
                    Read(c, true);
                    if (m_driver != null) PushOld(sc => sc.BalanceInfoToBytes(Db.Str(m_driver, "AccountBalance"), Db.Str(m_driver, "MaxCredit")));
                    break;
                case DorlelioCommand.AnswerReadGroupInfo:
                    Read(c, true);
                    PushOld(sc => sc.ReadGroupInfoToBytes(false, Db.Bool(group, "AllowWorkWithoutGps"), Db.Bool(group, "AllowChangeFare")));
                    break;
                case DorlelioCommand.AnswerGetUseTaximeterParams:
                    Read(c, true);
                    PushOld(sc => sc.SendUseTaximeterParams(Db.Bool(group, "UseTaximeter")));
                    break;
                case DorlelioCommand.PostlinkLatestVersion:
                {
                    var version = Program.Data.Element("Version");
                    if (Read(c, c.GetAppLatestVersion(out var app, out var current), app, current))
                        PushOld(sc => sc.AnswerAppVersion(Db.Str(version, "Number"), version != null));
                    break;
                }
                case DorlelioCommand.AppFilesUpdate:
                {
                    if (Read(c, c.GetAppLatestFileUpdates(out var app, out var files), app, files))
                        PushOld(sc => sc.AnswerAppFilesUpdate(Db.Changes(files)));
                    break;
                }
                case DorlelioCommand.ActiveDrivers:
                    Read(c, true);
                    PushOld(sc => sc.AnswerActiveDrivers(Db.All("Driver").Where(d => d != m_driver && Db.Status(d) != ClientStatus.Offline).Select(Db.Active).ToArray(), true));
                    break;
                case DorlelioCommand.ActiveDispatchers:
                    Read(c, true);
                    PushOld(sc => sc.AnswerActiveDispatchers(Db.All("Dispatcher").Select(Db.Make<ActiveManagerInfo>).ToArray()));
                    break;
                case DorlelioCommand.DriverInfo:
                {
                    if (Read(c, c.GetDriverInfo(out var driverId), driverId))
                    {
                        var driver = Db.Get("Driver", "Id", driverId);
                        PushOld(sc => sc.AnswerDriverInfo(driverId, driver != null ? Db.Active(driver) : new ActiveDriverInfo(), driver != null));
                    }
                    break;
                }
                case DorlelioCommand.Districts:
                {
                    if (Read(c, c.GetDistricts(out var position), position))
                        PushOld(sc => sc.AnswerGetDistricts(Db.All("District").Select(Db.Make<District>).ToArray()));
                    break;
                }
                case DorlelioCommand.DriverParkings:
                {
                    if (Read(c, c.GetDriverParkingParams(out var radius, out var max), radius, max))
                    {
                        var here = Db.Point(m_driver, "GeoPoint");
                        PushOld(sc => sc.AnswerGetDriverParkings(Db.Take(Db.All("TaxiStand").Select(Db.Make<GeoMark>).Where(m => radius <= 0 || !here.IsValid
                            || GeoTools.CalculateDistance(here, m.GetCenter(), GeoTools.Units.Kilometers) <= radius), max).ToArray()));
                    }
                    break;
                }
                case DorlelioCommand.InputAddressInfo:
                {
                    // ReceiveCommand has no reader for this body: six strings (country, city, street, house, postal code,
                    // object) as SendCommand.SerialiseAddressInfo writes them, read here from its reader. "*" is any value.
                    var a = ReadStrings(c, 6);
                    if (Read(c, a != null, a ?? new object[0]))
                    {
                        Func<string, string, bool> like = (value, part) => string.IsNullOrEmpty(part) || part == "*" || (value ?? string.Empty).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
                        PushOld(sc => sc.AddresesListToBytes(Db.All("Address").Select(Db.Make<AddressInfo>).Where(x => like(x.CityName, a[1]) && like(x.StreetName, a[2])
                            && like(x.HouseNumber, a[3]) && like(x.PostalCode, a[4]) && like(x.ObjectName, a[5])).ToArray()));
                    }
                    break;
                }
                case DorlelioCommand.OnOrderLocation:
                {
                    Read(c, true);
                    var order = Order(Db.CurrentOrder(m_driver));
                    if (order != null)
                        PushOld(sc => sc.OrderLocationToBytes(new AddressInfo { StreetName = Db.Str(order, "Address"), GeoPoint = Db.Make<MobileOrderInfo>(order).Route?.FirstOrDefault() ?? new LatLong() }));
                    break;
                }
                case DorlelioCommand.SetGeoLocationData:
                {
                    if (Read(c, c.GetGeoLocationData(out var latitude, out var longitude, out var speed, out var gps, out var time), latitude, longitude, speed, gps, time))
                        m_driver?.SetAttributeValue("GeoPoint", Db.Text(new LatLong(latitude, longitude)));
                    break;
                }
                case DorlelioCommand.SetGPSStatus:
                    Read(c, c.SetGPSStatus(out var gpsStatus), (GPSStatus)gpsStatus);
                    break;
                case DorlelioCommand.SetStatus:
                {
                    if (Read(c, c.SetStatus(out var status), status)) SendStatus(status);
                    break;
                }
                case DorlelioCommand.SetOrderDestination:
                {
                    if (Read(c, c.SetOrderDestination(out var orderId, out var districtId), orderId, districtId))
                        Mine(orderId)?.SetAttributeValue("Destination", districtId);
                    break;
                }
                case DorlelioCommand.OrderConfirmation:
                {
                    if (Read(c, c.OrderConfirmation(out var orderId, out var choice), orderId, choice))
                    {
                        if (choice == OrderChoice.Accept || choice == OrderChoice.Confirmed) Take(Order(orderId));
                        else if (choice == OrderChoice.Refuse) GiveBack(Order(orderId));
                    }
                    break;
                }
                case DorlelioCommand.OrderResult:
                {
                    if (Read(c, c.SendOrderResult(out var orderId, out var result), orderId, result))
                    {
                        if (result == OrderResult.Done) Mine(orderId)?.Remove();
                        else GiveBack(Order(orderId));
                    }
                    break;
                }
                case DorlelioCommand.OrderCancellation:
                {
                    // The body is one Int32 (the order id), as in OrderCancelConfirmation.
                    if (Read(c, c.OrderCancelConfirmation(out var orderId), orderId)) GiveBack(Order(orderId));
                    break;
                }
                case DorlelioCommand.SendOnOrderReminderAnswer:
                {
                    if (Read(c, c.ReceiveOrderReminderAnswer(out var accept, out var orderId), accept, orderId) && !accept) GiveBack(Order(orderId));
                    break;
                }
                case DorlelioCommand.SendMessage:
                {
                    if (Read(c, c.SendMessage(out var recipientId, out var messageId, out var text, out var voice), recipientId, messageId, text, voice))
                        PushOld(sc => sc.SendMessageStatus(messageId, MessageStatus.Received));
                    break;
                }
                case DorlelioCommand.GetBourceOrders:
                {
                    // The orders whose GeoPoint is within the radius (km) of the position the client sent (all of them when it
                    // sent no valid position).
                    if (Read(c, c.GetBourseOrdersParams(out var position, out var radius, out var max, out var filter), position, radius, max, filter))
                        foreach (var order in Db.Take(Bourse().Where(o => !position.IsValid || !Db.Point(o, "GeoPoint").IsValid
                            || (double)GeoTools.CalculateDistance(position, Db.Point(o, "GeoPoint"), GeoTools.Units.Kilometers) <= radius), max).ToArray()) Push(RemoteCommands.AddBourseOrder, new RemoteParameter("bourseOrder", Db.Make<MobileBourseOrder>(order)));
                    break;
                }
                case DorlelioCommand.GetAllBourceOrders:
                {
                    if (Read(c, c.GetAllBourseOrdersParams(out var maxOrders, out var maxAuctions), maxOrders, maxAuctions))
                    {
                        foreach (var order in LoadBourseOrders(maxOrders)) Push(RemoteCommands.AddBourseOrder, new RemoteParameter("bourseOrder", order));
                        foreach (var auction in LoadAuctions(maxAuctions)) Push(RemoteCommands.AddAuction, new RemoteParameter("mobileAuction", auction));
                    }
                    break;
                }
                case DorlelioCommand.GetTakeBourceOrder:
                {
                    if (Read(c, c.GetTakeBourceOrderParams(out var orderId, out var filter), orderId, filter)) TakeBourseOrder(orderId, filter);
                    break;
                }
                case DorlelioCommand.GetMakeAuctionOffer:
                {
                    if (Read(c, c.GetMakeAuctionOfferParams(out var auctionId, out var unit, out var offer, out var waitingTime), auctionId, unit, offer, waitingTime))
                        Print("  -> " + MakeAuctionOffer(auctionId, (double)offer, (AuctionUnit)unit, waitingTime));
                    break;
                }
                case DorlelioCommand.SendGetTaximeterTariff:
                    Read(c, true);
                    PushOld(sc => sc.AnswerGetTaximeterTariff(RawTariffParameter.GetTariffParameters(Db.Tariff(m_driver))));
                    break;
                case DorlelioCommand.SendGetTaximeterSpecialServices:
                    Read(c, true);
                    PushOld(sc => sc.AnswerGetTaximeterSpecialServices(Db.All("SpecialService").Select(Db.Make<SpecialService>).ToArray()));
                    break;
                case DorlelioCommand.SendGetTaximeterSpecialTravel:
                {
                    if (Read(c, c.GetTaximeterSpecialTravel(out var tariffId, out var route), tariffId, route))
                    {
                        var travel = Db.Get("SpecialTravel", "BasicTariffId", tariffId);
                        PushOld(sc => sc.AnswerGetTaximeterSpecialTravel(travel != null ? Db.Make<TaximeterSpecialTravel>(travel) : null));
                    }
                    break;
                }
                case DorlelioCommand.SendGetDistrictsForTaximeter:
                {
                    // The client sends the ids it needs with the checksums it holds; the changed districts go back.
                    if (Read(c, c.GetDistrictsForTaximeter(out var known), known))
                        PushOld(sc => sc.AnswerGetDistrictsForTaximeter(Db.All("District").Select(Db.Make<District>)
                            .Where(d => known.ContainsKey(d.Id) && known[d.Id] != d.ControlSum).ToDictionary(d => d.Id)));
                    break;
                }
                case DorlelioCommand.SendGeoMarksIdsForTaximeter:
                {
                    if (Read(c, c.GetGeomarksIdsForTaximeter(out var ids), ids))
                        PushOld(sc => sc.AnswerGetTransferPointsForTaximeter(Db.All("TransferPoint").Select(Db.Make<TransferPoint>).Where(p => ids.Contains(p.Id)).ToArray()));
                    break;
                }
                case DorlelioCommand.CommandConfirmation:
                    Read(c, c.CommandConfirmation(out var confirmed), confirmed);
                    break;
                case DorlelioCommand.SendMessageStatus:
                    Read(c, c.SendMessageStatus(out var statusMessageId, out var messageStatus), statusMessageId, messageStatus);
                    break;
                case DorlelioCommand.SendGeneralCommand:
                    Read(c, c.SendGeneralCommand(out var message), message);
                    break;
                case DorlelioCommand.OrderCancelConfirmation:
                    Read(c, c.OrderCancelConfirmation(out var cancelledId), cancelledId);
                    break;
                case DorlelioCommand.SendIssueQiwiBill:
                    Read(c, c.ReceiveIssueQiwiBill(out var qiwiPhone, out var amount), qiwiPhone, amount);
                    break;
                default:
                    // Commands whose answer the client does not read (PingWithAnswer, GetPersonalStats, GetTariffSettings, ...),
                    // or with a body ReceiveCommand has no reader for (SendOrderCost, SendFile).
                    Read(c, true);
                    break;
            }
        }

        #endregion

        #region Operator's commands

        /// <summary>
        /// Pushes one operator command (see Program.Help) to this device.
        /// </summary>
        public void Operate(string verb, string arg, string rest, string text)
        {
            var order = Db.Get("Order", "OrderId", arg);
            var typeOrder = new RemoteParameter("typeOrder", Db.Type(order).ToString());
            switch (verb)
            {
                case "offer":
                    Push(RemoteCommands.SendOfferOrder, new RemoteParameter("offerOrder", Db.Make<OfferOrder>(Db.Find("Order", "OrderId", arg))));
                    break;
                case "yours":
                    if (!Take(Db.Find("Order", "OrderId", arg))) throw new Exception("order " + arg + " is another driver's");
                    Push(RemoteCommands.SendOrderIsYoursMessage, new RemoteParameter("orderId", int.Parse(arg)), typeOrder, new RemoteParameter("orderMessage", rest));
                    break;
                case "take":
                    GiveBack(order);
                    Push(RemoteCommands.SendOrderIsNotYoursMessage, new RemoteParameter("orderId", int.Parse(arg)), typeOrder, new RemoteParameter("orderMessage", rest));
                    break;
                case "change":
                    if (rest != string.Empty) Db.Find("Order", "OrderId", arg).SetAttributeValue("OfferOrderMessage", rest);
                    Push(RemoteCommands.ChangeOrder, new RemoteParameter("message", "№" + arg + ": " + Db.Str(order, "OfferOrderMessage")), new RemoteParameter("needRefreshOrder", true));
                    break;
                case "status":
                    var status = (ClientStatus)Db.Parse(arg, typeof(ClientStatus));
                    m_driver?.SetAttributeValue("Status", status);
                    if (rest != string.Empty && m_driver != null) SetCurrent(int.Parse(rest), status);
                    Push(RemoteCommands.SetDriverState, new RemoteParameter("currentOrderId", rest != string.Empty ? int.Parse(rest) : Db.CurrentOrder(m_driver)),
                         new RemoteParameter("newStatus", status.ToString()));
                    break;
                case "msg":
                    var dispatcher = Db.All("Dispatcher").FirstOrDefault(); // the sender; the description names it
                    PushOld(sc => sc.ReceiveMessage(DateTime.Now.Ticks, text, new byte[0], Db.Str(dispatcher, "DispatcherName"), Db.Int(dispatcher, "DispatcherId"), DateTime.Now), true);
                    break;
                case "info":
                    PushOld(sc => sc.SendGeneralCommand(text), true);
                    break;
                case "bourse":
                    Db.Find("Order", "OrderId", arg).SetAttributeValue("Bourse", true);
                    Push(RemoteCommands.AddBourseOrder, new RemoteParameter("bourseOrder", Db.Make<MobileBourseOrder>(order)));
                    break;
                case "unbourse":
                    Db.Find("Order", "OrderId", arg).SetAttributeValue("Bourse", null);
                    Push(RemoteCommands.RemoveBourseOrder, new RemoteParameter("orderId", int.Parse(arg)));
                    break;
                case "auction":
                    Push(RemoteCommands.AddAuction, new RemoteParameter("mobileAuction", Db.Make<MobileAuction>(Db.Find("Auction", "AuctionId", arg))));
                    break;
                case "external":
                    Push(RemoteCommands.SendOfferExternalOrders, new RemoteParameter("offerExternalOrders", new[] { Db.Make<OfferExternalOrder>(Db.Find("ExternalOrder", "OrderId", arg)) }));
                    break;
                case "unexternal":
                    Push(RemoteCommands.DeleteExternalOrders, new RemoteParameter("deletedIds", new[] { int.Parse(arg) }));
                    break;
                case "remind":
                    PushOld(sc => sc.GetPremilinaryOrderRemider(int.Parse(arg)), true);
                    break;
                case "qiwi":
                    Push(RemoteCommands.IssueQiwiBillResult, new RemoteParameter("result", text));
                    break;
                case "notify":
                    Push(RemoteCommands.OfferSendMessageToCustomer);
                    break;
                case "delivered":
                    Push(RemoteCommands.MessageDeliveredToClient);
                    break;
                default:
                    throw new Exception("unknown command " + verb + "; type help");
            }
            Print("pushed: " + verb + " " + text);
        }

        #endregion
    }
}
