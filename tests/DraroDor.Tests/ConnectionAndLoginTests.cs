/*
 * Covers connecting to the server, network settings, logging in from the device's driver list or
 * by hand, registration and password recovery, and changing or removing the user. The helpers wrap
 * the same Harness calls as the account tests: Tap raises a control's OnClick, Type sets text on
 * the UI side, Choose first asserts that the form's menu offers the command and then posts it, and
 * Rows reads the visible list texts. Tests check App.Instance state and the server's recorded
 * lines after driving the forms. Those that check what survives a restart follow Harness.Run with
 * Harness.RunAgain on the same server and look for the AutoLogin.al file in the data path.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using MiteVo.DRABETRO.DriverClient.Tools;
using SyteZa.Windows.Forms;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>Connect, network settings, log in, log in by hand, register and recover, change user.</summary>
    public class ConnectionAndLoginTests
    {
        /// <summary>Taps a control of the form (its Click event).</summary>
        private static void Tap(object form, string control)
        {
            // The click comes from the control's own OnClick, so whatever handler the form has
            // attached to that control runs.
            Post(Field<Control>(form, control), "OnClick", EventArgs.Empty);
        }

        private static void Type(object form, string textBox, string text)
        {
            TextBox box = Field<TextBox>(form, textBox);
            Harness.Ui(() => box.Text = text);
        }

        /// <summary>Chooses a command of the form's menu; the menu must offer it.</summary>
        private static void Choose(StackableForm form, MenuCommands command)
        {
            // GetMenuItems is called and copied with ToList inside Harness.Ui, so the whole
            // enumeration finishes there before the assertion looks at it.
            var items = Harness.Ui(() => ((System.Collections.Generic.IEnumerable<MenuButtonInfo>)Call(form, "GetMenuItems")).ToList());
            Assert.Contains(items, i => i.Command == command);
            Post(form, "OnMenuItemSelected", command, null);
        }

        private static string[] Rows(frmUserSelection form)
        {
            // The list box shows drivers first and, once a driver is tapped, his cars, so the same
            // helper serves both steps.
            return Harness.Ui(() => Field<CustomListBox>(form, "listBoxSelect").Items.Cast<ListItem>().Select(i => i.Text).ToArray());
        }

        private static void LogIn(bool remember)
        {
            var login = Harness.Active<frmUserSelection>();
            // The auto-login check box is set before the taps, since the tests expect the login
            // file only when remember is true.
            Harness.Ui(() => Field<CheckBox>(login, "checkBoxAutoLogin").Checked = remember);
            // Row 0 is taken at step one, the driver, and again at step two, his car.
            Harness.TapLoginRow(login, 1, 0);
            Harness.TapLoginRow(login, 2, 0);
            // No GPS fix here and the group may work without it: the send-location screen comes up.
            Harness.Active<frmSendLocationOnStart>();
            Assert.True(App.Instance.IsUserAuthenticated);
        }

        /// <summary>Logs in as a driver not in the list: "another driver", then his login and password.</summary>
        private static void LogInByPassword(frmUserSelection login, string name, string password)
        {
            // Row -1 at step one opens the authentication form, as the next line expects.
            Harness.TapLoginRow(login, 1, -1);
            var auth = Harness.Active<frmAuthentication>();
            Type(auth, "txtLogin", name);
            Type(auth, "txtPassword", password);
            Tap(auth, "buttonLogIn");
        }

        /// <summary>
        /// Present after a remembered login and absent after the driver is removed from the device,
        /// as the tests check.
        /// </summary>
        private static string AutoLoginFile { get { return Path.Combine(Harness.DataPath, "AutoLogin.al"); } }

        [Fact]
        public void MenuConnectShowsTheServerAndConnects()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    // ServerAutoConnect is off, so nothing connects until the menu command, and
                    // the info screen must show the local address with this server's port.
                    Assert.False(App.Instance.IsServerConnected);
                    Choose(App.Instance.OrdersForm, MenuCommands.GoToSettings);
                    Choose(Harness.Active<frmSettingsInfo>(), MenuCommands.ConnectToServer);
                    var info = Harness.Active<frmInfo>();
                    Assert.Contains("127.0.0.1:" + server.Port, Harness.Ui(() => Field<Label>(info, "labelInfoText").Text));
                    server.WaitFor("connected");
                    var login = Harness.Active<frmUserSelection>();
                    Harness.Until(() => Rows(login).Contains("Иванов Иван"), "the drivers of the device");
                }, "ServerAutoConnect", "False");
        }

        [Fact]
        public void BeforeAnyLoginTheMainWindowShowsItsOrdersPage()
        {
            Harness.Run(null, () =>
            {
                var orders = Harness.Active<frmOrders>();
                // With no server and no login, the main window's create-message button stays
                // hidden.
                Assert.False(Harness.Ui(() => Field<Control>(orders, "buttonCreateMessage").Visible));
            });
        }

        [Fact]
        public void AfterADropTheClientReconnectsAndLogsInAgain()
        {
            int port;
            using (var server = new StandInServer())
            {
                // The port is kept so that, after the first server is disposed, a new one can
                // listen where the client will reconnect.
                port = server.Port;
                Harness.Run(server, () =>
                {
                    LogIn(false);
                    server.Dispose();
                    Harness.Until(() => !App.Instance.IsServerConnected, "the drop noticed");
                    using (var again = new StandInServer(port))
                    {
                        again.WaitFor("connected");
                        // The client must reconnect within the one-second interval and send the
                        // authentication for driver 1 and his car again without any tap.
                        again.WaitFor("old Authentication(", ", 1, А123ВС77)");
                        // The driver stays authenticated through the drop, so the status tells when the new login is answered.
                        Harness.Until(() => App.Instance.IsServerConnected && App.Instance.IsUserAuthenticated
                            && Harness.Ui(() => App.Instance.Statistics.ClientStatus) == SyteZa.DORLELIO.Common.ClientStatus.Authentificated, "logged in again");
                    }
                }, "ServerReconnectInterval", "1");
            }
        }

        [Fact]
        public void NetworkSettingsChooseTheServerOfTheNextConnection()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Choose(App.Instance.OrdersForm, MenuCommands.GoToSettings);
                    var hub = Harness.Active<frmSettingsInfo>();
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonNetworkPreferences"), EventArgs.Empty);
                    var network = Harness.Active<frmNetworkPreferences>();
                    // The server address setting is empty for this run, so connecting first fails
                    // with a message and the server records no connection.
                    Assert.Equal("", Harness.Ui(() => Field<TextBox>(network, "txtServerAddress").Text));
                    Choose(network, MenuCommands.ConnectToServer);
                    Assert.Contains(Strings.MsgIpAddressNotFound, Harness.MessageBox());
                    Assert.False(server.Lines.Any(l => l.Contains("connected")));

                    Assert.Same(network, Harness.Active<frmNetworkPreferences>());
                    Type(network, "txtServerAddress", "127.0.0.1");
                    Type(network, "txtServerPort", server.Port.ToString());
                    // Typing the port alone already updates the ServerPortNumber setting, before
                    // any connect.
                    Assert.Equal(server.Port, App.Instance.Settings.GetInt("ServerPortNumber"));
                    Choose(network, MenuCommands.ConnectToServer);
                    server.WaitFor("connected");
                    Harness.Active<frmUserSelection>();
                }, "ServerAutoConnect", "False", "ServerIpAddress", "");
        }

        [Fact]
        public void TheDriverPicksHimselfAndHisCarAndNextStartLogsInByItself()
        {
            using (var server = new StandInServer())
            {
                Harness.Run(server, () =>
                {
                    // Back from his cars to the drivers, the driver's tap shows his cars again.
                    var login = Harness.Active<frmUserSelection>();
                    // The driver's first tap shows his cars; going back to the driver list and
                    // logging in again must show them again.
                    Harness.TapLoginRow(login, 1, 0);
                    Harness.Until(() => Rows(login).Contains("А123ВС77"), "his cars");
                    Choose(login, MenuCommands.GoToUserList);
                    LogIn(true);
                    server.WaitFor("old Authentication(", ", 1, А123ВС77)");
                    Assert.Equal("Иванов Иван", App.Instance.UserLogin);
                });
                // The file saved by the remembered login lets the second run authenticate with the
                // same driver id and car without any tap.
                Assert.True(File.Exists(AutoLoginFile));
                Harness.RunAgain(server, () =>
                {
                    Harness.Active<frmSendLocationOnStart>();
                    Assert.True(App.Instance.IsUserAuthenticated);
                    Assert.Equal(1, App.Instance.DriverId);
                    Assert.Equal("А123ВС77", App.Instance.CarNumber);
                    // The driver's name (shown in the current user's info) comes back with the login.
                    Assert.Equal("Иванов Иван", App.Instance.UserLogin);
                });
            }
        }

        [Fact]
        public void ARefusedLoginShowsItsReasonAndTheDriverList()
        {
            // A saved login of a driver the server does not have on this device.
            Directory.CreateDirectory(Harness.DataPath);
            // Driver id 3 has no place in this device's list, so the server refuses the saved
            // login, its reason is shown and the driver list follows with nobody authenticated.
            AutoLoginHelper.Save(new AutoLoginInfo(3, "А123ВС77", "Сидоров Семён"));
            using (var server = new StandInServer())
                Harness.RunAgain(server, () =>
                {
                    Assert.Contains(Strings.MsgDbUserNotFound, Harness.MessageBox());
                    var login = Harness.Active<frmUserSelection>();
                    Harness.Until(() => Rows(login).Contains("Иванов Иван"), "the drivers of the device");
                    Assert.False(App.Instance.IsUserAuthenticated);
                });
        }

        [Fact]
        public void ADriverAndACarNotInTheListsAreEnteredByHand()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    var login = Harness.Active<frmUserSelection>();
                    Harness.TapLoginRow(login, 1, -1);
                    var auth = Harness.Active<frmAuthentication>();
                    // An empty login is refused locally; a wrong password is then refused by the
                    // server with its own message.
                    Tap(auth, "buttonLogIn");
                    Assert.Contains(Strings.MsgSpecifyLoginAndPassword, Harness.MessageBox());
                    Type(auth, "txtLogin", "sidorov");
                    Type(auth, "txtPassword", "0000");
                    Tap(auth, "buttonLogIn");
                    Assert.Contains(Strings.StrAuthenticationFailed, Harness.MessageBox());

                    LogInByPassword(login, "sidorov", "3333");
                    // Sidorov has no car: the number is asked at once.
                    var car = Harness.Active<frmCarNumber>();
                    // An empty car number is refused before any AddCarToDriver call reaches the
                    // server.
                    Tap(car, "buttonOk");
                    Assert.Contains(Strings.MsgSpecifyCarNumber, Harness.MessageBox());
                    Assert.False(server.Lines.Any(l => l.Contains("AddCarToDriver")));
                    Type(car, "txtCarNumber", "Е001КХ77");
                    Tap(car, "buttonOk");
                    // The authentication is sent with driver id 3 and the car number typed by
                    // hand.
                    server.WaitFor("old Authentication(", ", 3, Е001КХ77)");
                    Harness.Active<frmSendLocationOnStart>();
                    Assert.Equal("Сидоров Семён", App.Instance.UserLogin);
                });
        }

        [Fact]
        public void AListedDriverLoggedInByPasswordPicksOneOfHisCars()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    var login = Harness.Active<frmUserSelection>();
                    // A driver present in the list but logged in by password still chooses a car
                    // from the list at step two.
                    LogInByPassword(login, "ivanov", "1111");
                    Harness.TapLoginRow(login, 2, 0);
                    server.WaitFor("old Authentication(", ", 1, А123ВС77)");
                    Harness.Active<frmSendLocationOnStart>();
                });
        }

        [Fact]
        public void RegisterByPhoneThenRecoverAPassword()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.Active<frmUserSelection>();
                    Choose(Harness.Active<frmUserSelection>(), MenuCommands.GoToSettings);
                    var hub = Harness.Active<frmSettingsInfo>();
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonNetworkPreferences"), EventArgs.Empty);
                    Choose(Harness.Active<frmNetworkPreferences>(), MenuCommands.GoToRegistration);
                    var registration = Harness.Active<frmRegistration>();
                    // It fits the screen: nothing scrolls.
                    Assert.False(Harness.Ui(() => registration.HorizontalScroll.Visible || registration.VerticalScroll.Visible));
                    // Registering with an empty phone shows a message and sends no RegisterDriver
                    // call; the typed phone is then sent as is.
                    Tap(registration, "buttonRegister");
                    Harness.MessageBox();
                    Assert.False(server.Lines.Any(l => l.Contains("RegisterDriver")));
                    Type(registration, "textBoxPhone", "+79995550000");
                    Tap(registration, "buttonRegister");
                    server.WaitFor("old RegisterDriver(+79995550000)");
                    Assert.Contains(Strings.StrRegistrationOk, Harness.MessageBox());
                    Harness.Until(() => registration.Enabled, "the registration screen back");

                    // The link leads back to the driver list, and its another-driver row leads to
                    // authentication, which links to password recovery.
                    Tap(registration, "lblGotoAuthenticationLink");
                    Harness.TapLoginRow(Harness.Active<frmUserSelection>(), 1, -1);
                    Tap(Harness.Active<frmAuthentication>(), "lblRecoverPasswordLink");
                    var recovery = Harness.Active<FrmRecoveryPassword>();
                    Type(recovery, "txtDriverName", "ivanov");
                    Tap(recovery, "btnRecover");
                    server.WaitFor("old SendRecoveryDriverPassword(ivanov)");
                    Assert.Contains(Strings.StrOk, Harness.MessageBox());
                });
        }

        [Fact]
        public void ChangeUserThenRemoveTheDriverFromTheDevice()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(true);
                    Choose(App.Instance.OrdersForm, MenuCommands.ChangeUser);
                    // Answering Yes logs the driver out and returns to the driver list, which is
                    // then filled again.
                    Assert.Contains(Strings.MsgChangeUserQuery, Harness.MessageBox(DialogResult.Yes));
                    var login = Harness.Active<frmUserSelection>();
                    Assert.False(App.Instance.IsUserAuthenticated);
                    Harness.Until(() => Rows(login).Contains("Иванов Иван"), "the drivers of the device");

                    LogIn(true);
                    Assert.True(File.Exists(AutoLoginFile));
                    // Removing the driver sends the removal call, drops him from the list while
                    // the other driver stays, and deletes the auto-login file.
                    Choose(App.Instance.OrdersForm, MenuCommands.RemoveDriverFromDevice);
                    server.WaitFor("old SendRemoveDriverFromDevice(");
                    login = Harness.Active<frmUserSelection>();
                    Harness.Until(() => Rows(login).Contains("Петров Пётр") && !Rows(login).Contains("Иванов Иван"), "the driver gone from the list");
                    Assert.False(File.Exists(AutoLoginFile));
                });
        }

        [Fact]
        public void AfterAChangeOfUserACarEnteredByHandAuthenticatesOnce()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(false);
                    Choose(App.Instance.OrdersForm, MenuCommands.ChangeUser);
                    Harness.MessageBox(DialogResult.Yes);
                    var login = Harness.Active<frmUserSelection>();
                    Harness.TapLoginRow(login, 1, 0);
                    // Row -1 at step two asks for a car number; exactly one authentication line
                    // with that number must be sent.
                    Harness.TapLoginRow(login, 2, -1);
                    var car = Harness.Active<frmCarNumber>();
                    Type(car, "txtCarNumber", "Е001КХ77");
                    Tap(car, "buttonOk");
                    Harness.Active<frmSendLocationOnStart>();
                    Assert.Single(server.Lines, l => l.Contains("old Authentication(") && l.Contains("Е001КХ77"));
                });
        }
    }
}
