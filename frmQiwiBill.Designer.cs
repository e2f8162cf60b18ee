namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmQiwiBill
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.components = new System.ComponentModel.Container();
            this.txtAmount = new System.Windows.Forms.TextBox();
            this.btnSendQiwiBill = new System.Windows.Forms.Button();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.lblInputAmount = new System.Windows.Forms.Label();
            this.btnCancelQiwiBill = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtAmount
            // 
            this.txtAmount.Location = new System.Drawing.Point(57, 10);
            this.txtAmount.Name = "txtAmount";
            this.txtAmount.Size = new System.Drawing.Size(155, 23);
            this.txtAmount.TabIndex = 3;
            this.txtAmount.Text = "0";
            this.txtAmount.GotFocus += new System.EventHandler(this.txtAmount_GotFocus);
            this.txtAmount.LostFocus += new System.EventHandler(this.txtAmount_LostFocus);
            // 
            // btnSendQiwiBill
            // 
            this.btnSendQiwiBill.Location = new System.Drawing.Point(3, 50);
            this.btnSendQiwiBill.Name = "btnSendQiwiBill";
            this.btnSendQiwiBill.Size = new System.Drawing.Size(160, 35);
            this.btnSendQiwiBill.TabIndex = 4;
            this.btnSendQiwiBill.Text = "Отправить";
            this.btnSendQiwiBill.Click += new System.EventHandler(this.btnSendQiwiBill_Click);
            // 
            // lblInputAmount
            // 
            this.lblInputAmount.Location = new System.Drawing.Point(3, 11);
            this.lblInputAmount.Name = "lblInputAmount";
            this.lblInputAmount.Size = new System.Drawing.Size(56, 21);
            this.lblInputAmount.Text = "Сумма";
            // 
            // btnCancelQiwiBill
            // 
            this.btnCancelQiwiBill.Anchor = System.Windows.Forms.AnchorStyles.Top 
                | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancelQiwiBill.Location = new System.Drawing.Point(317, 50);
            this.btnCancelQiwiBill.Name = "btnCancelQiwiBill";
            this.btnCancelQiwiBill.Size = new System.Drawing.Size(160, 35);
            this.btnCancelQiwiBill.TabIndex = 8;
            this.btnCancelQiwiBill.Text = "Отменить";
            this.btnCancelQiwiBill.Click += new System.EventHandler(this.btnCancelQiwiBill_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.panel1.Controls.Add(this.txtAmount);
            this.panel1.Controls.Add(this.lblInputAmount);
            this.panel1.Location = new System.Drawing.Point(133, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(215, 42);
            // 
            // frmQiwiBill
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 272);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnCancelQiwiBill);
            this.Controls.Add(this.btnSendQiwiBill);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmQiwiBill";
            this.Text = "frmOrderCost";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox txtAmount;
        private System.Windows.Forms.Button btnSendQiwiBill;
        private Microsoft.WindowsCE.Forms.InputPanel SIP;
        private System.Windows.Forms.Label lblInputAmount;
        private System.Windows.Forms.Button btnCancelQiwiBill;
        private System.Windows.Forms.Panel panel1;
    }
}
