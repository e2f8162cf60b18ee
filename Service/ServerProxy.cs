using System;
using System.Diagnostics;
using SyteZa.DORLELIO.Server.Drivers;
using SyteZa.DORLELIO.TCPCore;
using System.Collections.Generic;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient.Service
{
    /// <summary>
    /// Представляет прокси к серверу для взаимодействия с мобильными клиентами
    /// </summary>
    public class ServerProxy : IServerProxy
    {
         #region Члены

        /// <summary>
        /// Upper bound in milliseconds (30 s) for how long a synchronous command waits for its
        /// reply before the synchronizer gives up.
        /// </summary>
        private const int Timeout = 30 * 1000;
        private ClientSocket m_clientSocket;
        /// <summary>
        /// Volatile so that the double-checked lock in Instance never hands out a reference before
        /// the constructor has finished on another thread.
        /// </summary>
        private static volatile ServerProxy m_instance;

        #endregion
        #region IServerProxy Members

        public ShortNameInfo[] Login(string deviceId, string platform, string version, ClientType clientType)
        {
            return ExecuteCommand<ShortNameInfo[]>(RemoteCommands.Login,
                                                    new RemoteParameter("deviceId", deviceId),
                                                    new RemoteParameter("platform", platform),
                                                    new RemoteParameter("version", version),
                                                    new RemoteParameter("clientType", clientType));
        }       

        public bool CheckSession(string deviceId, string version, int driverId, string carNumber, ClientType clientType)
        {
            return ExecuteCommand<bool>(RemoteCommands.CheckSession,
                                        new RemoteParameter("deviceId", deviceId),
                                        new RemoteParameter("version", version),
                                        new RemoteParameter("driverId", driverId),
                                        new RemoteParameter("carNumber", carNumber),
                                        new RemoteParameter("clientType", clientType));
        }

        public ShortNameInfo Autorization(string deviceId, string login, string password, string version, string platform, ClientType clientType)
        {
            return ExecuteCommand<ShortNameInfo>(RemoteCommands.Autorization,
                                                 new RemoteParameter("deviceId", deviceId),
                                                 new RemoteParameter("login", login),
                                                 new RemoteParameter("password", password),
                                                 new RemoteParameter("version", version),
                                                 new RemoteParameter("platform", platform),
                                                 new RemoteParameter("clientType", clientType));
        }

        public ShortCarInfo[] GetCars(int driverId)
        {
            return ExecuteCommand<ShortCarInfo[]>(RemoteCommands.GetCars,
                                                new RemoteParameter("driverId", driverId));

        }
        public bool SendStatus(ClientStatus status)
        {
            return ExecuteCommand<bool>(RemoteCommands.SendStatus,
                                        new RemoteParameter("status", status.ToString()));
        }

        public OrderConfirmationResultInfo ConfirmOrder(int orderId)
        {
            return ExecuteCommand<OrderConfirmationResultInfo>(RemoteCommands.ConfirmOrder,
                                            new RemoteParameter("orderId", orderId));
        }

        public bool RefuseOrder(int orderId)
        {
            return ExecuteCommand<bool>(RemoteCommands.RefuseOrder,
                                        new RemoteParameter("orderId", orderId));
        }

        /// <summary>
        /// Fire-and-forget: the command is only written to the socket, no reply is awaited and
        /// nothing is returned.
        /// </summary>
        public void UpdateDriverState()
        {
            ExecuteCommandAsync(RemoteCommands.UpdateDriverState);
        }

        public bool SetOrderStatus(int orderId, OrderStatus status)
        {
            return ExecuteCommand<bool>(RemoteCommands.SetOrderStatus,
                                        new RemoteParameter("orderId", orderId),
                                        new RemoteParameter("status", status.ToString()));
        }

        public bool CompleteOrder(int orderId, double cost, ReasonChangeCost reason, string taximeterDetails)
        {
            return ExecuteCommand<bool>(RemoteCommands.CompleteOrder,
                                        new RemoteParameter("orderId", orderId),
                                        new RemoteParameter("cost", cost),
                                        new RemoteParameter("reason", reason.ToString()),
                                        new RemoteParameter("taximeterDetails", taximeterDetails));
        }
        public ClientStatusResult CancelAlarm()
        {
            return ExecuteCommand<ClientStatusResult>(RemoteCommands.CancelAlarm);
        }

        /// <summary>
        /// Sent without waiting for a reply, so a stream of position updates does not block on the
        /// server.
        /// </summary>
        public void UpdateGpsData(LatLong position, int speed, DateTime gpsDate, GPSStatus gpsStatus)
        {
            ExecuteCommandAsync(RemoteCommands.UpdateGpsData,
                                new RemoteParameter("position", position),
                                new RemoteParameter("speed", speed),
                                new RemoteParameter("gpsDate", gpsDate),
                                new RemoteParameter("gpsStatus", gpsStatus));
        }

        public MobileOrderInfo[] GetAllDriverOrders()
        {
            return ExecuteCommand<MobileOrderInfo[]>(RemoteCommands.GetAllDriverOrders);
        }

        public bool SendMessageToCustomer()
        {
            return ExecuteCommand<bool>(RemoteCommands.SendMessageToCustomer);
        }

        public void TakeBourseOrder(int orderId, bool filterByWorkingTime)
        {
            ExecuteCommandAsync(RemoteCommands.TakeBourseOrder,
                                new RemoteParameter("orderId", orderId),
                                new RemoteParameter("filterByWorkingTime", filterByWorkingTime));
        }

        public AuctionOfferResult MakeAuctionOffer(int auctionId, double offeredValue, AuctionUnit unit, int waitingTime)
        {
            return ExecuteCommand<AuctionOfferResult>(RemoteCommands.MakeAuctionOffer,
                                                      new RemoteParameter("auctionId", auctionId),
                                                      new RemoteParameter("offeredValue", offeredValue),
                                                      new RemoteParameter("unit", unit),
                                                      new RemoteParameter("waitingTime", waitingTime));
        }

        public MobileBourseOrder[] LoadBourseOrders(int maxBourseOrders)
        {
            return ExecuteCommand<MobileBourseOrder[]>(RemoteCommands.LoadBourseOrders,
                                                      new RemoteParameter("maxBourseOrders", maxBourseOrders));
        }

        public MobileAuction[] LoadAuctions(int maxAuctions)
        {
            return ExecuteCommand<MobileAuction[]>(RemoteCommands.LoadAuctions,
                                                   new RemoteParameter("maxAuctions", maxAuctions));
        }

        public string GetTaximeterTariff()
        {
            return ExecuteCommand<string>(RemoteCommands.GetTaximeterTariff);
        }

        public void IssueQiwiBill(double amount)
        {
            ExecuteCommandAsync(RemoteCommands.IssueQiwiBill, new RemoteParameter("amount", amount));
        }

        public void SendServiceDiagnosticsData(ServiceDiagnosticsItem[] diagnosticsItems)
        {
            ExecuteCommandAsync(RemoteCommands.SendServiceDiagnosticsData, new RemoteParameter("diagnosticsItems", diagnosticsItems));
        }

        /// <summary>
        /// Errors are logged and swallowed because ExecuteCommand calls this from its finally
        /// block; a throw here would hide the command's own result or exception.
        /// </summary>
        public void SendExecuteCommandTime(string commandName, int executeMilliseconds)
        {
            try
            {
                ExecuteCommandAsync(RemoteCommands.SendExecuteCommandTime,
                    new RemoteParameter("commandName", commandName),
                    new RemoteParameter("executeMilliseconds", executeMilliseconds));
            }
            catch (Exception ex)
			{
                ApplicationLog.LogException(ex);
            }
        }

        public long Ping(long millisecond)
        {
            return ExecuteCommand<long>(RemoteCommands.Ping, new RemoteParameter("millisecond", millisecond));
        }

        /// <summary>
        /// Send failures are logged rather than rethrown, so callers never see a socket error from
        /// this call.
        /// </summary>
        public void SendOldCommand(byte[] command)
        {
            try
            {
                ExecuteCommandAsync(RemoteCommands.SendOldCommand, new RemoteParameter("command", command));
            }
			catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Send failures are logged rather than rethrown, so callers never see a socket error from
        /// this call.
        /// </summary>
        public void RemoveDriverFromDevice()
        {
            try
            {
                ExecuteCommandAsync(RemoteCommands.RemoveDriverFromDevice);
            }
			catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        public void ConfirmExternalOrder(int orderId, ExternalSystem system)
        {
            ExecuteCommandAsync(RemoteCommands.ConfirmExternalOrder,
                                new RemoteParameter("orderId", orderId),
                                new RemoteParameter("system", system));
        }

        #endregion   
        #region Свойства

        /// <summary>
        /// Возвращает экземпляр прокси сервера. Основливается на паттерне Singleton
        /// </summary>
        public static ServerProxy Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // the inner test stops two threads that both passed the outer one from each
                // creating an instance.
                if (m_instance == null)
                {
                    lock (typeof(ServerProxy))
                    {
                        if (m_instance == null)
                            m_instance = new ServerProxy();
                    }
                }
                return m_instance;
            }
        }
        #endregion
        #region Методы

        /// <summary>
        /// Must be called before any command is sent; until then m_clientSocket is null and every
        /// send fails.
        /// </summary>
        public void InitializeProxy(ClientSocket clientSocket)
        {
            m_clientSocket = clientSocket;
        }

        /// <summary>
        /// Any send failure is recorded as ServerIsUnavailable and then rethrown unchanged to the
        /// caller.
        /// </summary>
        public bool SendRemoteCommandData(byte[] command)
        {
            try
            {
                return m_clientSocket.SendCommand(command);
            }
            catch
            {
                ServiceDiagnosticsHelper.Save(command, ServiceErrorType.ServerIsUnavailable);
                throw;

            }
        }

        private T SendRemoteCommandDataSynch<T>(byte[] command, string commandId)
        {
            // Fail at once when disconnected instead of sending and then waiting the full Timeout
            // for a reply that cannot come.
            if (!m_clientSocket.Connected)
            {
                ServiceDiagnosticsHelper.Save(command, ServiceErrorType.ServerIsUnavailable);
                throw new SyteZa.DORLELIO.Server.Drivers.TimeoutException("Нет соединения с сервером!");
            }
            // The synchronizer is registered before the send so a reply arriving at once still
            // finds its match by commandId.
            RemoteCommandSynchronizer syncronizer = new RemoteCommandSynchronizer(command, commandId);
            RemoteCommandSynchronizerCollection.Instance.Add(syncronizer);
            try
            {
                SendRemoteCommandData(command);
                return syncronizer.WaitSync<T>(Timeout);
            }
            finally
            {
                // Always unregistered, even on timeout or send failure, so the collection does not
                // keep entries for commands that are finished.
                RemoteCommandSynchronizerCollection.Instance.Remove(syncronizer);
            }

        }

        /// <summary>
        /// Same flow as the generic overload, but with no result value; it only waits for the reply
        /// or the timeout.
        /// </summary>
        private void SendRemoteCommandDataSynch(byte[] command, string commandId)
        {
            if (!m_clientSocket.Connected)
            {
                ServiceDiagnosticsHelper.Save(command, ServiceErrorType.ServerIsUnavailable);
                throw new SyteZa.DORLELIO.Server.Drivers.TimeoutException("Нет соединения с сервером!");
            }

            RemoteCommandSynchronizer syncronizer = new RemoteCommandSynchronizer(command, commandId);
            RemoteCommandSynchronizerCollection.Instance.Add(syncronizer);
            try
            {
                SendRemoteCommandData(command);
                syncronizer.WaitSync(Timeout);
            }
            finally
            {
                RemoteCommandSynchronizerCollection.Instance.Remove(syncronizer);
            }
        }


        #endregion
        #region Вспомогательные

        /// <summary>
        /// Each synchronous call gets a fresh GUID so its reply can be matched to this waiter; the
        /// elapsed time is reported afterwards even when the call threw.
        /// </summary>
        private T ExecuteCommand<T>(RemoteCommands remoteCommand, params RemoteParameter[] parameter)
        {
            var watcher = Stopwatch.StartNew();
            try
            {
                var commandId = Guid.NewGuid().ToString();
                var binaryCommand = RemoteCommandHelper.GetBinaryCommand(remoteCommand, commandId, parameter);
                return SendRemoteCommandDataSynch<T>(binaryCommand, commandId);
            }
            finally
            {
                watcher.Stop();
                // Sends the timing as one more asynchronous command; for example a call that took
                // 1250 ms reports ("Login", 1250).
                SendExecuteCommandTime(remoteCommand.ToString(), (int)watcher.ElapsedMilliseconds);
            }            
        }

        private void ExecuteCommand(RemoteCommands remoteCommand, params RemoteParameter[] parameter)
		{
			var watcher = Stopwatch.StartNew();
			try
			{
			    var commandId = Guid.NewGuid().ToString();
			    var binaryCommand = RemoteCommandHelper.GetBinaryCommand(remoteCommand, commandId, parameter);
			    SendRemoteCommandDataSynch(binaryCommand, commandId);
			}
		    finally
		    {
                watcher.Stop();
                SendExecuteCommandTime(remoteCommand.ToString(), (int)watcher.ElapsedMilliseconds);
		    }            
        }


        /// <summary>
        /// No commandId is attached, since no reply is waited for.
        /// </summary>
        private void ExecuteCommandAsync(RemoteCommands remoteCommand, params RemoteParameter[] parameter)
        {
            var binaryCommand = RemoteCommandHelper.GetBinaryCommand(remoteCommand, parameter);
            SendRemoteCommandData(binaryCommand);
        }

        /// <summary>
        /// Пытается выполнить делегат, если не получилось, ждем 1 сек и пробуем снова
        /// </summary>
        public static T ExecuteUntilReturns<T>(Func<T> serverProxyFunc)
		{
			// Loops with a 1 s pause while the socket is disconnected or the call throws; it
			// returns only on success or a RemoteClientException, so it can block for as long as
			// the server stays unreachable.
			while (true)
            {
			    try
			    {
			        if (!Instance.m_clientSocket.Connected)
			        {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                        continue;
			        }

			        return serverProxyFunc();
				}
				catch (SyteZa.DORLELIO.Server.Drivers.RemoteClientException)
				{
				    throw;
                }
		        catch (Exception ex)
			    {
                    ApplicationLog.LogException(ex);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    continue;
                }
            }
        }

        #endregion
    }
}
