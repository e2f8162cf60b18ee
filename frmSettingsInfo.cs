using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using SyteZa.Threading;
using SyteZa.MiteVo;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using SyteZa.Mobile;

namespace MiteVo.DRABETRO.DriverClient {
  public class frmSettingsInfo : StackableForm {
    /// <summary>
    /// Starts at -1 so the constructor's assignment of page 0 counts as a change and the setter
    /// fills in the page label.
    /// </summary>
    private int m_preferencesPage = -1;
    private System.ComponentModel.IContainer components = null;
    private ImageButton buttonBack;
    private ImageButton buttonHelp;
    private ImageButton buttonAbout;
    private ImageButton buttonStatistics;
    private SeparateLabel labelPreferencesPage;
    private ImageButton buttonNextPreferences;
    private ImageButton buttonNetworkPreferences;
    private ImageButton buttonPrevPreferences;
    private ImageButton buttonGPSPreferences;
    private ImageButton buttonGeneralPreferences;
    private ImageButton buttonPrinterPreferences;
    private ImageButton buttonKeyboardPreferences;
    private ImageButton buttonAudioPreferences;
    private SeparateLabel separateLabel2;
    private ImageButton buttonHardwareButtonsPreferences;
    private ImageButton buttonUpdatePreferences;
    private ImageButton buttonZipRegistration;
    private ImageButton buttonBoursePreferences;
    private ImageButton buttonPersonalInfo;

    /// <summary>
    /// Page index with wrap-around: values at or below -1 go to the last page and values at or
    /// above MaxPages go to 0. With MaxPages = 2, stepping back from 0 gives 1 and stepping forward
    /// from 1 gives 0. Nothing changes when the wrapped value equals the current page.
    /// </summary>
    public int PreferencesPage {
      get { return m_preferencesPage; }
      set {
        // Read MaxPages here, so it must be set before the first assignment. The constructor sets
        // it to 2 before assigning page 0.
        if (value <= -1)
          value = MaxPages - 1;
        if (value >= MaxPages)
          value = 0;

        if (m_preferencesPage != value) {
          m_preferencesPage = value;
          // Every page change shows the buttons of the page (IsOnPage); the printer button stays
          // hidden and is disabled afterwards on each switch.
          buttonPrinterPreferences.Visible = false;
          foreach (Control ctrl in new Control[] { buttonGeneralPreferences, 
            buttonNetworkPreferences, buttonGPSPreferences, buttonKeyboardPreferences, 
            buttonPrinterPreferences, buttonAudioPreferences, buttonPersonalInfo, buttonStatistics,
            buttonUpdatePreferences, buttonHelp, buttonZipRegistration,
            buttonAbout, buttonHardwareButtonsPreferences,
            buttonBoursePreferences}) {
            ctrl.Visible = IsOnPage(ctrl);
          }
          buttonPrinterPreferences.Enabled = false;
          // Label shows a 1-based page number, e.g. page index 0 of 2 is shown as 1 and 2.
          labelPreferencesPage.Text = string.Format(Strings.StrPreferencesPage, m_preferencesPage + 1, MaxPages);
        }
      }
    }

    int MaxPages { get; set; }

    /// <summary>
    /// On WM5 and older RealignControls lays the second page's buttons on the slots of the first
    /// page's, so only the current page's buttons show: page 0 general, network, GPS, keyboard and
    /// audio, page 1 hardware buttons, personal info, statistics, update, about and exchange. Help
    /// and Zip registration (no action) have no slot of their own there. Later versions show all.
    /// </summary>
    private bool IsOnPage(Control ctrl) {
      if (ctrl == buttonPrinterPreferences || ctrl == buttonHardwareButtonsPreferences && AppInstance.WmVersion > WmVersion.WM5)
        return false;
      if (AppInstance.WmVersion > WmVersion.WM5)
        return true;
      bool second = ctrl == buttonHardwareButtonsPreferences || ctrl == buttonPersonalInfo || ctrl == buttonStatistics ||
        ctrl == buttonUpdatePreferences || ctrl == buttonAbout || ctrl == buttonBoursePreferences;
      return ctrl != buttonHelp && ctrl != buttonZipRegistration && second == (m_preferencesPage == 1);
    }

