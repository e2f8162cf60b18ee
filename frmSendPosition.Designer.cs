namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmSendPosition
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox textPostcode;
        private System.Windows.Forms.TextBox textHouseNumber;
        private System.Windows.Forms.TextBox textStreet;
        private System.Windows.Forms.TextBox textObjectName;
        private Microsoft.WindowsCE.Forms.InputPanel SIP;
        private System.Windows.Forms.ComboBox comboCity;
        private System.Windows.Forms.Label labelCity;
        private System.Windows.Forms.Label labelObject;
        private System.Windows.Forms.Label labelStreet;
        private System.Windows.Forms.Label labelPostcode;
        private System.Windows.Forms.Label labelHouseNumber;
        private System.Windows.Forms.PictureBox picAddress;
        private System.Windows.Forms.PictureBox picObject;
        private System.Windows.Forms.PictureBox picPostcode;
        private System.Windows.Forms.PictureBox picParking;
        private System.Windows.Forms.PictureBox picGps;
        private System.Windows.Forms.PictureBox picSend;
        private MiteVo.DRABETRO.DriverClient.Controls.MultiLineListBox listboxParkings;
        private System.Windows.Forms.ListBox listboxAutoComplete;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSendPosition));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.textPostcode = new System.Windows.Forms.TextBox();
            this.textObjectName = new System.Windows.Forms.TextBox();
            this.textHouseNumber = new System.Windows.Forms.TextBox();
            this.textStreet = new System.Windows.Forms.TextBox();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.comboCity = new System.Windows.Forms.ComboBox();
            this.labelCity = new System.Windows.Forms.Label();
            this.labelObject = new System.Windows.Forms.Label();
            this.labelStreet = new System.Windows.Forms.Label();
            this.labelPostcode = new System.Windows.Forms.Label();
            this.labelHouseNumber = new System.Windows.Forms.Label();
            this.picAddress = new System.Windows.Forms.PictureBox();
            this.picObject = new System.Windows.Forms.PictureBox();
            this.picPostcode = new System.Windows.Forms.PictureBox();
            this.picParking = new System.Windows.Forms.PictureBox();
            this.picGps = new System.Windows.Forms.PictureBox();
            this.picSend = new System.Windows.Forms.PictureBox();
            this.listboxParkings = new MiteVo.DRABETRO.DriverClient.Controls.MultiLineListBox();
            this.listboxAutoComplete = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // textPostcode
            // 
            this.textPostcode.Location = new System.Drawing.Point(14, 186);
            this.textPostcode.Name = "textPostcode";
            this.textPostcode.Size = new System.Drawing.Size(240, 23);
            this.textPostcode.TabIndex = 6;
            this.textPostcode.Tag = "textPostcode";
            this.textPostcode.TextChanged += new System.EventHandler(this.textPostcode_TextChanged);
            this.textPostcode.GotFocus += new System.EventHandler(this.TextBoxtGotFocus);
            this.textPostcode.LostFocus += new System.EventHandler(this.TextBoxtLostFocus);
            // 
            // textObjectName
            // 
            this.textObjectName.Location = new System.Drawing.Point(14, 145);
            this.textObjectName.Name = "textObjectName";
            this.textObjectName.Size = new System.Drawing.Size(240, 23);
            this.textObjectName.TabIndex = 6;
            this.textObjectName.Tag = "textObjectName";
            this.textObjectName.TextChanged += new System.EventHandler(this.textObjectName_TextChanged);
            this.textObjectName.GotFocus += new System.EventHandler(this.TextBoxtGotFocus);
            this.textObjectName.LostFocus += new System.EventHandler(this.TextBoxtLostFocus);
            // 
            // textHouseNumber
            // 
            this.textHouseNumber.Location = new System.Drawing.Point(14, 104);
            this.textHouseNumber.Name = "textHouseNumber";
            this.textHouseNumber.Size = new System.Drawing.Size(240, 23);
            this.textHouseNumber.TabIndex = 6;
            this.textHouseNumber.Tag = "textHouseNumber";
            this.textHouseNumber.GotFocus += new System.EventHandler(this.TextBoxtGotFocus);
            this.textHouseNumber.LostFocus += new System.EventHandler(this.TextBoxtLostFocus);
            // 
            // textStreet
            // 
            this.textStreet.Location = new System.Drawing.Point(14, 63);
            this.textStreet.Name = "textStreet";
            this.textStreet.Size = new System.Drawing.Size(240, 23);
            this.textStreet.TabIndex = 6;
            this.textStreet.Tag = "textStreet";
            this.textStreet.TextChanged += new System.EventHandler(this.textStreet_TextChanged);
            this.textStreet.GotFocus += new System.EventHandler(this.TextBoxtGotFocus);
            this.textStreet.LostFocus += new System.EventHandler(this.TextBoxtLostFocus);
            // 
            // comboCity
            // 
            this.comboCity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCity.Location = new System.Drawing.Point(11, 24);
            this.comboCity.Name = "comboCity";
            this.comboCity.Size = new System.Drawing.Size(240, 23);
            this.comboCity.TabIndex = 9;
            this.comboCity.Tag = "comboCity";
            this.comboCity.LostFocus += new System.EventHandler(this.TextBoxtLostFocus);
            this.comboCity.GotFocus += new System.EventHandler(this.TextBoxtGotFocus);
            // 
            // labelCity
            // 
            this.labelCity.Location = new System.Drawing.Point(68, 8);
            this.labelCity.Name = "labelCity";
            this.labelCity.Size = new System.Drawing.Size(100, 13);
            this.labelCity.Tag = "labelCity";
            this.labelCity.Text = "City:";
            // 
            // labelObject
            // 
            this.labelObject.Location = new System.Drawing.Point(77, 82);
            this.labelObject.Name = "labelObject";
            this.labelObject.Size = new System.Drawing.Size(100, 13);
            this.labelObject.Tag = "labelObject";
            this.labelObject.Text = "Object:";
            // 
            // labelStreet
            // 
            this.labelStreet.Location = new System.Drawing.Point(77, 128);
            this.labelStreet.Name = "labelStreet";
            this.labelStreet.Size = new System.Drawing.Size(100, 13);
            this.labelStreet.Tag = "labelStreet";
            this.labelStreet.Text = "Street:";
            // 
            // labelPostcode
            // 
            this.labelPostcode.Location = new System.Drawing.Point(68, 49);
            this.labelPostcode.Name = "labelPostcode";
            this.labelPostcode.Size = new System.Drawing.Size(100, 13);
            this.labelPostcode.Tag = "labelPostcode";
            this.labelPostcode.Text = "Postcode:";
            // 
            // labelHouseNumber
            // 
            this.labelHouseNumber.Location = new System.Drawing.Point(77, 169);
            this.labelHouseNumber.Name = "labelHouseNumber";
            this.labelHouseNumber.Size = new System.Drawing.Size(100, 13);
            this.labelHouseNumber.Tag = "labelHouseNumber";
            this.labelHouseNumber.Text = "House:";
            // 
            // picAddress
            // 
            this.picAddress.Image = ((System.Drawing.Image)(resources.GetObject("picAddress.Image")));
            this.picAddress.Location = new System.Drawing.Point(103, 217);
            this.picAddress.Name = "picAddress";
            this.picAddress.Size = new System.Drawing.Size(48, 48);
            this.picAddress.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picAddress.Click += new System.EventHandler(this.picAddress_Click);
            this.picAddress.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // picObject
            // 
            this.picObject.Image = ((System.Drawing.Image)(resources.GetObject("picObject.Image")));
            this.picObject.Location = new System.Drawing.Point(253, 218);
            this.picObject.Name = "picObject";
            this.picObject.Size = new System.Drawing.Size(48, 48);
            this.picObject.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picObject.Click += new System.EventHandler(this.picObject_Click);
            this.picObject.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // picPostcode
            // 
            this.picPostcode.Image = ((System.Drawing.Image)(resources.GetObject("picPostcode.Image")));
            this.picPostcode.Location = new System.Drawing.Point(203, 218);
            this.picPostcode.Name = "picPostcode";
            this.picPostcode.Size = new System.Drawing.Size(48, 48);
            this.picPostcode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picPostcode.Click += new System.EventHandler(this.picPostcode_Click);
            this.picPostcode.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // picParking
            // 
            this.picParking.Image = ((System.Drawing.Image)(resources.GetObject("picParking.Image")));
            this.picParking.Location = new System.Drawing.Point(53, 217);
            this.picParking.Name = "picParking";
            this.picParking.Size = new System.Drawing.Size(48, 48);
            this.picParking.Click += new System.EventHandler(this.picParking_Click);
            this.picParking.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // picGps
            // 
            this.picGps.Image = ((System.Drawing.Image)(resources.GetObject("picGps.Image")));
            this.picGps.Location = new System.Drawing.Point(304, 218);
            this.picGps.Name = "picGps";
            this.picGps.Size = new System.Drawing.Size(48, 48);
            this.picGps.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picGps.Click += new System.EventHandler(this.picGps_Click);
            this.picGps.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // picSend
            // 
            this.picSend.Image = ((System.Drawing.Image)(resources.GetObject("picSend.Image")));
            this.picSend.Location = new System.Drawing.Point(153, 217);
            this.picSend.Name = "picSend";
            this.picSend.Size = new System.Drawing.Size(48, 48);
            this.picSend.Click += new System.EventHandler(this.buttonSend_Click);
            this.picSend.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // listboxParkings
            // 
            this.listboxParkings.Location = new System.Drawing.Point(304, 3);
            this.listboxParkings.Name = "listboxParkings";
            this.listboxParkings.Size = new System.Drawing.Size(180, 117);
            this.listboxParkings.TabIndex = 13;
            this.listboxParkings.Text = "listboxParkings";
            this.listboxParkings.Click += new System.EventHandler(this.listboxParkings_Click);
            // 
            // listboxAutoComplete
            // 
            this.listboxAutoComplete.Location = new System.Drawing.Point(367, 131);
            this.listboxAutoComplete.Name = "listboxAutoComplete";
            this.listboxAutoComplete.Size = new System.Drawing.Size(100, 98);
            this.listboxAutoComplete.TabIndex = 25;
            this.listboxAutoComplete.Visible = false;
            this.listboxAutoComplete.LostFocus += new System.EventHandler(this.listboxAutoComplete_LostFocus);
            this.listboxAutoComplete.SelectedIndexChanged += new System.EventHandler(this.listboxAutoComplete_SelectedIndexChanged);
            // 
            // frmSendPosition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(500, 268);
            this.ControlBox = false;
            this.Controls.Add(this.listboxAutoComplete);
            this.Controls.Add(this.listboxParkings);
            this.Controls.Add(this.picSend);
            this.Controls.Add(this.picGps);
            this.Controls.Add(this.picParking);
            this.Controls.Add(this.picPostcode);
            this.Controls.Add(this.picObject);
            this.Controls.Add(this.picAddress);
            this.Controls.Add(this.labelHouseNumber);
            this.Controls.Add(this.labelPostcode);
            this.Controls.Add(this.labelStreet);
            this.Controls.Add(this.labelObject);
            this.Controls.Add(this.labelCity);
            this.Controls.Add(this.comboCity);
            this.Controls.Add(this.textPostcode);
            this.Controls.Add(this.textObjectName);
            this.Controls.Add(this.textHouseNumber);
            this.Controls.Add(this.textStreet);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "frmSendPosition";
            this.Text = "frmSendPosition";
            this.Click += new System.EventHandler(this.frmSendPosition_Click);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
