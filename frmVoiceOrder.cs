using System;
using System.Collections.Generic;
using SyteZa.Multimedia.Audio;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Resources;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo;
using Mitevo.Common.Diagnostics;
using SyteZa.Windows.Forms;


namespace MiteVo.DRABETRO.DriverClient
{
	public partial class frmVoiceOrder : StackableForm
	{
		#region VariableDecl
		private const byte RECORDING_STOP = 0;
		private const byte RECORDING_START = 1;

		District[] m_districts;

		// Колекция для хранения данных записи
		System.IO.MemoryStream m_recorderStream = null;

		// Объект для записи голосового заказа
		Recorder m_voiceRecorder = null;

		// Время начала записи
		DateTime m_startTime;

		byte m_recordState = RECORDING_STOP;

		int m_selectedDistrict;

		private bool m_bChangeTime = false;

		//сделано для того, чтобы при закрытии формы запись тоже не отправлялась
        private bool m_bSendVoiceOrder = false;


		#endregion

        #region Constructors and Destructors
		public frmVoiceOrder()
		{
		    InitializeComponent();

            ResourceManager images = App.Instance.ImageResources;
            float scale = AppInstance.ScreenScale;

            buttonOk.ImageAlign = ImageAlignment.Left;
            buttonOk.Image  = (Image)images.GetObject("Ok");
            buttonOk.ImageScale = scale;
            buttonCancel.ImageAlign = ImageAlignment.Left;
            buttonCancel.Image = (Image)images.GetObject("Close");
            buttonCancel.ImageScale = scale;
            buttonBack.Image = (Image)images.GetObject("ArrowBack");
            buttonBack.ImageScale = scale;
			
			listBoxDistricts.ScrollBar.Width = (int)(48*scale);

            //на WinMob 6 эта кнопка не нужна
            buttonBack.Visible = AppInstance.WmVersion <= WmVersion.WM5 ? true : false;

			Strings.Translate (this, "AppName");

			App.Instance.DistrictsChanged+=new DistrictsChangedEventHandler(DistrictsChanged);
            // Fills the list immediately with the current districts, since the event only fires on
            // later changes.
            DistrictsChanged(App.Instance.Districts);
		}

		#endregion

        #region Properties
		// Интерфейс для управления записью голоса
		public byte RecordState
		{
			get
			{
				return m_recordState;
			}

			set
			{
                // Setting the same state twice does nothing, so repeated stops from Cancel,
                // Closing and CommitAction are harmless.
                if (m_recordState != value)
                {
                    m_recordState = value;

                    switch (m_recordState)
                    {
                        case RECORDING_START:
                            {
                                // A fresh stream and recorder are made on every start, so a retry
                                // never mixes with data from the previous take.
                                m_recorderStream = new MemoryStream();
                                m_voiceRecorder = new Recorder();
                                m_voiceRecorder.RecordFinished += new WaveFinishedHandler(OnRecordFinished);

                                // The recording runs for at most 15 seconds into the memory stream
                                // in AMR 12.2 format; OnRecordFinished fires when it ends or is
                                // stopped.
                                m_voiceRecorder.RecordFor(m_recorderStream, Consts.VOICERECORD_MAX_SECONDS, SoundFormats.WallceAmr122 );

                                m_startTime = System.DateTime.Now;
                                labelRecordTimer.Text = "00:00";
                                break;
                            }
                        case RECORDING_STOP:
                            {
                                // The recorder is null if no recording was started, and Dispose
                                // may throw; either case is swallowed so stopping always reaches
                                // the timer and App flag updates below.
                                try
                                {
                                    m_voiceRecorder.Dispose();
                                    m_voiceRecorder = null;
                                }
                                catch
                                {
                                }

                                break;
                            }
                    }

                    timerRecording.Enabled = (m_recordState == RECORDING_START);

                    // Sets the application-wide recording flag so other parts of the client can
                    // see that the microphone is in use.
                    App.Instance.VoiceRecording = (m_recordState == RECORDING_START);
                }
			}
		}

        #endregion



        #region Override Methods
        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ThemeManager.CurrentTheme().GetControlColor("StatusBarBackColor");
        }