    /// <summary>
    /// True when more than twelve buttons of the landscape size fit on screen. In that case paging
    /// is not needed and the page label, arrows and separator are hidden. Example: a width of 640
    /// with BorderOffset 5 gives (640 - 25) / 4 = 153, which is 4 columns. A height of 480 with a
    /// 40 status bar and scale 2 gives rows of 160, so 440 / 160 = 2 rows and 8 buttons, and the
    /// result is false.
    /// </summary>
    private bool IsEnough {
      get {        
        int buttonWidth = (int)(0.20 * Width);

        // Wide screens use four columns separated by five border gaps. Narrower screens use 20% of
        // the width, which always yields at least five columns in the integer division below.
        if (450 < Width)
          buttonWidth = (Width - 5 * App.Instance.BorderOffset) / 4;

        int buttonHeight = (int)(80f * AppInstance.ScreenScale);

        int btnPerPage = (Height - App.Instance.StatusBarHeight) / buttonHeight * (Width / buttonWidth);

        return btnPerPage > 12;
      }
    }

    public frmSettingsInfo() : base() {
      InitializeComponent();


      // Must come before PreferencesPage is first assigned, because the setter wraps against it.
      MaxPages = 2;
      Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
      WindowState = FormWindowState.Normal;
      FormBorderStyle = FormBorderStyle.FixedDialog;

      float imageScale = AppInstance.ScreenScale;
      buttonBack.Image = Images.GoLeft;
      buttonBack.ImageScale = imageScale;

      buttonGeneralPreferences.Image = Images.GeneralPref;
      buttonGeneralPreferences.ImageScale = imageScale;
      buttonGeneralPreferences.ImageAlign = ImageAlignment.Left;

      buttonNetworkPreferences.Image = Images.NetworkSettings;
      buttonNetworkPreferences.ImageScale = imageScale;
      buttonNetworkPreferences.ImageAlign = ImageAlignment.Left;

      buttonGPSPreferences.Image = Images.GpsSettings;
      buttonGPSPreferences.ImageScale = imageScale;
      buttonGPSPreferences.ImageAlign = ImageAlignment.Left;

      buttonAudioPreferences.Image = Images.AudioSettings;
      buttonAudioPreferences.ImageScale = imageScale;
      buttonAudioPreferences.ImageAlign = ImageAlignment.Left;

      buttonPrinterPreferences.Image = Images.PrinterSettings;
      buttonPrinterPreferences.ImageScale = imageScale;
      buttonPrinterPreferences.ImageAlign = ImageAlignment.Left;

      buttonKeyboardPreferences.Image = Images.KeyboardSettings;
      buttonKeyboardPreferences.ImageScale = imageScale;
      buttonKeyboardPreferences.ImageAlign = ImageAlignment.Left;

      buttonHardwareButtonsPreferences.Image = Images.HardwareSettings;
      buttonHardwareButtonsPreferences.ImageScale = imageScale;
      buttonHardwareButtonsPreferences.ImageAlign = ImageAlignment.Left;

      buttonUpdatePreferences.Image = Images.UpdateSettings;
      buttonUpdatePreferences.ImageScale = imageScale;
      buttonUpdatePreferences.ImageAlign = ImageAlignment.Left;

      buttonStatistics.Image = Images.Statistic;
      buttonStatistics.ImageScale = imageScale;
      buttonStatistics.ImageAlign = ImageAlignment.Left;

      buttonHelp.Image = Images.UserHelp;
      buttonHelp.ImageScale = imageScale;
      buttonHelp.ImageAlign = ImageAlignment.Left;

      buttonZipRegistration.Image = Images.address_book;
      buttonZipRegistration.ImageScale = imageScale;
      buttonZipRegistration.ImageAlign = ImageAlignment.Left;

      buttonAbout.Image = Images.About;
      buttonAbout.ImageScale = imageScale;
      buttonAbout.ImageAlign = ImageAlignment.Left;

      buttonBoursePreferences.Image = Images.Bourse;
      buttonBoursePreferences.ImageScale = imageScale;
      buttonBoursePreferences.ImageAlign = ImageAlignment.Left;

      buttonPersonalInfo.Image = Images.PrivateSettings;
      buttonPersonalInfo.ImageAlign = ImageAlignment.Left;
      buttonPersonalInfo.ImageScale = AppInstance.ScreenScale;

      buttonPrevPreferences.Image = Images.GoLeft;
      buttonPrevPreferences.ImageScale = imageScale;
      buttonNextPreferences.Image = Images.GoRight;
      buttonNextPreferences.ImageScale = imageScale;

      // The hardware-buttons screen and the Back button are offered only on WM5 and older.
      buttonHardwareButtonsPreferences.Visible = AppInstance.WmVersion > WmVersion.WM5 ? false : true;
      buttonHardwareButtonsPreferences.Tag = AppInstance.WmVersion > WmVersion.WM5 ? null : buttonHardwareButtonsPreferences.Tag;

      buttonBack.Visible = AppInstance.WmVersion > WmVersion.WM5 ? false : true;
      buttonBack.Tag = AppInstance.WmVersion > WmVersion.WM5 ? null : "0";
      Strings.Translate(this, "AppName");
      // App.Instance outlives this form, so these handlers are removed in frmSettingsInfo_Closed.
      // Otherwise the singleton would keep a reference to the closed form.
      App.Instance.ServerConnected += OnServerConnectionStateChanged;
      App.Instance.ServerDisconnected += OnServerConnectionStateChanged;
      // Set last, after the controls exist and MaxPages is known.
      PreferencesPage = 0;
    }
    private void frmSettingsInfo_Closed(object sender, EventArgs e) {
      App.Instance.ServerConnected -= OnServerConnectionStateChanged;
      App.Instance.ServerDisconnected -= OnServerConnectionStateChanged;
    }

