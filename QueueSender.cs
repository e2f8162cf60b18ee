using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using SyteZa.DORLELIO.TCPCore;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.DataStructures;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Addresses;

namespace MiteVo.DRABETRO.DriverClient
{
	public class QueueSender
	{
		public event EventHandler CommandSended;
		public event ContentChangedEventHandler ContentChanged;
		//Тред отправки данных
		private Thread m_threadSender = null;
		//Сейчас запустить тред не можем - поставим его на паузу
		private bool m_threadPaused = false;
		//Данные в сети
		private bool m_dataSending = false;
		private ArrayList m_commandQueue = null;
		private ArrayList m_bufferQueue = null;
		private AppInstance m_appInstance = null;
		private int m_counter = -1;
		private SendCommandItem m_curItem = null;
		private object m_thisLock = null;

		/// <summary>
		/// Random has a fixed seed, so the starting counter is the same on every run. IDs start
		/// from it and only go up.
		/// </summary>
		public QueueSender()
		{
			m_thisLock = new object();
			m_commandQueue = new ArrayList();
			m_bufferQueue = new ArrayList();
			Random rnd = new Random(1073741823);
			m_counter = rnd.Next(1073741823);
		}

		#region Properties
		//Нужно остановить для загрузки новой версии
		public bool Paused
		{
			set { m_threadPaused = value; }
			get { return m_threadPaused; }
		}
		public AppInstance AppInstance
		{
			set { m_appInstance = value; }
			get { return m_appInstance; }
		}
		public int Count
		{
			get { return m_commandQueue.Count; }
		}
		public SendCommandItem this[int index]
		{
			set { m_commandQueue[index] = value; }
			get { return (SendCommandItem)m_commandQueue[index];}
		}
		public ArrayList Items
		{
			get { return m_commandQueue; }
		}
		public ArrayList BufferItems
		{
			get { return m_bufferQueue; }
		}
		public SendCommandItem SendingCommandItem
		{
		  get { return m_curItem; }
		}
		#endregion

