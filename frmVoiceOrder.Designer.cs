namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmVoiceOrder
    {
		/// <summary> 
		/// Обязательная переменная конструктора.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Код, автоматически созданный конструктором форм Windows

		/// <summary> 
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelRecordTimer = new System.Windows.Forms.Label();
            this.labelRecordTime = new System.Windows.Forms.Label();
            this.timerRecording = new System.Windows.Forms.Timer();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.listBoxDistricts = new SyteZa.Windows.Forms.CustomListBox();
            this.labelDistricts = new SyteZa.Windows.Forms.SeparateLabel();
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.buttonStartRecord = new SyteZa.Windows.Forms.ImageButton();
            this.buttonCancel = new SyteZa.Windows.Forms.ImageButton();
            this.buttonOk = new SyteZa.Windows.Forms.ImageButton();
            this.timerOrderTime = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // labelRecordTimer
            // 
            this.labelRecordTimer.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
            this.labelRecordTimer.Location = new System.Drawing.Point(171, 155);
            this.labelRecordTimer.Name = "labelRecordTimer";
            this.labelRecordTimer.Size = new System.Drawing.Size(52, 20);
            this.labelRecordTimer.Text = "00:00";
            // 
            // labelRecordTime
            // 
            this.labelRecordTime.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelRecordTime.Location = new System.Drawing.Point(11, 157);
            this.labelRecordTime.Name = "labelRecordTime";
            this.labelRecordTime.Size = new System.Drawing.Size(156, 16);
            this.labelRecordTime.Tag = "labelRecordTime";
            this.labelRecordTime.Text = "Время записи :";
            // 
            // timerRecording
            // 
            this.timerRecording.Interval = 1000;
            this.timerRecording.Tick += new System.EventHandler(this.timerRecording_Tick);
            // 
            // dtpDate
            // 
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDate.Location = new System.Drawing.Point(102, 100);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new System.Drawing.Size(120, 22);
            this.dtpDate.TabIndex = 1;
            this.dtpDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
            // 
            // dtpTime
            // 
            this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpTime.Location = new System.Drawing.Point(102, 128);
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.ShowUpDown = true;
            this.dtpTime.Size = new System.Drawing.Size(120, 22);
            this.dtpTime.TabIndex = 2;
            this.dtpTime.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
            // 
            // labelDate
            // 
            this.labelDate.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelDate.Location = new System.Drawing.Point(12, 104);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(71, 15);
            this.labelDate.Tag = "labelDate";
            this.labelDate.Text = "Дата:";
            // 
            // labelTime
            // 
            this.labelTime.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelTime.Location = new System.Drawing.Point(13, 131);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(70, 16);
            this.labelTime.Tag = "labelTime";
            this.labelTime.Text = "Время:";
            // 
            // listBoxDistricts
            // 
            this.listBoxDistricts.Location = new System.Drawing.Point(13, 27);
            this.listBoxDistricts.Name = "listBoxDistricts";
            this.listBoxDistricts.Size = new System.Drawing.Size(219, 67);
            this.listBoxDistricts.TabIndex = 0;
            this.listBoxDistricts.Text = "customListBox1";
            this.listBoxDistricts.SelectedIndexChanged += new System.EventHandler(this.listBoxDistricts_SelectedIndexChanged);
            // 
            // labelDistricts
            // 
            this.labelDistricts.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.labelDistricts.Location = new System.Drawing.Point(11, 4);
            this.labelDistricts.Name = "labelDistricts";
            this.labelDistricts.Size = new System.Drawing.Size(221, 16);
            this.labelDistricts.TabIndex = 35;
            this.labelDistricts.TabStop = false;
            this.labelDistricts.Tag = "labelDistricts";
            this.labelDistricts.Text = "separateLabel1";
            // 
            // buttonBack
            // 
            this.buttonBack.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.buttonBack.ImageIndex = 0;
            this.buttonBack.Location = new System.Drawing.Point(12, 269);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.ShowBorder = false;
            this.buttonBack.Size = new System.Drawing.Size(50, 22);
            this.buttonBack.Standard = false;
            this.buttonBack.TabIndex = 19;
            this.buttonBack.TabStop = false;
            this.buttonBack.Transparent = false;
            this.buttonBack.TransparentImageColor = System.Drawing.Color.Magenta;
            this.buttonBack.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonStartRecord
            // 
            this.buttonStartRecord.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.buttonStartRecord.Location = new System.Drawing.Point(12, 186);
            this.buttonStartRecord.Name = "buttonStartRecord";
            this.buttonStartRecord.Size = new System.Drawing.Size(220, 30);
            this.buttonStartRecord.TabIndex = 3;
            this.buttonStartRecord.Tag = "buttonStartRecord";
            this.buttonStartRecord.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonStartRecord.Click += new System.EventHandler(this.buttonStartRecord_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.buttonCancel.Location = new System.Drawing.Point(128, 224);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(109, 30);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Tag = "buttonCancel";
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.buttonOk.Location = new System.Drawing.Point(12, 224);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(99, 30);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Tag = "buttonOk";
            this.buttonOk.Text = "OK";
            this.buttonOk.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // timerOrderTime
            // 
            this.timerOrderTime.Interval = 1000;
            this.timerOrderTime.Tick += new System.EventHandler(this.timerOrderTime_Tick);
            // 
            // frmVoiceOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.labelRecordTimer);
            this.Controls.Add(this.labelRecordTime);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.dtpTime);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.listBoxDistricts);
            this.Controls.Add(this.labelDistricts);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonStartRecord);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Name = "frmVoiceOrder";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.VoiceRecordForm_Closing);
            this.ResumeLayout(false);
		}

        #endregion

        private System.Windows.Forms.Label labelRecordTimer;
        private SyteZa.Windows.Forms.ImageButton buttonCancel;
        private SyteZa.Windows.Forms.ImageButton buttonOk;
        private SyteZa.Windows.Forms.ImageButton buttonStartRecord;
        private System.Windows.Forms.Label labelRecordTime;
        private System.Windows.Forms.Timer timerRecording;
        private SyteZa.Windows.Forms.ImageButton buttonBack;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.Label labelDate;
		private System.Windows.Forms.Label labelTime;
		private SyteZa.Windows.Forms.SeparateLabel labelDistricts;
		private SyteZa.Windows.Forms.CustomListBox listBoxDistricts;
		private System.Windows.Forms.Timer timerOrderTime;
    }
}
