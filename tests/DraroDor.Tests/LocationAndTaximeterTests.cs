/*
 * Drives the driver client's forms end to end through Harness.Run. Most tests use a server whose
 * received lines are awaited with WaitFor and which pushes messages with Send, and several also
 * start the gps-receiver process on COM4. Forms are reached through private fields, and handlers
 * are called by reflection, with UI work marshalled through Harness.Ui. The name/value pairs after
 * each body go to Harness.Run, and asserts show some of them, such as GPSComPort, read back as app
 * settings. The tests cover location by address, taxi stand and postcode; GPS preferences with log
 * recording and replay; and the taximeter's fare.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using MiteVo.DRABETRO.DriverClient.Taximeter;
using SyteZa.DORLELIO.Common;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>Location by hand and taxi stands, GPS, taximeter.</summary>
    public class LocationAndTaximeterTests
    {
        /// <summary>Taps row `row` of a list as a finger does (button down and up, which clicks).</summary>
        private static void TapRow(MultiLineListBox list, int row)
        {
            // Waits until the list has at least row + 1 items and that item's Tag is set, so the
            // tap lands on a filled row.
            Harness.Until(() => list.Items.Count > row && ((MultilineListBoxItem)list.Items[row]).Tag != null, "row " + row + " of " + list.Name);
            // The tap point is 5 pixels in and 2 pixels below the row's entry in the private
            // m_tops array, which is read on the UI thread.
            Tap(list, 5, Harness.Ui(() => Field<int[]>(list, "m_tops")[row] + 2));
        }

        /// <summary>Waits for a form's own file dialog (a field of it), then types the path and presses Open/Save.</summary>
        private static void PickFile(FileDialog dialog, string path)
        {
            // The dialog keeps its window in a private field, so the wait ends once that field is
            // set and the window is visible.
            Harness.Until(() => { var f = Field<Form>(dialog, "form"); return f != null && f.Visible; }, "file dialog");
            Harness.Ui(() =>
            {
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                // Calls the private Open/Save handler directly on the UI thread, with a null
                // sender.
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
            });
        }

        /// <summary>The GPS receiver stand-in (stubs/gps) on COM4.</summary>
        private sealed class Receiver : IDisposable
        {
            private readonly Process m_process;

            public Receiver()
            {
                string gps = Environment.GetEnvironmentVariable("GPS_STUBS");
                // The loop ends only when a parent folder holding stubs/gps/gps-receiver is found,
                // unless GPS_STUBS already names it.
                for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); gps == null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "stubs/gps/gps-receiver")))
                        gps = Path.Combine(d.FullName, "stubs/gps");
                m_process = Process.Start(new ProcessStartInfo(Path.Combine(gps, "gps-receiver"), Path.Combine(gps, "route.txt"))
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // Only COM4 is set here, and other COMn variables are left as they are.
                Environment.SetEnvironmentVariable("COM4", m_process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("COM4", null);
                m_process.Kill();
                m_process.WaitForExit();
            }
        }

        [Fact]
        public void WithoutGpsTheDriverSendsAnAddressAndThenATaxiStand()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    Call(Harness.Active<frmSendLocationOnStart>(), "buttonSendLocation_Click");
                    var position = Harness.Active<frmSendPosition>();
                    Harness.Ui(() =>
                    {
                        // The run starts with locCity set to Москва, and the server must receive
                        // the city, street and house joined into one string.
                        Field<ComboBox>(position, "comboCity").SelectedIndex = 0;
                        Field<TextBox>(position, "textStreet").Text = "Арбат";
                        Field<TextBox>(position, "textHouseNumber").Text = "10";
                    });
                    Call(position, "buttonSend_Click");
                    server.WaitFor("old InputAddressInfo(", "Москва, Арбат, 10");
                    var accept = Harness.Active<frmAcceptAddress>();
                    // Tapping the first address the server offers confirms it and sends that
                    // address's coordinates.
                    TapRow(Field<MultiLineListBox>(accept, "AddressListBox"), 0);
                    server.WaitFor("old SetGeoLocationData(55.752, 37.593,");
                    Harness.Active<frmOrders>();

                    // A taxi stand from the server's list, through the menu's Set location.
                    Call(App.Instance.OrdersForm, "OnMenuItemSelected", MenuCommands.GoToSetLocation, null);
                    position = Harness.Active<frmSendPosition>();
                    // The address sent was saved: a street typed offers it again.
                    var street = Field<TextBox>(position, "textStreet");
                    var offers = Field<ListBox>(position, "listboxAutoComplete");
                    // Each poll clears the street and types the prefix again so that the text
                    // change refills the offers; exactly one offer, the saved street, must appear.
                    Harness.Until(() => { street.Text = ""; street.Text = "арб"; return offers.Items.Count == 1 && ((SyteZa.MiteVo.Addresses.AddressInfo)offers.Items[0]).StreetName == "Арбат"; }, "the address offered again");
                    // The stand button asks the server for its stands, and tapping row 1, the
                    // second stand, sends that stand's coordinates.
                    Call(position, "picParking_Click");
                    server.WaitFor("old DriverParkings(");
                    TapRow(Field<MultiLineListBox>(position, "listboxParkings"), 1);
                    server.WaitFor("old SetGeoLocationData(55.7767, 37.5821,");
                }, "locCity", "Москва");
        }
    
        [Fact]
        public void TheLastTaxiStandIsSentAgainAtStartAndAPostcodeMatchIsConfirmed()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    var start = Harness.Active<frmSendLocationOnStart>();
                    // The run's pairs give a taxi stand as the last location with its coordinates,
                    // and the button must show and then send exactly those coordinates.
                    Assert.True(Field<Control>(start, "btnSetLastLocation").Visible);
                    Call(start, "btnSetLastLocation_Click");
                    server.WaitFor("old SetGeoLocationData(55.7558, 37.6145,");
                    Harness.Active<frmOrders>();

                    // A postcode: the server's first match is offered in a question and sent on Yes.
                    Call(App.Instance.OrdersForm, "OnMenuItemSelected", MenuCommands.GoToSetLocation, null);
                    var position = Harness.Active<frmSendPosition>();
                    // Switches the form to postcode entry, and the postcode then travels to the
                    // server inside InputAddressInfo.
                    Call(position, "picPostcode_Click");
                    Harness.Ui(() => Field<TextBox>(position, "textPostcode").Text = "109012");
                    Call(position, "buttonSend_Click");
                    server.WaitFor("old InputAddressInfo(", ", 109012, ");
                    // The question must name the postcode, and answering Yes sends the first
                    // match's coordinates.
                    Assert.Contains("109012", Harness.MessageBox(DialogResult.Yes));
                    server.WaitFor("old SetGeoLocationData(55.7547, 37.6215,");
                }, "locType", "TaxiParking", "LOCParkingName", "Стоянка Манежная", "LastLatitude", "55.7558", "LastLongitude", "37.6145");
        }

        [Fact]
        public void GpsPreferencesDiscoverTheReceiverRecordALogSendPositionsAndReplayTheLog()
        {
            // A unique path in the temp folder, built from the Guid as 32 hex digits without
            // hyphens; the file is deleted after the run.
            string log = Path.Combine(Path.GetTempPath(), "gps-log-" + Guid.NewGuid().ToString("N") + ".txt");
            using (var receiver = new Receiver())
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    Call(Harness.Active<frmSendLocationOnStart>(), "buttonGPSPreferences_Click");
                    var prefs = Harness.Active<frmGPSPreferences>();
                    Harness.Ui(() => Field<CheckBox>(prefs, "chkLogSave").Checked = true);
                    // The click handler is queued with BeginInvoke, so Harness.Ui returns while
                    // the handler's save dialog is open and PickFile can fill it in.
                    Harness.Ui(() => prefs.BeginInvoke((Action)(() => Call(prefs, "chkLogSave_Click"))));
                    PickFile(Field<SaveFileDialog>(prefs, "saveFileDialog"), log);
                    // Recording counts as set up only once the device has both WriteLog and the
                    // chosen path.
                    Harness.Until(() => App.Instance.GpsDevice.WriteLog && App.Instance.GpsDevice.LogFile == log, "log to record");

                    // With the receiver out of reach, discovery says for two seconds that it found none.
                    string com4 = Environment.GetEnvironmentVariable("COM4");
                    // With COM4 hidden, discovery finds nothing. The 40-second wait covers the
                    // discovery time, and the message must appear and then hide before the port is
                    // restored.
                    Environment.SetEnvironmentVariable("COM4", null);
                    Call(prefs, "buttonGPSConnect_Click");
                    var message = Field<Label>(prefs, "lblDiscoverMessage");
                    Harness.Until(() => Harness.Ui(() => message.Visible && message.Text == Strings.StrDiscoverGpsNotFound), "none found shown", 40000);
                    Harness.Until(() => !Harness.Ui(() => message.Visible), "none found hidden");
                    Environment.SetEnvironmentVariable("COM4", com4);

                    // No port is set: Start discovers the receiver on COM4 and keeps the port.
                    Call(prefs, "buttonGPSConnect_Click");
                    Harness.Until(() => App.Instance.Settings.GetString("GPSComPort") == "COM4", "port found", 40000);
                    // The preferences form's private name-to-value table must show a live latitude
                    // near the route's start.
                    Harness.Until(() => Field<System.Collections.Generic.IDictionary<string, string>>(prefs, "m_nameValues")[Strings.StrLatitude].StartsWith("55.75"), "live data");
                    server.WaitFor("old SetGPSStatus(GPS_READY)");
                    server.WaitFor("old SetGeoLocationData(55.75");
                    int sent = server.Lines.Count(l => l.Contains("old SetGeoLocationData("));
                    // With GPSSendInterval at 2, at least two more positions must reach the server
                    // within 6 seconds of taking the count.
                    Harness.Until(() => server.Lines.Count(l => l.Contains("old SetGeoLocationData(")) >= sent + 2, "positions every 2 s", 6000);
                    Harness.Active<frmGPSPreferences>();
                    // Starting from the preferences keeps them active and must not show the start
                    // form again.
                    Assert.False(Application.OpenForms.OfType<frmSendLocationOnStart>().Any(f => f.Visible));

                    // The same button stops a running receiver, and the latest status the server
                    // then receives must be GPS_PROBLEM.
                    Call(prefs, "buttonGPSConnect_Click");
                    Harness.Until(() => !App.Instance.IsGpsConnected, "stopped");
                    Harness.Until(() => server.Lines.Last(l => l.Contains("old SetGPSStatus(")).Contains("GPS_PROBLEM"), "status change sent");
                    Assert.Contains("$GPRMC,", File.ReadAllText(log));

                    // Replay the recorded log.
                    Harness.Ui(() => Field<CheckBox>(prefs, "chkLogLoad").Checked = true);
                    // The load box goes through the same queued handler and file pick, and must
                    // leave reading on and writing off.
                    Harness.Ui(() => prefs.BeginInvoke((Action)(() => Call(prefs, "chkLogLoad_Click"))));
                    PickFile(Field<OpenFileDialog>(prefs, "openFileDialog"), log);
                    Harness.Until(() => App.Instance.GpsDevice.ReadLog && !App.Instance.GpsDevice.WriteLog, "log to replay");
                    Call(prefs, "buttonGPSConnect_Click");
                    Harness.Until(() => App.Instance.IsGpsConnected, "replaying");
                    // Start now replays the file: the device connects, then disconnects by itself
                    // once the file ends, within 30 seconds.
                    Harness.Until(() => !App.Instance.IsGpsConnected, "log replayed", 30000);
                }, "GPSSendInterval", "2");
            File.Delete(log);
        }

        [Fact]
        public void StartShowsStopOnTheButtonOnceTheReceiverRuns()
        {
            using (var receiver = new Receiver())
                Harness.Run(null, () =>
                {
                    // No server is passed to Harness.Run here, because only the receiver and the
                    // port settings matter.
                    Call(App.Instance.OrdersForm, "OnMenuItemSelected", MenuCommands.GoToSettings, null);
                    var hub = Harness.Active<frmSettingsInfo>();
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonGPSPreferences"), EventArgs.Empty);
                    var prefs = Harness.Active<frmGPSPreferences>();
                    var button = Field<Control>(prefs, "buttonGPSConnect");
                    string drawn = null;
                    // The handler records the text at each invalidation, so the wait passes only
                    // when a repaint is requested while the button shows Stop, not merely when
                    // Text changes.
                    Harness.Ui(() => button.Invalidated += (s, e) => drawn = button.Text);
                    Call(prefs, "buttonGPSConnect_Click");
                    Harness.Until(() => drawn == Strings.StrStop, "Stop drawn");
                }, "GPSComPort", "COM4", "GPSBaudRate", "4800");
        }
    
        /// <summary>Picks a status in the status menu as the driver does, answering its question with Yes.</summary>
        private static void PickStatus(ClientStatus status, bool asks)
        {
            // The status menu's private static handler, called as the menu calls it, with
            // SetStatus and the status.
            MethodInfo pick = typeof(MiteVo.DRABETRO.DriverClient.Menus.StatusMenu).GetMethod("OnPopupMenuItemSelected", BindingFlags.NonPublic | BindingFlags.Static);
            // Queued with BeginInvoke, so that a question the handler shows can be answered below
            // instead of blocking Harness.Ui.
            Harness.Ui(() => App.Instance.OrdersForm.BeginInvoke((Action)(() => pick.Invoke(null, new object[] { MenuCommands.SetStatus, status }))));
            if (asks)
                Harness.MessageBox(DialogResult.Yes);
            // For Free the condition is true at once, so there is no wait; any other status must
            // become the app's status.
            Harness.Until(() => App.Instance.ClientStatus == status || status == ClientStatus.Free, "status " + status);
        }

        [Fact]
        public void TaximeterPricesTheRideFromGpsWithAServiceAndTheFareGoesToTheServer()
        {
            using (var receiver = new Receiver())
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // The meter prices the ride from GPS, so a valid fix must come before the
                    // order.
                    Harness.Until(() => App.Instance.GpsDevice.IsPositionValid, "GPS fix");
                    // Confirming order 101 makes the app ask the server for the tariff and the
                    // special services.
                    server.Send("status OrderConfirmed 101");
                    server.WaitFor("old SendGetTaximeterTariff(");
                    server.WaitFor("old SendGetTaximeterSpecialServices(");
                    var presenter = App.Instance.OrdersForm.ViewTaximetr;
                    // Waits until the presenter holds both the services and its private
                    // m_taximeter.
                    Harness.Until(() => presenter.SpecialServices != null && Field<object>(presenter, "m_taximeter") != null, "tariff and services");

                    // WaitingClient shows no question, while InWayToClient asks one, which is
                    // answered Yes.
                    PickStatus(ClientStatus.WaitingClient, false);
                    PickStatus(ClientStatus.InWayToClient, true);
                    Call(App.Instance.OrdersForm, "OnMenuItemSelected", MenuCommands.GoToTaximeter, null);
                    // The view follows the window: horizontal when it is wider than tall.
                    Form view = Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height
                        ? (Form)Harness.Active<frmHorizontalViewTaximetr>() : Harness.Active<frmVerticalViewTaximetr>();
                    var total = Field<Label>(view, "lblTotalCost");
                    // The label is parsed with the current culture; the total must reach at least
                    // 100, and the distance must rise above zero as the route moves.
                    Harness.Until(() => decimal.Parse(total.Text) >= 100, "minimal fare shown");
                    Harness.Until(() => decimal.Parse(Field<Label>(view, "lblDistanceTraveledKm").Text) > 0, "distance from GPS");

                    // A special service (Багаж, 50) adds to the fare when its window closes.
                    Call(view, "OnMenuItemSelected", MenuCommands.ShowSpecialServices, null);
                    var services = Harness.Open<frmSpecialServices>();
                    // The total is read on the UI thread before the service is chosen, so adding
                    // the first service in panel1 can be checked as at least 50 more once its
                    // window closes.
                    decimal before = Harness.Ui(() => presenter.TotalCost);
                    var baggage = Field<Panel>(services, "panel1").Controls[0];
                    Call(baggage, "OnClick", EventArgs.Empty);
                    Harness.Ui(services.Close);
                    Harness.Until(() => presenter.TotalCost >= before + 50, "service added");

                    Call(view, "OnMenuItemSelected", MenuCommands.ShowTravelInfo, null);
                    // The travel-info window must show some text.
                    Assert.NotEqual(string.Empty, Field<TextBox>(Harness.Open<TaximeterWorkHistory>(), "textBox1").Text);

                    // Free finishes the order: the meter shows OK, OK opens the fare, which goes to the server.
                    PickStatus(ClientStatus.Free, true);
                    Harness.Until(() => Field<Control>(view, "buttonOK").Visible, "OK button");
                    Call(view, "ButtonOkClick");
                    var cost = Harness.Active<frmOrderCost>();
                    // The fare shown on the cost form must appear exactly as shown in the server's
                    // CompleteOrder line.
                    string fare = Harness.Ui(() => Field<TextBox>(cost, "txtCost").Text);
                    Call(cost, "btnSendOrderCost_Click");
                    server.WaitFor("CompleteOrder(orderId=101, cost=" + fare + ",");
                },
                "GPSAutoConnect", "True", "GPSComPort", "COM4", "GPSBaudRate", "4800");
        }
    
        [Fact]
        public void ARouteThatAsksForATransferPointGetsItFromTheDriverAndTheSpecialTravelFromTheServer()
        {
            using (var receiver = new Receiver())
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // Assigns order 106 and confirms it, after which the app asks for the route's
                    // districts and geo marks.
                    server.Send("yours 106");
                    server.Send("status OrderConfirmed 106");
                    server.WaitFor("old SendGetDistrictsForTaximeter([{Key=2, Value=}])");
                    server.WaitFor("old SendGeoMarksIdsForTaximeter(", "[1]");
                    PickStatus(ClientStatus.WaitingClient, false);
                    // Done inline rather than with PickStatus, which would then wait for the
                    // status to change; here the test goes straight on to the route question that
                    // follows the Yes.
                    MethodInfo pick = typeof(MiteVo.DRABETRO.DriverClient.Menus.StatusMenu).GetMethod("OnPopupMenuItemSelected", BindingFlags.NonPublic | BindingFlags.Static);
                    Harness.Ui(() => App.Instance.OrdersForm.BeginInvoke((Action)(() => pick.Invoke(null, new object[] { MenuCommands.SetStatus, ClientStatus.InWayToClient }))));
                    Harness.MessageBox(DialogResult.Yes);

                    // Three route points: the driver is asked town or transfer, and picks the transfer point.
                    Button transfer = null;
                    // Searches every open form for a visible button labelled Трансфер and keeps it
                    // in transfer once found.
                    Harness.Until(() => (transfer = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).FirstOrDefault(b => b.Text == "Трансфер" && b.Visible)) != null, "town or transfer");
                    Harness.Ui(transfer.PerformClick);
                    var points = Field<ListBox>(Harness.Open<frmSelectTransferPoint>(), "listBoxPoints");
                    // Picking the first transfer point sends the special travel request, with the
                    // two points as lat,lon pairs split by a semicolon.
                    Harness.Ui(() => points.SelectedIndex = 0);
                    server.WaitFor("old SendGetTaximeterSpecialTravel(1, [55.7585,37.613; 55.9726,37.4146])");
                    // The special travel's price must lift the total to at least 1500.
                    Harness.Until(() => App.Instance.OrdersForm.ViewTaximetr.TotalCost >= 1500, "special travel fare");
                }, "GPSAutoConnect", "True", "GPSComPort", "COM4", "GPSBaudRate", "4800");
        }
    }
}
