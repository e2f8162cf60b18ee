/*
 * Exercises the settings screens through the settings hub. Each test starts the application with
 * Harness.Run, reaches the hub from whatever screen is active, and opens a screen by tapping one
 * of the hub's buttons. It then changes the screen's controls on the UI side and checks both the
 * stored setting strings and what the screens show. Message boxes are answered through Answer,
 * which also waits for the modal loop to end so the next step doesn't run under it. One test runs
 * the application twice, feeding the first run's saved settings into the second; several log in
 * first, because the hub's menu and buttons change with the login.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using SyteZa.Windows.Forms;
using Xunit;
using static DraroDor.Tests.Internals;

namespace DraroDor.Tests
{
    /// <summary>
    /// The QIWI bill, the settings hub, general, audio, keyboard, hardware buttons and
    /// printer preferences.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Changes go through Harness.Ui, and the tests read the stored setting right after each
        /// one, so every change is expected to be saved by the time Set returns.
        /// </summary>
        static void Set(Action a) { Harness.Ui(a); }

        /// <summary>Answers the message box, and waits until its modal loop is over.</summary>
        static string Answer(DialogResult answer = DialogResult.OK)
        {
            string shown = Harness.MessageBox(answer);
            Harness.Until(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Visible), "message box closed");
            return shown;
        }

        /// <summary>A tap on a check box (Mono raises CheckStateChanged for a tap, not for setting Checked).</summary>
        static void Tap(CheckBox box) { Call(box, "OnClick", EventArgs.Empty); }

        /// <summary>
        /// Settings are read back as strings, so booleans compare as "True" or "False" and numbers
        /// as their digits.
        /// </summary>
        static string Setting(string key) { return App.Instance.Settings.GetString(key); }

        /// <summary>Menu Settings of the active screen: the settings hub.</summary>
        static frmSettingsInfo Hub()
        {
            // From any other screen, the hub is reached through that screen's GoToSettings
            // command; when the hub is already active, nothing is invoked.
            if (!(App.Instance.FormStack.ActiveForm is frmSettingsInfo))
                Call(App.Instance.FormStack.ActiveForm, "OnMenuItemSelected", MenuCommands.GoToSettings, null);
            return Harness.Active<frmSettingsInfo>();
        }

        /// <summary>A button of the settings hub, tapped; returns the screen it opens.</summary>
        static T Open<T>(string button) where T : Form
        {
            var hub = Hub();
            // The hub's click handler is given the button control as sender, which is how it tells
            // which screen to open.
            Call(hub, "OnButtonClick", Field<Control>(hub, button), EventArgs.Empty);
            return Harness.Active<T>();
        }

        static MenuCommands[] Menu(Form form)
        {
            // The commands of a form's current menu, in order, so tests can compare whole menus.
            return ((IEnumerable<MenuButtonInfo>)Call(form, "GetMenuItems")).Select(i => i.Command).ToArray();
        }

        /// <summary>Logs in; with no GPS fix here the driver then sends the last location and comes to the orders.</summary>
        static void LogIn(StandInServer server)
        {
            Harness.LogIn();
            // Same login as in the order tests, but without waiting for the free status.
            server.WaitFor("old AnswerReadGroupInfo");
            Call(Harness.Active<frmSendLocationOnStart>(), "btnSetLastLocation_Click", null, EventArgs.Empty);
            Harness.Active<frmOrders>();
        }

        [Fact]
        public void QiwiBillSendsAmountAndShowsResult()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    Call(Harness.Active<frmOrders>(), "OnMenuItemSelected", MenuCommands.GoToQiwiBill, null);
                    var form = Harness.Active<frmQiwiBill>();
                    var amount = Field<TextBox>(form, "txtAmount");
                    // Not a number, and not above zero: the form's message, and nothing is sent.
                    foreach (string wrong in new[] { "", "0" })
                    {
                        Set(() => amount.Text = wrong);
                        // Each wrong amount shows the incorrect-amount message and leaves the form
                        // active; the single IssueQiwiBill line later confirms that neither
                        // attempt reached the server.
                        Post(form, "btnSendQiwiBill_Click", null, EventArgs.Empty);
                        Assert.Contains(Strings.MsgIncorrectBillAmount, Answer());
                    }
                    Assert.Same(form, App.Instance.FormStack.ActiveForm);
                    Set(() => amount.Text = "150");
                    // A valid amount of 150 is sent and the form closes back to the orders window;
                    // the server's answer comes later as a message box with its text.
                    Call(form, "btnSendQiwiBill_Click", null, EventArgs.Empty);
                    server.WaitFor("IssueQiwiBill(amount=150)");
                    Assert.Single(server.Lines, l => l.Contains("IssueQiwiBill"));
                    Harness.Active<frmOrders>();
                    server.Send("qiwi Счёт на 150 руб. выставлен");
                    Assert.Contains("Счёт на 150 руб. выставлен", Answer());
                    Harness.Active<frmOrders>();
                });
        }

        /// <summary>
        /// Every hub button in a fixed order; Shown keeps that order, so the page asserts compare
        /// exact sequences.
        /// </summary>
        static readonly string[] HubButtons = { "buttonGeneralPreferences", "buttonNetworkPreferences", "buttonGPSPreferences",
            "buttonKeyboardPreferences", "buttonPrinterPreferences", "buttonAudioPreferences", "buttonHardwareButtonsPreferences",
            "buttonPersonalInfo", "buttonStatistics", "buttonUpdatePreferences", "buttonHelp", "buttonZipRegistration", "buttonAbout",
            "buttonBoursePreferences" };

        static string[] Shown(frmSettingsInfo hub)
        {
            return Harness.Ui(() => HubButtons.Where(b => Field<Control>(hub, b).Visible).ToArray());
        }

        [Fact]
        public void SettingsHubPagesScreensAndMenu()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    // Not logged in, the run starts at user selection, and the hub shows two
                    // pages.
                    Harness.Active<frmUserSelection>();
                    var hub = Hub();
                    Assert.Equal(new[] { "buttonGeneralPreferences", "buttonNetworkPreferences", "buttonGPSPreferences",
                        "buttonKeyboardPreferences", "buttonAudioPreferences" }, Shown(hub));
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonNextPreferences"), EventArgs.Empty);
                    Assert.Equal(new[] { "buttonHardwareButtonsPreferences", "buttonPersonalInfo", "buttonStatistics",
                        "buttonUpdatePreferences", "buttonAbout", "buttonBoursePreferences" }, Shown(hub));
                    // The page label fills {0} and {1} with 2 and 2, that is, page two of two.
                    Assert.Equal(Strings.StrPreferencesPage.Replace("{0}", "2").Replace("{1}", "2"),
                        Harness.Ui(() => Field<Control>(hub, "labelPreferencesPage").Text));
                    // Each page's buttons lie on their own slots.
                    var bounds = Harness.Ui(() => Shown(hub).Select(b => Field<Control>(hub, b).Bounds).ToList());
                    // No two visible buttons share bounds, since a repeated rectangle would drop
                    // out of Distinct and make the counts differ.
                    Assert.Equal(bounds.Count, bounds.Distinct().Count());
                    Assert.Equal("Кнопки", Harness.Ui(() => Field<Control>(hub, "buttonHardwareButtonsPreferences").Text));
                    // Logged out: no personal info, no update.
                    Assert.False(Harness.Ui(() => Field<Control>(hub, "buttonPersonalInfo").Enabled));
                    Assert.False(Harness.Ui(() => Field<Control>(hub, "buttonUpdatePreferences").Enabled));
                    // Next from the last page wraps to the first, and moving left from the first
                    // page goes back to the last, where buttonAbout is.
                    Call(hub, "OnButtonClick", Field<Control>(hub, "buttonNextPreferences"), EventArgs.Empty);
                    Assert.Contains("buttonGeneralPreferences", Shown(hub));
                    Call(hub, "OnMoveLeft");
                    Assert.Contains("buttonAbout", Shown(hub));
                    // Connected, not logged in.
                    Assert.Equal(new[] { MenuCommands.GoBack, MenuCommands.GoToLogin }, Menu(hub));

                    // Each reachable screen by its button; personal info and update are left out,
                    // being disabled while logged out.
                    var screens = new Dictionary<string, Type> {
                        { "buttonGeneralPreferences", typeof(frmGeneralPreferences) }, { "buttonNetworkPreferences", typeof(frmNetworkPreferences) },
                        { "buttonGPSPreferences", typeof(frmGPSPreferences) }, { "buttonKeyboardPreferences", typeof(frmKeyboardPreferences) },
                        { "buttonAudioPreferences", typeof(frmAudioPreferences) }, { "buttonHardwareButtonsPreferences", typeof(frmHardwareButtonsPreferences) },
                        { "buttonStatistics", typeof(frmStatistics) }, { "buttonAbout", typeof(frmAbout) }, { "buttonBoursePreferences", typeof(frmBoursePreferences) } };
                    foreach (var screen in screens)
                    {
                        Call(hub, "OnButtonClick", Field<Control>(hub, screen.Key), EventArgs.Empty);
                        // Each screen must become the active, visible form, and closing it must
                        // bring back the same hub instance.
                        Harness.Until(() => App.Instance.FormStack.ActiveForm.GetType() == screen.Value && App.Instance.FormStack.ActiveForm.Visible, screen.Value.Name);
                        Set(() => App.Instance.FormStack.ActiveForm.Close());
                        Assert.Same(hub, Harness.Active<frmSettingsInfo>());
                    }

                    Call(hub, "OnMenuItemSelected", MenuCommands.GoBack, null);
                    // After going back and logging in, the hub's menu offers navigation and a
                    // change of user instead of the login command.
                    LogIn(server);
                    hub = Hub();
                    Assert.Equal(new[] { MenuCommands.GoToOrders, MenuCommands.GoToBourse, MenuCommands.GoToMessages,
                        MenuCommands.GoToSetLocation, MenuCommands.ChangeUser }, Menu(hub));
                    Assert.True(Harness.Ui(() => Field<Control>(hub, "buttonPersonalInfo").Enabled));
                    Post(hub, "OnMenuItemSelected", MenuCommands.ChangeUser, null);
                    // Changing user asks first; the Yes answer returns to user selection with
                    // nobody authenticated.
                    Assert.Contains(Strings.MsgChangeUserQuery, Answer(DialogResult.Yes));
                    Harness.Active<frmUserSelection>();
                    Assert.False(App.Instance.IsUserAuthenticated);
                });
        }

        /// <summary>The sizes of the texts of the message list's rows.</summary>
        static string MessageFontSizes()
        {
            // Font sizes of the message rows joined by spaces: for example, two rows in the large
            // font give "14 14".
            return string.Join(" ", Field<Panel>(App.Instance.OrdersForm, "panelMessages").Controls.OfType<MessageListItem>()
                .Select(r => Field<Label>(r, "labelMessageContent").Font.Size));
        }

        [Fact]
        public void GeneralPreferencesLanguageThemeFontAndSwitchesKeptToNextStart()
        {
            // The settings file in the data folder, read at the end of the first run.
            string file = Path.Combine(Harness.DataPath, "Settings.xml");
            string saved = null;
            bool playSounds = false;
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    server.Send("msg Подъезжайте к вокзалу");
                    Call(Harness.Active<frmOrders>(), "OnMenuItemSelected", MenuCommands.GoToMessages, null);
                    // Before any change, the one message row shows at size 10.
                    Harness.Until(() => MessageFontSizes() == "10", "message in the medium font");

                    var form = Open<frmGeneralPreferences>("buttonGeneralPreferences");
                    // The hub is fetched from the form stack by its full type name, since the
                    // general screen lies on top of it.
                    var hub = App.Instance.FormStack.Get(typeof(frmSettingsInfo).FullName);
                    Assert.Equal("Общие", Harness.Ui(() => Field<Control>(hub, "buttonGeneralPreferences").Text));
                    // Index 0 of the language list stores "en", and the hub under the screen is
                    // relabelled in English at once.
                    Set(() => Field<ComboBox>(form, "cmbUILanguage").SelectedIndex = 0);
                    Assert.Equal("en", Setting("UILanguage"));
                    // The screens open under it speak English now, and so does this one.
                    Assert.Equal("General", Harness.Ui(() => Field<Control>(hub, "buttonGeneralPreferences").Text));
                    Assert.Equal("Interface language:", Harness.Ui(() => Field<Control>(form, "labelUILanguage").Text));

                    var themes = Field<ComboBox>(form, "cmbColorThemes");
                    Set(() => themes.SelectedIndex = themes.Items.IndexOf("YellowGrey"));
                    // Index 0 of the font sizes stores Large; the rows redrawn later use size 14.
                    Set(() => Field<ComboBox>(form, "cmbFontSize").SelectedIndex = 0);
                    Assert.Equal("Large", Setting("MessageFontSize"));
                    var sounds = Field<CheckBox>(form, "chkPlaySounds");
                    // The expected PlaySounds value is the opposite of the current check state; it
                    // is kept outside the run so it can be compared after the restart.
                    playSounds = !Harness.Ui(() => sounds.Checked);
                    Tap(sounds);
                    Assert.Equal(playSounds.ToString(), Setting("PlaySounds"));

                    // Leaving the screen returns to the hub with the YellowGrey theme applied to
                    // its background colour.
                    Call(form, "buttonBack_Click", null, EventArgs.Empty);
                    Assert.Same(hub, Harness.Active<frmSettingsInfo>());
                    Assert.Equal("YellowGrey", App.Instance.ColorTheme.Name);
                    Assert.Equal(App.Instance.ColorTheme.GetControlColor("FormBackColor"), Harness.Ui(() => hub.BackColor));
                    // The list is made again (when the main window comes up, or when a message comes).
                    Call(hub, "OnMenuItemSelected", MenuCommands.GoToMessages, null);
                    server.Send("msg Жду у входа");
                    // The earlier row and the new one both show size 14 only after the message
                    // list is rebuilt.
                    Harness.Until(() => MessageFontSizes() == "14 14", "messages in the large font");
                    saved = File.ReadAllText(file);
                });
            // The next start reads them back.
            var settings = System.Xml.Linq.XDocument.Parse(saved).Descendants("add").Where(e => !((string)e.Attribute("key")).StartsWith("Server"))
                .SelectMany(e => new[] { (string)e.Attribute("key"), (string)e.Attribute("value") }).ToArray();
            // The second run has no server and gets the saved key and value pairs, minus the keys
            // starting with Server; it must show the same language, theme, font size and sound
            // switch.
            Harness.Run(null, () =>
            {
                var form = Open<frmGeneralPreferences>("buttonGeneralPreferences");
                Assert.Equal("Interface language:", Harness.Ui(() => Field<Control>(form, "labelUILanguage").Text));
                Assert.Equal(0, Harness.Ui(() => Field<ComboBox>(form, "cmbUILanguage").SelectedIndex));
                Assert.Equal("YellowGrey", Harness.Ui(() => Field<ComboBox>(form, "cmbColorThemes").Text));
                Assert.Equal(0, Harness.Ui(() => Field<ComboBox>(form, "cmbFontSize").SelectedIndex));
                Assert.Equal(playSounds, Harness.Ui(() => Field<CheckBox>(form, "chkPlaySounds").Checked));
            }, settings);
        }

        [Fact]
        public void RecipientsListFollowsTheLanguage()
        {
            Harness.Run(null, () =>
            {
                // English is chosen first, and the recipient screen opened afterwards must use it.
                Set(() => Field<ComboBox>(Open<frmGeneralPreferences>("buttonGeneralPreferences"), "cmbUILanguage").SelectedIndex = 0);
                Call(App.Instance.OrdersForm, "buttonCreateMessage_Click", null, EventArgs.Empty);
                var recipients = Harness.Open<FrmRecepients>();
                Assert.Equal("Recipient:", Harness.Ui(() => Field<Control>(recipients, "labelRecepientCaption").Text));
            });
        }

        private class ListLog : ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void AppendLog(LogMessageType type, int priority, string message, string details)
            {
                // Entries are added under a lock on the list, each keeping the type, message and
                // details.
                lock (Lines) Lines.Add(type + ": " + message + " " + details);
            }
        }

        [Fact]
        public void AudioVolumeSavedAndTestSoundFailureLogged()
        {
            var log = new ListLog();
            // The log is registered before the run and always unregistered in finally, so it stays
            // out of later tests even when an assert fails.
            ApplicationLog.RegisterLog(log);
            try
            {
                Harness.Run(null, () =>
                {
                    var form = Open<frmAudioPreferences>("buttonAudioPreferences");
                    var volume = Field<TrackBar>(form, "trackBarVolume");
                    // The slider starts at the stored volume; setting 30 stores "30" and shows
                    // "30%".
                    Assert.Equal(int.Parse(Setting("SpeakersVolume")), Harness.Ui(() => volume.Value));
                    Set(() => volume.Value = 30);
                    Assert.Equal("30", Setting("SpeakersVolume"));
                    Assert.Equal("30%", Harness.Ui(() => Field<Label>(form, "labelSoundVolumeValue").Text));
                    // No MessageIn.wav and no sound device here: the failure goes to the log, the screen stays.
                    int before = log.Lines.Count;
                    // Lines logged before the test sound are skipped, so only a new failure entry
                    // counts.
                    Call(form, "buttonSoundTest_Click", null, EventArgs.Empty);
                    Harness.Until(() => log.Lines.Skip(before).Any(l => l.Contains("MessageIn.wav")), "logged");
                    Assert.Same(form, Harness.Active<frmAudioPreferences>());
                });
            }
            finally
            {
                ApplicationLog.UnregisterLog(log);
            }
        }

        [Fact]
        public void KeyboardTypeLanguageLayoutSavedAndKeyboardFollows()
        {
            using (var server = new StandInServer())
                Harness.Run(server, () =>
                {
                    LogIn(server);
                    var form = Open<frmKeyboardPreferences>("buttonKeyboardPreferences");
                    var type = Field<ComboBox>(form, "cmbKeyboardType");
                    var language = Field<ComboBox>(form, "cmbKBLanguage");
                    // The standard keyboard (the default) has no language or layout.
                    Assert.Equal(0, Harness.Ui(() => type.SelectedIndex));
                    Assert.False(Harness.Ui(() => language.Enabled));
                    // Index 1 selects the custom keyboard, stored as "1", and enables the language
                    // list; language 0 then stores "en" and layout 1 stores "1".
                    Set(() => type.SelectedIndex = 1);
                    Assert.Equal(KeyboardType.Custom, App.Instance.Keyboard);
                    Assert.Equal("1", Setting("KeyboardType"));
                    Assert.True(Harness.Ui(() => language.Enabled));
                    Set(() => language.SelectedIndex = 0);
                    Set(() => Field<ComboBox>(form, "cmbKBLayout").SelectedIndex = 1);
                    Assert.Equal("en", Setting("KBLanguage"));
                    Assert.Equal("1", Setting("KBLayout"));

                    // A new message: the keyboard's own keys, English in the ISO order.
                    Call(Hub(), "OnMenuItemSelected", MenuCommands.GoToMessages, null);
                    // A new message opened afterwards shows the custom key panel, whose first keys
                    // are q, w and e, above a single-line input box.
                    var keyboard = ExchangeAndMessageTests.WriteMessage("Диспетчер Ольга");
                    var keys = Field<KeyBoard>(keyboard, "inputPanel");
                    Assert.True(Harness.Ui(() => keys.Visible));
                    Assert.Equal(new[] { "q", "w", "e" }, Harness.Ui(() => keys.Symbols.Take(3).ToArray()));
                    Assert.False(Harness.Ui(() => Field<TextBox>(keyboard, "textBoxInput").Multiline));
                });
        }

        [Fact]
        public void HardwareButtonsMappingSaved()
        {
            Harness.Run(null, () =>
            {
                var form = Open<frmHardwareButtonsPreferences>("buttonHardwareButtonsPreferences");
                var rows = Field<ListView>(form, "lsvButtons");
                var action = Field<ComboBox>(form, "cmbButtonAction");
                // Six buttons can be mapped, each to one of nine actions.
                Assert.Equal(6, Harness.Ui(() => rows.Items.Count));
                Assert.Equal(9, Harness.Ui(() => action.Items.Count));
                // Selects only the given row, then picks the action, so the action applies to that
                // row alone.
                Action<int, int> assign = (row, index) => Set(() =>
                {
                    foreach (ListViewItem i in rows.Items) i.Selected = i.Index == row;
                    action.SelectedIndex = index;
                });
                // Row 0 takes action 3, which its second column then names.
                assign(0, 3);
                Assert.Equal(Strings.Get("strHWBAction_3"), Harness.Ui(() => rows.Items[0].SubItems[1].Text));
                // An action held by another button is refused.
                assign(1, 3);
                // Action 3 already belongs to row 0, so row 1's Tag stays 0.
                Assert.Equal(0, Harness.Ui(() => (int)rows.Items[1].Tag));
                assign(1, 8);
                // Done stores each row's action by number: row 0 as HardwareKey1 = "3", row 1 as
                // HardwareKey2 = "8", and the untouched row 2 as HardwareKey3 = "0".
                Call(form, "buttonDone_Click", null, EventArgs.Empty);
                Assert.Equal("3", Setting("HardwareKey1"));
                Assert.Equal("8", Setting("HardwareKey2"));
                Assert.Equal("0", Setting("HardwareKey3"));

                form = Open<frmHardwareButtonsPreferences>("buttonHardwareButtonsPreferences");
                Assert.Equal(Strings.Get("strHWBAction_8"), Harness.Ui(() => Field<ListView>(form, "lsvButtons").Items[1].SubItems[1].Text));
                // Reopened, the screen shows the saved mapping, and Reset sets HardwareKey1 back
                // to "0".
                Call(form, "buttonReset_Click", null, EventArgs.Empty);
                Assert.Equal("0", Setting("HardwareKey1"));
            });
        }

        [Fact]
        public void PrinterPreferencesSavedAndScreenLeavesTheStack()
        {
            Harness.Run(null, () =>
            {
                // Not connected: the hub offers to connect.
                Assert.Equal(new[] { MenuCommands.GoBack, MenuCommands.ConnectToServer }, Menu(Hub()));
                var form = Open<frmPrinterPreferences>("buttonPrinterPreferences");
                Assert.Equal("8", Harness.Ui(() => Field<ComboBox>(form, "cmbPort").Text));
                // Port index 3 is stored as COM3 but shown as 3 when the screen is reopened; baud
                // index 1 is 9600, and the tap turns auto-connect on.
                Set(() => Field<ComboBox>(form, "cmbPort").SelectedIndex = 3);
                Set(() => Field<ComboBox>(form, "cmbBaudRate").SelectedIndex = 1);
                Tap(Field<CheckBox>(form, "chkAutoConnect"));
                Assert.Equal("COM3", Setting("PrinterPort"));
                Assert.Equal("9600", Setting("PrinterBaudRate"));
                Assert.Equal("True", Setting("PrinterAutoConnect"));
                // The left soft key closes it.
                Call(form, "CommitAction", 0);
                // Closing takes the screen off the form stack, so opening it again creates a new
                // one that reads the saved values.
                Harness.Active<frmSettingsInfo>();
                Assert.Null(App.Instance.FormStack.Get(typeof(frmPrinterPreferences).FullName));
                form = Open<frmPrinterPreferences>("buttonPrinterPreferences");
                Assert.Equal("3", Harness.Ui(() => Field<ComboBox>(form, "cmbPort").Text));
                Assert.Equal("9600", Harness.Ui(() => Field<ComboBox>(form, "cmbBaudRate").Text));
                Assert.True(Harness.Ui(() => Field<CheckBox>(form, "chkAutoConnect").Checked));
            });
        }
    }
}