    /// <summary>
    /// Connection events can arrive off the UI thread, so the call re-enters itself through
    /// BeginInvoke before it touches any controls. Sender and e are not used, which lets UpdateData
    /// pass null.
    /// </summary>
    private void OnServerConnectionStateChanged(object sender, EventArgs e) {
      if (InvokeRequired) {
        BeginInvoke(new Action(() => OnServerConnectionStateChanged(sender, e)));
      }
      else {
        // Counts as connected only with a live socket and an authenticated user. A non-null socket
        // alone is not enough.
        bool isConnected = App.Instance.ClientSocket != null &&
           App.Instance.ClientSocket.Connected && App.Instance.IsUserAuthenticated;
        buttonUpdatePreferences.Enabled = isConnected;
        // Zip registration also requires Manager permissions. Personal info needs login only, not
        // a live connection.
        buttonZipRegistration.Enabled = isConnected && App.Instance.Permissions == SyteZa.MiteVo.Enums.ClientPermissions.Manager;
        buttonPersonalInfo.Enabled = App.Instance.IsUserAuthenticated;
      }
    }

    public override void OnColorThemeChanged(object sender) {
      buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
    }

    public override void RealignControls() {
      int borderOffset = App.Instance.BorderOffset;
      int statusBarHeight = App.Instance.StatusBarHeight;
      float scaledBorderWidth = AppInstance.ScreenScale;
      int borderWidth = App.Instance.BorderWidth;
      buttonPrinterPreferences.Visible = false;

      int buttonWidth, buttonHeight;
      int buttonsClientHeight = Height - statusBarHeight - (int)(2 * scaledBorderWidth);
      // Portrait: a two-column grid of three rows, placed between the page label and the separator
      // above the prev/next arrows.
      if (Height > Width) {
        buttonWidth = (Width - 3 * borderOffset) / 2;
        labelPreferencesPage.Bounds = new Rectangle(borderOffset, borderOffset, Width - 2 * borderOffset, labelPreferencesPage.Height);
        buttonPrevPreferences.Bounds = new Rectangle(borderOffset, buttonsClientHeight - borderOffset - buttonPrevPreferences.Height, buttonWidth, buttonPrevPreferences.Height);
        buttonNextPreferences.Bounds = new Rectangle(Width - borderOffset - buttonNextPreferences.Width, buttonsClientHeight - borderOffset - buttonPrevPreferences.Height, buttonWidth, buttonNextPreferences.Height);
        separateLabel2.Bounds = new Rectangle(borderOffset, buttonPrevPreferences.Top - borderOffset - separateLabel2.Height, Width - 2 * borderOffset, separateLabel2.Height);
        // Three rows share the space between the label and the separator after the vertical border
        // gaps are subtracted.
        buttonHeight = (separateLabel2.Top - 8 * borderOffset - labelPreferencesPage.Bottom) / 3;
        buttonGeneralPreferences.Bounds = new Rectangle(borderOffset, labelPreferencesPage.Bottom + borderOffset, buttonWidth, buttonHeight);
        buttonNetworkPreferences.Bounds = new Rectangle(Width - borderOffset - buttonWidth, buttonGeneralPreferences.Top, buttonWidth, buttonHeight);
        buttonGPSPreferences.Bounds = new Rectangle(borderOffset, buttonGeneralPreferences.Bottom + (borderOffset * 2), buttonWidth, buttonHeight);
        buttonKeyboardPreferences.Bounds = new Rectangle(Width - borderOffset - buttonWidth, buttonGPSPreferences.Top, buttonWidth, buttonHeight);
        buttonPrinterPreferences.Bounds = new Rectangle(borderOffset, buttonGPSPreferences.Bottom + (borderOffset * 2), buttonWidth, buttonHeight);
        buttonAudioPreferences.Bounds = new Rectangle(Width - borderOffset - buttonWidth, buttonPrinterPreferences.Top, buttonWidth, buttonHeight);
      }
      else {
        var items = new Control[] { buttonGeneralPreferences, 
          buttonNetworkPreferences, buttonGPSPreferences, buttonKeyboardPreferences, buttonAudioPreferences, 
          buttonPersonalInfo, buttonStatistics, buttonUpdatePreferences, buttonHelp, buttonZipRegistration, buttonAbout,
          buttonBoursePreferences};

        buttonWidth = (int)(0.20 * Width);

        if (450 < Width)
          buttonWidth = (Width - 5 * borderOffset) / 4;

        buttonHeight = (int)(80f * AppInstance.ScreenScale);


        labelPreferencesPage.Visible = !IsEnough;
        buttonPrevPreferences.Visible = !IsEnough;
        buttonNextPreferences.Visible = !IsEnough;
        separateLabel2.Visible = !IsEnough;

        // Buttons per column, e.g. four columns gives 12 / 4 = 3 rows. This matches the i % 3 row
        // index below.
        int btnPerPage = 12 / (Width / buttonWidth);
        // Spreads the leftover height evenly into btnPerPage + 1 gaps, above, between and below
        // the rows.
        int verticalOffset = (Height - statusBarHeight - btnPerPage * buttonHeight) / (btnPerPage + 1);

        for (int i = 0; i < items.Length; ++i) {
          // Column-major fill: i / 3 selects the column and i % 3 the row, so items 0 to 2 fill
          // the first column.
          items[i].Bounds = new Rectangle(borderOffset * (i / 3 + 1) + buttonWidth * (i / 3),
             verticalOffset * ((i % 3) + 1) + buttonHeight * (i % 3), buttonWidth, buttonHeight);
        }

        // Moves the separator below the visible area in landscape.
        separateLabel2.Top = 1000;
      }

      // On WM5 and older the later-page buttons reuse the slots of the first-page buttons.
      if (AppInstance.WmVersion <= WmVersion.WM5) {
        buttonHardwareButtonsPreferences.Bounds = buttonGeneralPreferences.Bounds;
        buttonPersonalInfo.Bounds = buttonNetworkPreferences.Bounds;
        buttonStatistics.Bounds = buttonGPSPreferences.Bounds;
        buttonUpdatePreferences.Bounds = buttonKeyboardPreferences.Bounds;
        buttonHelp.Bounds = buttonPrinterPreferences.Bounds;
        buttonZipRegistration.Bounds = buttonPrinterPreferences.Bounds;
        buttonAbout.Bounds = buttonPrinterPreferences.Bounds;
        buttonBoursePreferences.Bounds = buttonAudioPreferences.Bounds;
      }

      // Back sits inside the status bar strip at the bottom, below its border line.
      buttonBack.Bounds = new Rectangle(4, Height - statusBarHeight + borderWidth, buttonBack.Width, statusBarHeight - borderWidth);
    }

