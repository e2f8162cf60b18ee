#region

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Enums;
using MiteVo.DRABETRO.DriverClient.Controls;

#endregion

namespace MiteVo.DRABETRO.DriverClient.Menus
{
    /// <summary> Содержит функции для вызова меню "Состояние" </summary>
    public static class StatusMenu
    {
        private static ClientStatus _SelectedStatus;
        public static ClientStatus SelectedStatus { get { return _SelectedStatus; } set { _SelectedStatus = value; } }

        /// <summary> Отобрает меню в зависмости от состояния. Функция вызывается, например, при закрытии окна заказа. </summary>
        public static void ShowMenu()
        {
            try
            {
                List<MenuButtonInfo> buttons = new List<MenuButtonInfo>();
                ClientStatus cs = App.Instance.ClientStatus;

                #region switch state
                // Which buttons appear depends only on the client status read once above; a status
                // with no case here (for example FreeButGetOrder's siblings not listed) still gets
                // the alarm button added below.
                switch (cs)
                {
                    case ClientStatus.Alarm: { buttons.AddRange(new[] { new MenuButtonInfo() { Command = MenuCommands.CancelAlarm, Text = "Отменить тревогу", Image = Images.DriverStatusFree } }); break; }
                    case ClientStatus.Unavailable:
                    case ClientStatus.DriverBrokeDown:
                    case ClientStatus.InWayToClient:
                        {
                            // One button serves both finishing an order and going free: in
                            // InWayToClient it reads as finishing the order, otherwise as the
                            // plain free status, and either way it requests Free.
                            buttons.Add(new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text = cs == ClientStatus.InWayToClient ? "Завершить заказ" : Strings.StrStatusFree, ClientStatus = ClientStatus.Free, Image = Images.DriverStatusFree });
                            if (cs == ClientStatus.InWayToClient)
                                buttons.Add(new MenuButtonInfo() { Command = MenuCommands.ReadyToWork, Text = Strings.StrReadyByCompletition });
                            break;
                        }
                    case ClientStatus.InWayToPoint:
                        {
                            buttons.AddRange(new[] 
                            { 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text = Strings.StrStatusWaitingCustomer, Image = Images.DriverStatusWaiting, ClientStatus = ClientStatus.WaitingClient }, 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusBoarding, ClientStatus = ClientStatus.InWayToClient }, 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusFailure, ClientStatus = ClientStatus.Free }
                            });
                            break;
                        }
                    case ClientStatus.FreeButGetOrder:
                        {
                            buttons.AddRange(new[] 
                            { 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text = Strings.StrStatusWaitingCustomer, Image = Images.DriverStatusWaiting, ClientStatus = ClientStatus.WaitingClient }, 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusBoarding, ClientStatus = ClientStatus.InWayToClient }, 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusFailure, ClientStatus = ClientStatus.Free }
                            });
                            break;
                        }
                    case ClientStatus.WaitingClient:
                        {
                            buttons.AddRange(new[] 
                            { 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusBoarding, ClientStatus = ClientStatus.InWayToClient }, 
                                new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text=Strings.StrStatusFailure, ClientStatus = ClientStatus.Free }
                            });
                            break;
                        }
                    case ClientStatus.Free:
                        {
                            buttons.Add(new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text = Strings.StrStatusBusy, ClientStatus = ClientStatus.Unavailable, Image = Images.DriverStatusBusy });
                            break;
                        }
                }
                #endregion
                #region alarm
                // The alarm button is appended after the switch, so every status, including Alarm
                // itself, always ends with it as the last item.
                buttons.AddRange(new[] { new MenuButtonInfo() { Command = MenuCommands.SetStatus, Text = Strings.StrStatusAlarm, ClientStatus = ClientStatus.Alarm, Image = Images.DriverStatusAlarm } });
                #endregion

                // The handler is attached each time a menu is built, so each AppMenu instance
                // reports its own selection.
                var popupMenu = new AppMenu(buttons.ToArray());
                popupMenu.OnItemSelected += OnPopupMenuItemSelected;
                popupMenu.ShowMenu();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }

        }
        /// <summary>
        /// Обработчик события выбора состояния из меню.
        /// Реализует соответствующую команду.
        /// </summary>
        /// <param name="command">Код команды.</param>
        /// <param name="clientStatus"></param>
		private static void OnPopupMenuItemSelected(MenuCommands command, ClientStatus clientStatus)
        {
            try
            {
                // CancelAlarm and ReadyToWork act directly and return; every other command except
                // SetStatus falls through and is then dropped by the check below.
                switch (command)
                {
                    case MenuCommands.CancelAlarm: { App.Instance.CancelAlarm(); return; }
                    case MenuCommands.ReadyToWork: { App.Instance.ReadyToWork(); return; }
                    case MenuCommands.StopInWay: break;
                    case MenuCommands.StartInWay: break;
                }
                if (command != MenuCommands.SetStatus) return;

                // These two target statuses skip the confirmation dialogs and go straight to an
                // order status change.
                if (clientStatus == ClientStatus.FreeButGetOrder)
                { App.Instance.SetOrderStatus(OrderStatus.Completing, ClientStatus.FreeButGetOrder, false); return; }
                if (clientStatus == ClientStatus.WaitingClient)
                { App.Instance.SetOrderStatus(OrderStatus.WaitingTender, ClientStatus.WaitingClient, false); return; }

                ClientStatus newStatus = clientStatus;
                // The old status is read at selection time, not at menu build time, so the dialog
                // chosen below reflects any status change that happened while the menu was open.
                ClientStatus oldStatus = App.Instance.ClientStatus;

                DialogResult result;
                // Going Free from InWayToClient finishes the order; the fare path depends on
                // payment type and app settings.
                if (oldStatus == ClientStatus.InWayToClient && newStatus == ClientStatus.Free)
                {
                    result = MessageBox.Show(Strings.TxtCloseOrderQuery, Strings.StrInformation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes)
                    {
                        var order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                        // For a cashless order with a metered fare, the taximeter is stopped and
                        // its total written to the order before FinishOrder, so the finished order
                        // carries that total; a fixed-cost order keeps its cost.
                        if (order.IsCashlessOrder)
                        {
                            if (!order.IsFixedCost)
                            {
                                App.Instance.OrdersForm.ViewTaximetr.StopTaximeter(false);
                                order.OrderCost = (double)App.Instance.OrdersForm.ViewTaximetr.TotalCost;
                            }
                            App.Instance.FinishOrder(false);
                        }
                        else if (App.Instance.UseTaximeter)
                            App.Instance.FinishOrder(true);
                        else if (App.Instance.AllowChangeFare)
                            App.Instance.FormStack.Push(typeof(frmOrderCost).FullName, true);
                        else
                            App.Instance.FinishOrder(false);
                    }
                }
                else if (newStatus == ClientStatus.InWayToClient)
                {
                    result = MessageBox.Show(Strings.TxtClientOnBoardQuery, Strings.StrInformation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes)
                        App.Instance.SetOrderStatus(OrderStatus.ClientOnBoard, ClientStatus.InWayToClient, false);
                }
                else if ((newStatus == ClientStatus.Free) &&
                         (oldStatus == ClientStatus.InWayToPoint || oldStatus == ClientStatus.WaitingClient || oldStatus == ClientStatus.FreeButGetOrder))
                {
                    result = MessageBox.Show(Strings.TxtClientNotComeQuery, Strings.StrInformation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes)
                        App.Instance.SetOrderStatus(OrderStatus.MobileFailure, ClientStatus.Free, false);
                }
                else if (newStatus == ClientStatus.DriverBrokeDown && oldStatus != ClientStatus.DriverBrokeDown)
                {
                    result = MessageBox.Show(Strings.MsgConfirmBreakDown, Strings.StrInformation, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes) SendStatus(ClientStatus.DriverBrokeDown);
                }
                else
                {
                    SendStatus(clientStatus);
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown to the driver as well as logged, unlike ShowMenu, which
                // only logs.
                App.ShowMessageBox(ex.Message, "Ошибка");
                ApplicationLog.LogException(ex);
            }
        }
        /// <summary>
        /// Отправляет состояние
        /// </summary>
        /// <param name="status"></param>
        private static void SendStatus(ClientStatus status)
        {
            // Send failures are only logged; the caller never learns that the status was not sent.
            try
            {
                App.Instance.SendStatus(status);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
    }
}
