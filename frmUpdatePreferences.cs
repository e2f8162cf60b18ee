/*
 * Shows the update settings screen: the stored current version, the known update version, two
 * boolean settings and buttons to check for or start an update. The constructor subscribes to
 * App.ApplicationUpdateReceived and Dispose removes that subscription. UpdateData fills the
 * controls from settings and App state. The check button asks App to check for an update, and the
 * answer comes back through OnApplicationUpdateReceived, which sets the version text and enables
 * downloading. The download button closes the form and then starts the update. RealignControls
 * lays the controls out from the form's current Width and Height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmUpdatePreferences : SettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The unsubscribe runs only on an explicit dispose. Without it, App's event would keep a
        /// reference to this form and keep calling its handler after the form is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) App.Instance.ApplicationUpdateReceived -= OnApplicationUpdateReceived;
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// RealignControls later replaces the bounds of every control here except buttonBack.
        /// UpdateData replaces the placeholder version texts. Both check boxes raise
        /// SettingsChanged on CheckStateChanged, so setting Checked from code also writes that
        /// value back to settings.
        /// </summary>
        private void InitializeComponent()
        {

            this.labelUpdateInfo = new System.Windows.Forms.Label();
            this.labelUpdateWarning = new System.Windows.Forms.Label();
            this.labelUpdateInfoValue = new System.Windows.Forms.Label();
            this.buttonDownloadUpdate = new SyteZa.Windows.Forms.ImageButton();
            this.buttonCheckForUpdate = new SyteZa.Windows.Forms.ImageButton();
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.labelCurrentVersionValue = new System.Windows.Forms.Label();
            this.labelCurrentVersion = new System.Windows.Forms.Label();
            this.checkAutoCheckUpdates = new System.Windows.Forms.CheckBox();
            this.checkUseBackupFile = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelUpdateInfo
            // 
            this.labelUpdateInfo.Location = new System.Drawing.Point(7, 36);
            this.labelUpdateInfo.Name = "labelUpdateInfo";
            this.labelUpdateInfo.Size = new System.Drawing.Size(77, 27);
            this.labelUpdateInfo.Tag = "labelUpdateInfo";
            this.labelUpdateInfo.Text = "Версия обновления:";
            // 
            // labelUpdateWarning
            // 
            this.labelUpdateWarning.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelUpdateWarning.Location = new System.Drawing.Point(7, 173);
            this.labelUpdateWarning.Name = "labelUpdateWarning";
            this.labelUpdateWarning.Size = new System.Drawing.Size(221, 80);
            this.labelUpdateWarning.Tag = "labelUpdateWarning";
            this.labelUpdateWarning.Text = "Во время установки обновления приложение будет автоматически закрыто, что может привести к потере данных. \r\n";
            this.labelUpdateWarning.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelUpdateInfoValue
            // 
            this.labelUpdateInfoValue.Location = new System.Drawing.Point(90, 49);
            this.labelUpdateInfoValue.Name = "labelUpdateInfoValue";
            this.labelUpdateInfoValue.Size = new System.Drawing.Size(120, 14);
            this.labelUpdateInfoValue.Text = "1.0.0.56712";
            // 
            // buttonDownloadUpdate
            // 
            this.buttonDownloadUpdate.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonDownloadUpdate.Location = new System.Drawing.Point(126, 134);
            this.buttonDownloadUpdate.Name = "buttonDownloadUpdate";
            this.buttonDownloadUpdate.Size = new System.Drawing.Size(100, 30);
            this.buttonDownloadUpdate.TabIndex = 47;
            this.buttonDownloadUpdate.Tag = "buttonDownloadUpdate";
            this.buttonDownloadUpdate.Text = "Загрузить";
            this.buttonDownloadUpdate.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonDownloadUpdate.Click += new System.EventHandler(this.buttonDownloadUpdate_Click);
            // 
            // buttonCheckForUpdate
            // 
            this.buttonCheckForUpdate.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonCheckForUpdate.Location = new System.Drawing.Point(9, 134);
            this.buttonCheckForUpdate.Name = "buttonCheckForUpdate";
            this.buttonCheckForUpdate.Size = new System.Drawing.Size(100, 30);
            this.buttonCheckForUpdate.TabIndex = 46;
            this.buttonCheckForUpdate.Tag = "buttonCheckForUpdate";
            this.buttonCheckForUpdate.Text = "Проверить";
            this.buttonCheckForUpdate.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonCheckForUpdate.Click += new System.EventHandler(this.buttonCheckForUpdate_Click);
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
            // labelCurrentVersionValue
            // 
            this.labelCurrentVersionValue.Location = new System.Drawing.Point(90, 19);
            this.labelCurrentVersionValue.Name = "labelCurrentVersionValue";
            this.labelCurrentVersionValue.Size = new System.Drawing.Size(120, 14);
            this.labelCurrentVersionValue.Text = "1.0.0.56712";
            // 
            // labelCurrentVersion
            // 
            this.labelCurrentVersion.Location = new System.Drawing.Point(7, 6);
            this.labelCurrentVersion.Name = "labelCurrentVersion";
            this.labelCurrentVersion.Size = new System.Drawing.Size(77, 27);
            this.labelCurrentVersion.Tag = "labelCurrentVersion";
            this.labelCurrentVersion.Text = "Текущая версия:";
            // 
            // checkAutoCheckUpdates
            // 
            this.checkAutoCheckUpdates.Location = new System.Drawing.Point(7, 80);
            this.checkAutoCheckUpdates.Name = "checkAutoCheckUpdates";
            this.checkAutoCheckUpdates.Size = new System.Drawing.Size(221, 22);
            this.checkAutoCheckUpdates.TabIndex = 61;
            this.checkAutoCheckUpdates.Tag = "checkAutoCheckUpdates";
            this.checkAutoCheckUpdates.Text = "Автомат. проверять обновления";
            this.checkAutoCheckUpdates.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // checkUseBackupFile
            // 
            this.checkUseBackupFile.Location = new System.Drawing.Point(7, 104);
            this.checkUseBackupFile.Name = "checkUseBackupFile";
            this.checkUseBackupFile.Size = new System.Drawing.Size(221, 22);
            this.checkUseBackupFile.TabIndex = 67;
            this.checkUseBackupFile.Tag = "checkUseBackupFile";
            this.checkUseBackupFile.Text = "Сохранить данные (backup-файл)";
            this.checkUseBackupFile.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // frmUpdatePreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.checkUseBackupFile);
            this.Controls.Add(this.checkAutoCheckUpdates);
            this.Controls.Add(this.labelCurrentVersionValue);
            this.Controls.Add(this.labelCurrentVersion);
            this.Controls.Add(this.labelUpdateInfoValue);
            this.Controls.Add(this.labelUpdateWarning);
            this.Controls.Add(this.labelUpdateInfo);
            this.Controls.Add(this.buttonDownloadUpdate);
            this.Controls.Add(this.buttonCheckForUpdate);
            this.Controls.Add(this.buttonBack);
            this.MinimizeBox = false;
            this.Name = "frmUpdatePreferences";
            this.Text = "frmUpdatePreferences";
            this.ResumeLayout(false);

        }
        private ImageButton buttonBack;
        private ImageButton buttonCheckForUpdate;
        private ImageButton buttonDownloadUpdate;
        private Label labelUpdateInfo;
        private Label labelUpdateWarning;
        private Label labelUpdateInfoValue;

        private Label labelCurrentVersionValue;
        private Label labelCurrentVersion;
        private CheckBox checkAutoCheckUpdates;
        private CheckBox checkUseBackupFile;

        public frmUpdatePreferences()
        {
            this.components = null;
            this.InitializeComponent();
            // The form is sized to the whole screen after InitializeComponent, overriding the
            // designer size; RealignControls lays controls out relative to Width and Height.
            this.Size = Screen.PrimaryScreen.Bounds.Size;

            this.buttonBack.Image = Images.ArrowBack;
            this.buttonBack.ImageScale = AppInstance.ScreenScale;
            // The back button is shown only on versions newer than WM_2002.
            this.buttonBack.Visible = (AppInstance.WmVersion > WmVersion.WM_2002);
            Strings.Translate(this, "AppName");
            // The form subscribes to update notifications for its lifetime; this subscription is
            // removed in Dispose.
            App.Instance.ApplicationUpdateReceived += OnApplicationUpdateReceived;
        }
        /// <summary>
        /// Only the back button follows the color theme; it takes the status bar color so it blends
        /// with that bar.
        /// </summary>
        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }
        /// <summary>
        /// Example with Width 240 and offset 4: the caption labels are 160-12=148 wide at x=4, and
        /// the value labels start at 156 with width 80, ending at 236. Each button is
        /// (240-24)/2=108 wide; check sits at 8..116 and download at 124..232.
        /// </summary>
        public override void RealignControls()
        {
            int sbh = App.Instance.StatusBarHeight;
            int brdrofs = App.Instance.BorderOffset;

            // Current version label
            this.labelCurrentVersion.Bounds = new Rectangle(brdrofs, brdrofs, 2 * Width / 3 - brdrofs * 3, 25);
            this.labelCurrentVersionValue.Bounds = new Rectangle(this.labelCurrentVersion.Right + brdrofs, brdrofs, Width / 3, 25);

            // Update version label
            this.labelUpdateInfo.Bounds = new Rectangle(brdrofs, this.labelCurrentVersion.Bottom + brdrofs, 2 * Width / 3 - brdrofs * 3, 25);
            // The update value is placed at labelCurrentVersion.Right, not labelUpdateInfo.Right,
            // so both value labels line up in one column.
            this.labelUpdateInfoValue.Bounds = new Rectangle(this.labelCurrentVersion.Right + brdrofs, this.labelCurrentVersion.Bottom + brdrofs, Width / 3, 25);

            // Chkbox AutoCheckUpdates and Use backup file
            this.checkAutoCheckUpdates.Location = new Point(brdrofs, this.labelUpdateInfo.Bottom + brdrofs);
            this.checkAutoCheckUpdates.Width = this.Width - brdrofs * 2;
            this.checkUseBackupFile.Location = new Point(brdrofs, this.checkAutoCheckUpdates.Bottom + brdrofs);
            this.checkUseBackupFile.Width = this.Width - brdrofs * 2;

            // buttons

            this.buttonCheckForUpdate.Bounds = new Rectangle(brdrofs * 2, this.checkUseBackupFile.Bottom + brdrofs, (Width - brdrofs * 6) / 2, this.buttonCheckForUpdate.Height);
            // Both buttons reuse buttonCheckForUpdate's own height, so they keep the designer
            // height instead of scaling with the screen.
            this.buttonDownloadUpdate.Bounds = new Rectangle(this.buttonCheckForUpdate.Right + brdrofs*2, this.checkUseBackupFile.Bottom + brdrofs, (Width - brdrofs * 6) / 2, this.buttonCheckForUpdate.Height);

            // The warning fills what is left below the buttons, minus the status bar, title bar
            // and two offsets.
            this.labelUpdateWarning.Bounds = new Rectangle(brdrofs, this.buttonDownloadUpdate.Bottom + brdrofs, Width - 2 * brdrofs, Height - this.buttonDownloadUpdate.Bottom - sbh - TitleBarHeight - 2 * brdrofs);
        }
        /// <summary>
        /// Reads the two booleans and the current version from settings, and reads the update
        /// version from App.
        /// </summary>
        public override void UpdateData()
        {
            checkAutoCheckUpdates.Checked = App.Instance.Settings.GetBool("AutoCheckUpdates");
            checkUseBackupFile.Checked = App.Instance.Settings.GetBool("UseBackupFile");
            
            labelUpdateWarning.ForeColor = System.Drawing.Color.Red;
            // The current version comes from the stored setting and must parse as a Version, or
            // the comparison below throws.
            string currentVersion = App.Instance.Settings.GetString("AppVersion");
            labelCurrentVersionValue.Text = currentVersion;
            Version updateVersion = App.Instance.UpdateVersion;
            buttonDownloadUpdate.Enabled = false;
            labelUpdateInfoValue.Text = updateVersion != null ? updateVersion.ToString() : string.Empty;
            // Checking needs an authenticated user; otherwise the check button is disabled.
            buttonCheckForUpdate.Enabled = App.Instance.IsUserAuthenticated;
            // A null update version makes the lifted comparison false, so downloading stays
            // disabled until an update version is known.
            buttonDownloadUpdate.Enabled = updateVersion > new Version(labelCurrentVersionValue.Text);
        }


        private void buttonBack_Click(object sender, EventArgs e) { Close(); }
        private void buttonCheckForUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows a waiting text and asks the server; the result arrives through
                // OnApplicationUpdateReceived.
                labelUpdateInfoValue.Text = Strings.StrDataReceiving;
                App.Instance.CheckForUpdate();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void buttonDownloadUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // The form is closed before the update starts, since the update closes the
                // application.
                Close();

                App.Instance.StartUpdate();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Handles App.ApplicationUpdateReceived. If updateAvailable is true, newVersion must be
        /// non-null, because ToString is called on it.
        /// </summary>
        private void OnApplicationUpdateReceived(Version newVersion, bool updateAvailable)
        {
            // Raised on the connection's thread.
            if (InvokeRequired)
            {
                // BeginInvoke posts the same call to the UI thread without waiting for it. On that
                // second call InvokeRequired is false, so controls are only touched on the UI
                // thread.
                BeginInvoke(new ApplicationUpdateReceivedEventHandler(OnApplicationUpdateReceived), newVersion, updateAvailable);
                return;
            }
            buttonDownloadUpdate.Enabled = updateAvailable;
            // When no update is available, the label shows a message instead of the version, so
            // newVersion is read only when an update exists.
            labelUpdateInfoValue.Text = updateAvailable ? newVersion.ToString() : Strings.StrUpdateNotAvailable;
            buttonDownloadUpdate.Enabled = updateAvailable;
        }


        #region settings

        /// <summary>
        /// One handler serves both check boxes; each change is written to settings at once, with no
        /// save step.
        /// </summary>
        private void SettingsChanged(object sender, EventArgs e)
        {
             // The sender is compared by reference to tell the two check boxes apart; any other
             // sender is ignored.
             if (sender == checkAutoCheckUpdates)
             {
                 App.Instance.Settings.SetValue("AutoCheckUpdates", checkAutoCheckUpdates.Checked);
             }
             else if (sender == checkUseBackupFile)
            {
                App.Instance.Settings.SetValue("UseBackupFile", checkUseBackupFile.Checked);
            }
        }

        #endregion
    }
}
