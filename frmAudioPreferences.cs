using System;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Speaker volume screen: a 0–100 slider that saves on every change and a button that plays a
	/// test sound at that level.
	/// </summary>
	public class frmAudioPreferences : MiteVo.DRABETRO.DriverClient.Controls.SettingsForm
	{
		private System.ComponentModel.IContainer components = null;
		private SyteZa.Windows.Forms.ImageButton buttonBack;
		private TrackBar trackBarVolume;
		private Label labelSoundVolumeValue;
		private SyteZa.Windows.Forms.ImageButton buttonSoundTest;
		private SyteZa.Windows.Forms.SeparateLabel labelSoundVolume;

		#region Конструктор
		public frmAudioPreferences()
		{
			InitializeComponent();

            Size = Screen.PrimaryScreen.Bounds.Size;
            buttonBack.Image = Images.ArrowBack;
            buttonBack.ImageScale = AppInstance.ScreenScale;
            // The back button is shown only when the cast WmVersion value is 1 or lower.
            buttonBack.Visible = ((int) AppInstance.WmVersion) <= 1;
			Strings.Translate(this, "AppName");
		}
		#endregion
	
		#region Переопределенные методы
        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
            trackBarVolume.BackColor = App.Instance.ColorTheme.GetControlColor("FormBackColor");

        }
        #endregion
		
		#region Реализация интерфейса IEventSet
		public override void RealignControls()
		{
			if (Visible)
			{
				int borderWidth = App.Instance.BorderWidth;
				int statusBarHeight = App.Instance.StatusBarHeight;
				int borderOffset = App.Instance.BorderOffset;

				// Portrait stacks label, slider with percent on its right, and test button.
				// Landscape uses only the left half: x is half the width minus two offsets, e.g.
				// 320 wide with offset 4 gives x = 152.
				if (Height > Width)
				{
					this.labelSoundVolume.Bounds = new System.Drawing.Rectangle(borderOffset, borderOffset, this.Width - borderOffset - borderOffset, this.labelSoundVolume.Height);
					trackBarVolume.Bounds = new System.Drawing.Rectangle(borderOffset, labelSoundVolume.Bottom + borderOffset, Width - 3 * borderOffset - labelSoundVolumeValue.Width, trackBarVolume.Height);
					labelSoundVolumeValue.Location = new System.Drawing.Point(trackBarVolume.Right + borderOffset, trackBarVolume.Top + 4);
					buttonSoundTest.Location = new System.Drawing.Point(this.Width - borderOffset - buttonSoundTest.Width, trackBarVolume.Bottom + 2 * borderOffset);
				}
				else
				{
					int x = Width / 2 - borderOffset - borderOffset;	
					labelSoundVolume.Bounds = new System.Drawing.Rectangle(borderOffset, borderOffset, x, labelSoundVolume.Height);

					labelSoundVolumeValue.Location = new System.Drawing.Point(borderOffset + x - labelSoundVolumeValue.Width, labelSoundVolume.Bottom + borderOffset);
					trackBarVolume.Bounds = new System.Drawing.Rectangle(borderOffset, labelSoundVolumeValue.Bottom + borderOffset, x, trackBarVolume.Height);
					buttonSoundTest.Location = new System.Drawing.Point(borderOffset + x - buttonSoundTest.Width, trackBarVolume.Bottom + 2 * borderOffset);
				}			

				// кнопка назад
				buttonBack.Bounds = new System.Drawing.Rectangle(4, this.Height - statusBarHeight + borderWidth, buttonBack.Width, statusBarHeight - borderWidth);
			}
		}

        public override void UpdateData()
		{
			// The track bar rejects values outside 0–100, so a stored volume out of that range
			// throws here.
			this.trackBarVolume.Value = App.Instance.Settings.GetInt("SpeakersVolume");
		}
		#endregion

		#region Действия
		private void buttonBack_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Fires on every step while dragging, so the setting is written once per step.
		/// </summary>
		private void trackBarVolume_ValueChanged(object sender, EventArgs e)
		{
			this.labelSoundVolumeValue.Text = this.trackBarVolume.Value + "%";

			// сохранение громкости
            var settings = App.Instance.Settings;
            settings.SetValue("SpeakersVolume", this.trackBarVolume.Value);
            // Microphone volume is always written as 50, whatever the slider says.
            settings.SetValue("MicrophoneVolume", 50);
		}

		private void buttonSoundTest_Click(object sender, EventArgs e)
		{
            var path=App.Instance.DataPath + @"\Media\MessageIn.wav";
			// Maps the 0–100 percent onto 0–65535, e.g. 50% gives 50 * 65535 / 100 = 32767. The
			// product stays within int range because the slider tops out at 100.
			App.Instance.PlaySoundFile(path, this.trackBarVolume.Value * 65535 / 100);
		}
		#endregion	

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
			this.trackBarVolume = new TrackBar();
			this.labelSoundVolumeValue = new Label();
			this.buttonSoundTest = new SyteZa.Windows.Forms.ImageButton();
			this.labelSoundVolume = new SyteZa.Windows.Forms.SeparateLabel();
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
			this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
			// 
			// trackBarVolume
			// 
			this.trackBarVolume.Location = new System.Drawing.Point(16, 26);
			this.trackBarVolume.Maximum = 100;
			this.trackBarVolume.Name = "trackBarVolume";
			this.trackBarVolume.Size = new System.Drawing.Size(169, 24);
			this.trackBarVolume.TabIndex = 0;
			this.trackBarVolume.TickFrequency = 10;
			this.trackBarVolume.ValueChanged += new EventHandler(this.trackBarVolume_ValueChanged);
			// 
			// labelSoundVolumeValue
			// 
			this.labelSoundVolumeValue.Location = new System.Drawing.Point(191, 30);
			this.labelSoundVolumeValue.Name = "labelSoundVolumeValue";
			this.labelSoundVolumeValue.Size = new System.Drawing.Size(37, 16);
			this.labelSoundVolumeValue.Text = "100%";
			// 
			// buttonSoundTest
			// 
			this.buttonSoundTest.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.buttonSoundTest.ImageIndex = 0;
			this.buttonSoundTest.Location = new System.Drawing.Point(149, 72);
			this.buttonSoundTest.Name = "buttonSoundTest";
			this.buttonSoundTest.ShowBorder = true;
			this.buttonSoundTest.Size = new System.Drawing.Size(70, 25);
			this.buttonSoundTest.Standard = true;
			this.buttonSoundTest.TabIndex = 1;
			this.buttonSoundTest.Tag = "buttonSoundTest";
			this.buttonSoundTest.Text = "Тест";
			this.buttonSoundTest.Transparent = false;
			this.buttonSoundTest.TransparentImageColor = System.Drawing.Color.Magenta;
			this.buttonSoundTest.Click += new EventHandler(this.buttonSoundTest_Click);
			// 
			// labelSoundVolume
			// 
			this.labelSoundVolume.Location = new System.Drawing.Point(7, 3);
			this.labelSoundVolume.Name = "labelSoundVolume";
			this.labelSoundVolume.Size = new System.Drawing.Size(230, 17);
			this.labelSoundVolume.TabIndex = 24;
			this.labelSoundVolume.TabStop = false;
			this.labelSoundVolume.Tag = "labelSoundVolume";
			// 
			// frmAudioPreferences
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.labelSoundVolume);
			this.Controls.Add(this.buttonSoundTest);
			this.Controls.Add(this.labelSoundVolumeValue);
			this.Controls.Add(this.trackBarVolume);
			this.Controls.Add(this.buttonBack);
			this.Name = "frmAudioPreferences";
			this.Text = "frmAudioSettings";
			this.ResumeLayout(false);
		}
	}
}
