using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MiteVo.DRABETRO.DriverClient.Tools;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmSendLocationOnStart : StackableForm
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private MiteVo.DRABETRO.DriverClient.Controls.MenuButton buttonSendLocation;
        private MiteVo.DRABETRO.DriverClient.Controls.MenuButton btnSetLastLocation;
        private MiteVo.DRABETRO.DriverClient.Controls.MenuButton buttonGPSPreferences;
        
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSendLocationOnStart));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.buttonSendLocation = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.btnSetLastLocation = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.buttonGPSPreferences = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.SuspendLayout();
            // 
            // buttonSendLocation
            // 
            this.buttonSendLocation.Image = ((System.Drawing.Image)(resources.GetObject("buttonSendLocation.Image")));
            this.buttonSendLocation.Location = new System.Drawing.Point(10, 56);
            this.buttonSendLocation.Name = "buttonSendLocation";
            this.buttonSendLocation.NormalColor = System.Drawing.Color.Gainsboro;
            this.buttonSendLocation.PressedColor = System.Drawing.Color.DarkGray;
            this.buttonSendLocation.Size = new System.Drawing.Size(224, 48);
            this.buttonSendLocation.TabIndex = 0;
            this.buttonSendLocation.Tag = "buttonSendLocation";
            this.buttonSendLocation.Text = "Send Position";
            this.buttonSendLocation.Click += new System.EventHandler(this.buttonSendLocation_Click);
            // 
            // btnSetLastLocation
            // 
            this.btnSetLastLocation.Image = ((System.Drawing.Image)(resources.GetObject("btnSetLastLocation.Image")));
            this.btnSetLastLocation.Location = new System.Drawing.Point(10, 110);
            this.btnSetLastLocation.Name = "btnSetLastLocation";
            this.btnSetLastLocation.NormalColor = System.Drawing.Color.Gainsboro;
            this.btnSetLastLocation.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSetLastLocation.Size = new System.Drawing.Size(224, 48);
            this.btnSetLastLocation.TabIndex = 1;
            this.btnSetLastLocation.Tag = "btnSetLastLocation";
            this.btnSetLastLocation.Text = "Send last position";
            this.btnSetLastLocation.Click += new System.EventHandler(this.btnSetLastLocation_Click);
            // 
            // buttonGPSPreferences
            // 
            this.buttonGPSPreferences.Image = ((System.Drawing.Image)(resources.GetObject("buttonGPSPreferences.Image")));
            this.buttonGPSPreferences.Location = new System.Drawing.Point(10, 164);
            this.buttonGPSPreferences.Name = "buttonGPSPreferences";
            this.buttonGPSPreferences.NormalColor = System.Drawing.Color.Gainsboro;
            this.buttonGPSPreferences.PressedColor = System.Drawing.Color.DarkGray;
            this.buttonGPSPreferences.Size = new System.Drawing.Size(224, 48);
            this.buttonGPSPreferences.TabIndex = 2;
            this.buttonGPSPreferences.Tag = "buttonGPSPreferences";
            this.buttonGPSPreferences.Text = "GPS";
            this.buttonGPSPreferences.Click += new System.EventHandler(this.buttonGPSPreferences_Click);
            // 
            // frmSendLocationOnStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.buttonGPSPreferences);
            this.Controls.Add(this.btnSetLastLocation);
            this.Controls.Add(this.buttonSendLocation);
            this.MinimizeBox = false;
            this.Name = "frmSendLocationOnStart";
            this.Text = "frmSetPosition";
            this.Activated += new System.EventHandler(this.frmSetLocation_Activated);
            this.ResumeLayout(false);

        }

        public frmSendLocationOnStart()
        {
            components = null;
            InitializeComponent();
            Size = Screen.PrimaryScreen.Bounds.Size;
            // The handler is removed only in OnFormClose, so the form stays subscribed until then.
            App.Instance.GpsStarted += new Action(OnGpsStarted);
            Strings.Translate(this, "AppName");
            btnSetLastLocation.Visible = AddressUtils.HasSavedLocation();
            buttonSendLocation.ImageScale = AppInstance.ScreenScale;
            btnSetLastLocation.ImageScale = AppInstance.ScreenScale;
            buttonGPSPreferences.ImageScale = AppInstance.ScreenScale;
        }

        #region Realigning

        public override void RealignControls()
        {
            bool isPortret = SystemSettings.ScreenOrientation == ScreenOrientation.Angle0;

            int h = (int)(100 * AppInstance.ScreenScale);
            // In portrait the buttons take 4/5 of the width. Otherwise they take half, for example
            // 320 px wide gives w = 160.
            int w = isPortret ? Width * 4 / 5 : Width / 2;
            int indent = App.Instance.BorderOffset;

            // This vertically centres the button stack: 3 buttons when a saved location exists,
            // else 2, with 4 indents and the status bar height subtracted. For example, Height
            // 320, h 100, 2 buttons, indent 5 and status bar 20 gives top (320-200-20-20)/2 = 40.
            buttonSendLocation.Bounds = new Rectangle(
                    (Width - w) / 2,
                    (Height
                    - h * (AddressUtils.HasSavedLocation() ? 3 : 2)
                    - 4 * indent
                    - App.Instance.StatusBarHeight) / 2,
                    w,
                    h);
            
            Rectangle rc = new Rectangle((Width - w) / 2, buttonSendLocation.Bottom + 2 * indent, w, h);
            // This has to match the visibility set in the constructor, or the GPS button would
            // land in a hidden slot.
            if (AddressUtils.HasSavedLocation())
            {
                btnSetLastLocation.Bounds = rc;
                buttonGPSPreferences.Bounds = new Rectangle((Width - w) / 2, rc.Bottom + 2 * indent, w, h);
            }
            else
            {
                buttonGPSPreferences.Bounds = rc;
            }
        }
        #endregion
        #region gps events
        private void OnGpsStarted()
        {
            if (App.Instance.IsGpsConnected)
                OnFormClose();
        }
        #endregion

        #region private methods
        private void OnFormClose()
        {
            // GpsStarted may be raised off the UI thread, so closing is marshalled onto the form's
            // thread.
            if (this.InvokeRequired)
                this.Invoke(new Action(OnFormClose));
            else
            {
                // The Visible check stops a second close and a second push when both Activated and
                // GpsStarted fire.
                if (Visible)
                {
                    Close();
                    // Unsubscribing here keeps App from holding on to this closed form.
                    App.Instance.GpsStarted -= OnGpsStarted;
                    App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
                }
            }
        }
        #endregion

        #region event handlers
        private void frmSetLocation_Activated(object sender, EventArgs e)
        {
            // This covers GPS that connected while another form, such as GPS preferences, was on
            // top.
            if (App.Instance.IsGpsConnected)
                OnFormClose();
        }

        private void buttonSendLocation_Click(object sender, EventArgs e)
        {
            string str = typeof(frmSendPosition).FullName;
            frmSendPosition form = (frmSendPosition)App.Instance.FormStack.Push(str, true);
            form.CreateAddressForm();
        }

        private void btnSetLastLocation_Click(object sender, EventArgs e)
        {
            try
            {
                AddressUtils.SendLastLocation();
                // This is reached only if sending succeeded. On failure the form stays open and
                // the error is logged.
                OnFormClose();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void buttonGPSPreferences_Click(object sender, EventArgs e)
        {
            string str = typeof(frmGPSPreferences).FullName;
            App.Instance.FormStack.Push(str, true);
        }
        #endregion
        #region override statusbar methods
        public override string[] GetStatusBarMenuItems()
        {
            return new[]
            {
                string.Empty,
                Strings.StrExit
            };
        }
        #endregion
    }
}
