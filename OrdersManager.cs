/*
 * Keeps the driver client's in-memory orders keyed by order id, each wrapped in a TextOrderInfoEx
 * that also carries an accepted flag. Each mutating method checks the id, changes the dictionary
 * or the wrapped order, and then raises OrdersListChanged so listeners can re-read Orders. Adding
 * an id that is already present is ignored, and changes aimed at unknown ids do nothing and raise
 * no event.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SyteZa.MiteVo.DataStructures;

namespace MiteVo.DRABETRO.DriverClient
{
    public class OrdersManager
    {
        /// <summary>
        /// Keyed by MobileOrderInfo.OrderId, so there is at most one entry per order id.
        /// </summary>
        private readonly Dictionary<int, TextOrderInfoEx> m_orders;

        public event Action OrdersListChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void OrdersListChangedInvocator()
        {
            Action handler = OrdersListChanged;
            if (handler != null)
                handler();
        }

        public TextOrderInfoEx[] Orders
        {
            get
            {
                // Builds a new array on every call, so a caller holding it does not see later
                // additions or removals.
                return m_orders.Values.ToArray();
            }
        }

        public int Count
        {
            get
            {
                return m_orders.Count;
            }
        }

        public OrdersManager()
        {
            m_orders = new Dictionary<int, TextOrderInfoEx>();
        }

        /// <summary>
        /// Добавление заказа в список в приложении
        /// </summary>
        /// <param name="textOrderInfo">Информация о заказе</param>
        /// <param name="isAccepted">Является ли заказ принятым</param>
        public void AddOrder(MobileOrderInfo textOrderInfo, bool isAccepted)
        {
            int orderId = textOrderInfo.OrderId;
            // A duplicate id keeps the existing entry, including its accepted state, and fires no
            // event.
            if (m_orders.ContainsKey(orderId))
                return;

            m_orders.Add(orderId, new TextOrderInfoEx(textOrderInfo, isAccepted));
            OrdersListChangedInvocator();
        }

        /// <summary>
        /// Удаление заказа
        /// </summary>
        /// <param name="orderId">Идентификатор заказа</param>
        public void RemoveOrder(int orderId)
        {
            if (m_orders.ContainsKey(orderId))
            {
                m_orders.Remove(orderId);
                OrdersListChangedInvocator();
            }
        }

        public TextOrderInfoEx GetOrderEx(int orderId)
        {
            // Gives null for an unknown id instead of the exception the dictionary indexer would
            // throw.
            return m_orders.ContainsKey(orderId) ? m_orders[orderId] : null;
        }

        public MobileOrderInfo GetOrder(int orderId)
        {
            TextOrderInfoEx orderEx = GetOrderEx(orderId);
            // Null when the id is unknown, and also when the wrapper's Order is null.
            return orderEx != null ? orderEx.Order : null;
        }

        /// <summary>
        /// Изменение текста заказа на новый
        /// </summary>
        /// <param name="orderId">идентификатор заказа</param>
        /// <param name="newMessageText">новый текст заказа</param>
        public void ChangeOrderMessageText(int orderId, string newMessageText)
        {
            if (m_orders.ContainsKey(orderId))
            {
                m_orders[orderId].ChangeOrderMessageText(newMessageText);
                OrdersListChangedInvocator();
            }
        }

        /// <summary>
        /// Очистка списка заказов
        /// </summary>
        public void ClearOrders()
        {
            m_orders.Clear();
            // Fires the event even when the list was already empty.
            OrdersListChangedInvocator();
        }

        /// <summary>
        /// Является ли заказ принятым
        /// </summary>
        public bool IsOrderAccepted(int orderId)
        {
            if (m_orders.ContainsKey(orderId))
                return m_orders[orderId].IsAccepted;

            // An unknown id counts as not accepted.
            return false;
        }

        public void AcceptOrder(int orderId)
        {
            if (m_orders.ContainsKey(orderId))
            {
                // The event fires even if the order was already accepted.
                m_orders[orderId].IsAccepted = true;
                OrdersListChangedInvocator();
            }
        }
    }
}