		public void Dispose()
		{
			Stop();
			Clear();
		}
		//Очистка списка
		public void Clear()
		{
			// The buffer is cleared silently. ContentChanged fires only when the main queue held
			// items.
			m_bufferQueue.Clear();
			if (m_commandQueue.Count > 0)
			{
				m_commandQueue.Clear();
				//Сообщим об очистке списка
				if (ContentChanged != null)
					ContentChanged(null, ContentOperation.ClearList);
			}
		}
		//Сбросим, все расчёты пошли по новой
		public void Reset()
		{
			// Back-dating SendTime by an hour makes every queued item eligible for an immediate
			// send past the 30 second throttle.
			for (int i = 0; i < m_commandQueue.Count; i++)
			{
				SendCommandItem commandItem = (SendCommandItem)m_commandQueue[i];
				commandItem.SendTime = DateTime.Now.Subtract(new TimeSpan(1,0,0));
				m_commandQueue[i] = commandItem;
			}

			// Buffered items go back through Add, so they are re-encoded with the current
			// authentication data and get new CommandIDs asynchronously.
			int qCount = m_bufferQueue.Count;
			for (int i = 0; i < m_bufferQueue.Count; i++)
				Add((SendCommandItem)m_bufferQueue[i]);
			m_bufferQueue.Clear();

			// Clearing this makes SendData drop the item it is working on and re-read the queue
			// head.
			m_dataSending = false;
            //Обновим список
			if (qCount > 0 &&ContentChanged != null)
				ContentChanged(null, ContentOperation.AddItem);
		}
		//Тред отправки данных
		public void Start()
		{
			// Abort ends a running sender before a new one replaces it, so only one SendData loop
			// runs.
			if (m_threadSender != null)
				m_threadSender.Abort();
			m_threadSender = (new MonitoredThread(new ThreadStart(SendData))).Thread;
			m_threadSender.Name = "MiteVo.DRABETRO.DriverClient.QueueSender";
			m_threadSender.Priority = ThreadPriority.BelowNormal;
			m_threadSender.IsBackground = true;
			// Reset runs before Start, so pending items are eligible for an immediate send when
			// the thread begins.
			Reset();
			m_threadSender.Start();
		}
		//Остановим тред отправки
		public void Stop()
		{
			if (m_threadSender != null)
				m_threadSender.Abort();
		}
		//Каждая команда имеет приоритет
		private static CommandPriority GetCommandPriority(DorlelioCommand command)
		{
			// High items jump ahead of Middle ones after the one being sent, and Low items always
			// go to the end. Types not listed count as Middle.
			switch (command)
			{
				case DorlelioCommand.Ping:
				case DorlelioCommand.GetActiveDrivers:
				case DorlelioCommand.TaskClientInPlace:
				case DorlelioCommand.OrderConfirmation:
				case DorlelioCommand.TaskResult:
				case DorlelioCommand.CommandReceived:
				case DorlelioCommand.BalanceCreditAnswer:
				case DorlelioCommand.GetActiveDispatchers:
					return CommandPriority.High;
				case DorlelioCommand.GetDriverInfo:
				case DorlelioCommand.SendFile:
				case DorlelioCommand.GetAppUpdateFile:
				case DorlelioCommand.GetAppRequest:
				case DorlelioCommand.SendMessage:
				case DorlelioCommand.MessageResult:
				case DorlelioCommand.TaskClientAccept:
				case DorlelioCommand.TaskClientAbort:
				case DorlelioCommand.CarLocation:
				case DorlelioCommand.GPSStatus:
				case DorlelioCommand.OrderAbortConfirmation:
				case DorlelioCommand.TaskClientDestinationSet:
				case DorlelioCommand.TaskClientCancel:
					return CommandPriority.Middle;
				case DorlelioCommand.SendOldCarLocation:
					return CommandPriority.Low;
				default:
					return CommandPriority.Middle;
			}
		}
		//Дублируются ли две команды
		private bool IsDuplicateCommand(SendCommandItem commandItem)
		{
			bool isDuplicate = false;
			//Сигналы местоположения и GPS не дублируем
			for (int i = m_commandQueue.Count - 1; i >= 0; i--)
			{
				SendCommandItem item = (SendCommandItem)m_commandQueue[i];
				//Дубликат - если тип команды совпадает и первый параметр тот же
				if (item.Type == commandItem.Type)
				{
					// Data[0] is unboxed as byte, so both items must carry a byte in that slot or
					// the cast throws.
					if (((item.Type == DorlelioCommand.GPSStatus || item.Type == DorlelioCommand.SendOldCarLocation) && (byte)item.Data[0] == (byte)commandItem.Data[0]))
					{
						isDuplicate = true;
					}
					//Если дубликат здесь, выходим
					if (isDuplicate)
						break;
				}
			}
			return isDuplicate;		
		}
		#region AddCommands
		//Добавить команду в список
		public void Add(DorlelioCommand type, object[] data, bool needConfirmation)
		{
            //Создадим новый элемент
			SendCommandItem commandItem = new SendCommandItem();
			commandItem.Type = type;
			commandItem.CommandID = m_counter;
			commandItem.NeedConfirmation = needConfirmation;
			commandItem.Recieved = false;
			commandItem.Priority = GetCommandPriority(type);
			commandItem.Data = data;
			commandItem.SendTime = DateTime.Now.Subtract(new TimeSpan(1,0,0));
			Add(commandItem);
		}
		//Добавить в список
		public void Add(SendCommandItem commandItem)
		{
			// The duplicate check runs before the item is queued, so two identical calls close
			// together can both pass it.
			if (!IsDuplicateCommand(commandItem))
			{
				object[] objs = new object[5];
				objs[0] = commandItem;
				// The user state is captured now, not when the work item runs, so the command is
				// encoded with the values at the moment of the call.
				objs[1] = m_appInstance.IsUserAuthenticated;
				objs[2] = m_appInstance.DeviceID;
				objs[3] = m_appInstance.DriverId;
				objs[4] = m_appInstance.CarNumber;
				MonitoredThread.QueueUserWorkItem(new WaitCallback(AddItemThreadProc), objs);
			}
		}
		public void Add(SendCommandItem commandItem, bool isUserAuthenticated, string deviceID, int driverID, string carID)
		{
			if (!IsDuplicateCommand(commandItem))
			{
				object[] objs = new object[5];
				objs[0] = commandItem;
				objs[1] = isUserAuthenticated;
				objs[2] = deviceID;
				objs[3] = driverID;
				objs[4] = carID;
				MonitoredThread.QueueUserWorkItem(new WaitCallback(AddItemThreadProc), objs);
			}
		}
		private void AddItemThreadProc(object stateInfo)
		{
			// Runs on a pool thread. A cast that does not match the Data layout of the command
			// type throws, and the command is logged and dropped.
			if (stateInfo != null)
			{
				try
				{
					//Парсимся
					object[] objs = (object[])stateInfo;
					SendCommandItem commandItem = (SendCommandItem)objs[0];
					bool isUserAuthenticated = (bool)objs[1];
					string deviceID = (string)objs[2];
					int driverID = (int)objs[3];
					string carID = (string)objs[4];
					// Counter increment, ID assignment and queue insertion share one lock, so each
					// queued item gets a unique, rising CommandID.
					lock (m_thisLock)
					{
						m_counter++;
						commandItem.CommandID = m_counter;
						//Команда формируется по-разному в зависимости от авторизации пользователя
						SendCommand sendCommand;
						if (!isUserAuthenticated)
							sendCommand = new SendCommand(deviceID);
						else
							sendCommand = new SendCommand(deviceID, driverID, carID);
						// Only commands needing confirmation carry their ID to the server. -1
						// marks a command the server is not expected to confirm.
						sendCommand.CommandNumber = (commandItem.NeedConfirmation) ? commandItem.CommandID : -1;
						byte[] sendData = null;
						// Types with an empty case or no case leave sendData null and are not
						// queued (see below).
						switch (commandItem.Type)
						{
							case DorlelioCommand.SendMessage:
								sendData = sendCommand.SendMessage((int)commandItem.Data[0], (decimal)commandItem.Data[1], (string)commandItem.Data[2], (byte[])commandItem.Data[3]);
								break;
							case DorlelioCommand.TaskClientInPlace:
								break;
							case DorlelioCommand.CarLocation:
							case DorlelioCommand.CarLocationOnOrder:
								sendData = sendCommand.SetGeoLocationData((float)commandItem.Data[0], (float)commandItem.Data[1], (float)commandItem.Data[2], (byte)commandItem.Data[3], (DateTime)commandItem.Data[4]);
								break;
							case DorlelioCommand.SendOldCarLocation:
								sendData = sendCommand.SetGeoLocationData((float)commandItem.Data[0], (float)commandItem.Data[1], (float)commandItem.Data[2], (byte)commandItem.Data[3], (DateTime)commandItem.Data[4]);
								break;
							case DorlelioCommand.GPSStatus:
								sendData = sendCommand.SetGPSStatus((byte)commandItem.Data[0]);
								break;
							case DorlelioCommand.TaskClientAccept:
								break;
							case DorlelioCommand.TaskClientAbort:
								break;
							case DorlelioCommand.TaskResult:
								sendData = sendCommand.SendOrderResult((int)commandItem.Data[0], (OrderResult)commandItem.Data[1]);
								break;
							case DorlelioCommand.TaskClientDestinationSet:
								sendData = sendCommand.SetOrderDestination((int)commandItem.Data[0], (int)commandItem.Data[1]);
								break;
							case DorlelioCommand.OrderConfirmation:
								sendData = sendCommand.OrderConfirmation((int)commandItem.Data[0], (OrderChoice)commandItem.Data[1]);
								break;
							case DorlelioCommand.TaskClientCancel:
								sendData = sendCommand.SendOrderCancellation((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.OrderAbortConfirmation:
								sendData = sendCommand.OrderCancelConfirmation((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.CommandReceived:
								sendData = sendCommand.CommandConfirmation((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.SendFile:
								sendData = sendCommand.SendFile((byte[])commandItem.Data[0]);
								break;
							case DorlelioCommand.GetActiveDrivers:
								sendData = sendCommand.GetActiveDrivers();
								break;
							case DorlelioCommand.GetDriverInfo:
								sendData = sendCommand.GetDriverInfo((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.MessageResult:
								sendData = sendCommand.SendMessageStatus((decimal)commandItem.Data[0], (MessageStatus)commandItem.Data[1]);
								break;
							case DorlelioCommand.GetAppUpdateFile:
								sendData = sendCommand.GetAppLatestVersion((string)commandItem.Data[0], (string)commandItem.Data[1]);
								break;
							case DorlelioCommand.GetAppRequest:
								break;
							case DorlelioCommand.GetPersonalInfo:
								sendData = sendCommand.GetPersonalInfo();
								break;
							case DorlelioCommand.SetPersonalInfo:
								sendData = sendCommand.SetPersonalInfo((EmployeeInfo)commandItem.Data[0]);
								break;
							case DorlelioCommand.ChangePassword:
								sendData = sendCommand.ChangePassword((string)commandItem.Data[0], (string)commandItem.Data[1]);
								break;
							case DorlelioCommand.GetPropertySets:
								sendData = sendCommand.GetPropertySets();
								break;
							case DorlelioCommand.GetDriversCarProperties:
								sendData = sendCommand.GetDriversCarProperties();
								break;
							case DorlelioCommand.SetDriversCarProperties:
								sendData = sendCommand.SetDriversCarProperties((string)commandItem.Data[0]);
								break;
							case DorlelioCommand.GetTariffSettings:
                                sendData = sendCommand.GetTariffSettings();
                                break;
							case DorlelioCommand.FinalPriceResult:
								sendData = sendCommand.SendOrderCost((decimal)commandItem.Data[0]);
								break;
							case DorlelioCommand.GeneralExtraCommand:
								sendData = sendCommand.SendGeneralCommand((string)commandItem.Data[0]);
								break;
							case DorlelioCommand.GeoSelect:
								sendData = sendCommand.SerialiseAddressInfo((AddressInfo)commandItem.Data[0]);
								break;
							case DorlelioCommand.GetGroupInfo:
								sendData = sendCommand.ReadGroupInfoToBytes(true, false, false);
								break;
							case DorlelioCommand.GetPersonalStats:
								sendData = sendCommand.EmptyCommandToBytes(DorlelioCommand.GetPersonalStats);
								break;
							case DorlelioCommand.ResetPersonalStats:
								sendData = sendCommand.EmptyCommandToBytes(DorlelioCommand.ResetPersonalStats);
								break;
							case DorlelioCommand.Ping:
								sendData = sendCommand.PingWithAnswerToBytes();
								break;
							case DorlelioCommand.DelDriverCar:
								sendData = sendCommand.SendDelDriverCarToBytes((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.GetCars:
								sendData = sendCommand.GetCars((int)commandItem.Data[0]);
								break;
							case DorlelioCommand.BalanceCreditRequest:
								sendData = sendCommand.BalanceCreditRequest();
								break;
							case DorlelioCommand.GetBourceOrders:
								sendData = sendCommand.GetBourceOrders((LatLong)commandItem.Data[0],
							                                                  (double)commandItem.Data[1],
							                                                  (int)commandItem.Data[2],
							                                                  (bool)commandItem.Data[3]);
								break;
							case DorlelioCommand.GetAllBourceOrders:
								sendData = sendCommand.GetAllBourceOrders((int) commandItem.Data[0], (int) commandItem.Data[1]);
								break;
							case DorlelioCommand.GetTakeBourceOrder:
								sendData = sendCommand.GetTakeBourceOrder((int)commandItem.Data[0], (bool)commandItem.Data[1]);
								break;
							case DorlelioCommand.GetMakeAuctionOffer:
								sendData = sendCommand.GetMakeAuctionOffer((int)commandItem.Data[0], (int)commandItem.Data[1], (decimal)commandItem.Data[2],
                                                                           (int)commandItem.Data[3]);
								break;
							case DorlelioCommand.GetActiveDispatchers:
								sendData = sendCommand.GetActiveDispatchers();
								break;
							case DorlelioCommand.GetOrderLocation:
								sendData = sendCommand.GetOnOrderLocation();
								break;
							case DorlelioCommand.GetDriverParkings:
								sendData = sendCommand.GetDriverParkings((decimal)commandItem.Data[0], (int)commandItem.Data[1]);
								break;
							case DorlelioCommand.RecoveryPassword:
								sendData = sendCommand.SendRecoveryDriverPassword((string) commandItem.Data[0]);
								break;
							case DorlelioCommand.DelDriverFromDevice:
								sendData = sendCommand.SendRemoveDriverFromDevice((string)commandItem.Data[0], (int)commandItem.Data[1]);
								break;
							case DorlelioCommand.GetTaximeterInfo:
								sendData = sendCommand.SendGetTaximeterInfo();
								break;
							case DorlelioCommand.GetTaximeterTariff:
								sendData = sendCommand.SendGetTaximeterTariff();
								break;
							case DorlelioCommand.GetTaximeterSpecialServices:
								sendData = sendCommand.SendGetTaximeterSpecialServices();
								break;
							case DorlelioCommand.GetTaximeterSpecialTravel:
								sendData = sendCommand.SendGetTaximeterSpecialTravel((int)commandItem.Data[0],
									(LatLong[])commandItem.Data[1]);
								break;
							case DorlelioCommand.SendTaximeterDistricts:
								sendData = sendCommand.SendDistrictsForTaximeter((Dictionary<int,string>)commandItem.Data[0]);
								break;
							case DorlelioCommand.SendTaximeterGeoMarksIds:
								sendData = sendCommand.SendGeoMarksIdsForTaximeter((int[])commandItem.Data[0]);
								break;
							case DorlelioCommand.PrintTaxPurchase:
								break;
							case DorlelioCommand.GetUseTaximeterParams:
								sendData = sendCommand.GetUseTaximeterParams();
								break;
							case DorlelioCommand.SendOrderReminderAnswer:
								sendData = sendCommand.SendOrderReminderAnswer((bool)commandItem.Data[0], (int)commandItem.Data[1]);
								break;
                            case DorlelioCommand.SendIssueQiwiBill:
                                sendData = sendCommand.SendIssueQiwiBill((string)commandItem.Data[0], (decimal)commandItem.Data[1]);
                                break;
                        }
						//Старые координаты сразу отправим на сервер, не буферизуем
						if (commandItem.Type == DorlelioCommand.SendOldCarLocation)
						{
							if (m_appInstance.IsServerConnected)
							{
								MiteVo.DRABETRO.DriverClient.Service.ServerProxy.Instance.SendOldCommand(sendData);
							}
							return;
						}
						// Nothing to send: queued, it would stay at the head and stall the queue
						if (sendData == null)
							return;
						//Ставим его в список
						commandItem.SendData = sendData;
						//Разберёмся с очерёдностью
						bool isAdded = false;
						//Позиция текущей команды
						int curItem = m_commandQueue.IndexOf(m_curItem);
						// Insert position depends on the index of the item the sender is working
						// on. IndexOf returns -1 when m_curItem is null or already removed, so
						// every index counts as after it.
						switch (commandItem.Priority)
						{
							case CommandPriority.High:
								//Для команд с высоким приоритетом
								for (int i = 0; i < m_commandQueue.Count; i++)
								{
									//Вставим перед командой со средним приоритетом после текущей или перед любой с низким
									if (i > curItem && this[i].Priority == CommandPriority.Middle || this[i].Priority == CommandPriority.Low)
									{
										m_commandQueue.Insert(i, commandItem);
										isAdded = true;
										break;
									}
								}
								break;
							case CommandPriority.Middle:
								//Для команд со средним приоритетом
								for (int i = 0; i < m_commandQueue.Count; i++)
								{
									//Вставим перед первой командой с низким приоритетом после текущей
									if (i > curItem && this[i].Priority == CommandPriority.Low)
									{
										m_commandQueue.Insert(i, commandItem);
										isAdded = true;
										break;
									}
								}
								break;
							case CommandPriority.Low:
								m_commandQueue.Add(commandItem);
								isAdded = true;
								break;
						}
						// Reached when no slot matched, including an empty queue, so every
						// accepted item ends up in the queue.
						if (!isAdded)
							m_commandQueue.Add(commandItem);
						if (ContentChanged != null)
							ContentChanged(commandItem, ContentOperation.AddItem);
					}
				}
				catch (Exception ex)
				{
					ApplicationLog.LogException(ex);
				}
			}
		}
		#endregion

		#region RemoveCommand
		//Удалить данные из списка
		public void Remove(SendCommandItem commandItem)
		{
			lock (m_thisLock)
			{
				m_commandQueue.Remove(commandItem);
				Reset();
				if (ContentChanged != null)
					ContentChanged(commandItem, ContentOperation.RemoveItem);
			}
		}
		//Удаление по ID
		public void Remove(int commandID)
		{
			for (int i = 0; i < m_commandQueue.Count; i++)
			{
				SendCommandItem commandItem = (SendCommandItem)m_commandQueue[i];
				if (commandItem.CommandID == commandID)
				{
					Remove(commandItem);
					break;
				}
			}
		}
		//С сервера пришло подтверждение
		public void CommandConfirmationReceived(int commandID)
		{
			for (int i = 0; i < m_commandQueue.Count; i++)
			{
				SendCommandItem commandItem = (SendCommandItem)m_commandQueue[i];
				if (commandItem.CommandID == commandID)
				{
					commandItem.Recieved = true;
					// Writing back the item keeps the queue slot consistent even if
					// SendCommandItem is a value type. SendData polls Recieved to release the
					// item.
					m_commandQueue[i] = commandItem;
					break;
				}
			}
		}
		#endregion

		//Отправка данных
		private void SendData()
		{
			while (true)
			{
				//Пока есть данные и мы можем отправлять
				while (m_commandQueue.Count > 0)
				{
					try
					{
						// Always sends the head of the queue. High items inserted at index 0
						// before a send begins go out first.
						m_curItem = (SendCommandItem)m_commandQueue[0];
						byte[] dataMessage = m_curItem.SendData;
						bool isSend = false;
						//Данные в сети
						m_dataSending = true;
						//Если есть данные и нужно
						if (dataMessage != null && m_curItem != null)
						{
							// Loops until the item is handed off or m_dataSending is cleared.
							// Reset, which Remove also calls, clears m_dataSending, so removing
							// this item ends the loop.
							while (!isSend && m_dataSending)
							{
								//Если не можем этим заниматься, спим
								while (m_threadPaused)
								{
									Thread.Sleep(1000);
								}
                                //В состоянии паузы могли сбросить очередь, или обрубить её, или удалить команду, или перезагружаемся
								if (m_commandQueue.Count == 0 || !m_dataSending || m_curItem == null)
								{
									break;
								}
								//Если мы соединены по сети и элемент ещё не был получен
								if (m_appInstance.IsServerConnected && !m_curItem.Recieved)
								{
									//И сокет не нулевой	
									if (m_appInstance.ClientSocket != null)
									{
										//С прошлой отправки прошло не меньше 30 секунд
										TimeSpan ts = DateTime.Now - m_curItem.SendTime;
										// Resend throttle of 30 seconds. New items and Reset
										// back-date SendTime by an hour so the first attempt goes
										// out at once.
										if (ts.TotalSeconds >= Consts.RESENDMESSAGE_TIMEOUT)
										{
											//Отправим данные на сервер
											MiteVo.DRABETRO.DriverClient.Service.ServerProxy.Instance.SendOldCommand(dataMessage);
											isSend = true;
										}
									}
								}
								//Если всё хорошо - команда отправлена или получена
								if (isSend || m_curItem.Recieved)
								{
									//Была ли получена команда
									if (!m_curItem.NeedConfirmation || m_curItem.Recieved)
									{
										if (m_commandQueue.Count > 0)
										{
											//Удаляем и ожидаем следующую
											Remove(m_curItem);
											m_curItem = null;
											isSend = true;
											//Наступила отправка команды
											if (CommandSended != null)
												CommandSended(this, null);
										}
									}
									else
									{
										// Restarts the 30 second wait, so a command without a
										// confirmation is resent every 30 seconds while connected.
										m_curItem.SendTime = DateTime.Now;
										isSend = false;
									}
								}
								//Спим 1 секунду, если не отправили
								if (!isSend&& m_dataSending)
									Thread.Sleep(1000);
							}
							
						}
					}
					catch (Exception ex)
					{
						ApplicationLog.LogException(ex);
					}
				}
				Thread.Sleep(1000);
			}
		}

		//Возвращаем команды массивом байт
		public byte[] ToArray()
		{
			// Layout is an Int32 count, then each item's bytes as written by
			// BinaryWriter.Write(byte[]), with no length prefix per item.
			MemoryStream memStream = new MemoryStream();
			BinaryWriter binWriter = new BinaryWriter(memStream);
			int count = m_commandQueue.Count;

			binWriter.Write(count);
			for (int i = 0; i < count; i++)
				binWriter.Write(this[i].ToArray());
			binWriter.Close();
			return memStream.ToArray();
		}
	}
}
