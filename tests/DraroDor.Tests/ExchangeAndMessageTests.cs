/*
 * End-to-end tests of the driver client: the order exchange, messaging, voice, calling the
 * customer, the navigator hand-off, driver info and pop-up placement. Each test starts a
 * StandInServer and runs its body through Harness.Run, optionally followed by setting name/value
 * pairs. The body logs in, then drives forms by calling their private handlers and reading their
 * private fields through the Internals helpers. server.Send pushes an event to the client, and
 * server.WaitFor waits for the request line the client should send. Harness.Until waits for a
 * condition and names it on failure. Handlers that end in a message box are started with Post, and
 * the box is then read through Harness.MessageBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using SyteZa.Windows.Forms;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>
    /// Order exchange, messages, voice, calling the customer, the navigator, the current
    /// driver's info.
    /// </summary>
    public class ExchangeAndMessageTests
    {
        /// <summary>
        /// Fetched on each use, so it always asks Harness.Active for the current orders form
        /// instead of holding on to one instance.
        /// </summary>
        static frmOrders Orders { get { return Harness.Active<frmOrders>(); } }

        /// <summary>Logs in; with no GPS fix here the driver then sends the last location and comes to the orders.</summary>
        static void LogIn(StandInServer server)
        {
            Harness.LogIn();
            // The start-up location prompt is answered only after the server has seen the
            // group-info answer.
            server.WaitFor("old AnswerReadGroupInfo");
            // With no GPS fix the client asks where to start. Choosing the last saved location
            // leads on to the orders form, which the next line waits for.
            Call(Harness.Active<frmSendLocationOnStart>(), "btnSetLastLocation_Click", null, EventArgs.Empty);
            Harness.Active<frmOrders>();
        }

        /// <summary>
        /// Runs a menu command as if chosen on the orders form. The second argument of
        /// OnMenuItemSelected is left null.
        /// </summary>
        static void Menu(MenuCommands command) { Call(Orders, "OnMenuItemSelected", command, null); }

        /// <summary>
        /// Read from the orders form's private list on every access, so it reflects items added or
        /// withdrawn since the last read.
        /// </summary>
        static List<BourseOrderMessageItem> Exchange { get { return Field<List<BourseOrderMessageItem>>(App.Instance.OrdersForm, "m_bourseItems"); } }

        static BourseOrderMessageItem Item(int orderId, ContainerOrderType type)
        {
            BourseOrderMessageItem item = null;
            // The lambda assigns item while searching, so the match found on the last poll is what
            // gets returned. The failure message names the type and order id.
            Harness.Until(() => (item = Exchange.FirstOrDefault(i => i.OrderId == orderId && i.Type == type)) != null, type + " " + orderId);
            return item;
        }

        static T[] Rows<T>(string panel) where T : Control
        {
            // Takes a snapshot of the panel's rows of type T, read through Harness.Ui.
            return Harness.Ui(() => Field<Panel>(App.Instance.OrdersForm, panel).Controls.OfType<T>().ToArray());
        }

        [Fact]
        public void ExchangeShowsBourseOrdersAuctionsAndExternalOrders()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToBourse);
                    Harness.Until(() => Orders.CurrentPage == PageTypes.BoursePage, "exchange page");
                    // Each item's text carries its pickup point. Order 104 is a plain exchange
                    // order and 105 is an auction, and both arrive with login.
                    Assert.Contains("Пятницкая ул., 20", Item(104, ContainerOrderType.BourseOrder).ItemText);
                    Assert.Contains("Остоженка, 5", Item(105, ContainerOrderType.AuctionOrder).ItemText);
                    // Pushed while the page is open, these show three things: an external order
                    // appears, a new exchange order appears, and withdrawing the external order
                    // removes every item with its id.
                    server.Send("external 201");
                    Assert.Contains("Qiwi", Item(201, ContainerOrderType.ExternalOrder).ItemText);
                    server.Send("bourse 102");
                    Item(102, ContainerOrderType.BourseOrder);
                    server.Send("unexternal 201");
                    Harness.Until(() => !Exchange.Any(i => i.OrderId == 201), "external order withdrawn");
                });
        }

        [Fact]
        public void TakeBidAndConfirmReachTheServerAndTheirAnswersShow()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToBourse);
                    server.Send("external 201");
                    // The take button is expected to be enabled once orders are checked.
                    var take = Field<Control>(Orders, "buttonTakeOrder");
                    // One item of each kind is checked, so a single take sends three different
                    // requests.
                    foreach (var item in new[] { Item(104, ContainerOrderType.BourseOrder), Item(105, ContainerOrderType.AuctionOrder), Item(201, ContainerOrderType.ExternalOrder) })
                        Call(item, "OrderCheckBox_Click", null, EventArgs.Empty);
                    Assert.True(Harness.Ui(() => take.Enabled));
                    Post(Orders, "buttonTakeOrder_Click", take, EventArgs.Empty);
                    server.WaitFor("TakeBourseOrder(orderId=104, filterByWorkingTime=True)");
                    // Only the start of the auction and external request lines is matched. The
                    // auction id and bid value are what the server should receive for item 105.
                    server.WaitFor("MakeAuctionOffer(auctionId=1, offeredValue=1200.01");
                    server.WaitFor("ConfirmExternalOrder(orderId=201");
                    // Two answers come back, one for the taken order and one for the external
                    // order. Their order is not fixed, so each is looked for among both.
                    var answers = new[] { Harness.MessageBox(), Harness.MessageBox() };
                    Assert.Contains(answers, a => a.Contains("Пятницкая ул., 20 - Павелецкий вокзал"));
                    Assert.Contains(answers, a => a.Contains("#201") && a.Contains("Заказ принят"));
                    // The taken order is the driver's and leaves the exchange; the external one goes after its answer.
                    Harness.Until(() => App.Instance.OrdersManager.GetOrder(104) != null, "order 104 the driver's");
                    Harness.Until(() => !Exchange.Any(i => i.OrderId == 104 || i.OrderId == 201), "taken orders off the exchange");
                    // The bid comes back in the auction as it stands: the driver's offer is in.
                    Harness.Until(() => ((SyteZa.MiteVo.DataStructures.MobileAuction)Item(105, ContainerOrderType.AuctionOrder).Tag).WasOfferFromDriver, "bid shown");
                });
        }

        [Fact]
        public void PreferencesFiltersGoIntoTheRequests()
        {
            // A position set by hand in St Petersburg: the exchange's order is in Moscow, 630 km away.
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // The start-up request carries the hand-set position from the settings passed
                    // to Run, radius 10, count 10 and the working-time filter off. Only auction
                    // 105 comes within reach of it.
                    server.WaitFor("old GetBourceOrders(59.93,30.31, 10, 10, False)");
                    Item(105, ContainerOrderType.AuctionOrder);
                    Assert.DoesNotContain(Exchange, i => i.OrderId == 104);

                    Call(Orders, "OnMenuItemSelected", MenuCommands.GoToSettings, null);
                    var hub = Harness.Active<frmSettingsInfo>();
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonBoursePreferences"), EventArgs.Empty);
                    var form = Harness.Active<frmBoursePreferences>();
                    // The geo-data box reflects UseGeoDataForOrders, which was passed in as True.
                    Assert.True(Harness.Ui(() => Field<CheckBox>(form, "chkUseGeoData").Checked));
                    Harness.Ui(() =>
                    {
                        // The controls are set in code, then the form's own handlers are called as
                        // the controls' events would call them, so the new values are taken in.
                        Field<CheckBox>(form, "chkFilterWorkingTime").Checked = true;
                        Field<TextBox>(form, "txtRadius").Text = "1000";
                        Field<TextBox>(form, "txtMaxOrdersCount").Text = "5";
                    });
                    Call(form, "SettingsChanged", Field<CheckBox>(form, "chkFilterWorkingTime"), EventArgs.Empty);
                    Call(form, "CheckTextData", Field<TextBox>(form, "txtRadius"), EventArgs.Empty);
                    Call(form, "CheckTextData", Field<TextBox>(form, "txtMaxOrdersCount"), EventArgs.Empty);
                    // Going back to the orders and refreshing must send the new values.
                    Call(form, "OnMenuItemSelected", MenuCommands.GoToOrders, null);
                    Menu(MenuCommands.UpdateOrders);
                    // The arguments are latitude, longitude, radius, maximum count and the
                    // working-time filter. 1000, 5 and True are the values just entered, and
                    // radius 1000 now takes in order 104.
                    server.WaitFor("old GetBourceOrders(59.93,30.31, 1000, 5, True)");
                    server.WaitFor("LoadAuctions(maxAuctions=5)");
                    Call(Item(104, ContainerOrderType.BourseOrder), "OrderCheckBox_Click", null, EventArgs.Empty);
                    // Taking the order carries the filter flag. Its answer box is then dismissed
                    // through Harness.MessageBox.
                    Post(Orders, "TakeSelectedOrders");
                    server.WaitFor("TakeBourseOrder(orderId=104, filterByWorkingTime=True)");
                    Harness.MessageBox();
                }, "UseGeoDataForOrders", "True", "FilterBourseOrdersByWorkingTime", "False", "LastLatitude", "59.93", "LastLongitude", "30.31");
        }

        /// <summary>Opens the recipients' list and, once the server's lists of active drivers and dispatchers are in it
        /// (answers: how many the opening asks for), sends to the one named.</summary>
        static void SendTo(string name, Action open, int answers = 2)
        {
            // Counts arrivals from either event. Each opening of the recipients list is expected
            // to ask for both lists, so one opening means 2.
            int lists = 0;
            ActiveDriversReceivedEventHandler drivers = x => lists++;
            Action<SyteZa.MiteVo.DataStructures.ActiveManagerInfo[]> dispatchers = x => lists++;
            App.Instance.ActiveDriversReceived += drivers;
            App.Instance.ActiveDispatchersReceived += dispatchers;
            // The handlers are removed in finally, so a later SendTo in the same test counts only
            // its own answers.
            try
            {
                open();
                Harness.Until(() => lists >= answers, "active drivers and dispatchers");
                // Runs an empty action through Harness.Ui so that UI work queued before it, such
                // as filling the list, is done before the form is read.
                Harness.Ui(() => { });
            }
            finally
            {
                App.Instance.ActiveDriversReceived -= drivers;
                App.Instance.ActiveDispatchersReceived -= dispatchers;
            }
            var form = Harness.Open<FrmRecepients>();
            RecepientItem item = null;
            // The recipients panel fills after the lists arrive, so the row is awaited by name.
            Harness.Until(() => (item = Field<Panel>(form, "pnlRecepients").Controls.OfType<RecepientItem>().FirstOrDefault(r => r.RecepientName == name)) != null, "recipient " + name);
            // Checking the recipient and pressing Send hands the message on to whatever opened the
            // list: the keyboard for a new message, or the resend itself.
            Call(item, "OnCheckedPicBoxClick", null, EventArgs.Empty);
            Call(form, "btnSend_Click", null, EventArgs.Empty);
        }

        /// <summary>Writes a new message as the driver does: new message, a recipient, the keyboard.</summary>
        internal static frmKeyBoard WriteMessage(string recipient)
        {
            SendTo(recipient, () => Call(Orders, "buttonCreateMessage_Click", null, EventArgs.Empty));
            return Harness.Active<frmKeyBoard>();
        }

        [Fact]
        public void MessagesReceiveWriteResendDeleteClear()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // The server pushes an incoming message, and the client is expected to
                    // acknowledge it with status Received.
                    server.Send("msg Подъезжайте к вокзалу");
                    Harness.Until(() => App.Instance.Messages.Messages.Any(m => m.Incoming && m.Text == "Подъезжайте к вокзалу"), "message in");
                    server.WaitFor("old SendMessageStatus(", "Received");
                    // An unseen incoming message sets the private notice flag, and opening the
                    // messages page clears it.
                    Assert.True(Field<bool>(App.Instance, "m_messageIncome"));
                    Menu(MenuCommands.GoToMessages);
                    Harness.Until(() => !Field<bool>(App.Instance, "m_messageIncome"), "notice seen");
                    Assert.Contains("Подъезжайте к вокзалу", Rows<MessageListItem>("panelMessages").Single().ItemText);

                    // The message is answered: the recipients, then the keyboard.
                    var incoming = Rows<MessageListItem>("panelMessages").Single();
                    SendTo("Диспетчер Ольга", () => Call(incoming, "OnMenuItemSelected", MenuCommands.AnswerMessage, null));
                    var keyboard = Harness.Active<frmKeyBoard>();
                    // The keyboard opened for an answer also offers voice recording.
                    Assert.True(Harness.Ui(() => Field<Panel>(keyboard, "panelVoiceRecording").Visible));
                    Harness.Ui(() => Field<TextBox>(keyboard, "textBoxInput").Text = "Еду");
                    Call(keyboard, "buttonAccept_Click", null, EventArgs.Empty);
                    // The first message sent gets id 1, which is the request's first argument.
                    server.WaitFor("old SendMessage(1, ", "Еду");
                    Harness.Until(() => Rows<MessageListItem>("panelMessages").Length == 2, "message out listed");
                    var sent = Rows<MessageListItem>("panelMessages").Single(r => !r.Message.Incoming);
                    // Outgoing rows show the recipient before the text.
                    Assert.Equal("Для Диспетчер Ольга: Еду", sent.ItemText);
                    // The server's delivery state comes back for the message's id.
                    Harness.Until(() => sent.Message.Tag == (int)SyteZa.DORLELIO.Common.MessageStatus.Received, "delivery state");

                    // Resend goes straight to the chosen recipient, without the keyboard, also after a new message
                    // left in the recipients list. (The item asks for the lists, and so does the resend.)
                    SendTo("Петров Пётр", () =>
                    {
                        Call(Orders, "buttonCreateMessage_Click", null, EventArgs.Empty);
                        Call(sent, "OnMenuItemSelected", MenuCommands.ResendMessage, null);
                    }, 6);
                    // The message is resent under the next id, 2, without a keyboard opening in
                    // between.
                    server.WaitFor("old SendMessage(2, ", "Еду");
                    Assert.False(Harness.Ui(() => App.Instance.FormStack.ActiveForm is frmKeyBoard));
                    Harness.Until(() => Rows<MessageListItem>("panelMessages").Length == 3, "resent listed");

                    // Removing the original leaves the incoming and the resent message, both in
                    // the panel and in the message store.
                    Call(sent, "OnMenuItemSelected", MenuCommands.RemoveMessage, null);
                    Assert.Equal(2, Rows<MessageListItem>("panelMessages").Length);
                    Assert.Equal(2, App.Instance.Messages.Messages.Count());
                    // ClearList from any row empties both the panel and the store.
                    Call(Rows<MessageListItem>("panelMessages")[0], "OnMenuItemSelected", MenuCommands.ClearList, null);
                    Assert.Empty(Rows<MessageListItem>("panelMessages"));
                    Assert.Empty(App.Instance.Messages.Messages);
                });
        }

        [Fact]
        public void CancelledMessageIsNotSentWithTheNext()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToMessages);
                    // The first message is cancelled at the keyboard before any text is entered.
                    Call(WriteMessage("Диспетчер Ольга"), "buttonCancel_Click", null, EventArgs.Empty);
                    var keyboard = WriteMessage("Петров Пётр");
                    Harness.Ui(() => Field<TextBox>(keyboard, "textBoxInput").Text = "Еду");
                    Call(keyboard, "buttonAccept_Click", null, EventArgs.Empty);
                    // The next message takes id 2, so the cancelled one still used up id 1 and is
                    // not sent along with it.
                    server.WaitFor("old SendMessage(2, ", "Еду");
                    Assert.DoesNotContain(server.Lines, l => l.Contains("old SendMessage(1, "));
                });
        }

        [Fact]
        public void TheKeyboardTakesTypingAfterATapInItsBoxAndAtEachOpening()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToMessages);
                    var keyboard = WriteMessage("Диспетчер Ольга");
                    var box = Field<TextBox>(keyboard, "textBoxInput");
                    // A tap inside the text box, followed by typing on the keyboard, fills the
                    // box.
                    Tap(box, 5, 5);
                    TypeKeys(keyboard, "abc");
                    // A tap beside the box moves the focus to Accept, till the next opening.
                    Tap(keyboard, 5, 5);
                    Call(keyboard, "buttonAccept_Click", null, EventArgs.Empty);
                    server.WaitFor("old SendMessage(1, ", "abc");
                    // At the next opening, typing reaches the box again without a tap first.
                    keyboard = WriteMessage("Петров Пётр");
                    TypeKeys(keyboard, "xyz");
                    Call(keyboard, "buttonAccept_Click", null, EventArgs.Empty);
                    server.WaitFor("old SendMessage(2, ", "xyz");
                });
        }

        /// <summary>A short wave file: 8-bit mono silence, 11025 samples a second.</summary>
        static byte[] Wave()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The wave header is written field by field in little-endian order, as BinaryWriter
            // writes. The RIFF size 36 + 1000 is the 36 header bytes after it plus 1000 data
            // bytes. The fmt chunk holds 16 bytes: PCM (format 1), one channel, 11025 Hz, 11025
            // bytes per second, 1-byte blocks and 8 bits per sample. Char arrays go out one byte
            // per ASCII character.
            w.Write("RIFF".ToCharArray()); w.Write(36 + 1000); w.Write("WAVEfmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(11025); w.Write(11025); w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(1000);
            // 8-bit PCM is unsigned, so 128 is the zero level. This gives 1000 samples of silence,
            // under a tenth of a second.
            w.Write(Enumerable.Repeat((byte)128, 1000).ToArray());
            return stream.ToArray();
        }

        [Fact]
        public void VoiceMessagePlaysAndItsFileGoesWithIt()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToMessages);
                    byte[] wave = Wave();
                    // Sent through the app directly, with recipient id −2 and empty text. The wave
                    // travels as data, and the server log line shows its length in bytes.
                    Harness.Ui(() => App.Instance.SendMessage(-2, "", wave, CorrespondenceType.Chat, "Диспетчер"));
                    server.WaitFor("old SendMessage(-2, ", wave.Length + " bytes");
                    MessageListItem row = null;
                    Harness.Until(() => (row = Rows<MessageListItem>("panelMessages").SingleOrDefault()) != null, "voice message listed");
                    // The client keeps a copy in the data folder's Temp/Messages, named from the
                    // message's Description. Its bytes must equal what was sent.
                    string file = Path.Combine(Harness.DataPath, "Temp", "Messages", "vm" + row.Message.Description + ".wav");
                    Assert.Equal(wave, File.ReadAllBytes(file));
                    // The row's context menu is read through its private method and must offer
                    // playback for a voice message.
                    var menu = ((IEnumerable<MenuButtonInfo>)Call(row, "GetContextMenuItems")).Select(i => i.Command).ToList();
                    Assert.Contains(MenuCommands.PlayMessage, menu);
                    Call(row, "OnMenuItemSelected", MenuCommands.PlayMessage, null);
                    // Removing the message must also delete its file.
                    Call(row, "OnMenuItemSelected", MenuCommands.RemoveMessage, null);
                    Assert.False(File.Exists(file));
                });
        }
    

        [Fact]
        public void NoMicrophoneRecordDisabledKeyboardAndVoiceOrderWork()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Menu(MenuCommands.GoToMessages);
                    var keyboard = WriteMessage(Strings.StrSendToDispatchers);
                    Assert.True(Harness.Ui(() => Field<Panel>(keyboard, "panelVoiceRecording").Visible));
                    // The recording panel is visible, but its start button stays disabled because
                    // there is no microphone.
                    Assert.False(Harness.Ui(() => Field<Control>(keyboard, "buttonStartRecord").Enabled));
                    // Cancel sends nothing and goes back.
                    Call(keyboard, "buttonCancel_Click", null, EventArgs.Empty);
                    Harness.Active<frmOrders>();

                    // ReadyToWork leads the client to load the districts, two of them here.
                    App.Instance.ReadyToWork();
                    Harness.Until(() => App.Instance.Districts.Length == 2, "districts");
                    var voice = (frmVoiceOrder)Harness.Ui(() => App.Instance.FormStack.Push(typeof(frmVoiceOrder).FullName, true));
                    Harness.Active<frmVoiceOrder>();
                    var list = Field<CustomListBox>(voice, "listBoxDistricts");
                    Assert.Equal(new[] { "Центр", "Север" }, Harness.Ui(() => list.Items.Cast<object>().Select(d => d.ToString()).ToArray()));
                    Harness.Ui(() => list.SelectedIndex = 1);
                    // Even with a district selected, recording and OK stay disabled without a
                    // microphone.
                    Assert.False(Harness.Ui(() => Field<Control>(voice, "buttonStartRecord").Enabled));
                    Assert.False(Harness.Ui(() => Field<Control>(voice, "buttonOk").Enabled));
                    var time = Field<DateTimePicker>(voice, "dtpTime");
                    DateTime shown = Harness.Ui(() => time.Value);
                    // The time picker keeps advancing while the form is open.
                    Harness.Until(() => time.Value > shown, "clock runs");
                    Call(voice, "buttonCancel_Click", null, EventArgs.Empty);
                    Harness.Active<frmOrders>();
                    // Neither cancel sent any message.
                    Assert.DoesNotContain(server.Lines, l => l.Contains("old SendMessage"));
                });
        }

        [Fact]
        public void CallTheCustomerEndsInTheTelephonyError()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    OrderListItem row = null;
                    Harness.Until(() => (row = Rows<OrderListItem>("panelOrders").FirstOrDefault(r => r.OrderId == 101)) != null, "order 101");
                    Call(row, "OnMenuItemSelected", MenuCommands.CallToCustomer, null);
                    var call = Harness.Open<FrmCall>();
                    var number = Field<TextBox>(call, "txtPhoneNumber");
                    // The call form opens with the order's customer number filled in.
                    Assert.Equal("+79990001122", Harness.Ui(() => number.Text));
                    // An empty number is refused with a message, and the form stays open.
                    Harness.Ui(() => number.Text = "");
                    Post(call, "btnCall_Click", null, EventArgs.Empty);
                    Assert.Contains(Strings.StrPhoneNumberIsEmpty, Harness.MessageBox());
                    Assert.True(Harness.Ui(() => call.Visible));
                    Harness.Ui(() => number.Text = "+79990009999");
                    Post(call, "btnCall_Click", null, EventArgs.Empty);
                    // No telephone line here: TAPI has no line device and the program says so.
                    Assert.Contains(Strings.StrTapiError, Harness.MessageBox());
                    // The call form closes after the telephony error.
                    Harness.Until(() => call.IsDisposed || !call.Visible, "call form closed");

                    // The menu's call goes to the customer of the current order.
                    server.Send("status Assigned 101");
                    Harness.Until(() => App.Instance.CurrentOrderId == 101 && App.Instance.GetOrderById(101) != null, "current order");
                    Menu(MenuCommands.CallToCustomer);
                    // The new call form is picked out by being visible with the customer's number.
                    Harness.Until(() => Application.OpenForms.OfType<FrmCall>().Any(f => f.Visible && Field<TextBox>(f, "txtPhoneNumber").Text == "+79990001122"), "call form of the current order");
                });
        }

        [Fact]
        public void NavigatorNotRunningSaysSo()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    OrderListItem row = null;
                    Harness.Until(() => (row = Rows<OrderListItem>("panelOrders").FirstOrDefault(r => r.OrderId == 101)) != null, "order 101");
                    // Posted because the handler ends in a message box saying the navigator is not
                    // running.
                    Post(row, "OnMenuItemSelected", MenuCommands.SendAddressToShturman, null);
                    Assert.Contains("Программа навигации Штурман не запущена!", Harness.MessageBox());
                });
        }

        [Fact]
        public void CurrentUserInfoShowsDriverCarGpsAndBalance()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    // The same picture toggles the info form: this click opens it and the later
                    // click closes it.
                    Call(Orders, "picInfoLeft_Click", null, EventArgs.Empty);
                    var info = Harness.Open<frmCurrentUserInfo>();
                    // The info form requests balance and credit when it opens.
                    server.WaitFor("old BalanceCreditRequest");
                    var balance = Field<Label>(info, "labelBalanceValue");
                    // Balance and credit are shown as "balance/credit", and green is expected for
                    // this balance.
                    Harness.Until(() => balance.Text == "1250.50/500", "balance and credit");
                    Assert.Equal(System.Drawing.Color.Green, Harness.Ui(() => balance.ForeColor));
                    Assert.Equal("Иванов Иван", Harness.Ui(() => Field<Label>(info, "labelDriverName").Text));
                    Assert.Equal("А123ВС77", Harness.Ui(() => Field<Label>(info, "labelCarNumber").Text));
                    // No GPS and no location set by hand.
                    var location = Field<Label>(info, "labelCurrentLocation");
                    Assert.Equal(Strings.StrUndefined, Harness.Ui(() => location.Text));
                    // Mono draws no line that the label's height cuts: the label is at least a line of its own font tall.
                    Assert.True(Harness.Ui(() => location.Height >= TextRenderer.MeasureText(location.Text, location.Font).Height), "location label shorter than its line");
                    Call(Orders, "picInfoLeft_Click", null, EventArgs.Empty);
                    Harness.Until(() => info.IsDisposed || !info.Visible, "info closed");
                });
        }

        /// <summary>Waits for a pop-up of the main window; it stands where the main window put it: centred, its top at this y.</summary>
        static void Placed<T>(int top) where T : Form
        {
            var form = Harness.Open<T>();
            // x centres the pop-up on the main window: a 480-wide main window and a 400-wide
            // pop-up give (480 − 400) / 2 = 40. y is the given top.
            Assert.Equal(new System.Drawing.Point((App.Instance.OrdersForm.Width - form.Width) / 2, top), Harness.Ui(() => form.Location));
        }

        [Fact]
        public void PopUpsOpenWhereTheMainWindowPlacesThem()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    var orders = App.Instance.OrdersForm;
                    // Most pop-ups sit 5 pixels below the info picture of the main window.
                    int top = Harness.Ui(() => Field<Control>(orders, "picInfoLeft").Bottom + 5);
                    OrderListItem row = null;
                    Harness.Until(() => (row = Rows<OrderListItem>("panelOrders").FirstOrDefault(r => r.OrderId == 101)) != null, "order 101");
                    // Double-clicking the order opens its info form.
                    Call(row, "InvokeOnItemDoubleClick");
                    Placed<frmOrderInfo>(top);
                    App.Instance.ReadyToWork();
                    Placed<frmDistricts>(top);
                    Call(orders, "buttonCreateMessage_Click", null, EventArgs.Empty);
                    Placed<FrmRecepients>(top);
                    Call(row, "OnMenuItemSelected", MenuCommands.CallToCustomer, null);
                    // The call form is centred vertically as well, so its top is half the height
                    // left over. Open is called here to get its height and again inside Placed.
                    Placed<FrmCall>((orders.Height - Harness.Open<FrmCall>().Height) / 2);
                });
        }
    }
}
