namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmPrinterPreferences
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private SyteZa.Windows.Forms.ImageButton buttonBack;
        private System.Windows.Forms.CheckBox chkAutoConnect;
        private System.Windows.Forms.Label labelAutoConnect;
        private System.Windows.Forms.Label labelBaudRate;
        private System.Windows.Forms.ComboBox cmbBaudRate;
        private System.Windows.Forms.ComboBox cmbPort;
        private System.Windows.Forms.Label labelPort;
        private SyteZa.Windows.Forms.ImageButton buttonDeviceConnect;
        private SyteZa.Windows.Forms.ImageButton buttonPrintTest;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.chkAutoConnect = new System.Windows.Forms.CheckBox();
            this.labelAutoConnect = new System.Windows.Forms.Label();
            this.labelBaudRate = new System.Windows.Forms.Label();
            this.cmbBaudRate = new System.Windows.Forms.ComboBox();
            this.cmbPort = new System.Windows.Forms.ComboBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.buttonDeviceConnect = new SyteZa.Windows.Forms.ImageButton();
            this.buttonPrintTest = new SyteZa.Windows.Forms.ImageButton();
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
            // chkAutoConnect
            // 
            this.chkAutoConnect.Location = new System.Drawing.Point(207, 65);
            this.chkAutoConnect.Name = "chkAutoConnect";
            this.chkAutoConnect.Size = new System.Drawing.Size(20, 20);
            this.chkAutoConnect.TabIndex = 2;
            this.chkAutoConnect.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelAutoConnect
            // 
            this.labelAutoConnect.Location = new System.Drawing.Point(15, 65);
            this.labelAutoConnect.Name = "labelAutoConnect";
            this.labelAutoConnect.Size = new System.Drawing.Size(175, 16);
            this.labelAutoConnect.Tag = "labelAutoConnect";
            this.labelAutoConnect.Text = "Автоматическое соединение";
            // 
            // labelBaudRate
            // 
            this.labelBaudRate.Location = new System.Drawing.Point(15, 36);
            this.labelBaudRate.Name = "labelBaudRate";
            this.labelBaudRate.Size = new System.Drawing.Size(66, 15);
            this.labelBaudRate.Tag = "labelBaudRate";
            this.labelBaudRate.Text = "Baud-Rate:";
            // 
            // cmbBaudRate
            // 
            this.cmbBaudRate.Items.Add("4800");
            this.cmbBaudRate.Items.Add("9600");
            this.cmbBaudRate.Items.Add("19200");
            this.cmbBaudRate.Items.Add("28800");
            this.cmbBaudRate.Items.Add("33600");
            this.cmbBaudRate.Location = new System.Drawing.Point(146, 36);
            this.cmbBaudRate.Name = "cmbBaudRate";
            this.cmbBaudRate.Size = new System.Drawing.Size(81, 22);
            this.cmbBaudRate.TabIndex = 1;
            this.cmbBaudRate.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // cmbPort
            // 
            this.cmbPort.Items.Add("1");
            this.cmbPort.Items.Add("2");
            this.cmbPort.Items.Add("3");
            this.cmbPort.Items.Add("4");
            this.cmbPort.Items.Add("5");
            this.cmbPort.Items.Add("6");
            this.cmbPort.Items.Add("7");
            this.cmbPort.Items.Add("8");
            this.cmbPort.Items.Add("9");
            this.cmbPort.Items.Add("10");
            this.cmbPort.Location = new System.Drawing.Point(146, 9);
            this.cmbPort.Name = "cmbPort";
            this.cmbPort.Size = new System.Drawing.Size(81, 22);
            this.cmbPort.TabIndex = 0;
            this.cmbPort.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(15, 9);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(49, 15);
            this.labelPort.Tag = "labelPort";
            this.labelPort.Text = "Port:";
            // 
            // buttonDeviceConnect
            // 
            this.buttonDeviceConnect.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonDeviceConnect.Location = new System.Drawing.Point(157, 91);
            this.buttonDeviceConnect.Name = "buttonDeviceConnect";
            this.buttonDeviceConnect.Size = new System.Drawing.Size(70, 25);
            this.buttonDeviceConnect.TabIndex = 3;
            this.buttonDeviceConnect.Tag = "buttonDeviceConnect";
            this.buttonDeviceConnect.TransparentImageColor = System.Drawing.Color.Fuchsia;
            // 
            // buttonPrintTest
            // 
            this.buttonPrintTest.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonPrintTest.Location = new System.Drawing.Point(31, 158);
            this.buttonPrintTest.Name = "buttonPrintTest";
            this.buttonPrintTest.Size = new System.Drawing.Size(178, 25);
            this.buttonPrintTest.TabIndex = 4;
            this.buttonPrintTest.Tag = "buttonPrintTest";
            this.buttonPrintTest.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonPrintTest.Click += new System.EventHandler(this.buttonPrintTest_Click);
            // 
            // frmPrinterPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.buttonPrintTest);
            this.Controls.Add(this.buttonDeviceConnect);
            this.Controls.Add(this.chkAutoConnect);
            this.Controls.Add(this.labelAutoConnect);
            this.Controls.Add(this.labelBaudRate);
            this.Controls.Add(this.cmbBaudRate);
            this.Controls.Add(this.cmbPort);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.buttonBack);
            this.Name = "frmPrinterPreferences";
            this.Text = "frmPrinterPreferences";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
