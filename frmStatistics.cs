/*
 * A full-screen page that shows network traffic and the time spent in each client status. The
 * constructor sizes the form to the primary screen, translates its texts and subscribes
 * StatisticInfoChanged to App.Instance.Statistics.InfoChanged, so the text box refreshes on each
 * change. UpdateData forces the same refresh directly. RealignControls stacks the caption, the
 * text box and a back button that sits in the status bar strip.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using SyteZa.DORLELIO.Common;
using System.Globalization;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmStatistics : SettingsForm
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox textBoxStatistics;
        private SyteZa.Windows.Forms.ImageButton buttonBack;
        private SyteZa.Windows.Forms.SeparateLabel labelStatistics;
                

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The constructor and RealignControls replace its size and bounds, and
        /// the text box shows a resource string until statistics arrive.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmStatistics));
            this.textBoxStatistics = new System.Windows.Forms.TextBox();
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.labelStatistics = new SyteZa.Windows.Forms.SeparateLabel();
            this.SuspendLayout();
            // 
            // textBoxStatistics
            // 
            this.textBoxStatistics.Location = new System.Drawing.Point(8, 25);
            this.textBoxStatistics.Multiline = true;
            this.textBoxStatistics.Name = "textBoxStatistics";
            this.textBoxStatistics.Size = new System.Drawing.Size(225, 238);
            this.textBoxStatistics.TabIndex = 0;
            this.textBoxStatistics.Text = resources.GetString("textBoxStatistics.Text");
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
            // labelStatistics
            // 
            this.labelStatistics.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelStatistics.Location = new System.Drawing.Point(7, 3);
            this.labelStatistics.Name = "labelStatistics";
            this.labelStatistics.Size = new System.Drawing.Size(226, 16);
            this.labelStatistics.TabIndex = 19;
            this.labelStatistics.TabStop = false;
            this.labelStatistics.Tag = "labelStatistics";
            this.labelStatistics.Text = "Statistics";
            // 
            // frmStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.labelStatistics);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.textBoxStatistics);
            this.Name = "frmStatistics";
            this.Text = "frmInfo";
            this.ResumeLayout(false);

        }

        public frmStatistics()
        {
            components = null;
            InitializeComponent();
            // Replaces the designer's 240×294 client size with the full primary screen.
            Size = Screen.PrimaryScreen.Bounds.Size;
            FormBorderStyle = FormBorderStyle.None;

            buttonBack.Image = Images.ArrowBack;
            buttonBack.ImageScale = AppInstance.ScreenScale;
            // The back button is shown only when WmVersion is 1 or lower.
            buttonBack.Visible = (int)AppInstance.WmVersion <= 1;

            Strings.Translate(this, "frmStatistics");

            // The event passes the Statistics object as sender, and StatisticInfoChanged casts it
            // back.
            App.Instance.Statistics.InfoChanged += StatisticInfoChanged;
        }

        public override void OnColorThemeChanged(object sender)
        {            
            // Uses the status bar colour because RealignControls places the button inside the
            // status bar strip.
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
        {
            int BorderWidth = App.Instance.BorderWidth;
            int statusBarHeight = App.Instance.StatusBarHeight;
            int borderOffset = App.Instance.BorderOffset;
            labelStatistics.Bounds = new Rectangle(borderOffset, 0, Width - 2 * borderOffset, labelStatistics.Height);
            // The text box fills the space from two pixels under the caption down to the status
            // bar. For example, height 294, status bar 26, offset 2 and caption bottom 16 give a
            // height of 248.
            textBoxStatistics.Bounds = new Rectangle(borderOffset, 
                                                        labelStatistics.Bottom + 2, 
                                                        Width - 2 * borderOffset, 
                                                        Height - statusBarHeight - borderOffset - labelStatistics.Bottom - 2);

            // Places the back button in the status bar strip at the bottom, below the border
            // width.
            buttonBack.Bounds = new Rectangle(4, Height - statusBarHeight + BorderWidth, buttonBack.Width, statusBarHeight - BorderWidth);
        }

        /// <summary>
        /// Pushes the current statistics into the text box without waiting for InfoChanged.
        /// </summary>
        public override void UpdateData()
        {
            // Passing a non-null EventArgs lets the update through the Visible guard in
            // StatisticInfoChanged, even while the form is hidden.
            StatisticInfoChanged(App.Instance.Statistics, new EventArgs());
        }

        #region events

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();            
        }        

        /// <summary>
        /// Fills the text box with traffic and per-state times. The nine arguments must match the
        /// placeholders of TxtStatisticFormat in this order.
        /// </summary>
        private void StatisticInfoChanged(object sender, EventArgs e)
        {
            // Skips only when the form is hidden and no event arguments were passed. A hidden form
            // still updates when InfoChanged supplies arguments.
            if (!Visible && e == null)
                return;

            try
            {
                // A sender of any other type throws here and is only logged, and the old text
                // stays.
                var stat = (Statistics)sender;                
                // A CultureInfo built with useUserOverride false ignores user settings and is not
                // read-only, so its NumberFormat can be changed below.
                var numberFormat = new CultureInfo("en-US", false).NumberFormat;
                // With "." as group separator, "N0" shows 12345 as "12.345".
                numberFormat.NumberGroupSeparator = ".";
                // Integer division truncates, so 1536 bytes give 1 KB. The total adds the
                // truncated values: 1536 sent plus 1536 received shows 2, not 3.
                var sentKb = stat.BytesSent / 1024;
                var receiveKb = stat.BytesReceived / 1024;
                var totalKb = sentKb + receiveKb;
                // Connecting and authentication times are added together into one slot of the
                // text.
                var result = String.Format(Strings.TxtStatisticFormat,
                    receiveKb.ToString("N0", numberFormat),
                    sentKb.ToString("N0", numberFormat),
                    totalKb.ToString("N0", numberFormat),
                    stat.ClientStatusTime(ClientStatus.Offline),
                    stat.ClientStatusTime(ClientStatus.Connecting) + stat.ClientStatusTime(ClientStatus.Authentification),
                    stat.ClientStatusTime(ClientStatus.Authentificated),
                    stat.ClientStatusTime(ClientStatus.CammandOwner),
                    stat.ClientStatusTime(ClientStatus.UserApproval),
                    stat.ClientStatusTime(ClientStatus.FileReadOnly));
                textBoxStatistics.Text = result;
            }
            catch (Exception exc)
            {
                // A format string that refers past the nine arguments throws a FormatException,
                // which is logged and leaves the text box unchanged.
                ApplicationLog.LogException(exc);
            }
        }

        #endregion

    }
}
