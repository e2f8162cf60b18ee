namespace MiteVo.DRABETRO.DriverClient
{
    using System;
    using System.Windows.Forms;
    using MiteVo.DRABETRO.DriverClient.Controls;

    /// <summary>
    /// Settings form for how open orders are filtered and counted; each control writes its own
    /// setting as soon as it changes, so there is no save step.
    /// </summary>
    public class frmBoursePreferences : SettingsForm
    {
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private CheckBox chkFilterWorkingTime;
        private CheckBox chkShowNotifyIcon;
        private Label lblShowNotifyIcon;
        private CheckBox chkUseGeoData;
        private TextBox txtMaxOrdersCount;
        private Label lblMaxOrdersCount;
        private Label lblRadius;
        private TextBox txtRadius;

        public frmBoursePreferences()
        {
            InitializeComponent();

            Strings.Translate(this, "AppName");
            Size = Screen.PrimaryScreen.Bounds.Size;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // The designer assigns mainMenu1 to Menu; clearing it here means this form shows no
            // menu bar.
            Menu = null;
        }

        public override void RealignControls()
        {
            if (!Visible) return;
        }

        /// <summary>
        /// Loads current settings into the controls. Setting Checked here raises CheckStateChanged,
        /// so SettingsChanged writes the same values straight back.
        /// </summary>
        public override void UpdateData()
        {
            var settings = App.Instance.Settings;
          
            chkFilterWorkingTime.Checked = settings.GetBool("FilterBourseOrdersByWorkingTime");
            chkShowNotifyIcon.Checked = settings.GetBool("ShowNotifyIconOnnewBourseOrders");
            chkUseGeoData.Checked = settings.GetBool("UseGeoDataForOrders");

            txtMaxOrdersCount.Text = settings.GetString("MaxCountBourseOrders");
            txtRadius.Text = settings.GetString("GeoDataRadius");

            // The radius only matters when geo data is used, so its box and label follow the
            // checkbox.
            txtRadius.Enabled = chkUseGeoData.Checked;
            lblRadius.Enabled = chkUseGeoData.Checked;
        }

        /// <summary>
        /// Shared CheckStateChanged handler for all three checkboxes; sender decides which setting
        /// is written.
        /// </summary>
        private void SettingsChanged(object sender, EventArgs e)
        {
            var settings = App.Instance.Settings;

            if (sender == chkUseGeoData)
            {
                txtRadius.Enabled = chkUseGeoData.Checked;
                lblRadius.Enabled = chkUseGeoData.Checked;

                settings.SetValue("UseGeoDataForOrders", chkUseGeoData.Checked);
            }
            else if (sender == chkFilterWorkingTime)
                settings.SetValue("FilterBourseOrdersByWorkingTime", chkFilterWorkingTime.Checked);
            else if (sender == chkShowNotifyIcon)
                settings.SetValue("ShowNotifyIconOnnewBourseOrders", chkShowNotifyIcon.Checked);
        }

        /// <summary>
        /// Runs on LostFocus of either text box. An empty box is ignored and the previous setting
        /// is kept.
        /// </summary>
        private void CheckTextData(object sender, EventArgs e)
        {
            string txt;
            if (sender == txtRadius)
                txt = txtRadius.Text;
            else if (sender == txtMaxOrdersCount)
                txt = txtMaxOrdersCount.Text;
            else
                return;

            if (txt.Length==0)
                return;

            try
            {
                // Only a format check: any number that parses, including negative or fractional
                // counts, is saved as the typed text, not the parsed value.
                double.Parse(txt);
                var settings = App.Instance.Settings;

                if (sender == txtMaxOrdersCount)
                    settings.SetValue("MaxCountBourseOrders", txtMaxOrdersCount.Text);
                else if (sender == txtRadius)
                    settings.SetValue("GeoDataRadius", txtRadius.Text);
            }
            catch
            {
                // On a bad value nothing is saved and focus goes back to the box, so the driver
                // cannot leave it until the text parses or is cleared.
                App.Instance.ShowMessageBox(sender == txtMaxOrdersCount ? Strings.StrMaxOrderCount : Strings.StrGeoDataRadiusIncorrect, Strings.StrError);
                ((Control)sender).Focus();
            }
            
        }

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
            this.mainMenu1 = new MainMenu();
            this.chkFilterWorkingTime = new CheckBox();
            this.chkShowNotifyIcon = new CheckBox();
            this.lblShowNotifyIcon = new Label();
            this.chkUseGeoData = new CheckBox();
            this.txtMaxOrdersCount = new TextBox();
            this.lblMaxOrdersCount = new Label();
            this.lblRadius = new Label();
            this.txtRadius = new TextBox();
            this.SuspendLayout();
            // 
            // chkFilterWorkingTime
            // 
            this.chkFilterWorkingTime.Location = new System.Drawing.Point(4, 16);
            this.chkFilterWorkingTime.Name = "chkFilterWorkingTime";
            this.chkFilterWorkingTime.Size = new System.Drawing.Size(233, 20);
            this.chkFilterWorkingTime.TabIndex = 2;
            this.chkFilterWorkingTime.Tag = "chkFilterWorkingTime";
            this.chkFilterWorkingTime.Text = "Only in working time";
            this.chkFilterWorkingTime.CheckStateChanged += new EventHandler(this.SettingsChanged);
            // 
            // chkShowNotifyIcon
            // 
            this.chkShowNotifyIcon.Location = new System.Drawing.Point(4, 44);
            this.chkShowNotifyIcon.Name = "chkShowNotifyIcon";
            this.chkShowNotifyIcon.Size = new System.Drawing.Size(25, 34);
            this.chkShowNotifyIcon.TabIndex = 3;
            this.chkShowNotifyIcon.Tag = "chkShowNotifyIcon";
            this.chkShowNotifyIcon.CheckStateChanged += new EventHandler(this.SettingsChanged);
            // 
            // lblShowNotifyIcon
            // 
            this.lblShowNotifyIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblShowNotifyIcon.Location = new System.Drawing.Point(25, 53);
            this.lblShowNotifyIcon.Name = "lblShowNotifyIcon";
            this.lblShowNotifyIcon.Size = new System.Drawing.Size(193, 36);
            this.lblShowNotifyIcon.Tag = "lblShowNotifyIcon";
            this.lblShowNotifyIcon.Text = "Show notification icon when new orders received";
            // 
            // chkUseGeoData
            // 
            this.chkUseGeoData.Location = new System.Drawing.Point(4, 117);
            this.chkUseGeoData.Name = "chkUseGeoData";
            this.chkUseGeoData.Size = new System.Drawing.Size(205, 20);
            this.chkUseGeoData.TabIndex = 4;
            this.chkUseGeoData.Tag = "chkUseGeoData";
            this.chkUseGeoData.Text = "Use geo data to load orders";
            this.chkUseGeoData.CheckStateChanged += new EventHandler(this.SettingsChanged);
            // 
            // txtMaxOrdersCount
            // 
            this.txtMaxOrdersCount.Location = new System.Drawing.Point(183, 88);
            this.txtMaxOrdersCount.Name = "txtMaxOrdersCount";
            this.txtMaxOrdersCount.Size = new System.Drawing.Size(51, 23);
            this.txtMaxOrdersCount.TabIndex = 5;
            this.txtMaxOrdersCount.Tag = "txtMaxOrdersCount";
            this.txtMaxOrdersCount.LostFocus += new EventHandler(this.CheckTextData);
            // 
            // lblMaxOrdersCount
            // 
            this.lblMaxOrdersCount.Location = new System.Drawing.Point(4, 89);
            this.lblMaxOrdersCount.Name = "lblMaxOrdersCount";
            this.lblMaxOrdersCount.Size = new System.Drawing.Size(176, 20);
            this.lblMaxOrdersCount.Tag = "lblMaxOrdersCount";
            this.lblMaxOrdersCount.Text = "Max count of loaded orders:";
            // 
            // lblRadius
            // 
            this.lblRadius.Location = new System.Drawing.Point(4, 140);
            this.lblRadius.Name = "lblRadius";
            this.lblRadius.Size = new System.Drawing.Size(89, 20);
            this.lblRadius.Text = "Radius (km)";
            this.lblRadius.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtRadius
            // 
            this.txtRadius.Location = new System.Drawing.Point(99, 139);
            this.txtRadius.Name = "txtRadius";
            this.txtRadius.Size = new System.Drawing.Size(69, 23);
            this.txtRadius.TabIndex = 8;
            this.txtRadius.Text = "10";
            this.txtRadius.LostFocus += new EventHandler(this.CheckTextData);
            // 
            // frmBoursePreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.txtRadius);
            this.Controls.Add(this.lblRadius);
            this.Controls.Add(this.lblMaxOrdersCount);
            this.Controls.Add(this.txtMaxOrdersCount);
            this.Controls.Add(this.chkUseGeoData);
            this.Controls.Add(this.lblShowNotifyIcon);
            this.Controls.Add(this.chkShowNotifyIcon);
            this.Controls.Add(this.chkFilterWorkingTime);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "frmBoursePreferences";
            this.Tag = "frmBoursePreferences";
            this.Text = "Bourse preferences";
            this.ResumeLayout(false);
        }
    }
}
