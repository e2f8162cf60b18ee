using System;
using System.Drawing;
using System.Windows.Forms;
using SyteZa;
using SyteZa.Configuration;
using SyteZa.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	public class frmGeneralPreferences : MiteVo.DRABETRO.DriverClient.Controls.SettingsForm
	{
		private SyteZa.Windows.Forms.ImageButton buttonBack;
		private System.Windows.Forms.CheckBox chkWriteToCalendar;
		private System.Windows.Forms.Label labelWriteToCalendar;
		private System.Windows.Forms.CheckBox chkSaveCorrespondence;
		private System.Windows.Forms.Label labelSaveCorrespondence;
		private System.Windows.Forms.CheckBox chkActionConfirmation;
		private System.Windows.Forms.Label labelActionConfirmation;
		private System.Windows.Forms.CheckBox chkShowNotifications;
		private System.Windows.Forms.Label labelPlaySounds;
		private System.Windows.Forms.CheckBox chkPlaySounds;
		private System.Windows.Forms.ComboBox cmbDataBases;
		private System.Windows.Forms.Label labelDatabase;
		private System.Windows.Forms.Label labelSynchTime;
		private System.Windows.Forms.Label labelShowNotifications;
		private System.Windows.Forms.Label labelTheme;
		private System.Windows.Forms.ComboBox cmbColorThemes;
		private System.Windows.Forms.Label labelUILanguage;
		private System.Windows.Forms.ComboBox cmbUILanguage;
		private System.Windows.Forms.CheckBox chkSynchTime;
		private System.Windows.Forms.CheckBox chkBacklightOn;
		private System.Windows.Forms.Label labelBacklightOn;
		private System.Windows.Forms.CheckBox chkFullScreenMode;
		private System.Windows.Forms.Label labelFullScreenMode;
		private System.Windows.Forms.Label lblFontSize;
		private System.Windows.Forms.ComboBox cmbFontSize;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmGeneralPreferences()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this.Size = Screen.PrimaryScreen.Bounds.Size;
			buttonBack.Image = Images.ArrowBack;
			buttonBack.ImageScale = AppInstance.ScreenScale;
			// The back button is only shown when WmVersion casts to 1 or less.
			buttonBack.Visible = ((int)AppInstance.WmVersion <= 1);
			
			// Subscribes to the application-wide language event; the shown Dispose does not
			// unsubscribe.
			App.Instance.OnLanguageChanged += new Action(LanguageChanged);

			Strings.Translate(this, "AppName");

			// Theme names are added in ThemeManager order; UpdateData then selects by name via
			// Text, so names must be unique to select the right entry.
			cmbColorThemes.Items.Clear();
			for (int i = 0; i < App.Instance.ThemeManager.Count; i++)
				cmbColorThemes.Items.Add(App.Instance.ThemeManager[i].Name);

			// Calendar writing is offered only on non-CE systems with OS major version 5 or
			// higher; the checkbox follows the label's state.
			labelWriteToCalendar.Enabled = !AppInstance.IsWinCe && (Environment.OSVersion.Version.Major >= 5);
			chkWriteToCalendar.Enabled = labelWriteToCalendar.Enabled;
		}

		public override void OnColorThemeChanged(System.Object sender)
		{
			buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
		}

		public override void RealignControls()
		{
			int border = App.Instance.BorderWidth;
			int statusBarHeight = App.Instance.StatusBarHeight;
			int borderOffset = App.Instance.BorderOffset;
			float scale = AppInstance.ScreenScale;
			// Combos are raised by topPos so their taller text box lines up with the label beside
			// them; for example scale 2 gives 6 pixels.
			int topPos = (int)(3 * scale);

			int controlWidth;
			int rightPos;
			int leftWidth;
			int height;

			// Portrait puts each label at the left and its control at the right edge; landscape
			// puts the combos in a left column and the checkbox rows to their right.
			if (base.Height > base.Width) // Portrait
			{
				controlWidth = chkSynchTime.Width;
				rightPos = base.Width - borderOffset - controlWidth;
				// Label width leaves room for the checkbox plus four borders; for example width
				// 240, border 10 and checkbox 19 give 181.
				leftWidth = base.Width - 4 * borderOffset - controlWidth;
				height = labelSynchTime.Height;

				labelUILanguage.Bounds = new Rectangle(borderOffset, borderOffset, labelUILanguage.Width, labelUILanguage.Height);
				cmbUILanguage.Bounds = new Rectangle(base.Width - borderOffset - cmbUILanguage.Width, borderOffset - topPos,
					cmbUILanguage.Width, cmbUILanguage.Height);

				labelTheme.Bounds = new Rectangle(borderOffset, labelUILanguage.Bottom + borderOffset, labelTheme.Width, height);
				cmbColorThemes.Bounds = new Rectangle(base.Width - borderOffset - cmbColorThemes.Width,
						labelUILanguage.Bottom + borderOffset - topPos, this.cmbColorThemes.Width, this.cmbColorThemes.Height);
				
				labelDatabase.Bounds = new Rectangle(borderOffset, labelTheme.Bottom + borderOffset,
					labelDatabase.Width, labelDatabase.Height);
				cmbDataBases.Bounds = new Rectangle(base.Width - borderOffset - cmbDataBases.Width,
						labelTheme.Bottom + borderOffset - topPos, this.cmbDataBases.Width, this.cmbDataBases.Height);

				// The font-size row takes the same position and size as the database row, which
				// UpdateData always hides, so the two share one slot.
				lblFontSize.Bounds = new Rectangle(borderOffset, labelTheme.Bottom + borderOffset,
					labelDatabase.Width, labelDatabase.Height);
				cmbFontSize.Bounds = new Rectangle(base.Width - borderOffset - cmbDataBases.Width,
						labelTheme.Bottom + borderOffset - topPos, this.cmbDataBases.Width, this.cmbDataBases.Height);

				// The checkbox rows start below cmbDataBases even though it is hidden, leaving
				// room for the font-size row in the same slot.
				labelSynchTime.Bounds = new Rectangle(borderOffset, cmbDataBases.Bottom + borderOffset, leftWidth, height);
				chkSynchTime.Bounds = new Rectangle(rightPos, labelSynchTime.Top, controlWidth, height);

				labelPlaySounds.Bounds = new Rectangle(borderOffset, labelSynchTime.Bottom + borderOffset, leftWidth, height);
				chkPlaySounds.Bounds = new Rectangle(rightPos, this.labelPlaySounds.Top, controlWidth, height);

				labelShowNotifications.Bounds = new Rectangle(borderOffset, labelPlaySounds.Bottom + borderOffset, leftWidth, height);
				chkShowNotifications.Bounds = new Rectangle(rightPos, this.labelShowNotifications.Top, controlWidth, height);

				labelActionConfirmation.Bounds = new Rectangle(borderOffset, labelShowNotifications.Bottom + borderOffset,
					leftWidth, height);
				chkActionConfirmation.Bounds = new Rectangle(rightPos, labelActionConfirmation.Top,
					controlWidth, height);

				labelSaveCorrespondence.Bounds = new Rectangle(borderOffset, labelActionConfirmation.Bottom + borderOffset,
					leftWidth, height);
				chkSaveCorrespondence.Bounds = new Rectangle(rightPos, labelSaveCorrespondence.Top,
					controlWidth, height);

				labelBacklightOn.Bounds = new Rectangle(borderOffset, labelSaveCorrespondence.Bottom + borderOffset,
					leftWidth, height);
				chkBacklightOn.Bounds = new Rectangle(rightPos, labelBacklightOn.Top,
					controlWidth, height);

				labelFullScreenMode.Bounds = new Rectangle(borderOffset, labelBacklightOn.Bottom + borderOffset,
					leftWidth, height);
				chkFullScreenMode.Bounds = new Rectangle(rightPos, labelFullScreenMode.Top,
					controlWidth, height);

				labelWriteToCalendar.Bounds = new Rectangle(borderOffset, labelFullScreenMode.Bottom + borderOffset,
					leftWidth, height);
				chkWriteToCalendar.Bounds = new Rectangle(rightPos, labelWriteToCalendar.Top,
					controlWidth, height);
			}
			else // Landscape
			{
				height = labelUILanguage.Height;
				labelUILanguage.Location = new Point(borderOffset, borderOffset);
				cmbUILanguage.Location = new Point(borderOffset, labelUILanguage.Bottom);

				labelTheme.Location = new Point(borderOffset, cmbUILanguage.Bottom);
				cmbColorThemes.Location = new Point(borderOffset, labelTheme.Bottom);
				labelDatabase.Location = new Point(borderOffset, this.cmbColorThemes.Bottom);
				cmbDataBases.Location = new Point(borderOffset, labelDatabase.Bottom);
                lblFontSize.Location = new Point(borderOffset, this.cmbColorThemes.Bottom);
                cmbFontSize.Location = new Point(borderOffset, labelDatabase.Bottom);

				controlWidth = chkSynchTime.Width;
				// Label width is what remains after the combo column, the checkbox and six
				// borders; leftPos leaves four borders of gap after the combo.
				leftWidth = base.Width - 6*borderOffset - cmbUILanguage.Width - controlWidth;
				int leftPos = cmbUILanguage.Right + 4*borderOffset;

				rightPos = base.Width - borderOffset - controlWidth;
				labelSynchTime.Bounds = new Rectangle(leftPos, borderOffset, leftWidth, height);
				chkSynchTime.Bounds = new Rectangle(rightPos, labelSynchTime.Top, controlWidth, height);

				labelPlaySounds.Bounds = new Rectangle(leftPos, labelSynchTime.Bottom + borderOffset, leftWidth, height);
				chkPlaySounds.Bounds = new Rectangle(rightPos, this.labelPlaySounds.Top, controlWidth, height);

				labelShowNotifications.Bounds = new Rectangle(leftPos, labelPlaySounds.Bottom + borderOffset, leftWidth, height);
				chkShowNotifications.Bounds = new Rectangle(rightPos, this.labelShowNotifications.Top, controlWidth, height);

				labelActionConfirmation.Bounds = new Rectangle(leftPos, labelShowNotifications.Bottom + borderOffset,
					leftWidth, height);
				chkActionConfirmation.Bounds = new Rectangle(rightPos, labelActionConfirmation.Top,
					controlWidth, height);

				labelSaveCorrespondence.Bounds = new Rectangle(leftPos, labelActionConfirmation.Bottom + borderOffset,
					leftWidth, height);
				chkSaveCorrespondence.Bounds = new Rectangle(rightPos, labelSaveCorrespondence.Top,
					controlWidth, height);

				labelBacklightOn.Bounds = new Rectangle(leftPos, labelSaveCorrespondence.Bottom + borderOffset,
					leftWidth, height);
				chkBacklightOn.Bounds = new Rectangle(rightPos, labelBacklightOn.Top,
					controlWidth, height);

				labelFullScreenMode.Bounds = new Rectangle(leftPos, labelBacklightOn.Bottom + borderOffset,
					leftWidth, height);
				chkFullScreenMode.Bounds = new Rectangle(rightPos, labelFullScreenMode.Top,
					controlWidth, height);

				labelWriteToCalendar.Bounds = new Rectangle(leftPos, labelFullScreenMode.Bottom + borderOffset,
					leftWidth, height);
				chkWriteToCalendar.Bounds = new Rectangle(rightPos, labelWriteToCalendar.Top,
					controlWidth, height);
			}

			// The back button sits in the status bar strip at the bottom, inset by the border
			// width from its top.
			buttonBack.Bounds = new Rectangle(4, base.Height - statusBarHeight + border, buttonBack.Width, statusBarHeight - border);
		}

		public override void UpdateData()
		{
			// Refreshes localized item texts and selection before the saved values are loaded into
			// the controls.
			LanguageChanged();

			SettingsManager settings = App.Instance.Settings;
			cmbColorThemes.Text = App.Instance.ThemeManager.CurrentThemeName;
			chkSynchTime.Checked = settings.GetBool("GPSSynchTime");
			chkPlaySounds.Checked = settings.GetBool("PlaySounds");
			chkShowNotifications.Checked = settings.GetBool("ShowNotifications");
			chkActionConfirmation.Checked = settings.GetBool("ActionConfirmation");
			chkSaveCorrespondence.Checked = settings.GetBool("SaveCorrespondence");
			chkBacklightOn.Checked = settings.GetBool("BackLightOn");
			chkFullScreenMode.Checked = settings.GetBool("FullScreenMode");
			chkWriteToCalendar.Checked = settings.GetBool("WriteToCalendar");
			// The database chooser is hidden every time data is loaded; its row is reused for the
			// font-size combo.
			cmbDataBases.Visible = false;
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void LanguageChanged()
		{
			// The handler is detached while the language items are rewritten and reselected, so
			// setting SelectedIndex here does not re-enter comboBoxLanguage_SelectedIndexChanged
			// and set App.Instance.Language again.
			cmbUILanguage.SelectedIndexChanged -= new EventHandler(comboBoxLanguage_SelectedIndexChanged);
			cmbUILanguage.Items[0] = Strings.StrLangEn;
			cmbUILanguage.Items[1] = Strings.StrLangDe;
			cmbUILanguage.Items[2] = Strings.StrLangRu;
			// Any language code other than "en", "de" or "ru" shows as the first entry, English;
			// the combo always holds exactly three items in this fixed order.
			switch (App.Instance.Language) {
				case "en": cmbUILanguage.SelectedIndex = 0; break;
				case "de": cmbUILanguage.SelectedIndex = 1; break;
				case "ru": cmbUILanguage.SelectedIndex = 2; break;
				default: cmbUILanguage.SelectedIndex = 0; break;
			}

			cmbUILanguage.SelectedIndexChanged += new EventHandler(comboBoxLanguage_SelectedIndexChanged);

			// The font-size items are only added in the Load handler, so before Load the list is
			// empty and this block is skipped; afterwards the three entries are relabelled in
			// place.
			if(cmbFontSize.Items.Count > 0) {
				cmbFontSize.Items[0] = Strings.StrFontSizeLarge;
				cmbFontSize.Items[1] = Strings.StrFontSizeMedium;
				cmbFontSize.Items[2] = Strings.StrFontSizeSmall;
				// The selected index is the FontSize value parsed case-insensitively from the
				// stored name, so the enum must list its members as Large, Medium, Small with
				// values 0, 1, 2 to match the item order. Enum.Parse throws if the stored string
				// is not a member name.
				cmbFontSize.SelectedIndex = (int)Enum.Parse(typeof(FontSize), App.Instance.Settings.GetString("MessageFontSize"), true);
			}
		}

		private void SettingsChanged(object sender, EventArgs e)
		{
			// Assigning Checked or SelectedIndex in UpdateData and LanguageChanged raises these
			// events; skipping them while the form is hidden keeps those programmatic loads from
			// being written back as user changes.
			if (!Visible) return;

			SettingsManager settings = App.Instance.Settings;
			// cmbDataBases is wired to this handler but has no branch, so its selection changes
			// are ignored.
			if (sender == chkSynchTime) settings.SetValue("GPSSynchTime", chkSynchTime.Checked);
			else if (sender == chkPlaySounds) settings.SetValue("PlaySounds", chkPlaySounds.Checked);
			else if (sender == chkShowNotifications) settings.SetValue("ShowNotifications", chkShowNotifications.Checked);
			else if (sender == chkActionConfirmation) settings.SetValue("ActionConfirmation", chkActionConfirmation.Checked);
			else if (sender == chkSaveCorrespondence) settings.SetValue("SaveCorrespondence", chkSaveCorrespondence.Checked);
			else if (sender == chkBacklightOn) settings.SetValue("BackLightOn", chkBacklightOn.Checked);
			else if (sender == chkFullScreenMode) settings.SetValue("FullScreenMode", chkFullScreenMode.Checked);
			else if (sender == chkWriteToCalendar) settings.SetValue("WriteToCalendar", chkWriteToCalendar.Checked);
			else if (sender == cmbFontSize) App.Instance.MessageFontSize = (FontSize)cmbFontSize.SelectedIndex;
			else if (sender == cmbColorThemes) settings.SetValue("ColorTheme", cmbColorThemes.Text);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.chkWriteToCalendar = new System.Windows.Forms.CheckBox();
            this.labelWriteToCalendar = new System.Windows.Forms.Label();
            this.chkSaveCorrespondence = new System.Windows.Forms.CheckBox();
            this.labelSaveCorrespondence = new System.Windows.Forms.Label();
            this.chkActionConfirmation = new System.Windows.Forms.CheckBox();
            this.labelActionConfirmation = new System.Windows.Forms.Label();
            this.chkShowNotifications = new System.Windows.Forms.CheckBox();
            this.labelPlaySounds = new System.Windows.Forms.Label();
            this.chkPlaySounds = new System.Windows.Forms.CheckBox();
            this.cmbDataBases = new System.Windows.Forms.ComboBox();
            this.labelDatabase = new System.Windows.Forms.Label();
            this.labelSynchTime = new System.Windows.Forms.Label();
            this.labelShowNotifications = new System.Windows.Forms.Label();
            this.labelTheme = new System.Windows.Forms.Label();
            this.cmbColorThemes = new System.Windows.Forms.ComboBox();
            this.labelUILanguage = new System.Windows.Forms.Label();
            this.cmbUILanguage = new System.Windows.Forms.ComboBox();
            this.chkSynchTime = new System.Windows.Forms.CheckBox();
            this.chkBacklightOn = new System.Windows.Forms.CheckBox();
            this.labelBacklightOn = new System.Windows.Forms.Label();
            this.chkFullScreenMode = new System.Windows.Forms.CheckBox();
            this.labelFullScreenMode = new System.Windows.Forms.Label();
            this.lblFontSize = new System.Windows.Forms.Label();
            this.cmbFontSize = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            this.buttonBack.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.buttonBack.ImageIndex = 0;
            this.buttonBack.Location = new System.Drawing.Point(7, 269);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.ShowBorder = false;
            this.buttonBack.Size = new System.Drawing.Size(50, 22);
            this.buttonBack.Standard = false;
            this.buttonBack.TabIndex = 18;
            this.buttonBack.TabStop = false;
            this.buttonBack.Transparent = false;
            this.buttonBack.TransparentImageColor = System.Drawing.Color.Magenta;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // chkWriteToCalendar
            // 
            this.chkWriteToCalendar.Location = new System.Drawing.Point(213, 196);
            this.chkWriteToCalendar.Name = "chkWriteToCalendar";
            this.chkWriteToCalendar.Size = new System.Drawing.Size(19, 16);
            this.chkWriteToCalendar.TabIndex = 10;
            this.chkWriteToCalendar.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelWriteToCalendar
            // 
            this.labelWriteToCalendar.Location = new System.Drawing.Point(12, 198);
            this.labelWriteToCalendar.Name = "labelWriteToCalendar";
            this.labelWriteToCalendar.Size = new System.Drawing.Size(180, 16);
            this.labelWriteToCalendar.Tag = "labelWriteToCalendar";
            this.labelWriteToCalendar.Text = "Сохранять в календарь";
            // 
            // chkSaveCorrespondence
            // 
            this.chkSaveCorrespondence.Location = new System.Drawing.Point(213, 142);
            this.chkSaveCorrespondence.Name = "chkSaveCorrespondence";
            this.chkSaveCorrespondence.Size = new System.Drawing.Size(19, 16);
            this.chkSaveCorrespondence.TabIndex = 7;
            this.chkSaveCorrespondence.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelSaveCorrespondence
            // 
            this.labelSaveCorrespondence.Location = new System.Drawing.Point(12, 144);
            this.labelSaveCorrespondence.Name = "labelSaveCorrespondence";
            this.labelSaveCorrespondence.Size = new System.Drawing.Size(180, 16);
            this.labelSaveCorrespondence.Tag = "labelSaveCorrespondence";
            this.labelSaveCorrespondence.Text = "Сохранять переписку";
            // 
            // chkActionConfirmation
            // 
            this.chkActionConfirmation.Location = new System.Drawing.Point(213, 122);
            this.chkActionConfirmation.Name = "chkActionConfirmation";
            this.chkActionConfirmation.Size = new System.Drawing.Size(19, 16);
            this.chkActionConfirmation.TabIndex = 6;
          this.chkActionConfirmation.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelActionConfirmation
          // 
          this.labelActionConfirmation.Location = new System.Drawing.Point(12, 124);
          this.labelActionConfirmation.Name = "labelActionConfirmation";
          this.labelActionConfirmation.Size = new System.Drawing.Size(180, 16);
          this.labelActionConfirmation.Tag = "labelActionConfirmation";
          this.labelActionConfirmation.Text = "Подтверждение на действие";
          // 
          // chkShowNotifications
          // 
          this.chkShowNotifications.Location = new System.Drawing.Point(213, 102);
          this.chkShowNotifications.Name = "chkShowNotifications";
          this.chkShowNotifications.Size = new System.Drawing.Size(19, 16);
          this.chkShowNotifications.TabIndex = 5;
          this.chkShowNotifications.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelPlaySounds
          // 
          this.labelPlaySounds.Location = new System.Drawing.Point(12, 85);
          this.labelPlaySounds.Name = "labelPlaySounds";
          this.labelPlaySounds.Size = new System.Drawing.Size(129, 16);
          this.labelPlaySounds.Tag = "labelPlaySounds";
          this.labelPlaySounds.Text = "Проигрывать звуки";
          // 
          // chkPlaySounds
          // 
          this.chkPlaySounds.Location = new System.Drawing.Point(213, 83);
          this.chkPlaySounds.Name = "chkPlaySounds";
          this.chkPlaySounds.Size = new System.Drawing.Size(19, 16);
          this.chkPlaySounds.TabIndex = 4;
          this.chkPlaySounds.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // cmbDataBases
          // 
          this.cmbDataBases.Location = new System.Drawing.Point(125, 232);
          this.cmbDataBases.Name = "cmbDataBases";
          this.cmbDataBases.Size = new System.Drawing.Size(107, 22);
          this.cmbDataBases.TabIndex = 2;
          this.cmbDataBases.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelDatabase
          // 
          this.labelDatabase.Location = new System.Drawing.Point(12, 235);
          this.labelDatabase.Name = "labelDatabase";
          this.labelDatabase.Size = new System.Drawing.Size(100, 16);
          this.labelDatabase.Tag = "labelDatabase";
          this.labelDatabase.Text = "Выбор карты:";
          // 
          // labelSynchTime
          // 
          this.labelSynchTime.Location = new System.Drawing.Point(12, 67);
          this.labelSynchTime.Name = "labelSynchTime";
          this.labelSynchTime.Size = new System.Drawing.Size(197, 16);
          this.labelSynchTime.Tag = "labelSynchTime";
          this.labelSynchTime.Text = "Синхронизировать время по GPS";
          // 
          // labelShowNotifications
          // 
          this.labelShowNotifications.Location = new System.Drawing.Point(12, 104);
          this.labelShowNotifications.Name = "labelShowNotifications";
          this.labelShowNotifications.Size = new System.Drawing.Size(191, 16);
          this.labelShowNotifications.Tag = "labelShowNotifications";
          this.labelShowNotifications.Text = "Уведомления о потери связи";
          // 
          // labelTheme
          // 
          this.labelTheme.Location = new System.Drawing.Point(12, 40);
          this.labelTheme.Name = "labelTheme";
          this.labelTheme.Size = new System.Drawing.Size(67, 16);
          this.labelTheme.Tag = "labelTheme";
          this.labelTheme.Text = "Тема:";
          // 
          // cmbColorThemes
          // 
          this.cmbColorThemes.DisplayMember = "0";
          this.cmbColorThemes.Location = new System.Drawing.Point(125, 34);
          this.cmbColorThemes.Name = "cmbColorThemes";
          this.cmbColorThemes.Size = new System.Drawing.Size(107, 22);
          this.cmbColorThemes.TabIndex = 1;
          this.cmbColorThemes.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelUILanguage
          // 
          this.labelUILanguage.Location = new System.Drawing.Point(12, 15);
          this.labelUILanguage.Name = "labelUILanguage";
          this.labelUILanguage.Size = new System.Drawing.Size(112, 16);
          this.labelUILanguage.Tag = "labelUILanguage";
          this.labelUILanguage.Text = "Язык интерфейса:";
          // 
          // cmbUILanguage
          // 
          this.cmbUILanguage.Items.Add("Английский");
          this.cmbUILanguage.Items.Add("Немецкий");
          this.cmbUILanguage.Items.Add("Русский");
          this.cmbUILanguage.Location = new System.Drawing.Point(125, 9);
          this.cmbUILanguage.Name = "cmbUILanguage";
          this.cmbUILanguage.Size = new System.Drawing.Size(107, 22);
          this.cmbUILanguage.TabIndex = 0;
          this.cmbUILanguage.SelectedIndexChanged += new System.EventHandler(this.comboBoxLanguage_SelectedIndexChanged);
          // 
          // chkSynchTime
          // 
          chkSynchTime.Location = new System.Drawing.Point(213, 64);
          this.chkSynchTime.Name = "chkSynchTime";
          this.chkSynchTime.Size = new System.Drawing.Size(19, 16);
          this.chkSynchTime.TabIndex = 3;
          this.chkSynchTime.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // chkBacklightOn
          // 
          this.chkBacklightOn.Location = new System.Drawing.Point(213, 160);
          this.chkBacklightOn.Name = "chkBacklightOn";
          this.chkBacklightOn.Size = new System.Drawing.Size(19, 16);
          this.chkBacklightOn.TabIndex = 8;
          this.chkBacklightOn.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelBacklightOn
          // 
          this.labelBacklightOn.Location = new System.Drawing.Point(12, 162);
          this.labelBacklightOn.Name = "labelBacklightOn";
          this.labelBacklightOn.Size = new System.Drawing.Size(180, 16);
          this.labelBacklightOn.Tag = "labelBacklightOn";
          this.labelBacklightOn.Text = "Автовыключение подсветки";
          // 
          // chkFullScreenMode
          // 
          this.chkFullScreenMode.Location = new System.Drawing.Point(213, 178);
          this.chkFullScreenMode.Name = "chkFullScreenMode";
          this.chkFullScreenMode.Size = new System.Drawing.Size(19, 16);
          this.chkFullScreenMode.TabIndex = 9;
          this.chkFullScreenMode.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // labelFullScreenMode
          // 
          this.labelFullScreenMode.Location = new System.Drawing.Point(12, 180);
          this.labelFullScreenMode.Name = "labelFullScreenMode";
          this.labelFullScreenMode.Size = new System.Drawing.Size(180, 16);
          this.labelFullScreenMode.Tag = "labelFullScreenMode";
          this.labelFullScreenMode.Text = "Полноэкранный режим";
          // 
          // lblFontSize
          // 
          this.lblFontSize.Location = new System.Drawing.Point(12, 213);
          this.lblFontSize.Name = "lblFontSize";
          this.lblFontSize.Size = new System.Drawing.Size(112, 16);
          this.lblFontSize.Tag = "lblFontSize";
          this.lblFontSize.Text = "Размер текста сообщений";
          // 
          // cmbFontSize
          // 
          this.cmbFontSize.Location = new System.Drawing.Point(125, 213);
          this.cmbFontSize.Name = "cmbFontSize";
          this.cmbFontSize.Size = new System.Drawing.Size(107, 22);
          this.cmbFontSize.TabIndex = 22;
          this.cmbFontSize.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
          // 
          // frmGeneralPreferences
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
          this.ClientSize = new System.Drawing.Size(240, 294);
          this.ControlBox = false;
          this.Controls.Add(this.cmbFontSize);
          this.Controls.Add(this.lblFontSize);
          this.Controls.Add(this.chkFullScreenMode);
          this.Controls.Add(this.labelFullScreenMode);
          this.Controls.Add(this.chkBacklightOn);
          this.Controls.Add(this.labelBacklightOn);
          this.Controls.Add(this.chkWriteToCalendar);
          this.Controls.Add(this.labelWriteToCalendar);
          this.Controls.Add(this.chkSaveCorrespondence);
          this.Controls.Add(this.labelSaveCorrespondence);
          this.Controls.Add(this.chkActionConfirmation);
          this.Controls.Add(this.labelActionConfirmation);
          this.Controls.Add(this.chkShowNotifications);
          this.Controls.Add(this.labelPlaySounds);
          this.Controls.Add(this.chkPlaySounds);
          this.Controls.Add(this.cmbDataBases);
          this.Controls.Add(this.labelDatabase);
          this.Controls.Add(this.labelSynchTime);
          this.Controls.Add(this.labelShowNotifications);
          this.Controls.Add(this.labelTheme);
          this.Controls.Add(this.cmbColorThemes);
          this.Controls.Add(this.labelUILanguage);
          this.Controls.Add(this.cmbUILanguage);
          this.Controls.Add(this.chkSynchTime);
          this.Controls.Add(this.buttonBack);
          this.Name = "frmGeneralPreferences";
          this.Text = "frmGeneralPreferences";
          this.Load += new System.EventHandler(this.frmGeneralPreferences_Load);
          this.ResumeLayout(false);

		}
		#endregion

		private void frmGeneralPreferences_Load(object sender, EventArgs e)
		{
     cmbFontSize.Items.Add(Strings.StrFontSizeLarge);
     cmbFontSize.Items.Add(Strings.StrFontSizeMedium);
     cmbFontSize.Items.Add(Strings.StrFontSizeSmall);
     // Runs after the constructor, so LanguageChanged calls made before Load find an empty font
     // list and leave it alone.
     cmbFontSize.SelectedIndex = (int)Enum.Parse(typeof(FontSize), App.Instance.Settings.GetString("MessageFontSize"), true);

		}

		private void comboBoxLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Repaints before the wait cursor appears, because changing the language can take a
			// while and the closed dropdown should not stay drawn meanwhile.
			Refresh();
			Cursor.Current = Cursors.WaitCursor;
			// Index to code mapping must match the code to index mapping in LanguageChanged; an
			// unexpected index falls back to "en".
			switch (cmbUILanguage.SelectedIndex) {
				case 0: App.Instance.Language = "en"; break;
				case 1: App.Instance.Language = "de"; break;
				case 2: App.Instance.Language = "ru"; break;
				default: App.Instance.Language = "en"; break;
			}
			// Relabels the combos in the new language; it detaches this handler first, so the
			// reselection does not loop back here.
			LanguageChanged();
			Cursor.Current = Cursors.Default;
		}
	}
}
