/*
 * Drives the driver client's account and application screens end to end. Each test starts the app
 * through Harness.Run, mostly against a StandInServer that records the lines it receives, logs in,
 * and reaches a screen through the settings hub. It then acts on controls looked up by field name
 * and checks both the form and the server's record. Control reads and writes are wrapped in
 * Harness.Ui, and form handlers are invoked by name through Post or Call. Harness.Until waits on a
 * labelled condition, Harness.MessageBox answers a dialog and returns its text, and the trailing
 * string pairs given to Harness.Run set a setting name and value for that run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>
    /// Personal info and password, update, statistics, about, minimize and exit,
    /// the preliminary order reminder.
    /// </summary>
    public class AccountAndAppTests
    {
        /// <summary>Menu Settings of the main window, then the settings hub's button.</summary>
        static T OpenSettings<T>(string button) where T : Form
        {
            // The main window must be the active form when this is called. The menu command brings
            // up the settings hub, and the hub's OnButtonClick is given the button control itself
            // as sender, so the button argument must name a field of the hub. The result is
            // whichever form of type T is active afterwards.
            Post(Harness.Active<frmOrders>(), "OnMenuItemSelected", MenuCommands.GoToSettings, null);
            var hub = Harness.Active<frmSettingsInfo>();
            Post(hub, "OnButtonClick", Field<Control>(hub, button), EventArgs.Empty);
            return Harness.Active<T>();
        }

        /// <summary>
        /// The assignment runs inside Harness.Ui; PersonalInfoLoadsAndSaves relies on such an edit
        /// to turn the save button on.
        /// </summary>
        static void Type(Control box, string text) { Harness.Ui(() => box.Text = text); }

        [Fact]
        public void PersonalInfoLoadsAndSaves()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    var form = OpenSettings<frmPersonalSettings>("buttonPersonalInfo");
                    var login = Field<TextBox>(form, "txtLogin");
                    var save = Field<Control>(form, "btnSavePersonalSettings");
                    // The personal info arrives from the server, so every other field is read only
                    // after the login box is filled and the form is enabled again.
                    Harness.Until(() => login.Text == "ivanov" && form.Enabled, "personal info");
                    Assert.Equal("Иван", Harness.Ui(() => Field<TextBox>(form, "txtFirstName").Text));
                    // Save starts disabled and becomes enabled only after a field has been edited,
                    // which the next two lines check.
                    Assert.False(Harness.Ui(() => save.Enabled));
                    Type(Field<TextBox>(form, "txtNickName"), "Ваня");
                    Assert.True(Harness.Ui(() => save.Enabled));
                    Post(form, "btnSavePersonalSettings_Click", save, EventArgs.Empty);
                    // Waits until the server has received the SetPersonalInfo call together with
                    // the new nickname; the button then goes back to disabled.
                    server.WaitFor("old SetPersonalInfo", "Ваня");
                    Harness.Until(() => !save.Enabled, "saved");
                    // The server is asked to show the driver record, and the next wait expects the
                    // new nickname in it, so the save must have reached the stored record and not
                    // only the form.
                    server.Send("show Driver");
                    server.WaitFor("NickName=\"Ваня\"");
                    // After a failed save the button sends the same data again.
                    Call(form, "SavingComplete", false);
                    Post(form, "btnSavePersonalSettings_Click", save, EventArgs.Empty);
                    // Exactly two SetPersonalInfo lines in total means the retry after
                    // SavingComplete(false) sent the data once more.
                    Harness.Until(() => server.Lines.Count(l => l.Contains("old SetPersonalInfo")) == 2, "the save sent again");
                });
        }

        [Fact]
        public void AfterAChangeOfDriverTheScreenLoadsTheNewDriversInfo()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // The screen is opened for the first driver, the user is changed and the
                    // second row is logged in; Assert.Same shows the same form object comes back,
                    // so it must reload the new driver's login rather than keep the old one.
                    var form = OpenSettings<frmPersonalSettings>("buttonPersonalInfo");
                    var login = Field<TextBox>(form, "txtLogin");
                    Harness.Until(() => login.Text == "ivanov" && form.Enabled, "ivanov's info");
                    Post(form, "OnMenuItemSelected", MenuCommands.GoToOrders, null);
                    Post(Harness.Active<frmOrders>(), "OnMenuItemSelected", MenuCommands.ChangeUser, null);
                    Harness.MessageBox(DialogResult.Yes);
                    Harness.LogIn(1);
                    Assert.Same(form, OpenSettings<frmPersonalSettings>("buttonPersonalInfo"));
                    Harness.Until(() => login.Text == "petrov" && form.Enabled, "petrov's info");
                });
        }

        [Fact]
        public void APhoneNumberTypedIntoTheGridIsSaved()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // The start screen asking for a location is answered with the last location
                    // before the settings are opened from the main window.
                    Call(Harness.Active<frmSendLocationOnStart>(), "btnSetLastLocation_Click", null, EventArgs.Empty);
                    var form = OpenSettings<frmPersonalSettings>("buttonPersonalInfo");
                    var grid = Field<DataGrid>(form, "dgrPhones");
                    Harness.Until(() => grid.DataSource != null && form.Enabled, "phones");
                    // A tap on the number, then keys, each to the control that has the focus.
                    var cell = Harness.Ui(() => grid.GetCellBounds(0, 0));
                    // The one phone's row shows whole, under no scroll bar of the grid.
                    Assert.Null(Harness.Ui(() => grid.GetChildAtPoint(new System.Drawing.Point(cell.Left + 2, cell.Bottom - 2), GetChildAtPointSkip.Invisible)));
                    // The tap lands two pixels inside the cell's top-left corner, and TypeKeys
                    // sends the number to the form so the focused cell editor receives it.
                    Tap(grid, cell.Left + 2, cell.Top + 2);
                    TypeKeys(form, "+79990001122");
                    var save = Field<Control>(form, "btnSavePersonalSettings");
                    Assert.True(Harness.Ui(() => save.Enabled));
                    Post(form, "btnSavePersonalSettings_Click", save, EventArgs.Empty);
                    server.WaitFor("old SetPersonalInfo");
                    server.Send("show Driver");
                    // The stored phone carries a type suffix after a colon, which the show Driver
                    // output must include.
                    server.WaitFor("Phones=\"+79990001122:MobileWork\"");
                });
        }

        [Fact]
        public void ChangePasswordRefusesWrongOldPassword()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    var settings = OpenSettings<frmPersonalSettings>("buttonPersonalInfo");
                    Post(settings, "btnChangePassword_Click", null, EventArgs.Empty);
                    var form = Harness.Active<frmChangePassword>();
                    // Each call fills all three password boxes and presses the change button, so
                    // every case starts from a fully rewritten form.
                    Action<string, string, string> change = (old, pass, confirm) =>
                    {
                        Type(Field<TextBox>(form, "txtOldPassword"), old);
                        Type(Field<TextBox>(form, "txtNewPassword"), pass);
                        Type(Field<TextBox>(form, "txtNewPasswordConfirm"), confirm);
                        Post(form, "btnChangePassword_Click", null, EventArgs.Empty);
                    };
                    // Missing old password, missing new password and mismatched confirmation are
                    // each refused with their own message; a wrong old password reaches the server
                    // and is refused there, and only the last call succeeds.
                    change("", "5555", "5555");
                    Assert.Contains(Strings.StrInputCurrentPassword, Harness.MessageBox());
                    change("1111", "", "");
                    Assert.Contains(Strings.StrInputNewPassword, Harness.MessageBox());
                    change("1111", "5555", "5556");
                    Assert.Contains(Strings.StrPasswordsAreNotEquals, Harness.MessageBox());
                    change("9999", "5555", "5555");
                    Assert.Contains(Strings.StrPasswordChangedFail, Harness.MessageBox());
                    change("1111", "5555", "5555");
                    Assert.Contains(Strings.StrPasswordChangedOk, Harness.MessageBox());
                    // The record shown after the successful change must hold the new password, so
                    // the change was stored on the server side.
                    server.Send("show Driver");
                    server.WaitFor("Login=\"ivanov\"", "Password=\"5555\"");
                });
        }

        [Fact]
        public void UpdateChecksDownloadsAndWritesDescription()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // AutoCheckUpdates is off for this run, so the only version check is the one
                    // the test presses.
                    var form = OpenSettings<frmUpdatePreferences>("buttonUpdatePreferences");
                    Assert.Equal("2.0.2.09", Harness.Ui(() => Field<Label>(form, "labelCurrentVersionValue").Text));
                    // The update info label stays empty until a check has been made.
                    Assert.Equal("", Harness.Ui(() => Field<Label>(form, "labelUpdateInfoValue").Text));
                    Post(form, "buttonCheckForUpdate_Click", null, EventArgs.Empty);
                    server.WaitFor("old PostlinkLatestVersion");
                    var download = Field<Control>(form, "buttonDownloadUpdate");
                    // The download button is enabled only once the server reports a newer version,
                    // which then appears in the info label.
                    Harness.Until(() => download.Enabled, "update found");
                    Assert.Equal("2.0.3.0", Harness.Ui(() => Field<Label>(form, "labelUpdateInfoValue").Text));
                    Post(form, "buttonDownloadUpdate_Click", null, EventArgs.Empty);
                    server.WaitFor("old AppFilesUpdate");
                    // No updater program here: the program's own message ends the job.
                    Assert.Contains(Strings.StrUpdaterNotFoundMsg, Harness.MessageBox());
                    // After the download, Update.xml in the data path describes the update; it
                    // must name the newer version and exactly one changed file whose MD5 checksum
                    // matches the downloaded copy.
                    MiteVo.Update.Serialization.UpdateDataSerializer.Deserialize(Path.Combine(Harness.DataPath, "Update.xml"), out string version, out var changes);
                    Assert.Equal("2.0.3.0", version);
                    var change = Assert.Single(changes);
                    Assert.Equal("ReleaseNotes.txt", change.RelativePath);
                    Assert.True(Mitevo.Update.IO.Md5CheckSum.CompareFile(change.FilePath, change.CheckSum));
                }, "AutoCheckUpdates", "False");
        }

        [Fact]
        public void NoUpdateWhenServerVersionIsNotNewer()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // AppVersion is set to the version the server offers, so the check finds
                    // nothing newer, reports that no update is available and leaves download
                    // disabled.
                    var form = OpenSettings<frmUpdatePreferences>("buttonUpdatePreferences");
                    Post(form, "buttonCheckForUpdate_Click", null, EventArgs.Empty);
                    var info = Field<Label>(form, "labelUpdateInfoValue");
                    Harness.Until(() => info.Text == Strings.StrUpdateNotAvailable, "no update");
                    Assert.False(Harness.Ui(() => Field<Control>(form, "buttonDownloadUpdate").Enabled));
                }, "AutoCheckUpdates", "False", "AppVersion", "2.0.3.0");
        }

        [Fact]
        public void StatisticsShowsTrafficAndTimePerStatus()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    var form = OpenSettings<frmStatistics>("buttonStatistics");
                    var text = Field<TextBox>(form, "textBoxStatistics");
                    // Matching the first eight characters of the format string shows the formatted
                    // statistics have been written into the text box before its contents are
                    // checked.
                    Harness.Until(() => text.Text.StartsWith(Strings.TxtStatisticFormat.Substring(0, 8)), "statistics");
                    // Both traffic counters must be above zero after login, and the time spent in
                    // the Connecting status must appear in the shown text.
                    Assert.True(App.Instance.Statistics.BytesReceived > 0 && App.Instance.Statistics.BytesSent > 0);
                    Assert.Contains(App.Instance.Statistics.ClientStatusTime(SyteZa.DORLELIO.Common.ClientStatus.Connecting).ToString(), Harness.Ui(() => text.Text));
                });
        }

        [Fact]
        public void TheFramesReceivedBeforeAnyOldCommandCount()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    // No login happens here: traffic is already counted while the driver list is
                    // being filled, before any command has been sent.
                    var login = Harness.Active<frmUserSelection>();
                    Harness.Until(() => Field<SyteZa.Windows.Forms.CustomListBox>(login, "listBoxSelect").Items.Count > 1, "the drivers");
                    Assert.True(Harness.Ui(() => App.Instance.Statistics.BytesReceived) > 0);
                });
        }

        [Fact]
        public void TheDriversStatusLeavesTheConnectionStateBooked()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // After the server sets the driver's status to Busy, App.Instance.ClientStatus
                    // follows it while Statistics.ClientStatus stays Authentificated, so the two
                    // statuses are kept apart.
                    server.Send("status Busy");
                    Harness.Until(() => App.Instance.ClientStatus == SyteZa.DORLELIO.Common.ClientStatus.Busy, "busy");
                    Assert.Equal(SyteZa.DORLELIO.Common.ClientStatus.Authentificated, Harness.Ui(() => App.Instance.Statistics.ClientStatus));
                });
        }

        [Fact]
        public void AboutShowsProductVersionCopyrightAndUser()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    var form = OpenSettings<frmAbout>("buttonAbout");
                    Harness.Ui(() =>
                    {
                        Assert.Equal("DraroDor", Field<Label>(form, "labelProduct").Text);
                        Assert.Equal("2.0.2.09", Field<Label>(form, "labelVersionValue").Text);
                        Assert.Contains("©", Field<Label>(form, "labelCopyright").Text);
                        Assert.Equal("Иванов Иван", Field<Label>(form, "labelUserNameValue").Text);
                    });
                });
        }

        [Fact]
        public void MinimizeHidesAndExitAsksThenSavesSettings()
        {
            // No server is used; ActionConfirmation is on so exit asks first, and the settings
            // file is read only after the run has ended.
            Harness.Run(null, () =>
            {
                var update = OpenSettings<frmUpdatePreferences>("buttonUpdatePreferences");
                // Toggling the check box changes AutoCheckUpdates, which the final assertion finds
                // saved as False.
                Post(Field<CheckBox>(update, "checkAutoCheckUpdates"), "OnClick", EventArgs.Empty);
                Post(update, "OnMenuItemSelected", MenuCommands.GoToOrders, null);
                var orders = Harness.Active<frmOrders>();
                Post(orders, "OnMenuItemSelected", MenuCommands.MinimizeApp, null);
                Harness.Until(() => !orders.Visible, "hidden");
                Harness.Ui(() => App.Instance.FormStack.Push(typeof(frmOrders).FullName, true));
                // BeginInvoke queues CommitAction on the form's thread and returns at once, so the
                // test thread stays free to answer the confirmation dialog it raises.
                orders.BeginInvoke((Action)(() => orders.CommitAction(1)));
                Assert.Contains(Strings.MsgAppQuit, Harness.MessageBox(DialogResult.No));
                // Answering No keeps the main window alive; the second attempt, answered Yes,
                // disposes it and ends the app.
                Assert.False(Harness.Ui(() => orders.IsDisposed));
                orders.BeginInvoke((Action)(() => orders.CommitAction(1)));
                Harness.MessageBox(DialogResult.Yes);
                Harness.Until(() => orders.IsDisposed, "exit");
            }, "ActionConfirmation", "True");
            Assert.Contains("key=\"AutoCheckUpdates\" value=\"False\"", File.ReadAllText(Path.Combine(Harness.DataPath, "Settings.xml")));
        }

        [Fact]
        public void ReminderAsksAndAnswersTheServer()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    Harness.LogIn();
                    // Each reminder names an order number; the Yes or No answer is sent back to
                    // the server as True or False together with that same number.
                    server.Send("remind 103");
                    Assert.Contains("103", Harness.MessageBox(DialogResult.Yes));
                    server.WaitFor("old SendOnOrderReminderAnswer(True, 103)");
                    server.Send("remind 101");
                    Harness.MessageBox(DialogResult.No);
                    server.WaitFor("old SendOnOrderReminderAnswer(False, 101)");
                });
        }
    }
}
