/*
 * Receives calls from the server through IDriverProxy and forwards each one to the App singleton.
 * Most members queue the App call as a MonitoredThread work item and return at once, so the caller
 * is not held while the client reacts. SetDriverState, the bill result, the old-command path and
 * the external-order members run on the calling thread instead. Only SetDriverState catches
 * exceptions, and it logs them rather than passing them back.
 */
using System;
using MiteVo.DRABETRO.Common;
using Mitevo.Common.Threading;
using SyteZa.DORLELIO.Server.Drivers;

namespace MiteVo.DRABETRO.DriverClient.Service
{
    /// <summary>
    /// Класс для обеспечения обмена данными с сервером
    /// </summary>
    public class ServerService : IDriverProxy
    {
        #region Singleton

        private static ServerService m_instance;
        /// <summary>
        /// Created lazily with double-checked locking on the type object, so concurrent first
        /// callers get the same instance.
        /// </summary>
        public static ServerService Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (typeof(ServerService))
                    {
                        if (m_instance == null)
                        {
                            m_instance = new ServerService();
                        }
                    }
                }

                return m_instance;
            }
        }

        #endregion

        #region IDriverProxy Members

        /// <summary>
        /// Устанавливает новый статус машины
        /// </summary>
        /// <param name="currentOrderId">Текущий выполняемый клиентом заказ или 0 если таковые отсутствуют</param>
        /// <param name="newStatus">Новый статус машины</param>
        public void SetDriverState(int currentOrderId, SyteZa.DORLELIO.Common.ClientStatus newStatus)
        {
            try
            {
                // Order matters: the status is applied and CurrentOrderId is stored before
                // CheckOrders and FillBourseOrders run, so both run with the new current order
                // already in place.
                App.Instance.OnNewStatusReceived(newStatus);
                App.Instance.CurrentOrderId = currentOrderId;
                App.Instance.CheckOrders();

                // обновить биржу
                App.Instance.FillBourseOrders();
            }
            catch (Exception e)
            {
                // A failure in any of the four steps is logged and swallowed, so the later steps
                // are skipped but the server call still returns normally.
                Mitevo.Common.Diagnostics.ApplicationLog.LogException(e);
            }
        }

        /// <summary>
        /// Отправляет машине предварительное значение предпосылочной ставки
        /// </summary>
        /// <param name="offerOrder"></param>
        public void SendOfferOrder(SyteZa.MiteVo.DataStructures.OfferOrder offerOrder)
        {
            // Queued rather than run inline; the lambda captures the argument, and App is called
            // later on a worker thread.
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.ReceiveOfferOrder(offerOrder)
            );
        }

        /// <summary>
        /// Отправляет машине информацию, подтверждающую ее согласие на выполнение заказа
        /// </summary>
        /// <param name="orderId">ID заказа</param>
        /// <param name="typeOrder">Тип заказа</param>
        /// <param name="orderMessage">Сообщение к заказу</param>
        public void SendOrderIsYoursMessage(int orderId, SyteZa.DORLELIO.Common.OrderType typeOrder, string orderMessage)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.SendOrderIsYoursMessage(orderId, typeOrder, orderMessage)
            );
        }

        /// <summary>
        /// Отправляет машине информацию об отмене согласия
        /// </summary>
        /// <param name="orderId">ID заказа</param>
        /// <param name="typeOrder">Тип заказа</param>
        /// <param name="orderMessage">Сообщение к заказу</param>
        public void SendOrderIsNotYoursMessage(int orderId, SyteZa.DORLELIO.Common.OrderType typeOrder, string orderMessage)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.SendOrderIsNotYoursMessage(orderId, typeOrder, orderMessage)
            );
        }

        /// <summary>
        /// Queues App.ChangeOrder with both arguments captured; the flag is passed through
        /// unchanged.
        /// </summary>
        public void ChangeOrder(string message, bool needRefreshOrder)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.ChangeOrder(message, needRefreshOrder)
            );
        }

        /// <summary>
        /// Both notifications carry no data and are queued the same way as the order messages.
        /// </summary>
        public void OfferSendMessageToCustomer()
        {
            MonitoredThread.QueueUserWorkItem((state) => App.Instance.OfferSendMessageToCustomer());
        }

        public void MessageDeliveredToClient()
        {
            MonitoredThread.QueueUserWorkItem((state) => App.Instance.MessageDeliveredToClient());
        }

        /// <summary>
        /// Добавить заказ на биржу
        /// </summary>
        /// <param name="bourseOrder"></param>
        public void AddBourseOrder(SyteZa.MiteVo.DataStructures.MobileBourseOrder bourseOrder)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.AddBourseOrder(bourseOrder)
            );
        }

        /// <summary>
        /// Удалить заказ с биржи
        /// </summary>
        /// <param name="orderId"></param>
        public void RemoveBourseOrder(int orderId)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.RemoveBourseOrder(orderId)
            );
        }

        /// <summary>
        /// Добавить аукцион
        /// </summary>
        /// <param name="mobileAuction"></param>
        public void AddAuction(SyteZa.MiteVo.DataStructures.MobileAuction mobileAuction)
        {
            MonitoredThread.QueueUserWorkItem(
                (state) => App.Instance.AddAuction(mobileAuction)
            );
        }

        /// <summary>
        /// Runs synchronously and shows the result text directly under a fixed caption.
        /// </summary>
        public void IssueQiwiBillResult(String result)
        {
            App.ShowMessageBox(result, "QIWI");
        }

        #endregion

        #region Old messages Facility

        public void SendOldCommand(byte[] command)
        {
            // The first byte is a flag and the rest is the payload. For example, {2, 10, 20} gives
            // isFirstImage true and payload {10, 20}, while {1, 10, 20} gives false; an empty
            // array throws at command[0].
            bool isFirstImage = (command[0] == 2);
            byte[] commandBytes = new byte[command.Length - 1];
            Array.Copy(command, 1, commandBytes, 0, commandBytes.Length);
            App.Instance.OnSocketCommand(new SyteZa.DORLELIO.TCPCore.ReceiveCommand(commandBytes, isFirstImage));
        }

        #endregion

        #region External orders

        /// <summary>
        /// Passed straight to App on the calling thread, unlike the queued members above.
        /// </summary>
        public void SendOfferExternalOrders(SyteZa.MiteVo.DataStructures.OfferExternalOrder[] offerExternalOrders)
        {
            App.Instance.SendOfferExternalOrders(offerExternalOrders);
        }

        public void DeleteExternalOrders(int[] deletedIds)
        {
            // Each id is removed in turn from the orders form's external-order list, on the
            // calling thread.
            foreach (var orderId in deletedIds)
            {
                App.Instance.OrdersForm.RemoveBourseOrder(orderId, ContainerOrderType.ExternalOrder);
            }
        }

        public void ResultConfirmExternalOrder(int orderId, string result)
        {
            // The result is shown first and the order is removed afterwards, e.g. "Заказ #42" on
            // one line with the server's result text below it.
            App.ShowMessageBox(String.Format("Заказ #{0} \r\n{1}", orderId, result), "Результат принятия заказа");
            App.Instance.OrdersForm.RemoveBourseOrder(orderId, ContainerOrderType.ExternalOrder);
        }

        #endregion
    }
}
