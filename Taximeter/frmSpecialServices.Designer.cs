using System;
using System.Windows.Forms;
using SyteZa.MiteVo.Tariffs2;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    partial class frmSpecialServices {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Anchor = (AnchorStyles.Left | AnchorStyles.Right)
                                 | AnchorStyles.Top | AnchorStyles.Bottom;
            this.panel1.AutoScroll = true;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(638, 426);
            //
            // button1
            //
            this.button1.Anchor = (AnchorStyles.Bottom)
                                                     | AnchorStyles.None;
            this.button1.Location = new System.Drawing.Point(283, 432);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 20);
            this.button1.TabIndex = 1;
            this.button1.Text = "Закрыть";
            this.button1.Click += new System.EventHandler(this.Button1Click);
            //
            // frmSpecialServices
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSpecialServices";
            this.Text = "Спец услуги";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
    }
}