    /// <summary>
    /// Refreshes the page label for the current language and re-applies the connection-dependent
    /// enabled states.
    /// </summary>
    public override void UpdateData() {
      LanguageChanged();
      OnServerConnectionStateChanged(null, null);
    }

    /// <summary>
    /// Logged-in users get navigation to orders, bourse and messages, plus set-location when work
    /// without GPS is allowed. Otherwise the menu offers Back and either Connect or Log in,
    /// depending on the server connection. If building the list throws, the error is logged and the
    /// base menu is used instead.
    /// </summary>
    protected override IEnumerable<MenuButtonInfo> GetMenuItems() {
      try {
        var menuItems = new List<MenuButtonInfo>();
        if (App.Instance.IsUserAuthenticated) {
          menuItems.AddRange(new[] {
            new MenuButtonInfo() {Command = MenuCommands.GoToOrders, Text = Strings.StrOrders, Image = Images.Orders},
            new MenuButtonInfo() {Command = MenuCommands.GoToBourse, Text = Strings.StrOrdersBourse, Image = Images.Bourse},
            new MenuButtonInfo() {Command = MenuCommands.GoToMessages, Text = Strings.StrMessages, Image = Images.Messages}
          });
          if (App.Instance.AllowWorkWithoutGps)
            menuItems.Add(new MenuButtonInfo() { Image = Images.SetLocation, Command = MenuCommands.GoToSetLocation, Text = Strings.StrSetLocation });
          menuItems.Add(new MenuButtonInfo() { Image = Images.ChangeUser, Command = MenuCommands.ChangeUser, Text = Strings.StrChangeUser });
        }
        else {
          menuItems.AddRange(new[] { 
          new MenuButtonInfo() { Image = Images.Back, Command = MenuCommands.GoBack, Text = Strings.StrBack }, 
          });
          menuItems.Add(
            !App.Instance.IsServerConnected ?
            new MenuButtonInfo() { Image = Images.ConnectToServer, Command = MenuCommands.ConnectToServer, Text = Strings.StrConnect } :
            new MenuButtonInfo() { Image = Images.LogIn, Command = MenuCommands.GoToLogin, Text = Strings.StrLogIn });
        }


        return menuItems;
      }
      catch (Exception ex) {
        ApplicationLog.LogException(ex);
      }
      return base.GetMenuItems();
    }