		public override void RealignControls()
		{
			if (Visible)
			{
				int spc = App.Instance.BorderOffset;
				int sbh = App.Instance.StatusBarHeight;
				int bh = App.Instance.BorderWidth;
                float scale = AppInstance.ScreenScale;

				int width, buttonHeight;

				listBoxDistricts.ItemHeight = (int)(40*scale);

				// Portrait: controls stack in one column with OK and Cancel sharing the bottom
				// row. Landscape: districts and recording on the left, date, time and buttons in a
				// right column.
				if (Height > Width)
				{
					width = Width - 2*spc;
					// A fixed 240 units wide, scaled, for the pickers; with scale 1 and spc 4 the
					// pickers start at Width-244.
					buttonHeight = (int)(240 * scale);

					labelDistricts.Bounds = new Rectangle(spc, 0, width, labelDistricts.Height);
					listBoxDistricts.Bounds = new Rectangle(spc, labelDistricts.Bottom + 2, width, 3 * listBoxDistricts.ItemHeight);
					labelDate.Bounds = new Rectangle(spc, listBoxDistricts.Bottom + spc + 3, labelDate.Width, labelDate.Height);
					dtpDate.Bounds = new Rectangle(Width - spc - buttonHeight,  listBoxDistricts.Bottom + spc, buttonHeight, dtpDate.Height);
					labelTime.Bounds = new Rectangle(spc, dtpDate.Bottom + spc + 6, labelTime.Width, labelTime.Height);
					dtpTime.Bounds = new Rectangle(Width - spc - buttonHeight, dtpDate.Bottom + spc, buttonHeight, dtpTime.Height);
					labelRecordTime.Bounds = new Rectangle(spc, dtpTime.Bottom + 2 * spc + (labelRecordTimer.Height - labelRecordTime.Height) / 2, labelRecordTime.Width, labelRecordTime.Height);
					labelRecordTimer.Bounds = new Rectangle(Width - spc - labelRecordTimer.Width, dtpTime.Bottom + 2 * spc, labelRecordTimer.Width, dtpTime.Height);
					buttonStartRecord.Bounds = new Rectangle(spc, labelRecordTimer.Bottom + 2 * spc, width, buttonStartRecord.Height);
					buttonOk.Bounds = new Rectangle(spc, Height - sbh - buttonOk.Height - spc, (Width-4*spc)/2, buttonOk.Height);
					buttonCancel.Bounds = new Rectangle(buttonOk.Right + 2 * spc, Height - sbh - buttonCancel.Height - spc, (Width-4*spc)/2, buttonCancel.Height);
				}
				else
				{
					buttonHeight = (int)(402 * scale);
					width = Width - buttonHeight - 3*spc;
					labelDistricts.Bounds = new Rectangle(spc, 0, buttonHeight, labelDistricts.Height);
					listBoxDistricts.Bounds = new Rectangle(spc, labelDistricts.Bottom + 2, buttonHeight, 5 * listBoxDistricts.ItemHeight);
					labelRecordTime.Bounds = new Rectangle(spc, listBoxDistricts.Bottom + spc + 2 + (labelRecordTimer.Height - labelRecordTime.Height) / 2, labelRecordTime.Width, labelRecordTime.Height);
					labelRecordTimer.Bounds = new Rectangle(spc + buttonHeight - labelRecordTimer.Width + 2, listBoxDistricts.Bottom + spc + 2, labelRecordTimer.Width, dtpTime.Height);
					buttonStartRecord.Bounds = new Rectangle(spc, Height - sbh - buttonStartRecord.Height - spc, buttonHeight, buttonStartRecord.Height);
					labelDate.Bounds = new Rectangle(buttonHeight + 2 * spc, 2, labelDate.Width, labelDate.Height);
					dtpDate.Bounds = new Rectangle(buttonHeight + 2 * spc, labelDate.Bottom + spc, width, dtpDate.Height);
					labelTime.Bounds = new Rectangle(buttonHeight + 2 * spc, dtpDate.Bottom + spc, width, labelTime.Height);
					dtpTime.Bounds = new Rectangle(buttonHeight + 2 * spc, labelTime.Bottom + spc, width, dtpTime.Height);
					buttonOk.Bounds = new Rectangle(buttonHeight + 2 * spc, Height - sbh - 2 * buttonOk.Height - 2 * spc, width, buttonOk.Height);
					buttonCancel.Bounds = new Rectangle(buttonHeight + 2 * spc, Height - sbh - buttonCancel.Height - spc, width, buttonCancel.Height);
				}

				// Sits inside the status bar area below the form content, offset by the border
				// width.
				buttonBack.Bounds = new Rectangle(4, Height - sbh + bh, buttonBack.Width, sbh - bh);
			}
		}

		public override void UpdateData()
        {
            labelRecordTimer.Text = "00:00";

            buttonStartRecord.Enabled = false;
            
            // включается при нажатии кнопки записи
            buttonOk.Enabled = false; 

            // Clearing the selection disables the record button until a district is chosen.
            listBoxDistricts.SelectedIndex = -1;

            // запускаем обновление даты и времени
            timerOrderTime.Enabled = true;

            //сделано для того, чтобы при закрытии формы запись тоже не отправлялась
            //изменить это поведение можно здесь
            this.m_bSendVoiceOrder = false;
		}

		public override void CommitAction(int action)
		{
			if (action == (int)FormAction.FORM_OK)
			{
				RecordState = RECORDING_STOP;
				App.Instance.FormStack.Pop((uint)FormAction.FORM_OK);
			}
		}

