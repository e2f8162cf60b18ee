#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using SyteZa.Windows.Forms;

#endregion

namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmUserSelection
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.listBoxSelect = new SyteZa.Windows.Forms.CustomListBox();
            this.labelUserNames = new SyteZa.Windows.Forms.SeparateLabel();
            this.checkBoxAutoLogin = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // listBoxSelect
            // 
            this.listBoxSelect.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.listBoxSelect.ItemHeight = 30;
            this.listBoxSelect.LineColor = System.Drawing.SystemColors.WindowFrame;
            this.listBoxSelect.Location = new System.Drawing.Point(17, 22);
            this.listBoxSelect.Name = "listBoxSelect";
            this.listBoxSelect.Size = new System.Drawing.Size(207, 233);
            this.listBoxSelect.TabIndex = 0;
            this.listBoxSelect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxSelect_MouseDown);
            this.listBoxSelect.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxSelect_KeyPress);
            // 
            // labelUserNames
            // 
            this.labelUserNames.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelUserNames.Location = new System.Drawing.Point(17, 0);
            this.labelUserNames.Name = "labelUserNames";
            this.labelUserNames.Size = new System.Drawing.Size(207, 16);
            this.labelUserNames.TabIndex = 20;
            this.labelUserNames.TabStop = false;
            this.labelUserNames.Tag = "labelUserNames";
            this.labelUserNames.Text = "separateLabel1";
            // 
            // checkBoxAutoLogin
            // 
            this.checkBoxAutoLogin.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.None);
            this.checkBoxAutoLogin.Location = new System.Drawing.Point(70, 245);
            this.checkBoxAutoLogin.Name = "checkBoxAutoLogin";
            this.checkBoxAutoLogin.Size = new System.Drawing.Size(100, 20);
            this.checkBoxAutoLogin.TabIndex = 21;
            this.checkBoxAutoLogin.Text = "Запомнить";
            // 
            // frmUserSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxAutoLogin);
            this.Controls.Add(this.listBoxSelect);
            this.Controls.Add(this.labelUserNames);
            this.Name = "frmUserSelection";
            this.Text = "frmUserSelection";
            this.GotFocus += new System.EventHandler(this.frmUserSelection_GotFocus);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmUserSelection_Closing);
            this.ResumeLayout(false);

        }

        #endregion

        private CustomListBox listBoxSelect;
        private SeparateLabel labelUserNames;
        private System.Windows.Forms.CheckBox checkBoxAutoLogin;
    }
}