    public override void OnMoveLeft() {
      --PreferencesPage;
    }

    public override void OnMoveRight() {
      ++PreferencesPage;
    }

    /// <summary>
    /// GoBack closes this form and is still passed on to the base handler.
    /// </summary>
    protected override void OnMenuItemSelected(MenuCommands command, object clientStatus) {
      if (command == MenuCommands.GoBack)
        Close();
      else if (command == MenuCommands.ChangeUser)
        App.Instance.ChangeUser(true);

      base.OnMenuItemSelected(command, clientStatus);
    }

    private void LanguageChanged() {
      labelPreferencesPage.Text = string.Format(Strings.StrPreferencesPage, m_preferencesPage + 1, MaxPages);
    }

    /// <summary>
    /// Maps a button to the full type name of the screen to push. Help leaves the name empty, so
    /// nothing is pushed. Prev and Next change the page through the wrapping setter.
    /// </summary>
    private void OnButtonClick(object sender, EventArgs e) {
      string formName = string.Empty;
      if (sender == buttonBoursePreferences) formName = typeof(frmBoursePreferences).FullName;
      else if (sender == buttonPersonalInfo) formName = typeof(frmPersonalSettings).FullName;
      else if (sender == buttonGPSPreferences) formName = typeof(frmGPSPreferences).FullName;
      else if (sender == buttonNetworkPreferences) formName = typeof(frmNetworkPreferences).FullName;
      else if (sender == buttonAbout) formName = typeof(frmAbout).FullName;
      else if (sender == buttonAudioPreferences) formName = typeof(frmAudioPreferences).FullName;
      else if (sender == buttonGeneralPreferences) formName = typeof(frmGeneralPreferences).FullName;
      else if (sender == buttonHelp) {
      }
      else if (sender == buttonUpdatePreferences) formName = typeof(frmUpdatePreferences).FullName;
      else if (sender == buttonPrinterPreferences) formName = typeof(frmPrinterPreferences).FullName;
      else if (sender == buttonStatistics) formName = typeof(frmStatistics).FullName;
      else if (sender == buttonKeyboardPreferences) formName = typeof(frmKeyboardPreferences).FullName;
      else if (sender == buttonHardwareButtonsPreferences) formName = typeof(frmHardwareButtonsPreferences).FullName;
      else if (sender == buttonPrevPreferences) --PreferencesPage;
      else if (sender == buttonNextPreferences) ++PreferencesPage;
      else if (sender == buttonBack) App.Instance.FormStack.Pop(1);

      if (!string.IsNullOrEmpty(formName)) {
        // Only the personal settings screen is realigned right after being pushed.
        if (typeof(frmPersonalSettings).FullName.Equals(formName))
          App.Instance.FormStack.Push(formName, true).RealignControls();
        else App.Instance.FormStack.Push(formName, true);
      }
    }