		private void OnRecordFinished()
		{
		    try
		    {
                // Only an OK press sets this flag, so a stop from Cancel, Back, closing the form
                // or deselecting the district skips the send path and just pops the form.
                if (m_bSendVoiceOrder)
                {
                    byte[] soundData = null;

                    try
                    {
                        soundData = m_recorderStream.ToArray();
                    }
                    catch { }

                    // запись длиной 256 байт считается пустой
                    if ( soundData != null && soundData.Length == 256 )
                    {
                        soundData = null;
                    }

                    if ( soundData == null || soundData.Length <= 256 )
                    {
                        DialogResult dialogResult = App.Instance.ShowMessageBox( Strings.MsgSoundRecordError, Strings.StrInformation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 );
                        
                        // повторять запись не стали, выходим
                        if ( dialogResult == DialogResult.No )
                            App.Instance.FormStack.Pop( (uint)FormAction.FORM_OK );
                    }
                }
                else
                {
                    SetRecordState(RECORDING_STOP);
                    App.Instance.FormStack.Pop((uint)FormAction.FORM_OK);
                }
            }

            catch
            {
            }

            // Reset after every finish so the next stop does not send unless OK is pressed again.
            m_bSendVoiceOrder = false;

            Application.DoEvents();
		}


        #endregion

        #region EventHandlers
        private void DistrictsChanged(District[] districts)
        {
        	m_districts = districts;

            listBoxDistricts.BeginUpdate();
            listBoxDistricts.Items.Clear();

			if (m_districts != null)
			{
				for (int i = 0; i < m_districts.Length; i++)
				{
				    listBoxDistricts.Items.Add(m_districts[i]);
				}
			}

			// Selecting index 0 also runs on an empty list; SelectedIndexChanged then checks the
			// index against m_districts.Length.
			listBoxDistricts.SelectedIndex = 0;
			listBoxDistricts.TopIndex = 0;
            listBoxDistricts.EndUpdate();
        }

        // обновляем таймер записи
        private void timerRecording_Tick(object sender, EventArgs e)
        {
			TimeSpan recordTime = DateTime.Now - m_startTime;

			// TimeSpan.ToString gives "hh:mm:ss"; dropping the first three characters leaves
			// "mm:ss", e.g. "00:01:07" becomes "01:07". Records of an hour or more would lose the
			// hours.
			labelRecordTimer.Text = recordTime.ToString().Remove(0,3);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                int index = listBoxDistricts.SelectedIndex;
                // Without a valid district OK does nothing and the recording keeps running.
                if (index >= 0 && index < m_districts.Length)
                {
					m_selectedDistrict = index;
                    m_bSendVoiceOrder = true;
					// The stop triggers OnRecordFinished, which sends the order or offers a retry
					// while m_bSendVoiceOrder is true.
					RecordState = RECORDING_STOP;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // While recording, Cancel only stops the recording; a second press closes the form.
            if (RecordState == RECORDING_START)
            {
                RecordState = RECORDING_STOP;
            }
            else
            {
                App.Instance.FormStack.Pop((uint)FormAction.FORM_OK);
            }
        }

        private void buttonStartRecord_Click(object sender, EventArgs e)
        {
            // OK is enabled before the start attempt, so it stays enabled even if recording fails.
            buttonOk.Enabled = true;

            try
            {
                RecordState = RECORDING_START;
            }
            catch
            {
                // может не быть микрофона вообще
                RecordState = RECORDING_STOP;

                Application.DoEvents();
                MessageBox.Show(Strings.MsgSoundRecordError, Strings.StrInformation);
            }
        }

        // при закрытии формы останавливаем запись
        private void VoiceRecordForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RecordState = RECORDING_STOP;
        }
        #endregion



        #region Delegates


        public delegate void RecordStateChangedEventHandler(byte state);

        #endregion

        protected override void FromStackCleanUp()
        {
            
        }

        private void SetRecordState(byte state)
        {
            if (this.InvokeRequired)
            {
                // Marshals the state change onto the UI thread, since the setter touches controls
                // and timers.
                this.BeginInvoke(new RecordStateChangedEventHandler(SetRecordState), new object[] { state });
            }
            else
            {
                RecordState = state;
            }
        }

        private void listBoxDistricts_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = listBoxDistricts.SelectedIndex;
            // m_districts must be non-null here; the bounds check also covers -1 when nothing is
            // selected.
            bool bSelected = (index >= 0 && index < m_districts.Length);

            // As in frmKeyBoard, recording needs at least one audio input device.
            buttonStartRecord.Enabled = bSelected && Recorder.NumDevices >= 1;

            // Losing the district selection mid-recording stops the recording without sending it.
            if (!bSelected && m_recordState == RECORDING_START)
            {
                RecordState = RECORDING_STOP;
            }
        }


        private void dtpDate_ValueChanged(object sender, EventArgs e)
        {
            // A change made by the driver (not by the timer) stops the live clock, so the picked
            // date and time are kept. Both pickers share this handler.
            if (!m_bChangeTime)
                timerOrderTime.Enabled = false;
        }

        private void timerOrderTime_Tick(object sender, EventArgs e)
        {
            // The flag marks these ValueChanged events as coming from the timer, so
            // dtpDate_ValueChanged keeps the timer running.
            m_bChangeTime = true;
            dtpDate.Value = System.DateTime.Now;
            dtpTime.Value = System.DateTime.Now;

            m_bChangeTime = false;
        }
    }
}
