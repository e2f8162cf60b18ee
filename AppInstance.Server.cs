/*
 * Keeps the client linked to the dispatch server and turns server traffic into application state
 * and screen updates. Connect resolves the configured host, builds a ClientSocket, wires its
 * events and hands it to ServerProxy. Socket events start or stop the network observer and the
 * queue sender, and arm a reconnect timer. After a connect, AfterConnect uploads saved diagnostics
 * and logs in; the answer comes back through OnSocketCommand into OnAuthenticationAnswer, which
 * queues the group and taximeter requests and loads orders. Requests go either synchronously
 * through ServerProxy on worker threads or through m_queueSender, whose answers come back as old
 * commands; changes to forms are mostly handed to Post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Service;
using MiteVo.DRABETRO.DriverClient.Tools;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using Mitevo.Drabetro.Tariffs2;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.TCPCore;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.GeoUtils;
using SpecialService = SyteZa.MiteVo.Tariffs2.SpecialService;
using TaximeterSpecialTravel = SyteZa.MiteVo.Tariffs2.TaximeterSpecialTravel;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Server part of the running client: connection and reconnection, login, and the requests and
    /// answers of both protocols (ServerProxy calls, and old commands sent through QueueSender and
    /// read back in OnSocketCommand).
    /// </summary>
    public partial class AppInstance
    {
        #region Variables

        /// <summary>
        /// Socket of the current connection. Connect replaces it on every attempt and
        /// StopServerPart clears it. Socket event handlers compare their own socket against this
        /// field, so events from a replaced socket cannot schedule a reconnect.
        /// </summary>
        private ClientSocket m_clientSocket;
        /// <summary>
        /// Queue for the old-protocol requests. It is started on each Connected event, paused
        /// before the updater starts and stopped on shutdown. SendMessage refuses new messages once
        /// its Count reaches Consts.QUEUEMESSAGES_MAX_COUNT.
        /// </summary>
        private QueueSender m_queueSender;
        /// <summary>
        /// Filled by the AnswerReadGroupInfo handler, which runs after every successful login.
        /// AllowWorkWithoutGps and AllowChangeFare read it.
        /// </summary>
        private readonly SmallGroupSettings m_smallGroupSettings = new SmallGroupSettings();
        /// <summary>
        /// Non-null only while a retry is armed. ScheduleReconnect uses that to keep a single
        /// timer. Only the Connected socket event disposes and clears it, so retries go on until a
        /// connect succeeds.
        /// </summary>
        private SafeTimer m_reconnectTimer;
        /// <summary>
        /// Kept in a field so StopServerPart can unsubscribe the same delegate instance; a new
        /// lambda there would not match and would leave the handler attached.
        /// </summary>
        private readonly Action<string> m_onPhoneError = text => App.ShowMessageBox(text, Strings.StrTapiError);
        /// <summary>
        /// Set on the caller's thread in ConnectToServer and cleared on the worker thread in
        /// Connect's finally block, so it is volatile. While it is set, further connect requests
        /// return at once.
        /// </summary>
        private volatile bool m_connecting;
        /// <summary>
        /// True after a successful authentication answer. A refused answer and ChangeUser clear it.
        /// AfterConnect reads it to authenticate again, without the login screen, after a
        /// reconnect.
        /// </summary>
        private volatile bool m_authenticated;
        /// <summary>
        /// Set only on a first login, not a re-login. The next AnswerReadGroupInfo reads it to
        /// decide whether to offer the manual location screen, then clears it.
        /// </summary>
        private bool m_offerLocationOnStart;
        private ClientStatus m_clientStatus = ClientStatus.Unknown;
        private int m_orderDestination;
        /// <summary>
        /// Starts as an empty array rather than null, so readers of Districts can enumerate it
        /// before the first AnswerGetDistricts arrives.
        /// </summary>
        private District[] m_districts = new District[0];

        #endregion

        #region Events

        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event DriverIdReceivedEventHandler DriverIdReceived;
        public event CarIdReceivedEventHandler CarIdReceived;
        public event ClientStatusChangedEventHandler ClientStatusChanged;
        public event DistrictsChangedEventHandler DistrictsChanged;
        public event ActiveDriversReceivedEventHandler ActiveDriversReceived;
        public event Action<ActiveManagerInfo[]> ActiveDispatchersReceived;
        public event ApplicationUpdateReceivedEventHandler ApplicationUpdateReceived;
        public event Action<EmployeeInfo> PersonalInfoReceived;
        public event Action<bool> PersonalSettingsSaveComplete;
        public event Action<string[], string[]> SimpleCarsReceived;
        public event Action<string, string> OnBalanceCreditReceived;
        public event Action<GeoMark[]> OnTaxiParkingsReceived;
        public event Action<RawTariffParameter[]> OnTaximeterTariffReceived;
        public event Action<SpecialService[]> OnTaximeterSpecialServicesReceived;
        public event Action<TaximeterSpecialTravel> OnTaximeterSpecialTravelReceived;
        public event Action<bool> SendOrderTaximeterInfoAnswerReceived;

        #endregion

        #region Properties

        public ClientSocket ClientSocket { get { return m_clientSocket; } }

        public bool IsServerConnected
        {
            // The null test covers the time before the first connect and after StopServerPart has
            // cleared the field.
            get { return m_clientSocket != null && m_clientSocket.Connected; }
        }

        /// <summary>
        /// Read from the settings on every access. Both the login and the authentication requests
        /// send it.
        /// </summary>
        public string DeviceID { get { return m_settings.GetString("DeviceUniqueID"); } }
        public bool IsUserAuthenticated { get { return m_authenticated; } }
        public int DriverId { get; set; }
        public string UserLogin { get; set; }
        public string CarNumber { get; set; }
        public ClientPermissions Permissions { get; private set; }
        public ClientStatus ClientStatus { get { return m_clientStatus; } }

        /// <summary>
        /// Id of the order in progress, -1 when there is none.
        /// </summary>
        public int CurrentOrderId { get; set; }

        /// <summary>
        /// District the driver goes to after the current order (ready by completion), -1 for none.
        /// Setting a district tells the server.
        /// </summary>
        public int OrderDestination
        {
            get { return m_orderDestination; }
            set
            {
                // The value is stored before anything is sent. Setting -1 only clears it locally
                // and tells the server nothing.
                m_orderDestination = value;
                // The command carries CurrentOrderId, so that id must be set first. Example: with
                // CurrentOrderId 57, setting 3 queues TaskClientDestinationSet with {57, 3}.
                if (value != -1)
                    m_queueSender.Add(DorlelioCommand.TaskClientDestinationSet, new object[] { CurrentOrderId, value }, true);
            }
        }

        public District[] Districts { get { return m_districts; } }
        public bool AllowWorkWithoutGps { get { return m_smallGroupSettings.AllowWorkWithoutGPS; } }
        public bool AllowChangeFare { get { return m_smallGroupSettings.AllowChangeFare; } }
        public bool UseTaximeter { get; private set; }
        public Version UpdateVersion { get; private set; }

        private string AppVersion { get { return m_settings.GetString("AppVersion"); } }

        #endregion

        #region Connection

        private void InitializeServerPart()
        {
            // The queue sender gets a reference back to this instance.
            m_queueSender = new QueueSender { AppInstance = this };
            // When the network observer reports a timeout, PingServer sends a ping. Its disconnect
            // handler drops the current socket.
            NetworkConnectionStateObserver.Instance.OnNetworkEventTimeout += PingServer;
            NetworkConnectionStateObserver.Instance.OnDisconnect += () =>
            {
                // The field is copied to a local first, so StopServerPart clearing it between the
                // null test and the call cannot cause a null dereference.
                ClientSocket socket = m_clientSocket;
                if (socket != null)
                    socket.Disconnect();
            };
            // Phone errors are shown in a message box with the phone error title.
            CePhone.OnPhoneError += m_onPhoneError;
        }

        private void StopServerPart()
        {
            CePhone.OnPhoneError -= m_onPhoneError;
            if (m_reconnectTimer != null)
                m_reconnectTimer.Dispose();
            // The observer and the queue are stopped before the socket is dropped.
            NetworkConnectionStateObserver.Instance.Stop();
            m_queueSender.Stop();
            ClientSocket socket = m_clientSocket;
            // The field is cleared before Disconnect. The resulting socket event then fails the
            // socket == m_clientSocket test in OnSocketEvent, so shutdown schedules no reconnect.
            m_clientSocket = null;
            if (socket != null)
                socket.Disconnect();
        }

        /// <summary>
        /// Connects to the server of the settings ServerIpAddress and ServerPortNumber off the user
        /// interface thread. Silent connects (start, reconnect) show no failure message.
        /// </summary>
        public void ConnectToServer(bool silent)
        {
            // The test and the set below are separate steps. A request made during exit, or while
            // another attempt runs, is ignored.
            if (m_connecting || m_exiting)
                return;
            m_connecting = true;
            // DNS lookup and connect block, so they run on a worker thread. The finally block in
            // Connect resets m_connecting.
            MonitoredThread.QueueUserWorkItem(state => Connect(silent));
        }

        private void Connect(bool silent)
        {
            try
            {
                // An existing connection ends the attempt here; the finally block still clears
                // m_connecting and closes the info form.
                if (IsServerConnected)
                    return;
                IPAddress address = ResolveAddress(m_settings.GetString("ServerIpAddress"));
                if (address == null)
                {
                    if (!silent)
                        App.ShowMessageBox(Strings.MsgIpAddressNotFound, Strings.StrConnect);
                    // A host that is empty or does not resolve counts as a failed attempt. The
                    // retry only happens when ServerAutoConnect is set.
                    ScheduleReconnect();
                    return;
                }

                ClientSocket socket = new ClientSocket(address, m_settings.GetInt("ServerPortNumber"));
                // Each new socket gets its own RemoteCommandReceiver for commands the server
                // pushes.
                socket.OnRemoteCommand += new RemoteCommandReceiver().Handle;
                // The lambda captures this particular socket, so OnSocketEvent can tell its events
                // apart from those of a socket that was replaced later.
                socket.OnSocketEvent += command => OnSocketEvent(socket, command);
                socket.OnSocketException += ex => ApplicationLog.LogUserError("{0}", ex.Message);
                // Byte counters change only inside Post, so the statistics object is only updated
                // there, never from the socket's threads.
                socket.OnSend += (send, current, total) => Post(() => m_statistics.BytesSent += send);
                socket.OnReceive += (receive, current, total) => Post(() => m_statistics.BytesReceived += receive);
                // The field and the proxy are set before ConnectToServer, so the Connected event
                // handler and AfterConnect already find the new socket.
                m_clientSocket = socket;
                ServerProxy.Instance.InitializeProxy(socket);
                socket.ConnectToServer();
                // The info form is closed before AfterConnect posts GoToLogin. Posted actions run
                // in order, so the pop removes frmInfo rather than the login screen. The second
                // call in finally only pops if frmInfo is still on top.
                CloseInfoForm();
                if (socket.Connected)
                    AfterConnect();
                else
                {
                    if (!silent)
                        App.ShowMessageBox(Strings.StrConnectionFailed, Strings.StrConnect);
                    ScheduleReconnect();
                }
            }
            catch (Exception ex)
            {
                // Any exception in resolving, building or connecting is logged here.
                ApplicationLog.LogException(ex);
            }
            finally
            {
                // Cleared in finally, so a later ConnectToServer can run even after an exception.
                m_connecting = false;
                CloseInfoForm();
            }
        }

        /// <summary>
        /// The connecting screen of the menu's Connect goes once the attempt is over.
        /// </summary>
        private void CloseInfoForm()
        {
            Post(() =>
            {
                // The pop happens only when frmInfo is on top, so calling this twice is harmless.
                if (m_formStack.ActiveForm is frmInfo)
                    m_formStack.Pop(1);
            });
        }

        private static IPAddress ResolveAddress(string host)
        {
            // An empty host gives null. Connect then reports the host as not found, unless the
            // connect is silent, and schedules a retry.
            if (string.IsNullOrEmpty(host))
                return null;
            IPAddress address;
            // A literal address skips DNS; surrounding spaces are trimmed in both cases.
            if (IPAddress.TryParse(host.Trim(), out address))
                return address;
            try
            {
                // Only the first IPv4 address is taken. A host that resolves to IPv6 addresses
                // only gives null.
                return Dns.GetHostEntry(host.Trim()).AddressList.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            }
            catch (Exception ex)
            {
                // DNS failures are logged and treated like an unknown host.
                ApplicationLog.LogUserError("{0}", ex.Message);
                return null;
            }
        }

        private void OnSocketEvent(ClientSocket socket, ClientCommand command)
        {
            // The Connected event ends the retries. It disposes the reconnect timer, restarts the
            // network observer with a 30 second interval, starts the queue sender and posts the
            // ServerConnected event.
            if (command == ClientCommand.Connected)
            {
                if (m_reconnectTimer != null)
                {
                    m_reconnectTimer.Dispose();
                    m_reconnectTimer = null;
                }
                // The connect is reported to the observer as network activity before the observer
                // starts watching.
                NetworkConnectionStateObserver.Instance.NetworkEventHappen();
                NetworkConnectionStateObserver.Instance.Start(TimeSpan.FromSeconds(30));
                m_queueSender.Start();
                Post(() =>
                {
                    m_statistics.ClientStatus = ClientStatus.Connecting;
                    if (ServerConnected != null)
                        ServerConnected(this, EventArgs.Empty);
                });
            }
            else
            {
                // Every socket event other than Connected is handled as a loss of connection.
                NetworkConnectionStateObserver.Instance.Stop();
                Post(() =>
                {
                    m_statistics.ClientStatus = ClientStatus.Offline;
                    if (ServerDisconnected != null)
                        ServerDisconnected(this, EventArgs.Empty);
                });
                // ServerDisconnected is raised for any socket. Only the current socket, and only
                // when not exiting, leads to the notification and a retry.
                if (socket == m_clientSocket && !m_exiting)
                {
                    ShowNotification(Strings.MsgServerDisconnected);
                    ScheduleReconnect();
                }
            }
        }

        /// <summary>
        /// While ServerAutoConnect is set, tries again every ServerReconnectInterval seconds.
        /// </summary>
        private void ScheduleReconnect()
        {
            // Returns early when exiting, when a timer is already armed or when ServerAutoConnect
            // is off. In those cases no new timer is created.
            if (m_exiting || m_reconnectTimer != null || !m_settings.GetBool("ServerAutoConnect"))
                return;
            // The interval is at least one second. Example: a setting of 0 gives 1000 ms; a
            // setting of 15 gives 15000 ms.
            int seconds = Math.Max(1, m_settings.GetInt("ServerReconnectInterval"));
            m_reconnectTimer = new SafeTimer(() =>
            {
                // The connection is checked again on every tick. ConnectToServer itself ignores
                // the call while another attempt is still running.
                if (!IsServerConnected)
                    ConnectToServer(true);
            }, seconds * 1000);
        }

        private void PingServer()
        {
            try
            {
                if (IsServerConnected)
                    ServerProxy.Instance.Ping(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
            }
            catch (Exception ex)
            {
                // A failed ping is only logged; the socket events decide what happens to the
                // connection.
                ApplicationLog.LogUserError("{0}", ex.Message);
            }
        }

        /// <summary>
        /// After a connect: uploads saved service diagnostics, then logs in again, logs in by itself
        /// (the saved auto-login) or opens the login screen.
        /// </summary>
        private void AfterConnect()
        {
            try
            {
                // Saved diagnostics go out before the login. They are cleared only after the send
                // returns without an exception, so a failed upload keeps them for the next
                // connect.
                ServiceDiagnosticsItem[] items = ServiceDiagnosticsHelper.Load();
                if (items != null && items.Length > 0)
                {
                    ServerProxy.Instance.SendServiceDiagnosticsData(items);
                    ServiceDiagnosticsHelper.Clear();
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }

            // A reconnect while logged in sends the stored DriverId and CarNumber again, without
            // showing any screen.
            if (m_authenticated)
            {
                SendAuthentication();
                return;
            }
            // With AutoAuth off, or no saved entry with a positive DriverId, the login screen is
            // shown instead.
            AutoLoginInfo autoLogin = m_settings.GetBool("AutoAuth") ? AutoLoginHelper.Load() : null;
            if (autoLogin != null && autoLogin.DriverId > 0)
            {
                DriverId = autoLogin.DriverId;
                CarNumber = autoLogin.CarNumber;
                UserLogin = autoLogin.UserLogin;
                SendAuthentication();
            }
            else
                Post(GoToLogin);
        }

        private void GoToLogin()
        {
            // The form is pushed before the request, so it is on the stack when the posted answer
            // looks it up.
            m_formStack.Push(typeof(frmUserSelection).FullName, true);
            GetDrivers();
        }

        #endregion

        #region Login

        /// <summary>
        /// Asks the server for the drivers of this device; frmUserSelection receives the list.
        /// </summary>
        public void GetDrivers()
        {
            // Runs on a worker thread. drivers stays null when disconnected or when Login throws,
            // and the form still receives the call, with null.
            MonitoredThread.QueueUserWorkItem(state =>
            {
                ShortNameInfo[] drivers = null;
                try
                {
                    if (IsServerConnected)
                        drivers = ServerProxy.Instance.Login(DeviceID, Environment.OSVersion.ToString(), AppVersion, SyteZa.MiteVo.Enums.ClientType.Pocket);
                    else
                        App.ShowMessageBox(Strings.MsgServerDisconnected, Strings.StrLoadingDriversList);
                }
                catch (Exception ex)
                {
                    ApplicationLog.LogException(ex);
                    App.ShowMessageBox(ex.Message, Strings.StrLoadingDriversList);
                }
                Post(() =>
                {
                    // The form is looked up when the answer arrives. If it has been closed in the
                    // meantime, the list is dropped.
                    frmUserSelection form = m_formStack.Get(typeof(frmUserSelection).FullName) as frmUserSelection;
                    if (form != null)
                        form.DriversReceived(drivers);
                });
            });
        }

        /// <summary>
        /// Authenticates DriverId with CarNumber; the answer comes back as AnswerAuthentication.
        /// </summary>
        public void GetAuthentication()
        {
            // The check here only gives the disconnected message the authorization title.
            // SendOldCommand would otherwise report the same case under the connect title.
            if (!IsServerConnected)
            {
                App.ShowMessageBox(Strings.MsgServerDisconnected, Strings.StrUserAuthorization);
                return;
            }
            SendAuthentication();
        }

        private void SendAuthentication()
        {
            // Goes out through the old protocol straight away, not through the queue. The answer
            // arrives in OnSocketCommand as AnswerAuthentication.
            SendOldCommand(new SendCommand(DeviceID).GetAuthentication(DeviceID, DriverId, CarNumber));
        }

        /// <summary>
        /// Logs in a driver that is not in the list, by login and password (AnswerAddDriverToDevice
        /// raises DriverIdReceived).
        /// </summary>
        public void AddDriverToDevice(string login, string password)
        {
            SendOldCommand(new SendCommand(DeviceID).AddDriverToDevice(login, password));
        }

        /// <summary>
        /// Adds a car by its number to the current driver (AnswerAddCarToDriver raises CarIdReceived).
        /// </summary>
        public void AddCarToDriver(string carNumber)
        {
            // The number is stored before the server answers, so it stays set even if the server
            // rejects the car.
            CarNumber = carNumber;
            SendOldCommand(new SendCommand(DeviceID).AddCarToDriver(DriverId, carNumber));
        }

        private void SendOldCommand(byte[] command)
        {
            // Unlike m_queueSender, nothing is kept for later: while disconnected the command is
            // dropped and the user is told.
            if (IsServerConnected)
                ServerProxy.Instance.SendOldCommand(command);
            else
                App.ShowMessageBox(Strings.MsgServerDisconnected, Strings.StrConnect);
        }

        private void OnAuthenticationAnswer(int driverId, ClientPermissions permission, RegistrationResult result, AuthenticationForbiddenReason reason)
        {
            if (result != RegistrationResult.RegistrationOk)
            {
                // Remembers whether this refusal ends a session that was already logged in, before
                // the flag is cleared.
                bool wasAuthenticated = m_authenticated;
                m_authenticated = false;
                string text = Strings.StrAuthorizationFailed;
                // Messages are chosen in a fixed order: admin denial (flag or result) first, then
                // role failure, then any other reason flag, then driver or car not found, else the
                // generic text. Example: RoleFailure with RegistrationCar shows MsgRoleFailure.
                if ((reason & AuthenticationForbiddenReason.DeniedByAdmin) != 0 || result == RegistrationResult.AuthenticationDenied)
                    text = Strings.MsgDeniedByAdmin;
                else if ((reason & AuthenticationForbiddenReason.RoleFailure) != 0)
                    text = Strings.MsgRoleFailure;
                else if (reason != AuthenticationForbiddenReason.None)
                    text = Strings.StrPartOfYourDataNotSpecified;
                else if (result == RegistrationResult.RegistrationDriver)
                    text = Strings.MsgDbUserNotFound;
                else if (result == RegistrationResult.RegistrationCar)
                    text = Strings.MsgDbCarNotFound;
                App.ShowMessageBox(text, Strings.StrUserAuthorization);
                // A refused automatic login falls back to the login screen.
                if (!wasAuthenticated && !(m_formStack.ActiveForm is frmUserSelection))
                    Post(GoToLogin);
                // A refused re-login only shows the message and leaves the client logged out. The
                // login screen is not pushed a second time when it is already on top.
                return;
            }

            // True when this answer re-authenticates after a reconnect. In that case the screens
            // below are left as they are.
            bool relogin = m_authenticated;
            m_authenticated = true;
            Permissions = permission;
            // A non-positive id in the answer keeps the DriverId that was sent.
            if (driverId > 0)
                DriverId = driverId;
            // Group settings and taximeter parameters are requested after every successful login,
            // re-logins included, so they are refreshed after each reconnect.
            m_queueSender.Add(DorlelioCommand.GetGroupInfo, new object[0], false);
            m_queueSender.Add(DorlelioCommand.GetUseTaximeterParams, new object[0], false);
            // With AutoCheckUpdates set, each login also asks for the latest version.
            if (m_settings.GetBool("AutoCheckUpdates"))
                CheckForUpdate();
            // Accepted orders and exchange orders are reloaded on every login, so changes made
            // while offline are picked up.
            CheckOrders();
            FillBourseOrders();
            Post(() => m_statistics.ClientStatus = ClientStatus.Authentificated);
            // A re-login stops here: no form changes, no notification and no location offer.
            if (relogin)
                return;
            // Read and cleared by the AnswerReadGroupInfo handler. The GetGroupInfo request was
            // queued above.
            m_offerLocationOnStart = true;
            Post(() =>
            {
                // The login screen closes, which takes it back to its first step for the next login.
                StackableForm login = m_formStack.Get(typeof(frmUserSelection).FullName);
                if (login != null && login.Visible)
                    login.Close();
                ShowOrdersForm();
                ShowNotification(Strings.StrAuthorizationOk);
            });
        }

        /// <summary>
        /// Logs the driver out and goes back to the drivers list; with ask set the driver confirms
        /// first.
        /// </summary>
        public void ChangeUser(bool ask)
        {
            // The confirmation defaults to No (Button2); any answer other than Yes leaves the
            // driver logged in.
            if (ask && ShowMessageBox(Strings.MsgChangeUserQuery, Strings.StrChangeUser, MessageBoxButtons.YesNo,
                                      MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            // Clears the identity, permissions, current order, status, orders and messages. The
            // saved auto-login is not touched here.
            m_authenticated = false;
            DriverId = -1;
            CarNumber = string.Empty;
            UserLogin = string.Empty;
            Permissions = ClientPermissions.NoGrants;
            CurrentOrderId = -1;
            m_clientStatus = ClientStatus.Unknown;
            m_ordersManager.ClearOrders();
            m_messages.Clear();
            // While disconnected no screen is shown. AfterConnect then finds m_authenticated false
            // and opens the login screen after the next connect.
            if (IsServerConnected)
                GoToLogin();
        }

        public void RemoveDriverFromDevice()
        {
            // The answer, SendRemoveDriverFromDevice, clears the saved auto-login and calls
            // ChangeUser without asking.
            m_queueSender.Add(DorlelioCommand.DelDriverFromDevice, new object[] { DeviceID, DriverId }, false);
        }

        public void RegisterDriver(string phone)
        {
            // The answer, AnswerRegisterDriver, shows the result and enables frmRegistration
            // again.
            SendOldCommand(new SendCommand(DeviceID).RegisterDriver(phone));
        }

        public void SendRecoverPassword(string name)
        {
            // The answer arrives as SendRecoveryDriverPassword and is shown as Ok or Error.
            m_queueSender.Add(DorlelioCommand.RecoveryPassword, new object[] { name }, false);
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            // The answer, AnswerChangePassword, shows whether the change succeeded.
            m_queueSender.Add(DorlelioCommand.ChangePassword, new object[] { oldPassword, newPassword }, false);
        }

        public void GetPersonalInfo()
        {
            // The answer, AnswerGetPersonalInfo, raises PersonalInfoReceived.
            m_queueSender.Add(DorlelioCommand.GetPersonalInfo, new object[0], false);
        }

        public void SetPersonalInfo(EmployeeInfo info)
        {
            // The answer, AnswerSetPersonalInfo, raises PersonalSettingsSaveComplete with the
            // success flag.
            m_queueSender.Add(DorlelioCommand.SetPersonalInfo, new object[] { info }, false);
        }

        public void GetBalanceCredit()
        {
            // The answer, BalanceInfo, raises OnBalanceCreditReceived with the balance and credit
            // strings.
            m_queueSender.Add(DorlelioCommand.BalanceCreditRequest, new object[0], false);
        }

        #endregion

        #region Status and orders

        private void SetClientStatus(ClientStatus status)
        {
            // The field changes at once on the calling thread. ClientStatusChanged is raised later
            // through Post.
            m_clientStatus = status;
            Post(() =>
            {
                if (ClientStatusChanged != null)
                    ClientStatusChanged(status);
            });
        }

        /// <summary>
        /// A status pushed by the server.
        /// </summary>
        public void OnNewStatusReceived(ClientStatus status)
        {
            SetClientStatus(status);
        }

        public void SendStatus(ClientStatus status)
        {
            // The local status changes only when the server accepts it. A refusal shows a message
            // and keeps the old status.
            if (ServerProxy.Instance.SendStatus(status))
                SetClientStatus(status);
            else
                ShowMessageBox(Strings.MsgStatusNotSet, Strings.StrStatus);
        }

        public void SetOrderStatus(OrderStatus orderStatus, ClientStatus clientStatus, bool silent)
        {
            // Uses CurrentOrderId. silent only hides the failure message; the client status still
            // changes only on success.
            if (ServerProxy.Instance.SetOrderStatus(CurrentOrderId, orderStatus))
                SetClientStatus(clientStatus);
            else if (!silent)
                ShowMessageBox(Strings.MsgStatusNotSet, Strings.StrStatus);
        }

        public void CancelAlarm()
        {
            // A null result leaves the status as it was.
            ClientStatusResult result = ServerProxy.Instance.CancelAlarm();
            if (result != null)
                SetClientStatus(result.ClientStatus);
        }

        /// <summary>
        /// Ready by completion: asks for the districts, frmOrders then lets the driver pick the
        /// destination.
        /// </summary>
        public void ReadyToWork()
        {
            // The answer, AnswerGetDistricts, stores the list in m_districts and raises
            // DistrictsChanged.
            SendOldCommand(new SendCommand(DeviceID, DriverId, CarNumber).GetDistricts(LastPos));
        }

        /// <summary>
        /// Brings the accepted orders in line with the server's list.
        /// </summary>
        public void CheckOrders()
        {
            MonitoredThread.QueueUserWorkItem(state =>
            {
                // A null answer counts as an empty list, so the first loop below then drops every
                // local order.
                MobileOrderInfo[] orders = ServerProxy.Instance.GetAllDriverOrders() ?? new MobileOrderInfo[0];
                Post(() =>
                {
                    // First pass: local orders the server no longer lists lose their messages,
                    // backup and current id through RemoveOrder, then leave OrdersManager.
                    foreach (TextOrderInfoEx order in m_ordersManager.Orders)
                        if (!orders.Any(o => o.OrderId == order.OrderId))
                        {
                            RemoveOrder(order.OrderId);
                            m_ordersManager.RemoveOrder(order.OrderId);
                        }
                    foreach (MobileOrderInfo order in orders)
                    {
                        // Second pass: every server order is passed to AddOrder, including orders
                        // already held. A message text that differs from the server's is then
                        // replaced.
                        m_ordersManager.AddOrder(order, true);
                        // An order the server changed keeps its entry, with the server's text.
                        if (m_ordersManager.GetOrderEx(order.OrderId).OrderMessage != order.OfferOrderMessage)
                            m_ordersManager.ChangeOrderMessageText(order.OrderId, order.OfferOrderMessage);
                    }
                });
            });
        }

        /// <summary>
        /// Same as CheckOrders.
        /// </summary>
        public void UpdateOrders()
        {
            CheckOrders();
        }

        public MobileOrderInfo GetOrderById(int orderId)
        {
            // Returns null while the orders manager is not yet created.
            return m_ordersManager != null ? m_ordersManager.GetOrder(orderId) : null;
        }

        /// <summary>
        /// Drops what belongs to a removed order: its messages, its taximeter backup and the current
        /// order id. The caller removes the order from OrdersManager.
        /// </summary>
        public void RemoveOrder(int orderId)
        {
            // ToArray takes a snapshot first, so removing items does not change the sequence being
            // enumerated.
            foreach (MessageItem item in m_messages.Messages.Where(m => m.OrderID == orderId).ToArray())
                m_messages.Remove(item);
            try
            {
                // The backup file name is built from the data path and the order id. Failing to
                // delete it is only logged.
                string backup = string.Format(Consts.BackupPath, m_dataPath, orderId);
                if (System.IO.File.Exists(backup))
                    System.IO.File.Delete(backup);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            // The current order id is reset only when it is the removed order.
            if (CurrentOrderId == orderId)
                CurrentOrderId = -1;
        }

        /// <summary>
        /// Finishes the current order. With the taximeter the driver first confirms its fare;
        /// otherwise the order is completed on the server with its cost.
        /// </summary>
        public void FinishOrder(bool useTaximeter)
        {
            if (useTaximeter)
            {
                // With the taximeter, its view handles the finish and nothing is sent to the
                // server from here.
                m_ordersForm.ViewTaximetr.OnOrderFinish();
                return;
            }
            int orderId = CurrentOrderId;
            MobileOrderInfo order = m_ordersManager.GetOrder(orderId);
            if (order == null)
                return;
            // Stays false when CompleteOrder throws, so an exception leads to the same message as
            // a refusal.
            bool completed = false;
            try
            {
                // Sends the order's cost, its cost type and the taximeter history.
                completed = ServerProxy.Instance.CompleteOrder(orderId, order.OrderCost, order.CostType, m_ordersForm.ViewTaximetr.GetTaximeterWorkHistory());
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            if (completed)
            {
                // The taximeter stops and the order is dropped only after the server confirms the
                // completion.
                m_ordersForm.ViewTaximetr.StopTaximeter(true);
                RemoveOrder(orderId);
                m_ordersManager.RemoveOrder(orderId);
                CurrentOrderId = -1;
            }
            else
                ShowMessageBox(Strings.MsgServerCantCompleteOrder, Strings.StrOrder);
        }

        public void ChangeOrder(string message, bool needRefreshOrder)
        {
            PlayEventSound("OrderChanged.wav");
            App.ShowMessageBox(message, Strings.StrOrder);
            // When asked to, the orders are resynchronised with the server after the message.
            if (needRefreshOrder)
                CheckOrders();
        }

        public void SendOrderIsYoursMessage(int orderId, OrderType type, string message)
        {
            // The order leaves the offered list, and the resync adds it to the accepted orders.
            Post(() => m_ordersForm.RemoveBourseOrder(orderId, ContainerOrderType.GeneralOrder));
            CheckOrders();
            App.ShowMessageBox(string.IsNullOrEmpty(message) ? Strings.StrOrderIsYours : message, Strings.StrOrder);
        }

        public void SendOrderIsNotYoursMessage(int orderId, OrderType type, string message)
        {
            Post(() =>
            {
                m_ordersForm.RemoveBourseOrder(orderId, ContainerOrderType.GeneralOrder);
                // Local cleanup happens only for an order already in the accepted list; otherwise
                // only the offer disappears.
                if (m_ordersManager.GetOrder(orderId) != null)
                {
                    RemoveOrder(orderId);
                    m_ordersManager.RemoveOrder(orderId);
                }
            });
            App.ShowMessageBox(string.IsNullOrEmpty(message) ? Strings.StrBourseOrderIsNotYours : message, Strings.StrOrder);
        }

        public void ReceiveOfferOrder(OfferOrder offerOrder)
        {
            Post(() =>
            {
                m_ordersForm.UpdateBourseOrdersList(offerOrder);
                // Sets the marker for new exchange orders.
                SetBourseOrderIncome(true);
            });
            PlayEventSound("OrderOffer.wav");
            ShowNotification(Strings.StrOrderOffer);
        }

        /// <summary>
        /// Takes an offered order (Confirmed, Accept) or gives an accepted one back (any other
        /// choice).
        /// </summary>
        public void SendOrderConfirmation(int orderId, OrderChoice choice)
        {
            // Runs on a worker thread because ConfirmOrder and RefuseOrder call the server
            // synchronously.
            MonitoredThread.QueueUserWorkItem(state =>
            {
                try
                {
                    // Confirmed and Accept both take the order. Every other choice gives it back.
                    if (choice == OrderChoice.Confirmed || choice == OrderChoice.Accept)
                    {
                        OrderConfirmationResultInfo result = ServerProxy.Instance.ConfirmOrder(orderId);
                        // The offer leaves the list whatever the result, so an order lost to
                        // another driver disappears too.
                        Post(() => m_ordersForm.RemoveBourseOrder(orderId, ContainerOrderType.GeneralOrder));
                        if (result != null && result.Result == OrderConfirmationResult.Ok)
                            CheckOrders();
                        else
                            App.ShowMessageBox(result != null && !string.IsNullOrEmpty(result.OrderDescription) ? result.OrderDescription : Strings.StrBourseOrderIsNotYours, Strings.StrOrder);
                    }
                    else if (ServerProxy.Instance.RefuseOrder(orderId))
                        Post(() =>
                        {
                            RemoveOrder(orderId);
                            m_ordersManager.RemoveOrder(orderId);
                        });
                }
                catch (Exception ex)
                {
                    // Any failure is logged and its message is shown to the driver.
                    ApplicationLog.LogException(ex);
                    App.ShowMessageBox(ex.Message, Strings.StrError);
                }
            });
        }

        public void OfferSendMessageToCustomer()
        {
            // The question defaults to Yes (Button1). Anything other than Yes sends nothing.
            if (ShowMessageBox("Сообщить клиенту о прибытии?", Strings.StrInformation, MessageBoxButtons.YesNo,
                               MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                return;
            MonitoredThread.QueueUserWorkItem(state =>
            {
                // The request runs on a worker thread; a false answer shows that the server did
                // not respond.
                if (!ServerProxy.Instance.SendMessageToCustomer())
                    App.ShowMessageBox(Strings.MsgServerNotResponding, Strings.StrInformation);
            });
        }

        public void MessageDeliveredToClient()
        {
            PlayEventSound("MessageIn.wav");
            App.ShowMessageBox("Клиент оповещён", Strings.StrInformation);
        }

        public void SendQiwiBillToServer(double amount)
        {
            // The call runs on a worker thread and its return value is not used. The result
            // arrives later as the SendIssueQiwiBill command.
            MonitoredThread.QueueUserWorkItem(state => ServerProxy.Instance.IssueQiwiBill(amount));
        }

        #endregion

        #region Order exchange

        public void FillBourseOrders()
        {
            MonitoredThread.QueueUserWorkItem(state =>
            {
                // The same maximum applies to exchange orders and auctions.
                int max = m_settings.GetInt("MaxCountBourseOrders");
                // With the geo filter (frmBoursePreferences) the exchange is asked for the orders around
                // the position; they come back one by one as AddBourseOrder.
                MobileBourseOrder[] orders = null;
                if (m_settings.GetBool("UseGeoDataForOrders"))
                    m_queueSender.Add(DorlelioCommand.GetBourceOrders, new object[] { LastPos, m_settings.GetDouble("GeoDataRadius"), max,
                                                                                      m_settings.GetBool("FilterBourseOrdersByWorkingTime") }, false);
                else
                    orders = ServerProxy.Instance.LoadBourseOrders(max);
                // Auctions are always loaded synchronously, in both modes.
                MobileAuction[] auctions = ServerProxy.Instance.LoadAuctions(max);
                Post(() =>
                {
                    // In geo mode orders stays null, so only auctions are applied here.
                    if (orders != null)
                        m_ordersForm.UpdateBourseOrdersList(orders);
                    if (auctions != null)
                        m_ordersForm.UpdateBourseOrdersList(auctions);
                });
            });
        }

        public void AddBourseOrder(MobileBourseOrder order)
        {
            // Each order pushed by the server is added to the list as a one-item array.
            Post(() => m_ordersForm.UpdateBourseOrdersList(new[] { order }));
            PlayEventSound("OrderOffer.wav");
        }

        public void RemoveBourseOrder(int orderId)
        {
            // The answer carries only an id, so it is removed from both the exchange list and the
            // auction list.
            m_ordersForm.RemoveBourseOrder(orderId, ContainerOrderType.BourseOrder);
            m_ordersForm.RemoveBourseOrder(orderId, ContainerOrderType.AuctionOrder);
        }

        public void AddAuction(MobileAuction auction)
        {
            Post(() => m_ordersForm.UpdateBourseOrdersList(new[] { auction }));
        }

        public void SendOfferExternalOrders(OfferExternalOrder[] orders)
        {
            Post(() => m_ordersForm.UpdateBourseOrdersList(orders));
        }

        #endregion

        #region Messages

        /// <summary>
        /// Sends a text or voice message and keeps it in Messages as outgoing.
        /// </summary>
        public void SendMessage(int recipientId, string text, byte[] voice, CorrespondenceType correspondence, string recipientName)
        {
            // When the queue is full the message is refused: nothing is queued and nothing is
            // added to Messages.
            if (m_queueSender.Count >= Consts.QUEUEMESSAGES_MAX_COUNT)
            {
                ShowMessageBox(Strings.MsgSendQueueOverrange, Strings.StrMessage);
                return;
            }
            // A null voice becomes an empty array, which marks a text message.
            voice = voice ?? new byte[0];
            // The current tick count serves as the message id. Its string form becomes the
            // MessageItem's key, which SendMessageStatus later matches with messageId.ToString().
            decimal messageId = DateTime.Now.Ticks;
            // Null text is sent as an empty string.
            m_queueSender.Add(DorlelioCommand.SendMessage, new object[] { recipientId, messageId, text ?? string.Empty, voice }, true);
            // The list shows the recipient (Description), which also names the voice file; the id the
            // server's delivery state comes back with is kept in Address.
            string description = recipientName ?? string.Empty;
            if (voice.Length > 0)
                SaveVoice(description, voice);
            m_messages.Add(new MessageItem(messageId.ToString(), text, text, description, DateTime.Now,
                                           voice.Length > 0 ? MessageType.Voice : MessageType.Text, false, correspondence, -1, 0, DriverId));
            // The message stays queued even while disconnected; the notification only tells the
            // driver it goes out later.
            if (!IsServerConnected)
                ShowNotification(Strings.MsgSendMessageLater);
        }

        private void SaveVoice(string description, byte[] voice)
        {
            try
            {
                // Voice files go to Temp\Messages under the data path, named "vm" plus the
                // description plus ".wav". CreateDirectory does nothing if the folder exists.
                string folder = System.IO.Path.Combine(System.IO.Path.Combine(m_dataPath, "Temp"), "Messages");
                System.IO.Directory.CreateDirectory(folder);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "vm" + description + ".wav"), voice);
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the message is still listed.
                ApplicationLog.LogException(ex);
            }
        }

        public void GetActiveDrivers()
        {
            // The answer, AnswerActiveDrivers, raises ActiveDriversReceived.
            m_queueSender.Add(DorlelioCommand.GetActiveDrivers, new object[0], false);
        }

        public void GetActiveDispatchers()
        {
            // The answer, ActiveDispatchers, raises ActiveDispatchersReceived.
            m_queueSender.Add(DorlelioCommand.GetActiveDispatchers, new object[0], false);
        }

        #endregion

        #region Taximeter

        public void GetTaximeterTariff()
        {
            // The answer, SendGetTaximeterTariff, raises OnTaximeterTariffReceived.
            m_queueSender.Add(DorlelioCommand.GetTaximeterTariff, new object[0], false);
        }

        public void GetTaximeterSpecialServices()
        {
            // The answer, SendGetTaximeterSpecialServices, raises
            // OnTaximeterSpecialServicesReceived.
            m_queueSender.Add(DorlelioCommand.GetTaximeterSpecialServices, new object[0], false);
        }

        public void GetTaximeterSpecialTravel(int basicTariffId, LatLong[] route)
        {
            // The answer, SendGetTaximeterSpecialTravel, raises OnTaximeterSpecialTravelReceived.
            m_queueSender.Add(DorlelioCommand.GetTaximeterSpecialTravel, new object[] { basicTariffId, route }, false);
        }

        public void GetDistrictsForTaximeter(Dictionary<int, string> districts)
        {
            // The answer, SendGetDistrictsForTaximeter, goes to DistrictHelper.UpdateDistricts.
            m_queueSender.Add(DorlelioCommand.SendTaximeterDistricts, new object[] { districts }, false);
        }

        public void GetGeoMarksForTaximeter(int[] geoMarksIds)
        {
            // The answer, SendGeoMarksIdsForTaximeter, goes to GeoPointHelper.UpdateGeoPoint.
            m_queueSender.Add(DorlelioCommand.SendTaximeterGeoMarksIds, new object[] { geoMarksIds }, false);
        }

        #endregion

        #region Update

        /// <summary>
        /// Asks the server for the files that changed since this version; the answer starts the
        /// updater.
        /// </summary>
        public void StartUpdate()
        {
            // The answer, AnswerAppFilesUpdate, is posted to StartUpdater.
            SendOldCommand(new SendCommand(DeviceID, DriverId, CarNumber).GetAppFilesUpdates(Strings.AppName, GetAppFiles()));
        }

        /// <summary>
        /// Asks the server for the latest version; the answer raises ApplicationUpdateReceived.
        /// </summary>
        public void CheckForUpdate()
        {
            // Sends the app name and the current version; the answer is AnswerAppVersion.
            m_queueSender.Add(DorlelioCommand.GetAppUpdateFile, new object[] { Strings.AppName, AppVersion }, false);
        }

        /// <summary>
        /// The program's files beside the exe, with their checksums, as the server compares them.
        /// </summary>
        private static Mitevo.Update.IO.AppFileInfo[] GetAppFiles()
        {
            // CodeBase is a URI, so it goes through Uri.LocalPath before the folder is taken.
            string folder = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            // Only files directly in the program folder are listed; subfolders are not searched.
            return System.IO.Directory.GetFiles(folder).Select(file =>
                new Mitevo.Update.IO.AppFileInfo(file, System.IO.Path.GetFileName(file), string.Empty)).ToArray();
        }

        /// <summary>
        /// Downloads the new and changed files into Data\Update, checks them against the server's
        /// checksums and writes the update description for the updater program (001); then hands
        /// over to the updater and quits.
        /// </summary>
        private void StartUpdater(Mitevo.Update.IO.AppFileChangeInfo[] changes)
        {
            // The updater is expected in the same folder as the running assembly.
            string folder = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string updater = System.IO.Path.Combine(folder, "MiteVoUpdate.exe");
            try
            {
                string download = System.IO.Path.Combine(m_dataPath, "Update");
                // Entries that need a download are replaced by their downloaded copies. A checksum
                // mismatch throws in Download, which ends the whole update in the catch before the
                // description is written or the updater starts.
                changes = changes.Select(change => change.NeedDownload ? Download(change, download) : change).ToArray();
                // UpdateFilePath overrides the default Update.xml in the data folder.
                string file = m_settings.GetString("UpdateFilePath");
                if (string.IsNullOrEmpty(file))
                    file = System.IO.Path.Combine(m_dataPath, "Update.xml");
                // The target version is the one from the last AnswerAppVersion, or the current
                // version if none was parsed.
                MiteVo.Update.Serialization.UpdateDataSerializer.Serialize(file, UpdateVersion != null ? UpdateVersion.ToString() : AppVersion, changes);
                // The description has already been written when a missing updater ends the update.
                if (!System.IO.File.Exists(updater))
                {
                    ShowMessageBox(Strings.StrUpdaterNotFoundMsg, Strings.StrUpdateFailed);
                    return;
                }
                // The queue sender is paused before the updater starts and the client exits.
                m_queueSender.Paused = true;
                // The description path is quoted so a path with spaces reaches the updater as one
                // argument.
                System.Diagnostics.Process.Start(updater, "\"" + file + "\"");
                Exit(true);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
                ShowMessageBox(string.Format("{0} {1}", Strings.StrUpdateFailedEx, ex.Message), Strings.StrUpdateFailed);
            }
        }

        /// <summary>
        /// One file of the update from its Url into the folder; the change then names the downloaded copy.
        /// </summary>
        private static Mitevo.Update.IO.AppFileChangeInfo Download(Mitevo.Update.IO.AppFileChangeInfo change, string folder)
        {
            // RelativePath may contain subfolders, so the target directory is created first.
            string path = System.IO.Path.Combine(folder, change.RelativePath);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (WebClient client = new WebClient())
                client.DownloadFile(change.Url, path);
            // The downloaded file must match the server's MD5 checksum; otherwise
            // InvalidDataException names the file.
            if (!Mitevo.Update.IO.Md5CheckSum.CompareFile(path, change.CheckSum))
                throw new System.IO.InvalidDataException(change.RelativePath);
            // The returned change points at the local copy and keeps the relative path, URL,
            // checksum and change type.
            return new Mitevo.Update.IO.AppFileChangeInfo(new Mitevo.Update.IO.AppFileInfo(path, change.RelativePath, change.Url, change.CheckSum), change.ChangeType);
        }

        #endregion

        #region Old commands from the server

        /// <summary>
        /// Reads an old-protocol command that came from the server and hands its data to the member
        /// or event it feeds.
        /// </summary>
        public void OnSocketCommand(ReceiveCommand cmd)
        {
            // Every numbered command except a confirmation is acknowledged with CommandReceived
            // before it is handled, so a command whose handling throws is still acknowledged.
            // Confirmations report on this client's own commands and are not acknowledged.
            if (cmd.CommandNumber > 0 && cmd.Command != DorlelioCommand.CommandConfirmation)
                m_queueSender.Add(DorlelioCommand.CommandReceived, new object[] { cmd.CommandNumber }, false);
            try
            {
                // Each case acts only when its reader returns true; otherwise the command is
                // ignored.
                switch (cmd.Command)
                {
                    case DorlelioCommand.CommandConfirmation:
                        {
                            int commandId;
                            if (cmd.CommandConfirmation(out commandId))
                                m_queueSender.CommandConfirmationReceived(commandId);
                        }
                        break;
                    case DorlelioCommand.SetStatus:
                        {
                            ClientStatus status;
                            if (cmd.SetStatus(out status))
                                OnNewStatusReceived(status);
                        }
                        break;
                    case DorlelioCommand.AnswerAuthentication:
                        {
                            int driverId;
                            ClientPermissions permission;
                            RegistrationResult result;
                            AuthenticationForbiddenReason reason;
                            if (cmd.AnswerGetAuthentication(out driverId, out permission, out result, out reason))
                                OnAuthenticationAnswer(driverId, permission, result, reason);
                        }
                        break;
                    case DorlelioCommand.AutoAuthorizationClient:
                        {
                            int driverId;
                            string driverName, carNumber;
                            // Auto-login started by the server. It sets the identity and
                            // authenticates at once, but only for a positive id.
                            if (cmd.GetAnswerAutoAuthorization(out driverId, out driverName, out carNumber) && driverId > 0)
                            {
                                DriverId = driverId;
                                UserLogin = driverName;
                                CarNumber = carNumber;
                                SendAuthentication();
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerDrivers:
                        {
                            int[] ids;
                            string[] names;
                            bool success;
                            if (cmd.AnswerDrivers(out ids, out names, out success))
                            {
                                // Ids and names are paired by index; a missing name becomes empty.
                                // Example: ids {4, 9} and names {"A"} give (4, "A") and (9, ""). A
                                // failed answer passes null.
                                ShortNameInfo[] drivers = success ? ids.Select((id, i) => new ShortNameInfo { Id = id, Name = i < names.Length ? names[i] : string.Empty }).ToArray() : null;
                                Post(() =>
                                {
                                    frmUserSelection form = m_formStack.Get(typeof(frmUserSelection).FullName) as frmUserSelection;
                                    if (form != null)
                                        form.DriversReceived(drivers);
                                });
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerAddDriverToDevice:
                        {
                            DorlelioAnswer answer;
                            int driverId;
                            string driverName;
                            if (cmd.AnswerAddDriverToDevice(out answer, out driverId, out driverName))
                            {
                                // Any answer other than Ok shows the failure, even when no one
                                // handles DriverIdReceived.
                                if (answer == DorlelioAnswer.Ok && DriverIdReceived != null)
                                    DriverIdReceived(driverId, driverName);
                                else if (answer != DorlelioAnswer.Ok)
                                    App.ShowMessageBox(Strings.StrAuthenticationFailed, Strings.StrAuthentication);
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerAddCarToDriver:
                        {
                            DorlelioAnswer answer;
                            int carId;
                            if (cmd.AnswerAddCarToDriver(out answer, out carId))
                            {
                                // Any answer other than Ok shows car not found, even when no one
                                // handles CarIdReceived.
                                if (answer == DorlelioAnswer.Ok && CarIdReceived != null)
                                    CarIdReceived(carId);
                                else if (answer != DorlelioAnswer.Ok)
                                    App.ShowMessageBox(Strings.MsgDbCarNotFound, Strings.StrCarNumber);
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerSimpleGetCars:
                        {
                            string[] carIds, carNumbers;
                            if (cmd.SimpleAnswerCars(out carIds, out carNumbers) && SimpleCarsReceived != null)
                                SimpleCarsReceived(carIds, carNumbers);
                        }
                        break;
                    case DorlelioCommand.AnswerRegisterDriver:
                        {
                            DorlelioAnswer answer;
                            if (cmd.AnswerRegisterDriver(out answer))
                            {
                                App.ShowMessageBox(answer == DorlelioAnswer.Ok ? Strings.StrRegistrationOk : Strings.StrRegistrationFail, Strings.StrRegistration);
                                // The registration screen waits disabled for this answer.
                                Post(() => { StackableForm form = m_formStack.Get(typeof(frmRegistration).FullName); if (form != null) form.Enabled = true; });
                            }
                        }
                        break;
                    case DorlelioCommand.SendRecoveryDriverPassword:
                        {
                            DorlelioAnswer answer;
                            if (cmd.ReceiveRecoveryPassword(out answer))
                                App.ShowMessageBox(answer == DorlelioAnswer.Ok ? Strings.StrOk : Strings.StrError, Strings.StrPasswordChange);
                        }
                        break;
                    case DorlelioCommand.AnswerChangePassword:
                        {
                            DorlelioAnswer answer;
                            if (cmd.AnswerChangePassword(out answer))
                                App.ShowMessageBox(answer == DorlelioAnswer.Ok ? Strings.StrPasswordChangedOk : Strings.StrPasswordChangedFail, Strings.StrPasswordChange);
                        }
                        break;
                    case DorlelioCommand.SendRemoveDriverFromDevice:
                        {
                            bool removed;
                            if (cmd.ReceiveRemoveDriverFromDevice(out removed) && removed)
                            {
                                // The saved auto-login is cleared first, so the next connect does
                                // not log the removed driver in again.
                                AutoLoginHelper.Clear();
                                Post(() => ChangeUser(false));
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerGetPersonalInfo:
                        {
                            EmployeeInfo info;
                            if (cmd.AnswerPersonalInfo(out info) && PersonalInfoReceived != null)
                                PersonalInfoReceived(info);
                        }
                        break;
                    case DorlelioCommand.AnswerSetPersonalInfo:
                        {
                            DorlelioAnswer answer;
                            // Personal info, car properties and tariff settings all report through
                            // PersonalSettingsSaveComplete.
                            if (cmd.AnswerSetPersonalInfo(out answer) && PersonalSettingsSaveComplete != null)
                                PersonalSettingsSaveComplete(answer == DorlelioAnswer.Ok);
                        }
                        break;
                    case DorlelioCommand.AnswerSetDriversCarProperties:
                        {
                            DorlelioAnswer answer;
                            if (cmd.AnswerSetDriversCarProperties(out answer) && PersonalSettingsSaveComplete != null)
                                PersonalSettingsSaveComplete(answer == DorlelioAnswer.Ok);
                        }
                        break;
                    case DorlelioCommand.AnswerSetTariffSettings:
                        {
                            DorlelioAnswer answer;
                            if (cmd.AnswerSetTariffSettings(out answer) && PersonalSettingsSaveComplete != null)
                                PersonalSettingsSaveComplete(answer == DorlelioAnswer.Ok);
                        }
                        break;
                    case DorlelioCommand.BalanceInfo:
                        {
                            string balance, credit;
                            if (cmd.ReceiveBalanceCredit(out balance, out credit) && OnBalanceCreditReceived != null)
                                OnBalanceCreditReceived(balance, credit);
                        }
                        break;
                    case DorlelioCommand.AnswerReadGroupInfo:
                        {
                            bool withoutGps, changeFare;
                            if (cmd.AnswerSmallEmployeeGroupSettings(out withoutGps, out changeFare))
                            {
                                // The stored settings are replaced with every answer.
                                m_smallGroupSettings.AllowWorkWithoutGPS = withoutGps;
                                m_smallGroupSettings.AllowChangeFare = changeFare;
                                // Right after login, a driver without a GPS fix may send the position by hand.
                                if (m_offerLocationOnStart && withoutGps && !m_gpsDevice.IsPositionValid)
                                    Post(() => m_formStack.Push(typeof(frmSendLocationOnStart).FullName, true));
                                // The flag is cleared after any group answer, so the location
                                // offer comes at most once per login.
                                m_offerLocationOnStart = false;
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerGetUseTaximeterParams:
                        {
                            bool useTaximeter;
                            // UseTaximeter keeps its previous value until a readable answer
                            // arrives.
                            if (cmd.GetUseTaximeterSettings(out useTaximeter))
                                UseTaximeter = useTaximeter;
                        }
                        break;
                    case DorlelioCommand.MessageDelivered:
                        {
                            decimal messageId;
                            string text, description;
                            byte[] voice;
                            int senderId;
                            DateTime serverTime;
                            if (cmd.ReceiveMessage(out messageId, out text, out voice, out description, out senderId, out serverTime))
                                OnMessageReceived(messageId, text, voice, description, senderId, serverTime);
                        }
                        break;
                    case DorlelioCommand.SendMessageStatus:
                        {
                            decimal messageId;
                            MessageStatus status;
                            if (cmd.SendMessageStatus(out messageId, out status))
                                Post(() => m_messages.SetStatus(messageId.ToString(), status));
                        }
                        break;
                    case DorlelioCommand.AnswerActiveDrivers:
                        {
                            ActiveDriverInfo[] drivers;
                            bool success;
                            if (cmd.AnswerActiveDrivers(out drivers, out success) && ActiveDriversReceived != null)
                                ActiveDriversReceived(drivers);
                        }
                        break;
                    case DorlelioCommand.ActiveDispatchers:
                        {
                            ActiveManagerInfo[] dispatchers;
                            if (cmd.AnswerActiveDispatchers(out dispatchers) && ActiveDispatchersReceived != null)
                                ActiveDispatchersReceived(dispatchers);
                        }
                        break;
                    case DorlelioCommand.AnswerGetDistricts:
                        {
                            District[] districts;
                            if (cmd.AnswerGetDistricts(out districts))
                            {
                                // The stored list is replaced before the event, so handlers
                                // reading Districts see the new one.
                                m_districts = districts;
                                if (DistrictsChanged != null)
                                    DistrictsChanged(districts);
                            }
                        }
                        break;
                    case DorlelioCommand.DriverParkings:
                        {
                            GeoMark[] parkings;
                            if (cmd.ReceiveDriverParkings(out parkings) && OnTaxiParkingsReceived != null)
                                OnTaxiParkingsReceived(parkings);
                        }
                        break;
                    case DorlelioCommand.SendAddressesList:
                        {
                            List<AddressInfo> addresses;
                            if (cmd.ReadAddresses(out addresses))
                                Post(() => ((frmAcceptAddress)m_formStack.Push(typeof(frmAcceptAddress).FullName, true)).SetAddressList(addresses));
                        }
                        break;
                    case DorlelioCommand.SendGetTaximeterTariff:
                        {
                            RawTariffParameter[] tariff;
                            if (cmd.ReceiveTaximeterTariff(out tariff) && OnTaximeterTariffReceived != null)
                                OnTaximeterTariffReceived(tariff);
                        }
                        break;
                    case DorlelioCommand.SendGetTaximeterSpecialServices:
                        {
                            SpecialService[] services;
                            if (cmd.ReceiveTaximeterSpecialServices(out services) && OnTaximeterSpecialServicesReceived != null)
                                OnTaximeterSpecialServicesReceived(services);
                        }
                        break;
                    case DorlelioCommand.SendGetTaximeterSpecialTravel:
                        {
                            TaximeterSpecialTravel travel;
                            if (cmd.ReceiveTaximeterSpecialTravel(out travel) && OnTaximeterSpecialTravelReceived != null)
                                OnTaximeterSpecialTravelReceived(travel);
                        }
                        break;
                    case DorlelioCommand.SendGetDistrictsForTaximeter:
                        {
                            Dictionary<int, District> districts;
                            if (cmd.AnsverGetDistrictsForTaximeter(out districts))
                                DistrictHelper.UpdateDistricts(districts);
                        }
                        break;
                    case DorlelioCommand.SendGeoMarksIdsForTaximeter:
                        {
                            TransferPoint[] points;
                            if (cmd.AnsverTransferPointMarksForTaximeter(out points))
                                GeoPointHelper.UpdateGeoPoint(points);
                        }
                        break;
                    case DorlelioCommand.AnswerSetOrderTaximeterInfo:
                        {
                            bool accepted;
                            if (cmd.ReceiveSetOrderTaximeterInfo(out accepted) && SendOrderTaximeterInfoAnswerReceived != null)
                                SendOrderTaximeterInfoAnswerReceived(accepted);
                        }
                        break;
                    case DorlelioCommand.AnswerAppVersion:
                        {
                            string version;
                            bool success;
                            if (cmd.AnswerAppVersion(out version, out success))
                            {
                                Version latest;
                                bool newer = success && Version.TryParse(version, out latest) && latest > new Version(AppVersion);
                                UpdateVersion = success && Version.TryParse(version, out latest) ? latest : null;
                                if (ApplicationUpdateReceived != null)
                                    ApplicationUpdateReceived(UpdateVersion, newer);
                                if (newer)
                                    ShowNotification(Strings.MsgAppUpdateAvailable);
                            }
                        }
                        break;
                    case DorlelioCommand.AnswerAppFilesUpdate:
                        {
                            Mitevo.Update.IO.AppFileChangeInfo[] changes;
                            if (cmd.AnswerAppFileUpdates(out changes))
                                Post(() => StartUpdater(changes));
                        }
                        break;
                    case DorlelioCommand.SendOnOrderReminderAnswer:
                        {
                            int orderId;
                            if (cmd.ReceiveOrderReminder(out orderId))
                                Post(() =>
                                {
                                    bool accept = ShowMessageBox(string.Format("{0} #{1}", Strings.StrPremilinaryOrderReminder, orderId), Strings.StrOrder,
                                                                 MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                                    // The driver's Yes or No is queued with the order id.
                                    m_queueSender.Add(DorlelioCommand.SendOrderReminderAnswer, new object[] { accept, orderId }, true);
                                });
                        }
                        break;
                    case DorlelioCommand.AnswerRemoveBourceOrder:
                        {
                            int orderId;
                            // Called directly from this handler, not through Post.
                            if (cmd.ReceiveRemoveBourceOrder(out orderId))
                                RemoveBourseOrder(orderId);
                        }
                        break;
                    case DorlelioCommand.SendOrderStatusChange:
                        {
                            OrderStatus status;
                            if (cmd.OrderStatusChange(out status))
                                CheckOrders();
                        }
                        break;
                    case DorlelioCommand.SendGeneralCommand:
                        {
                            string message;
                            if (cmd.SendGeneralCommand(out message))
                                App.ShowMessageBox(message, Strings.StrInformation);
                        }
                        break;
                    case DorlelioCommand.SendIssueQiwiBill:
                        {
                            string result;
                            if (cmd.GetIssueQiwiBillResult(out result))
                                App.ShowMessageBox(result, "QIWI");
                        }
                        break;
                    default:
                        // Commands without a case are only logged; the acknowledgement has already
                        // been sent.
                        ApplicationLog.LogUserError("Old command not handled: {0}", cmd.Command);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception while handling a command is logged and goes no further.
                ApplicationLog.LogException(ex);
            }
        }

        private void OnMessageReceived(decimal messageId, string text, byte[] voice, string description, int senderId, DateTime serverTime)
        {
            bool isVoice = voice != null && voice.Length > 0;
            // An empty description is replaced by the message id, which then also names the voice
            // file.
            if (string.IsNullOrEmpty(description))
                description = messageId.ToString();
            if (isVoice)
                SaveVoice(description, voice);
            // The server's time is used unless it is DateTime.MinValue; then the local time is
            // used.
            MessageItem item = new MessageItem(string.Empty, text, text, description, serverTime == DateTime.MinValue ? DateTime.Now : serverTime,
                                               isVoice ? MessageType.Voice : MessageType.Text, true, CorrespondenceType.Chat, -1, 0, senderId);
            // Receipt is queued back to the server at once, before the message shows in the list.
            m_queueSender.Add(DorlelioCommand.MessageResult, new object[] { messageId, MessageStatus.Received }, false);
            Post(() =>
            {
                m_messages.Add(item);
                // The unread marker is set unless the orders form is on top and showing its
                // messages page.
                if (m_formStack.ActiveForm != m_ordersForm || m_ordersForm.CurrentPage != PageTypes.MessagesPage)
                    SetMessageIncome(true);
            });
            PlayEventSound("MessageIn.wav");
        }

        #endregion
    }
}