    /// <summary>
    /// Only the designer container is disposed here. The controls are released by the base form.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettingsInfo));
      buttonBack = new ImageButton();
      buttonHelp = new ImageButton();
      buttonAbout = new ImageButton();
      buttonStatistics = new ImageButton();
      buttonAudioPreferences = new ImageButton();
      separateLabel2 = new SeparateLabel();
      buttonKeyboardPreferences = new ImageButton();
      labelPreferencesPage = new SeparateLabel();
      buttonNextPreferences = new ImageButton();
      buttonNetworkPreferences = new ImageButton();
      buttonPrevPreferences = new ImageButton();
      buttonGPSPreferences = new ImageButton();
      buttonGeneralPreferences = new ImageButton();
      buttonPrinterPreferences = new ImageButton();
      buttonHardwareButtonsPreferences = new ImageButton();
      buttonUpdatePreferences = new ImageButton();
      buttonZipRegistration = new ImageButton();
      buttonBoursePreferences = new ImageButton();
      buttonPersonalInfo = new ImageButton();
      SuspendLayout();
      // 
      // buttonBack
      // 
      buttonBack.BackColor = SystemColors.ActiveCaptionText;
      buttonBack.ImageIndex = 0;
      buttonBack.Location = new Point(255, 3);
      buttonBack.Name = "buttonBack";
      buttonBack.ShowBorder = false;
      buttonBack.Size = new Size(50, 22);
      buttonBack.Standard = false;
      buttonBack.TabIndex = 17;
      buttonBack.TabStop = false;
      buttonBack.Tag = "buttonBack0";
      buttonBack.Transparent = false;
      buttonBack.TransparentImageColor = Color.Magenta;
      buttonBack.Click += new EventHandler(OnButtonClick);
      // 
      // buttonHelp
      // 
      buttonHelp.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonHelp.Location = new Point(237, 78);
      buttonHelp.Name = "buttonHelp";
      buttonHelp.Size = new Size(110, 42);
      buttonHelp.TabIndex = 7;
      buttonHelp.Tag = "buttonHelp";
      buttonHelp.TransparentImageColor = Color.Fuchsia;
      buttonHelp.Click += new EventHandler(OnButtonClick);
      // 
      // buttonAbout
      // 
      buttonAbout.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonAbout.Location = new Point(359, 126);
      buttonAbout.Name = "buttonAbout";
      buttonAbout.Size = new Size(110, 42);
      buttonAbout.TabIndex = 8;
      buttonAbout.Tag = "buttonAbout";
      buttonAbout.TransparentImageColor = Color.Fuchsia;
      buttonAbout.Click += new EventHandler(OnButtonClick);
      // 
      // buttonStatistics
      // 
      buttonStatistics.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonStatistics.Location = new Point(237, 26);
      buttonStatistics.Name = "buttonStatistics";
      buttonStatistics.Size = new Size(110, 42);
      buttonStatistics.TabIndex = 6;
      buttonStatistics.Tag = "buttonStatistics";
      buttonStatistics.TransparentImageColor = Color.Fuchsia;
      buttonStatistics.Click += new EventHandler(OnButtonClick);
      // 
      // buttonAudioPreferences
      // 
      buttonAudioPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonAudioPreferences.Location = new Point(121, 126);
      buttonAudioPreferences.Name = "buttonAudioPreferences";
      buttonAudioPreferences.Size = new Size(110, 42);
      buttonAudioPreferences.TabIndex = 5;
      buttonAudioPreferences.Tag = "buttonAudioPreferences";
      buttonAudioPreferences.TransparentImageColor = Color.Fuchsia;
      buttonAudioPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // separateLabel2
      // 
      separateLabel2.Location = new Point(5, 177);
      separateLabel2.Name = "separateLabel2";
      separateLabel2.Size = new Size(225, 10);
      separateLabel2.TabIndex = 69;
      separateLabel2.TabStop = false;
      separateLabel2.Tag = "0";
      // 
      // buttonKeyboardPreferences
      // 
      buttonKeyboardPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonKeyboardPreferences.Location = new Point(121, 78);
      buttonKeyboardPreferences.Name = "buttonKeyboardPreferences";
      buttonKeyboardPreferences.Size = new Size(110, 42);
      buttonKeyboardPreferences.TabIndex = 3;
      buttonKeyboardPreferences.Tag = "buttonKeyboardPreferences";
      buttonKeyboardPreferences.TransparentImageColor = Color.Fuchsia;
      buttonKeyboardPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // labelPreferencesPage
      // 
      labelPreferencesPage.Location = new Point(4, 8);
      labelPreferencesPage.Name = "labelPreferencesPage";
      labelPreferencesPage.Size = new Size(226, 16);
      labelPreferencesPage.TabIndex = 68;
      labelPreferencesPage.TabStop = false;
      labelPreferencesPage.Tag = "labelPreferencesPage";
      // 
      // buttonNextPreferences
      // 
      buttonNextPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonNextPreferences.Location = new Point(120, 193);
      buttonNextPreferences.Name = "buttonNextPreferences";
      buttonNextPreferences.Size = new Size(110, 35);
      buttonNextPreferences.TabIndex = 10;
      buttonNextPreferences.Tag = "buttonNextPreferences";
      buttonNextPreferences.TransparentImageColor = Color.Fuchsia;
      buttonNextPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonNetworkPreferences
      // 
      buttonNetworkPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonNetworkPreferences.Location = new Point(121, 26);
      buttonNetworkPreferences.Name = "buttonNetworkPreferences";
      buttonNetworkPreferences.Size = new Size(110, 42);
      buttonNetworkPreferences.TabIndex = 1;
      buttonNetworkPreferences.Tag = "buttonNetworkPreferences";
      buttonNetworkPreferences.TransparentImageColor = Color.Fuchsia;
      buttonNetworkPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonPrevPreferences
      // 
      buttonPrevPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonPrevPreferences.Location = new Point(4, 193);
      buttonPrevPreferences.Name = "buttonPrevPreferences";
      buttonPrevPreferences.Size = new Size(110, 35);
      buttonPrevPreferences.TabIndex = 9;
      buttonPrevPreferences.Tag = "buttonPrevPreferences";
      buttonPrevPreferences.TransparentImageColor = Color.Fuchsia;
      buttonPrevPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonGPSPreferences
      // 
      buttonGPSPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonGPSPreferences.Location = new Point(5, 78);
      buttonGPSPreferences.Name = "buttonGPSPreferences";
      buttonGPSPreferences.Size = new Size(110, 42);
      buttonGPSPreferences.TabIndex = 2;
      buttonGPSPreferences.Tag = "buttonGPSPreferences";
      buttonGPSPreferences.TransparentImageColor = Color.Fuchsia;
      buttonGPSPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonGeneralPreferences
      // 
      buttonGeneralPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonGeneralPreferences.Location = new Point(5, 26);
      buttonGeneralPreferences.Name = "buttonGeneralPreferences";
      buttonGeneralPreferences.Size = new Size(110, 42);
      buttonGeneralPreferences.TabIndex = 0;
      buttonGeneralPreferences.Tag = "buttonGeneralPreferences";
      buttonGeneralPreferences.TransparentImageColor = Color.Fuchsia;
      buttonGeneralPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonPrinterPreferences
      // 
      buttonPrinterPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonPrinterPreferences.Location = new Point(5, 126);
      buttonPrinterPreferences.Name = "buttonPrinterPreferences";
      buttonPrinterPreferences.Size = new Size(110, 42);
      buttonPrinterPreferences.TabIndex = 4;
      buttonPrinterPreferences.Tag = "buttonPrinterPreferences";
      buttonPrinterPreferences.TransparentImageColor = Color.Fuchsia;
      buttonPrinterPreferences.Visible = false;
      buttonPrinterPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonHardwareButtonsPreferences
      // 
      buttonHardwareButtonsPreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonHardwareButtonsPreferences.Location = new Point(358, 186);
      buttonHardwareButtonsPreferences.Name = "buttonHardwareButtonsPreferences";
      buttonHardwareButtonsPreferences.Size = new Size(110, 42);
      buttonHardwareButtonsPreferences.TabIndex = 70;
      buttonHardwareButtonsPreferences.Tag = "buttonHardwareButtonsPreferences";
      buttonHardwareButtonsPreferences.TransparentImageColor = Color.Fuchsia;
      buttonHardwareButtonsPreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonUpdatePreferences
      // 
      buttonUpdatePreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonUpdatePreferences.Location = new Point(359, 26);
      buttonUpdatePreferences.Name = "buttonUpdatePreferences";
      buttonUpdatePreferences.Size = new Size(110, 42);
      buttonUpdatePreferences.TabIndex = 72;
      buttonUpdatePreferences.Tag = "buttonUpdatePreferences";
      buttonUpdatePreferences.TransparentImageColor = Color.Fuchsia;
      buttonUpdatePreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonZipRegistration
      // 
      buttonZipRegistration.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonZipRegistration.Image = (Image)resources.GetObject("buttonZipRegistration.Image");
      buttonZipRegistration.Location = new Point(243, 126);
      buttonZipRegistration.Name = "buttonZipRegistration";
      buttonZipRegistration.Size = new Size(110, 42);
      buttonZipRegistration.TabIndex = 73;
      buttonZipRegistration.Tag = "buttonZipRegistration";
      buttonZipRegistration.TransparentImageColor = Color.White;
      buttonZipRegistration.Click += new EventHandler(OnButtonClick);
      // 
      // buttonBoursePreferences
      // 
      buttonBoursePreferences.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      buttonBoursePreferences.Location = new Point(226, 186);
      buttonBoursePreferences.Name = "buttonBoursePreferences";
      buttonBoursePreferences.Size = new Size(110, 42);
      buttonBoursePreferences.TabIndex = 74;
      buttonBoursePreferences.Tag = "buttonBoursePreferences";
      buttonBoursePreferences.Text = "Bourse";
      buttonBoursePreferences.TransparentImageColor = Color.Fuchsia;
      buttonBoursePreferences.Click += new EventHandler(OnButtonClick);
      // 
      // buttonPersonalInfo
      // 
      buttonPersonalInfo.Location = new Point(359, 78);
      buttonPersonalInfo.Name = "buttonPersonalInfo";
      buttonPersonalInfo.Size = new Size(110, 42);
      buttonPersonalInfo.TabIndex = 75;
      buttonPersonalInfo.Tag = "buttonPersonalInfo";
      buttonPersonalInfo.Text = "imageButton1";
      buttonPersonalInfo.TransparentImageColor = Color.Fuchsia;
      buttonPersonalInfo.Click += new EventHandler(OnButtonClick);
      // 
      // frmSettingsInfo
      // 
      AutoScaleDimensions = new SizeF(96F, 96F);
      AutoScaleMode = AutoScaleMode.Dpi;
      ClientSize = new Size(473, 236);
      ControlBox = false;
      Controls.Add(buttonPersonalInfo);
      Controls.Add(buttonBoursePreferences);
      Controls.Add(buttonZipRegistration);
      Controls.Add(buttonUpdatePreferences);
      Controls.Add(buttonHardwareButtonsPreferences);
      Controls.Add(buttonGPSPreferences);
      Controls.Add(buttonStatistics);
      Controls.Add(buttonGeneralPreferences);
      Controls.Add(buttonAbout);
      Controls.Add(buttonHelp);
      Controls.Add(buttonNetworkPreferences);
      Controls.Add(separateLabel2);
      Controls.Add(buttonKeyboardPreferences);
      Controls.Add(buttonPrevPreferences);
      Controls.Add(buttonAudioPreferences);
      Controls.Add(buttonNextPreferences);
      Controls.Add(buttonPrinterPreferences);
      Controls.Add(buttonBack);
      Controls.Add(labelPreferencesPage);
      Name = "frmSettingsInfo";
      Text = "frmSettingsInfo";
      Closed += new EventHandler(frmSettingsInfo_Closed);
      ResumeLayout(false);
    }
  }
}
