using System;
using System.Windows.Forms;
using Mitevo.Common;
using SyteZa.Configuration;
using SyteZa.Windows.Forms;
using SyteZa.DORLELIO.TCPCore;

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmPrinterPreferences : StackableForm
    {
        public frmPrinterPreferences()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;

            float scale = AppInstance.ScreenScale;

            buttonBack.Image = MiteVo.DRABETRO.DriverClient.Images.ArrowBack;
            buttonBack.ImageScale = scale;
            // The back button is shown only when WmVersion is 1 or lower.
            buttonBack.Visible = (int)AppInstance.WmVersion <= 1;

            // Translate our form and its existing child components
            Strings.Translate(this, "AppName");

            try
            {
                // Replaces the designer's 1..10 list with 0..9 as integers, so index 0 is port 0.
                cmbPort.Items.Clear();
                for (int i = 0; i <= 9; i++)
                {
                    cmbPort.Items.Add(i);
                }
                cmbPort.SelectedIndex = 0;
            }
            catch (Exception exc)
            {
                Mitevo.Common.Diagnostics.ApplicationLog.LogException(exc);
            }
        }

        #region Displaying data

        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
        {
            if (this.Visible)
            {
                // Align our controls to our size
                int borderThickness = App.Instance.BorderWidth;
                int menuHeight = App.Instance.StatusBarHeight;
                int offset = App.Instance.BorderOffset;
                float scale = AppInstance.ScreenScale;
                // Vertical nudge that lines up each combo box with its label, scaled with the
                // screen.
                int n = (int)(3 * scale);

                // Controls are repositioned only in portrait; in landscape they keep their
                // previous places, while the back button is still placed below.
                if (Height > Width)
                {
                    labelPort.Location = new System.Drawing.Point(offset, offset);
                    cmbPort.Location = new System.Drawing.Point(Width - offset - cmbPort.Width, offset - n);

                    labelBaudRate.Location = new System.Drawing.Point(offset, labelPort.Bottom + offset);
                    cmbBaudRate.Location = new System.Drawing.Point(Width - offset - cmbBaudRate.Width, labelPort.Bottom + offset - n);

                    labelAutoConnect.Location = new System.Drawing.Point(offset, labelBaudRate.Bottom + offset);
                    chkAutoConnect.Location = new System.Drawing.Point(Width - offset - chkAutoConnect.Width, labelAutoConnect.Top);

                    buttonDeviceConnect.Location = new System.Drawing.Point(Width - offset - buttonDeviceConnect.Width,
                        labelAutoConnect.Bottom + offset);

                    buttonPrintTest.Bounds = new System.Drawing.Rectangle(
                        2 * offset,
                        buttonDeviceConnect.Bottom + 3 * offset,
                        Width - 4 * offset,
                        buttonPrintTest.Height);
                }

                // The back button fills the status-bar strip at the bottom, below the border line.
                buttonBack.Bounds = new System.Drawing.Rectangle(4, Height - menuHeight + borderThickness,
                    buttonBack.Width, menuHeight - borderThickness);
            }
        }

        public override void UpdateData()
        {
            SettingsManager manager = App.Instance.Settings;

            // The stored port carries a three-character prefix that is stripped here and re-added
            // in SettingsChanged, so a stored value such as "COM3" shows as "3". A stored string
            // shorter than three characters throws here.
            cmbPort.Text = manager.GetString("PrinterPort").Remove(0, 3);
            cmbBaudRate.Text = manager.GetInt("PrinterBaudRate").ToString();
            chkAutoConnect.Checked = manager.GetBool("PrinterAutoConnect");
        }

        #endregion

        public override void CommitAction(int action)
        {
            if (action == 0)
            {
                // Action 0 pops this form off the form stack and then removes its entry by its type name.
                App.Instance.FormStack.Pop(1u);
                App.Instance.FormStack.Remove(GetType().FullName);
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shared handler for the port, baud-rate and auto-connect controls; each change is written
        /// to the settings immediately, keyed by which control raised it.
        /// </summary>
        private void SettingsChanged(object sender, EventArgs e)
        {
            // Skipped while hidden so that filling the lists in the constructor and loading values
            // in UpdateData do not write back to the settings.
            if (!this.Visible) return;

            SettingsManager manager = App.Instance.Settings;

            if (sender == this.cmbPort)
                manager.SetValue("PrinterPort", "COM" + cmbPort.Text);
            else if (sender == this.cmbBaudRate)
                manager.SetValue("PrinterBaudRate", cmbBaudRate.Text);
            else if (sender == this.chkAutoConnect)
                manager.SetValue("PrinterAutoConnect", chkAutoConnect.Checked);
        }

        private void buttonPrintTest_Click(object sender, EventArgs e)
        {
        }
    }
}
