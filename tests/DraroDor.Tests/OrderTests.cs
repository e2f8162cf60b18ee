/*
 * Drives the driver client's orders window end to end: each test logs in, has the server push text
 * commands such as offers or status changes, works the window through its private handlers and
 * menu commands, and checks both the lines the server recorded and the window's state. The helpers
 * read private fields of frmOrders (the offer list, the row panel and the status button), and
 * Harness.Until polls them until a push has shown up. Choose and Status go through the menus a
 * driver taps, so anything the current state doesn't offer fails the test. LogIn always runs first
 * and leaves the driver free at the orders window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using SyteZa.DORLELIO.Common;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>
    /// Orders offered, accepted, refused, changed and taken away; the driver's status; finishing
    /// an order with its fare; ready by completion; notifying the customer.
    /// </summary>
    public class OrderTests
    {
        /// <summary>
        /// Read on every use rather than kept, so each helper reaches whichever form the
        /// application holds as its orders window at that moment.
        /// </summary>
        static frmOrders Orders { get { return App.Instance.OrdersForm; } }

        /// <summary>Chooses a command of the main window's menu; the menu must offer it.</summary>
        static void Choose(MenuCommands command)
        {
            // The private GetMenuItems list is what the menu is built from; asserting the command
            // is in it first means a command the current state doesn't offer fails the test
            // instead of being selected to no effect.
            var items = ((IEnumerable<MenuButtonInfo>)Call(Orders, "GetMenuItems")).ToList();
            Assert.Contains(items, i => i.Command == command);
            Post(Orders, "OnMenuItemSelected", command, null);
        }

        /// <summary>Taps the status button and, in the menu it opens, the button with this text.</summary>
        static void Status(string text)
        {
            // The click handler is raised directly, and the menu it opens is then taken by
            // Harness.Open before its buttons are read.
            Post(Orders, "buttonStatus_Click", null, EventArgs.Empty);
            AppMenu menu = Harness.Open<AppMenu>();
            // Buttons are matched by their shown caption, so the text passed in must equal it
            // exactly; FirstOrDefault yields null when none does, and the assert below then names
            // the missing text.
            var button = Harness.Ui(() => Field<List<MenuButtonInfo>>(menu, "buttons").FirstOrDefault(b => b.Text == text));
            Assert.True(button != null, "status menu without " + text);
            // The button is marked pressed and selected first; only then does the menu get a
            // left-button mouse-up at point (1, 1).
            Harness.Ui(() => { button.Pressed = button.Selected = true; });
            Post(menu, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        }

        /// <summary>
        /// The status button's caption is the status the window shows, and tests compare it with
        /// the expected status text.
        /// </summary>
        static string StatusText { get { return Harness.Ui(() => Field<Control>(Orders, "buttonStatus").Text); } }

        /// <summary>
        /// Waits until the exchange list holds a general-order item with this id and returns it;
        /// the assignment inside the condition keeps the match found by the last successful check.
        /// </summary>
        static BourseOrderMessageItem Offer(int orderId)
        {
            BourseOrderMessageItem item = null;
            Harness.Until(() => (item = Field<List<BourseOrderMessageItem>>(Orders, "m_bourseItems")
                .FirstOrDefault(i => i.OrderId == orderId && i.Type == ContainerOrderType.GeneralOrder)) != null, "offer " + orderId);
            return item;
        }

        /// <summary>
        /// Gives null when the orders panel has no row for the id, so callers use it both to wait
        /// for an order to appear and to confirm it has gone.
        /// </summary>
        static OrderListItem Row(int orderId)
        {
            return Harness.Ui(() => Field<Panel>(Orders, "panelOrders").Controls.OfType<OrderListItem>().FirstOrDefault(r => r.OrderId == orderId));
        }

        /// <summary>Logs in; with no GPS fix here the driver then sends the last location and comes to the orders.</summary>
        static void LogIn(StandInServer server)
        {
            Harness.LogIn();
            // The group-info line is the last step of the login exchange waited for here; the
            // location prompt is taken only after it.
            server.WaitFor("old AnswerReadGroupInfo");
            var location = Harness.Active<frmSendLocationOnStart>();
            // Choosing the last known location closes the prompt, after which the orders window
            // must be active.
            Call(location, "btnSetLastLocation_Click", null, EventArgs.Empty);
            Harness.Active<frmOrders>();
            // Every test below starts from this free status.
            Harness.Until(() => StatusText == "Свободен", "status Free shown");
        }

        [Fact]
        public void AnOfferAcceptedBecomesTheDriversOrderARefusedOneIsDropped()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // The server pushes offer 102, and Offer waits until it reaches the exchange
                    // list carrying the route text.
                    server.Send("offer 102");
                    var offer = Offer(102);
                    Assert.Contains("Арбат, 10 - Киевский вокзал", offer.ItemText);
                    // Accept and refuse are offered once an offer is checked on the exchange page.
                    Call(Orders, "OnMenuItemSelected", MenuCommands.GoToBourse, null);
                    Call(offer, "OrderCheckBox_Click", null, EventArgs.Empty);
                    Choose(MenuCommands.AcceptOrder);
                    // Accepting goes out as ConfirmOrder for 102; the order then gets a row,
                    // becomes the current order, and the status shows the on-the-way text.
                    server.WaitFor("ConfirmOrder(orderId=102)");
                    Harness.Until(() => Row(102) != null, "order 102 in the list");
                    Assert.Contains("Арбат, 10", Row(102).OrderText);
                    Harness.Until(() => App.Instance.CurrentOrderId == 102 && StatusText == "В пути", "on the way to the customer");

                    // A second offer, 103, is checked and then refused the same way.
                    server.Send("offer 103");
                    Call(Offer(103), "OrderCheckBox_Click", null, EventArgs.Empty);
                    Choose(MenuCommands.RefuseOrder);
                    server.WaitFor("RefuseOrder(orderId=103)");
                    // After the RefuseOrder line, the offer leaves the exchange list, never gets
                    // an order row, and the menu stops offering RefuseOrder.
                    Harness.Until(() => !Field<List<BourseOrderMessageItem>>(Orders, "m_bourseItems").Any(i => i.OrderId == 103), "offer 103 dropped");
                    Assert.Null(Row(103));
                    Assert.DoesNotContain(((IEnumerable<MenuButtonInfo>)Call(Orders, "GetMenuItems")), i => i.Command == MenuCommands.RefuseOrder);
                });
        }

        [Fact]
        public void OrdersChangedOrTakenAwayByTheServerRefreshAndDetails()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // Order 101 arrives with the order list loaded at login; a double click on its
                    // row opens its details.
                    Harness.Until(() => Row(101) != null, "order 101 in the list");
                    Call(Row(101), "InvokeOnItemDoubleClick");
                    var info = Harness.Open<frmOrderInfo>();
                    Assert.Contains("Тверская ул., 7", Field<string>(info, "MessageText"));
                    Harness.Ui(() => info.Close());

                    // A change pushed by the server is shown in a message box with the new
                    // destination, and the row's text is then updated to it.
                    server.Send("change 101 Тверская ул., 9 - Белорусский вокзал");
                    Assert.Contains("Белорусский вокзал", Harness.MessageBox());
                    Harness.Until(() => Row(101) != null && Row(101).OrderText.Contains("Белорусский вокзал"), "changed text in the list");
                    // The current order's details and message, as the main window's commands show them.
                    server.Send("status InWayToPoint 101");
                    // ShowCurrentOrder needs a current order, so the status push for 101 is waited
                    // for first.
                    Harness.Until(() => App.Instance.CurrentOrderId == 101, "current order");
                    Call(Orders, "OnMenuItemSelected", MenuCommands.ShowCurrentOrder, null);
                    info = Harness.Open<frmOrderInfo>();
                    Assert.Contains("Белорусский вокзал", Field<string>(info, "MessageText"));
                    Harness.Ui(() => info.Close());
                    Post(Orders, "OnMenuItemSelected", MenuCommands.ShowOrderMessage, null);
                    Assert.Contains("Белорусский вокзал", Harness.MessageBox());

                    // Counting the GetAllDriverOrders lines before the command makes the wait
                    // below need a new load, not the one made at login.
                    int loads = server.Lines.Count(l => l.Contains("GetAllDriverOrders()"));
                    Choose(MenuCommands.UpdateOrders);
                    Harness.Until(() => server.Lines.Count(l => l.Contains("GetAllDriverOrders()")) > loads, "orders reloaded");

                    // When the server takes the order away, the driver is told it is no longer
                    // theirs, its row goes, and the orders manager no longer holds it.
                    server.Send("take 101");
                    Assert.Contains(Strings.StrBourseOrderIsNotYours, Harness.MessageBox());
                    Harness.Until(() => Row(101) == null, "order 101 taken away");
                    Assert.Null(App.Instance.OrdersManager.GetOrder(101));
                });
        }

        [Fact]
        public void TheStatusMenuSendsStatusesAlarmAndCancelAndPushedStatusesShow()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // Each status is chosen from the status menu by its caption; the server
                    // records it, and the button then shows it.
                    Status("Занят");
                    server.WaitFor("SendStatus(status=Unavailable)");
                    Harness.Until(() => StatusText == "Занят", "busy shown");
                    Status("Тревога");
                    server.WaitFor("SendStatus(status=Alarm)");
                    Harness.Until(() => StatusText == "Тревога", "alarm shown");
                    Status("Отменить тревогу");
                    server.WaitFor("CancelAlarm()");
                    // Cancelling the alarm brings back the status chosen before it, in both the
                    // caption and ClientStatus, rather than setting the free status.
                    Harness.Until(() => StatusText == "Занят" && App.Instance.ClientStatus == ClientStatus.Unavailable, "status before the alarm");
                    // A status pushed by the server is shown without any menu action.
                    server.Send("status DriverBrokeDown");
                    Harness.Until(() => StatusText == "Поломка", "pushed status shown");
                });
        }

        [Fact]
        public void OrderStatusesGoToTheServerAndAFailedOrderLeavesTheList()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    server.Send("status InWayToPoint 101");
                    Harness.Until(() => StatusText == "В пути" && App.Instance.CurrentOrderId == 101, "on the way");
                    // With order 101 current, the waiting status goes out as SetOrderStatus for
                    // that order.
                    Status("Ожидаю клиента");
                    server.WaitFor("SetOrderStatus(orderId=101, status=WaitingTender)");
                    Harness.Until(() => StatusText == "Ожидаю клиента", "waiting shown");
                    Status(Strings.StrStatusFailure);
                    // Choosing failure first asks for confirmation; only after the Yes answer is
                    // MobileFailure sent. The row then goes, CurrentOrderId becomes -1, and the
                    // status is free again.
                    Assert.Contains(Strings.TxtClientNotComeQuery, Harness.MessageBox(DialogResult.Yes));
                    server.WaitFor("SetOrderStatus(orderId=101, status=MobileFailure)");
                    Harness.Until(() => Row(101) == null && App.Instance.CurrentOrderId == -1 && StatusText == "Свободен", "failed order gone");
                });
        }

        [Fact]
        public void FinishingAnOrderConfirmsTheFareAndCompletesItWithThatCost()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    server.Send("status InWayToClient 101");
                    Harness.Until(() => StatusText == "Выполняю заказ" && App.Instance.CurrentOrderId == 101, "customer on board");
                    // The finish is started only once the taximeter field is set.
                    Harness.Until(() => Field<object>(Orders.ViewTaximetr, "m_taximeter") != null, "taximeter running");
                    Status("Завершить заказ");
                    Assert.Contains(Strings.TxtCloseOrderQuery, Harness.MessageBox(DialogResult.Yes));
                    // The group uses the taximeter: its view comes with OK, then the fare to confirm or change.
                    StackableForm meter = null;
                    // The meter screen is recognised by its interface and visibility at the top of
                    // the form stack, then closed with its OK handler.
                    Harness.Until(() => (meter = App.Instance.FormStack.ActiveForm) is MiteVo.DRABETRO.DriverClient.Taximeter.IViewTaximetr && meter.Visible, "taximeter");
                    Post(meter, "ButtonOkClick", null, EventArgs.Empty);
                    var cost = Harness.Active<frmOrderCost>();
                    // A cost of 0 is refused with the incorrect-cost message; after 520 is
                    // entered, the completion goes out with cost=520 and reason DriverCorrect.
                    Harness.Ui(() => Field<TextBox>(cost, "txtCost").Text = "0");
                    Post(cost, "btnSendOrderCost_Click", null, EventArgs.Empty);
                    Assert.Contains(Strings.MsgIncorrectOrderCost, Harness.MessageBox());
                    Harness.Ui(() => Field<TextBox>(cost, "txtCost").Text = "520");
                    Post(cost, "btnSendOrderCost_Click", null, EventArgs.Empty);
                    server.WaitFor("CompleteOrder(orderId=101, cost=520, reason=DriverCorrect");
                    // Once completed, the order is gone from both the list and the orders manager,
                    // and the driver is free with no current order.
                    Harness.Until(() => Row(101) == null && App.Instance.OrdersManager.GetOrder(101) == null, "order gone");
                    Harness.Until(() => StatusText == "Свободен" && App.Instance.CurrentOrderId == -1, "free again");
                });
        }

        [Fact]
        public void ACashlessOrderIsCompletedWithTheTaximetersFareAndNoFareToConfirm()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // The server hands order 103 to the driver; its message box is dismissed
                    // without checking the text.
                    server.Send("yours 103");
                    Harness.MessageBox();
                    server.Send("status InWayToClient 103");
                    Harness.Until(() => App.Instance.CurrentOrderId == 103 && Row(103) != null && StatusText == "Выполняю заказ", "cashless order on board");
                    Status("Завершить заказ");
                    Harness.MessageBox(DialogResult.Yes);
                    // The completion is matched by its order id and reason=None, and no cost form
                    // is shown at any point.
                    server.WaitFor("CompleteOrder(orderId=103", "reason=None");
                    Harness.Until(() => Row(103) == null && StatusText == "Свободен", "order gone");
                    Assert.False(Harness.Ui(() => Application.OpenForms.OfType<frmOrderCost>().Any(f => f.Visible)));
                });
        }

        [Fact]
        public void ReadyByCompletionListsTheDistrictsAndSendsTheChosenOne()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    server.Send("status InWayToClient 101");
                    Harness.Until(() => App.Instance.CurrentOrderId == 101 && StatusText == "Выполняю заказ", "customer on board");
                    Status(Strings.StrReadyByCompletition);
                    // Ready by completion first asks the server for the districts, then lists the
                    // two it gets back.
                    server.WaitFor("old Districts(");
                    var districts = Harness.Open<frmDistricts>();
                    var list = Field<ListBox>(districts, "listBoxDistricts");
                    Harness.Until(() => list.Items.Count == 2, "districts listed");
                    // Selecting list index 1 is enough to send: the choice goes out as district 2
                    // for order 101, the list closes, and OrderDestination holds 2.
                    Harness.Ui(() => list.SelectedIndex = 1);
                    server.WaitFor("old SetOrderDestination(101, 2)");
                    Harness.Until(() => !districts.Visible && StatusText == Strings.StrReadyByCompletition, "ready by completion shown");
                    Assert.Equal(2, App.Instance.OrderDestination);
                });
        }

        [Fact]
        public void TheCustomerIsNotifiedOnTheServersOfferOrTheDriversSend()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // While the driver is free, the menu doesn't offer sending a message to the
                    // customer.
                    Assert.DoesNotContain(((IEnumerable<MenuButtonInfo>)Call(Orders, "GetMenuItems")), i => i.Command == MenuCommands.SendMessageToCustomer);
                    server.Send("status WaitingClient 101");
                    Harness.Until(() => StatusText == "Ожидаю клиента", "waiting for the customer");
                    // The server's notify offer is answered Yes, which sends the message, and the
                    // notified box follows.
                    server.Send("notify");
                    Harness.MessageBox(DialogResult.Yes);
                    server.WaitFor("SendMessageToCustomer()");
                    Assert.Contains("Клиент оповещён", Harness.MessageBox());
                    // From the menu, a No answer sends nothing, while a Yes answer sends a second
                    // time, so there are two SendMessageToCustomer lines in all.
                    Choose(MenuCommands.SendMessageToCustomer);
                    Harness.MessageBox(DialogResult.No);
                    Choose(MenuCommands.SendMessageToCustomer);
                    Harness.MessageBox(DialogResult.Yes);
                    Harness.Until(() => server.Lines.Count(l => l.Contains("SendMessageToCustomer()")) == 2, "driver's send");
                    Assert.Contains("Клиент оповещён", Harness.MessageBox());
                    // A delivery report from the server shows the same notified text.
                    server.Send("delivered");
                    Assert.Contains("Клиент оповещён", Harness.MessageBox());
                });
        }
    }
}
