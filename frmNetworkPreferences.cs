/*
 * Keeps the dispatch server's address, port and auto-connect flag in App.Instance.Settings and
 * edits them in place. UpdateData copies the three stored values into the controls. The change
 * events of all three editors go to the one SettingsChanged handler, which tells them apart by
 * sender. RealignControls stacks the controls from the form's current size and the app's border
 * offset, and puts the back button in the bottom strip.
 */
using System;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using SyteZa.Configuration;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Address and port of the dispatch server and whether to connect at start. Each change is
    /// written to the settings at once; the next connection uses it.
    /// </summary>
    public class frmNetworkPreferences : SettingsForm
    {
        private System.ComponentModel.IContainer components = null;
        private SyteZa.Windows.Forms.ImageButton buttonBack;
        private Label labelServerAddress;
        private TextBox txtServerAddress;
        private Label labelServerPort;
        private TextBox txtServerPort;
        private Label labelAutoConnect;
        private CheckBox chkAutoConnect;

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
            this.labelServerAddress = new System.Windows.Forms.Label();
            this.txtServerAddress = new System.Windows.Forms.TextBox();
            this.labelServerPort = new System.Windows.Forms.Label();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.labelAutoConnect = new System.Windows.Forms.Label();
            this.chkAutoConnect = new System.Windows.Forms.CheckBox();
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
            // labelServerAddress
            // 
            this.labelServerAddress.Location = new System.Drawing.Point(10, 10);
            this.labelServerAddress.Name = "labelServerAddress";
            this.labelServerAddress.Size = new System.Drawing.Size(220, 20);
            this.labelServerAddress.Tag = "labelServerAddress";
            this.labelServerAddress.Text = "Адрес сервера:";
            // 
            // txtServerAddress
            // 
            this.txtServerAddress.Location = new System.Drawing.Point(10, 32);
            this.txtServerAddress.Name = "txtServerAddress";
            this.txtServerAddress.Size = new System.Drawing.Size(220, 23);
            this.txtServerAddress.TabIndex = 0;
            this.txtServerAddress.TextChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelServerPort
            // 
            this.labelServerPort.Location = new System.Drawing.Point(10, 66);
            this.labelServerPort.Name = "labelServerPort";
            this.labelServerPort.Size = new System.Drawing.Size(100, 20);
            this.labelServerPort.Tag = "labelServerPort";
            this.labelServerPort.Text = "Порт:";
            // 
            // txtServerPort
            // 
            this.txtServerPort.Location = new System.Drawing.Point(150, 64);
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.Size = new System.Drawing.Size(80, 23);
            this.txtServerPort.TabIndex = 1;
            this.txtServerPort.TextChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelAutoConnect
            // 
            this.labelAutoConnect.Location = new System.Drawing.Point(10, 100);
            this.labelAutoConnect.Name = "labelAutoConnect";
            this.labelAutoConnect.Size = new System.Drawing.Size(190, 20);
            this.labelAutoConnect.Text = "Автоматическое соединение";
            // 
            // chkAutoConnect
            // 
            this.chkAutoConnect.Location = new System.Drawing.Point(207, 100);
            this.chkAutoConnect.Name = "chkAutoConnect";
            this.chkAutoConnect.Size = new System.Drawing.Size(20, 20);
            this.chkAutoConnect.TabIndex = 2;
            this.chkAutoConnect.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // frmNetworkPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.chkAutoConnect);
            this.Controls.Add(this.labelAutoConnect);
            this.Controls.Add(this.txtServerPort);
            this.Controls.Add(this.labelServerPort);
            this.Controls.Add(this.txtServerAddress);
            this.Controls.Add(this.labelServerAddress);
            this.Controls.Add(this.buttonBack);
            this.Name = "frmNetworkPreferences";
            this.Text = "frmNetworkPreferences";
            this.ResumeLayout(false);
        }

        public frmNetworkPreferences()
        {
            InitializeComponent();
            // Taking the primary screen's size and dropping the border makes the form fill the
            // screen, and RealignControls later lays out from this Width and Height.
            this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
            FormBorderStyle = FormBorderStyle.None;

            buttonBack.Image = Images.ArrowBack;
            buttonBack.ImageScale = AppInstance.ScreenScale;
            buttonBack.Visible = (int)AppInstance.WmVersion <= 1;

            Strings.Translate(this, "AppName");
        }

        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
        {
            int borderThickness = App.Instance.BorderWidth;
            int menuHeight = App.Instance.StatusBarHeight;
            int offset = App.Instance.BorderOffset;

            // Each row is placed from the Bottom of the control above it, so these assignments
            // must stay in this order, or a row would be placed from a stale position. With offset
            // 5 and Width 240, the address label and box span x 5 to 235.
            labelServerAddress.Bounds = new System.Drawing.Rectangle(offset, offset, Width - 2 * offset, labelServerAddress.Height);
            txtServerAddress.Bounds = new System.Drawing.Rectangle(offset, labelServerAddress.Bottom + offset, Width - 2 * offset, txtServerAddress.Height);
            labelServerPort.Location = new System.Drawing.Point(offset, txtServerAddress.Bottom + 2 * offset);
            // The port box and the check box keep their own widths and are right-aligned. With
            // Width 240, offset 5 and the port box's width of 80, the port box starts at x 155.
            txtServerPort.Location = new System.Drawing.Point(Width - offset - txtServerPort.Width, txtServerAddress.Bottom + 2 * offset);
            labelAutoConnect.Location = new System.Drawing.Point(offset, txtServerPort.Bottom + 2 * offset);
            chkAutoConnect.Location = new System.Drawing.Point(Width - offset - chkAutoConnect.Width, labelAutoConnect.Top);

            // The back button fills the status-bar strip at the bottom, below the border line.
            buttonBack.Bounds = new System.Drawing.Rectangle(4, Height - menuHeight + borderThickness,
                buttonBack.Width, menuHeight - borderThickness);
        }

        public override void UpdateData()
        {
            SettingsManager manager = App.Instance.Settings;
            txtServerAddress.Text = manager.GetString("ServerIpAddress");
            txtServerPort.Text = manager.GetInt("ServerPortNumber").ToString();
            chkAutoConnect.Checked = manager.GetBool("ServerAutoConnect");
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes each value as soon as it changes (the port only while it is a valid port);
        /// skipped while hidden, so that loading the values in UpdateData writes nothing back.
        /// </summary>
        private void SettingsChanged(object sender, EventArgs e)
        {
            if (!this.Visible) return;

            SettingsManager manager = App.Instance.Settings;
            // Only the control that raised the event is written. Typing 8080 stores 8, 80, 808 and
            // 8080 in turn. A text that is not a valid port stores nothing, so the setting keeps
            // the last valid port.
            if (sender == txtServerAddress)
                manager.SetValue("ServerIpAddress", txtServerAddress.Text.Trim());
            else if (sender == txtServerPort && ParsePort() > 0)
                manager.SetValue("ServerPortNumber", ParsePort());
            else if (sender == chkAutoConnect)
                manager.SetValue("ServerAutoConnect", chkAutoConnect.Checked);
        }

        /// <summary>
        /// The port typed, or 0 when it is not a number from 1 to 65535.
        /// </summary>
        private int ParsePort()
        {
            int port;
            // TryParse fails on empty text and on numbers too large for an int, and 0 doubles as
            // the failure value because port 0 is rejected anyway. For example, " 443 " gives 443,
            // and "65536" gives 0.
            return int.TryParse(txtServerPort.Text.Trim(), out port) && port > 0 && port <= 65535 ? port : 0;
        }
    }
}
