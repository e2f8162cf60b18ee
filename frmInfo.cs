using System;
using System.Drawing;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Shown while the menu's Connect runs: which server is being connected to. AppInstance takes
    /// the screen away when the attempt is over.
    /// </summary>
    public class frmInfo : SettingsForm
    {
        private System.ComponentModel.IContainer components = null;
        private SyteZa.Windows.Forms.SeparateLabel labelInfoCaption;
        private Label labelInfoText;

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
            this.labelInfoCaption = new SyteZa.Windows.Forms.SeparateLabel();
            this.labelInfoText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelInfoCaption
            // 
            this.labelInfoCaption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelInfoCaption.Location = new System.Drawing.Point(7, 3);
            this.labelInfoCaption.Name = "labelInfoCaption";
            this.labelInfoCaption.Size = new System.Drawing.Size(226, 16);
            this.labelInfoCaption.TabIndex = 0;
            this.labelInfoCaption.Tag = "labelInfoCaption";
            this.labelInfoCaption.Text = "Соединение";
            // 
            // labelInfoText
            // 
            this.labelInfoText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelInfoText.Location = new System.Drawing.Point(8, 25);
            this.labelInfoText.Name = "labelInfoText";
            this.labelInfoText.Size = new System.Drawing.Size(224, 120);
            this.labelInfoText.TabIndex = 1;
            this.labelInfoText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.labelInfoText);
            this.Controls.Add(this.labelInfoCaption);
            this.Name = "frmInfo";
            this.Text = "frmInfo";
            this.ResumeLayout(false);
        }

        public frmInfo()
        {
            InitializeComponent();
            Size = Screen.PrimaryScreen.Bounds.Size;
            FormBorderStyle = FormBorderStyle.None;
            Strings.Translate(this, "AppName");
        }

        public override void RealignControls()
        {
            int offset = App.Instance.BorderOffset;
            labelInfoCaption.Bounds = new Rectangle(offset, offset, Width - 2 * offset, labelInfoCaption.Height);
            labelInfoText.Bounds = new Rectangle(offset, labelInfoCaption.Bottom + 2 * offset, Width - 2 * offset,
                Height - labelInfoCaption.Bottom - 3 * offset - App.Instance.StatusBarHeight);
        }

        /// <summary>
        /// Shows the server address and port from the settings.
        /// </summary>
        public override void UpdateData()
        {
            try
            {
                labelInfoText.Text = string.Format("{0}\r\n\r\n{1}:{2}", Strings.StrServerConnecting,
                    App.Instance.Settings.GetString("ServerIpAddress"), App.Instance.Settings.GetString("ServerPortNumber"));
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
    }
}
