using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Media;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using SyteZa.Configuration;
using SyteZa.DORLELIO.Common;
using SyteZa.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// The running client: builds the settings, managers, form stack and main window, joins them to
    /// the server connection and the GPS, and is the one place the forms reach through App.Instance.
    /// This part holds start, run, exit and the user interface services (status bar, messages,
    /// theme, language, sound); the server and GPS parts are in the other AppInstance files.
    /// </summary>
    public partial class AppInstance
    {
        #region Variables

        private const string SettingsFileName = "Settings.xml";
        private static float m_screenScale;

        private SettingsManager m_settings;
        private ThemeManager m_themeManager;
        private FormStack m_formStack;
        private frmOrders m_ordersForm;
        private OrdersManager m_ordersManager;
        private Statistics m_statistics;
        private MessageStorage m_messages;
        private ArrayList m_hardwareButtons;
        private SoundPlayer m_soundPlayer;
        private readonly string m_dataPath;
        private bool m_exiting;
        private bool m_running;
        private bool m_messageIncome;
        private bool m_bourseOrderIncome;
        private string m_notification;
        private DateTime m_notificationTill;
        private Timer m_blinkTimer;
        private bool m_blinkOn;
        private Font m_messageFont;

        #endregion

        public AppInstance()
        {
            m_dataPath = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "Data");
            CurrentOrderId = -1;
            m_orderDestination = -1;
            DriverId = -1;
            CarNumber = string.Empty;
            UserLogin = string.Empty;
            Permissions = SyteZa.MiteVo.Enums.ClientPermissions.NoGrants;
        }

        #region Events

        public event Action OnLanguageChanged;

        #endregion

        #region Static properties

        /// <summary>
        /// Scale of the screen against the 640 pixels of a VGA device's longer side, as frmSplash
        /// computes it.
        /// </summary>
        public static float ScreenScale
        {
            get
            {
                if (m_screenScale == 0)
                {
                    Rectangle rect = Screen.PrimaryScreen.Bounds;
                    m_screenScale = Math.Max(rect.Width, rect.Height) / 640f;
                }
                return m_screenScale;
            }
        }

        /// <summary>
        /// Not a Windows Mobile device: the lowest version, so that the forms show their own Back
        /// buttons (there are no hardware keys here).
        /// </summary>
        public static WmVersion WmVersion
        {
            get { return WmVersion.Non; }
        }

        public static bool IsWinCe
        {
            get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
        }

        #endregion

        #region Properties

        public frmOrders OrdersForm { get { return m_ordersForm; } }
        public FormStack FormStack { get { return m_formStack; } }
        public SettingsManager Settings { get { return m_settings; } }
        public ThemeManager ThemeManager { get { return m_themeManager; } }
        public ColorTheme ColorTheme { get { return m_themeManager.CurrentTheme(); } }
        public OrdersManager OrdersManager { get { return m_ordersManager; } }
        public Statistics Statistics { get { return m_statistics; } }
        public MessageStorage Messages { get { return m_messages; } }
        public ArrayList HardwareButtons { get { return m_hardwareButtons; } }
        public string DataPath { get { return m_dataPath; } }

        private static readonly ResourceManager m_imageResources =
            new ResourceManager("MiteVo.DRABETRO.DriverClient.Properties.Resources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// The images of the program, the resources Images.cs reads.
        /// </summary>
        public ResourceManager ImageResources { get { return m_imageResources; } }

        public int BorderOffset { get { return Math.Max(2, (int)(4 * ScreenScale)); } }
        public int BorderWidth { get { return Math.Max(1, (int)(2 * ScreenScale)); } }
        public int StatusBarHeight { get { return (int)(52 * ScreenScale); } }

        public string Language
        {
            get { return m_settings.GetString("UILanguage"); }
            set
            {
                Strings.CultureName = value;
                m_settings.SetValue("UILanguage", value);
                // Forms translate themselves when made; the cached ones are translated again.
                for (int i = 0; m_formStack.Get(i) != null; i++)
                {
                    Strings.Translate(m_formStack.Get(i), "AppName");
                    m_formStack.Get(i).Invalidate(true);
                }
                if (OnLanguageChanged != null)
                    OnLanguageChanged();
            }
        }

        public KeyboardType Keyboard
        {
            get { return ParseSetting("KeyboardType", KeyboardType.Standard); }
            // Kept as the number, which frmKeyboardPreferences reads back with GetInt.
            set { m_settings.SetValue("KeyboardType", ((int)value).ToString()); }
        }

        public FontSize MessageFontSize
        {
            get { return ParseSetting("MessageFontSize", FontSize.Medium); }
            set { m_settings.SetValue("MessageFontSize", value.ToString()); }
        }

        /// <summary>
        /// The font of the message list, in the size (Consts) chosen as MessageFontSize.
        /// </summary>
        public Font MessageFont
        {
            get
            {
                FontSize size = MessageFontSize;
                float points = size == FontSize.Large ? Consts.LargeFontSize : size == FontSize.Small ? Consts.SmallFontSize : Consts.MediumFontSize;
                if (m_messageFont == null || m_messageFont.Size != points)
                    m_messageFont = new Font("Tahoma", points, FontStyle.Regular);
                return m_messageFont;
            }
        }

        /// <summary>
        /// Set while the microphone records, so incoming sounds do not play into the recording.
        /// </summary>
        public bool VoiceRecording { get; set; }

        #endregion

        #region Start, run and exit

        public void Initialization()
        {
            frmSplash splash = new frmSplash();
            splash.SplashImage = Images.Splash;
            splash.ShowLoadProgress = true;
            splash.Show();
            Application.DoEvents();
            try
            {
                SplashStep(splash, Strings.StrLoadSettings, 10);
                if (!Directory.Exists(m_dataPath))
                    Directory.CreateDirectory(m_dataPath);
                m_settings = new SettingsManager(Path.Combine(m_dataPath, SettingsFileName), SettingDefaults.Values);
                if (string.IsNullOrEmpty(m_settings.GetString("DeviceUniqueID")))
                {
                    m_settings.SetValue("DeviceUniqueID", Guid.NewGuid().ToString("N"));
                    m_settings.Save();
                }

                SplashStep(splash, Strings.StrInitializeResources, 25);
                Strings.CultureName = m_settings.GetString("UILanguage");
                m_themeManager = new ThemeManager(m_settings.GetString("ColorTheme"));
                m_hardwareButtons = new ArrayList();
                m_hardwareButtons.Add(new HardwareButton { HardwareKey = HardwareKeys.None });
                for (int i = 0; i < 6; i++)
                    m_hardwareButtons.Add(new HardwareButton { HardwareKey = HardwareKeys.ApplicationKey1 + i });

                SplashStep(splash, Strings.StrCreateForms, 40);
                m_ordersManager = new OrdersManager();
                m_statistics = new Statistics();
                m_messages = new MessageStorage(Path.Combine(m_dataPath, "Messages.dat"), m_settings.GetBool("SaveCorrespondence"));
                m_messages.Load();
                InitializeServerPart();
                InitializeGpsPart();

                m_formStack = new FormStack();
                m_formStack.ColorTheme = m_themeManager.CurrentTheme();
                m_formStack.WindowState = m_settings.GetBool("FullScreenMode") ? FormWindowState.Maximized : FormWindowState.Normal;
                m_formStack.ActiveFormChanged += FormStackActiveFormChanged;
                m_formStack.Closing += FormStackClosing;
                m_formStack.FormKeyDown += FormStackKeyDown;
                m_formStack.FormPaint += FormStackPaint;

                SplashStep(splash, Strings.StrLoading, 60);
                // The main window is the bottom of the stack and the target of App.Invoke, so its
                // handle is made now. It is made hidden first: showing it refreshes the taximeter
                // views, which look it up as OrdersForm.
                m_ordersForm = (frmOrders)m_formStack.Push(typeof(frmOrders).FullName, false);
                IntPtr handle = m_ordersForm.Handle;
                AsyncAction.InitHandler(this);
                m_formStack.Push(typeof(frmOrders).FullName, true);
                m_blinkTimer = new Timer { Interval = Consts.MESSAGEINCOME_TIMER_INTERVAL };
                m_blinkTimer.Tick += BlinkTimerTick;

                SplashStep(splash, Strings.StrServerConnecting, 80);
                if (m_settings.GetBool("ServerAutoConnect"))
                    ConnectToServer(true);
                if (m_settings.GetBool("GPSAutoConnect"))
                    StartGps();
                SplashStep(splash, Strings.StrLoading, 100);
            }
            finally
            {
                splash.Close();
                splash.Dispose();
            }
        }

        private static void SplashStep(frmSplash splash, string status, int percent)
        {
            splash.Status = status;
            splash.LoadPercent = percent;
            Application.DoEvents();
        }

        /// <summary>
        /// The message loop; it ends when Exit stops the application.
        /// </summary>
        public void Run()
        {
            m_running = !m_exiting;
            if (m_running)
                Application.Run(new ApplicationContext());
        }

        /// <summary>
        /// Quits the program. Without force the driver is asked first when ActionConfirmation is
        /// set, and warned about commands still waiting to be sent.
        /// </summary>
        public void Exit(bool force)
        {
            if (m_exiting)
                return;
            if (!force && m_settings.GetBool("ActionConfirmation"))
            {
                string text = Strings.MsgAppQuit;
                if (m_queueSender != null && m_queueSender.Count > 0)
                    text = Strings.MsgQueueNotEmpty + "\r\n" + text;
                if (ShowMessageBox(text, Strings.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;
            }
            m_exiting = true;
            try
            {
                StopServerPart();
                StopGpsPart();
                StopSound();
                m_messages.Save();
                m_settings.Save();
                if (m_blinkTimer != null)
                    m_blinkTimer.Dispose();
                m_formStack.Stop();
                // Screens taken off the stack and the overlays stay open and hidden (FormStack and
                // frmDistricts cancel their closing, which would cancel Application.Exit too);
                // they go with the program.
                foreach (Form form in new ArrayList(Application.OpenForms))
                    try { form.Dispose(); }
                    catch (Exception ex) { ApplicationLog.LogException(ex); }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            // Outside the message loop (before Run) there is no loop to end, and Mono would end
            // the next one at once. (Mono's Application.MessageLoop turns false after a message box.)
            if (m_running)
                Application.Exit();
        }

        #endregion

        #region Screens

        public void ShowOrdersForm()
        {
            ShowOrdersPage(PageTypes.OrdersPage);
        }

        public void ShowMessagesForm()
        {
            ShowOrdersPage(PageTypes.MessagesPage);
        }

        public void ShowBourseForm()
        {
            ShowOrdersPage(PageTypes.BoursePage);
        }

        private void ShowOrdersPage(PageTypes page)
        {
            m_ordersForm.CurrentPage = page;
            m_formStack.Push(typeof(frmOrders).FullName, true);
            m_ordersForm.ShowCurrentPage();
        }

        public DialogResult ShowMessageBox(string text, string caption)
        {
            return ShowMessageBox(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Form owner = m_formStack != null && m_formStack.ActiveForm != null ? m_formStack.ActiveForm : m_ordersForm;
            if (owner != null && !owner.IsDisposed && owner.InvokeRequired)
                return (DialogResult)owner.Invoke(new Func<DialogResult>(() => ShowMessageBox(text, caption, buttons, icon, defaultButton)));
            if (owner == null || owner.IsDisposed || !owner.Visible)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Shows a short notice in the status bar for NOTIFICATION_INITIALDURATION seconds, when
        /// the ShowNotifications setting is on.
        /// </summary>
        public void ShowNotification(string text)
        {
            if (!m_settings.GetBool("ShowNotifications"))
                return;
            Post(() =>
            {
                m_notification = text;
                m_notificationTill = DateTime.Now.AddSeconds(Consts.NOTIFICATION_INITIALDURATION);
                UpdateBlinkTimer();
                InvalidateStatusBar();
            });
        }

        /// <summary>
        /// New message indicator in the status bar; it blinks until the messages page is seen.
        /// </summary>
        public void SetMessageIncome(bool income)
        {
            Post(() => { m_messageIncome = income; UpdateBlinkTimer(); InvalidateStatusBar(); });
        }

        /// <summary>
        /// New exchange order indicator in the status bar, shown while the setting
        /// ShowNotifyIconOnnewBourseOrders is on.
        /// </summary>
        public void SetBourseOrderIncome(bool income)
        {
            Post(() =>
            {
                m_bourseOrderIncome = income && m_settings.GetBool("ShowNotifyIconOnnewBourseOrders");
                UpdateBlinkTimer();
                InvalidateStatusBar();
            });
        }

        /// <summary>
        /// Runs the action later on the user interface thread; dropped when the main window is gone.
        /// </summary>
        private void Post(Action action)
        {
            frmOrders form = m_ordersForm;
            if (form == null || form.IsDisposed || !form.IsHandleCreated)
                return;
            try
            {
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    try { action(); }
                    catch (Exception ex) { ApplicationLog.LogException(ex); }
                }));
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private T ParseSetting<T>(string key, T defaultValue)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), m_settings.GetString(key), true);
            }
            catch
            {
                return defaultValue;
            }
        }

        #endregion

        #region Form stack and status bar

        private void FormStackActiveFormChanged(object sender, EventArgs e)
        {
            StackableForm form = sender as StackableForm;
            if (form == null)
                return;
            // The preferences forms only store the theme and the full screen mode; they are applied
            // when the next form comes up.
            if (m_themeManager.CurrentThemeName != m_settings.GetString("ColorTheme"))
            {
                m_themeManager.CurrentThemeName = m_settings.GetString("ColorTheme");
                m_formStack.ColorTheme = m_themeManager.CurrentTheme();
            }
            m_formStack.WindowState = m_settings.GetBool("FullScreenMode") ? FormWindowState.Maximized : FormWindowState.Normal;
            // A screen of the device fills the screen from its top left corner, without a frame of
            // its own, as Windows CE shows it.
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = Screen.PrimaryScreen.WorkingArea;
            if (form == m_ordersForm)
            {
                if (m_ordersForm.CurrentPage == PageTypes.MessagesPage)
                    m_messageIncome = false;
            }

            StatusBar bar = null;
            foreach (Control control in form.Controls)
                if (control is StatusBar)
                    bar = (StatusBar)control;
            if (bar == null)
            {
                bar = new StatusBar(this) { Dock = DockStyle.Bottom };
                form.Controls.Add(bar);
                // Behind the form's own controls, so Back buttons drawn in the strip stay on top. The orders
                // screen keeps the strip's room free under a background panel of its own, so there it is in front.
                if (form == m_ordersForm)
                    bar.BringToFront();
                else
                    bar.SendToBack();
            }
            bar.Height = StatusBarHeight;
            bar.Invalidate();
        }

        /// <summary>
        /// Screens with CustomPaint do not erase their background (StackableForm); it is painted
        /// here in the form's (theme's) colour, under their controls.
        /// </summary>
        private void FormStackPaint(object sender, PaintEventArgs e)
        {
            StackableForm form = sender as StackableForm;
            if (form != null && form.CustomPaint)
                using (Brush brush = new SolidBrush(form.BackColor))
                    e.Graphics.FillRectangle(brush, e.ClipRectangle);
        }

        private void FormStackClosing(object sender, EventArgs e)
        {
            // Removing the last stacked form empties the stack: nothing is left to show.
            if (!m_exiting && m_formStack.ActiveForm == null)
                Exit(true);
        }

        private void FormStackKeyDown(object sender, KeyEventArgs e)
        {
            // The soft keys of a Windows Mobile device arrive as F1 (left) and F2 (right).
            StackableForm form = m_formStack.ActiveForm;
            if (form == null)
                return;
            if (e.KeyCode == Keys.F1)
                form.CommitAction(0);
            else if (e.KeyCode == Keys.F2)
                form.CommitAction(1);
        }

        private void InvalidateStatusBar()
        {
            StackableForm form = m_formStack != null ? m_formStack.ActiveForm : null;
            if (form == null)
                return;
            foreach (Control control in form.Controls)
                if (control is StatusBar)
                    control.Invalidate();
        }

        private void UpdateBlinkTimer()
        {
            if (m_blinkTimer != null)
                m_blinkTimer.Enabled = m_messageIncome || m_bourseOrderIncome || m_notification != null;
        }

        private void BlinkTimerTick(object sender, EventArgs e)
        {
            m_blinkOn = !m_blinkOn;
            if (m_notification != null && DateTime.Now > m_notificationTill)
                m_notification = null;
            UpdateBlinkTimer();
            InvalidateStatusBar();
        }

        /// <summary>
        /// The soft key strip at the bottom of a stacked form: the left key opens the form's menu
        /// (CommitAction(0)), the right one exits or does the form's second action (CommitAction(1)).
        /// </summary>
        private class StatusBar : Control
        {
            private readonly AppInstance m_app;

            public StatusBar(AppInstance app)
            {
                m_app = app;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            }

            /// <summary>
            /// The strip stays shown: the orders screen hides all its controls when it changes its page.
            /// </summary>
            protected override void SetVisibleCore(bool value)
            {
                base.SetVisibleCore(true);
            }

            private string[] Items
            {
                get
                {
                    StackableForm form = Parent as StackableForm;
                    string[] items = form != null ? form.GetStatusBarMenuItems() : null;
                    return items ?? new string[0];
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                ColorTheme theme = m_app.ColorTheme;
                Color back = theme != null ? theme.GetControlColor("StatusBarBackColor") : SystemColors.Control;
                Color fore = back.GetBrightness() < 0.5f ? Color.White : Color.Black;
                e.Graphics.Clear(back);
                using (Pen pen = new Pen(fore, m_app.BorderWidth))
                    e.Graphics.DrawLine(pen, 0, 0, Width, 0);
                string[] items = Items;
                int half = Width / 2;
                using (Font font = new Font(Font.FontFamily, Math.Max(8f, 10f * ScreenScale), FontStyle.Bold))
                using (Brush brush = new SolidBrush(fore))
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    if (items.Length > 0 && !string.IsNullOrEmpty(items[0]))
                        e.Graphics.DrawString(items[0], font, brush, new RectangleF(0, 0, half, Height), format);
                    if (items.Length > 1 && !string.IsNullOrEmpty(items[1]))
                        e.Graphics.DrawString(items[1], font, brush, new RectangleF(half, 0, Width - half, Height), format);
                    if (m_app.m_notification != null)
                        e.Graphics.DrawString(m_app.m_notification, Font, brush, new RectangleF(0, 0, Width, Height / 3f), format);
                }
                // Blinking marks for a new message (left) and a new exchange order (right).
                int mark = Height / 4;
                if (m_app.m_blinkOn && m_app.m_messageIncome)
                    using (Brush b = new SolidBrush(Color.Orange))
                        e.Graphics.FillEllipse(b, half - 2 * mark, Height - mark - 2, mark, mark);
                if (m_app.m_blinkOn && m_app.m_bourseOrderIncome)
                    using (Brush b = new SolidBrush(Color.LimeGreen))
                        e.Graphics.FillEllipse(b, half + mark, Height - mark - 2, mark, mark);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                StackableForm form = Parent as StackableForm;
                string[] items = Items;
                int index = e.X < Width / 2 ? 0 : 1;
                if (form == null || index >= items.Length || string.IsNullOrEmpty(items[index]))
                    return;
                try
                {
                    form.CommitAction(index);
                }
                catch (Exception ex)
                {
                    ApplicationLog.LogException(ex);
                }
            }
        }

        #endregion

        #region Sound

        public void PlaySoundFile(string path)
        {
            PlaySoundFile(path, m_settings.GetInt("SpeakersVolume") * 65535 / 100);
        }

        /// <summary>
        /// Plays a wave file; the volume (0..65535) is not applied, there is no mixer here.
        /// </summary>
        public void PlaySoundFile(string path, int volume)
        {
            try
            {
                StopSound();
                m_soundPlayer = new SoundPlayer(path);
                // Loaded here, so a missing or bad file fails on this thread and is logged (Play
                // would load it on a thread of its own).
                m_soundPlayer.Load();
                m_soundPlayer.Play();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        public void PlaySoundData(byte[] data)
        {
            try
            {
                StopSound();
                m_soundPlayer = new SoundPlayer(new MemoryStream(data));
                m_soundPlayer.Load();
                m_soundPlayer.Play();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        public void StopSound()
        {
            try
            {
                if (m_soundPlayer != null)
                    m_soundPlayer.Stop();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Sound for an event (a file of Data\Media), when PlaySounds is on and nothing records.
        /// </summary>
        private void PlayEventSound(string fileName)
        {
            if (!m_settings.GetBool("PlaySounds") || VoiceRecording)
                return;
            string path = Path.Combine(Path.Combine(m_dataPath, "Media"), fileName);
            if (File.Exists(path))
                PlaySoundFile(path);
        }

        public void CallPhone(string number, bool silent)
        {
            Tools.CePhone.Call(number);
        }

        #endregion
    }
}
