/*
 * Presents a full-screen text-entry form that edits a copy of a caller's text box and can attach a
 * short voice recording. A caller sets ActiveTextBox, whose text and selection are copied into
 * textBoxInput. Accept copies them back, pops the form off App.Instance.FormStack and raises
 * InputAccepted with the text and any recorded bytes; Cancel raises it with an empty string
 * instead. Recording is driven by the private RecordState setter: start creates a Recorder writing
 * into a MemoryStream and starts the elapsed-time timer, and stop disposes the recorder.
 * Completion arrives through OnRecordFinished, which queues CompleteRecordThreadProc; that method
 * marshals to the UI thread, captures the stream bytes and, if Accept was pressed mid-recording,
 * finishes the accept there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using SyteZa.Multimedia.Audio;

using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using SyteZa.MiteVo.Data;

using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Custom keyboard.
	/// </summary>
	public class frmKeyBoard : StackableForm
	{
		#region Contants

		/// <summary>
		/// Values held in m_recordState; the RecordState setter acts only on a transition between
		/// these two.
		/// </summary>
		private const byte RECORDING_STOP = 0x00;
		private const byte RECORDING_START = 0x01;

		#endregion

		#region Variables and constructors

		private System.ComponentModel.IContainer components;
		private ImageButton buttonAccept;
		private ImageButton buttonCancel;
		private ImageButton buttonLeft;
		private ImageButton buttonRight;
		private KeyBoard inputPanel;
		private TextBox textBoxInput;
        private Panel panelVoiceRecording;
        private Label labelRecordTimer;
        private ImageButton buttonRemoveRecord;
        private ImageButton buttonPlayRecord;
        private ImageButton buttonStartRecord;
        private ImageButton buttonStopRecord;
        private System.Windows.Forms.Timer timerRecordTime;
        private Microsoft.WindowsCE.Forms.InputPanel SIP;

		/// <summary>
		/// Caller's text box whose text and selection are mirrored into textBoxInput; set to null
		/// when the form is accepted or cancelled.
		/// </summary>
		private TextBox m_activeTextBox;
		private bool m_bAdvancedStyle;
		/// <summary>
		/// Read by RealignControls to reserve room for the recording panel; accept and cancel reset
		/// it directly without a relayout.
		/// </summary>
		private bool m_bRcordingEnabled;
		/// <summary>
		/// Recreated on each recording start; CompleteRecordThreadProc turns its contents into
		/// m_recordData.
		/// </summary>
		private MemoryStream m_recorderStream;
		private Recorder m_voiceRecorder;
		/// <summary>
		/// Bytes of the last completed recording, or null when there is none; passed to
		/// InputAccepted and to playback.
		/// </summary>
		private byte[] m_recordData;

		/// <summary>
		/// Set when recording starts; each timer tick subtracts it from DateTime.Now to show the
		/// elapsed time.
		/// </summary>
		private DateTime m_recordStartTime;
		private byte m_recordState = RECORDING_STOP;
		/// <summary>
		/// Set when Accept is pressed during recording, so that the completion callback, not the
		/// click handler, raises InputAccepted once the bytes exist.
		/// </summary>
		private bool m_bSendVoice;

		/// <summary>
		/// Raised on accept with the typed text and record data, and on cancel with an empty
		/// string.
		/// </summary>
		public event KeyboardInputEventHandler InputAccepted;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.textBoxInput = new System.Windows.Forms.TextBox();
			this.buttonRight = new SyteZa.Windows.Forms.ImageButton();
			this.buttonLeft = new SyteZa.Windows.Forms.ImageButton();
			this.buttonCancel = new SyteZa.Windows.Forms.ImageButton();
			this.buttonAccept = new SyteZa.Windows.Forms.ImageButton();
			this.inputPanel = new SyteZa.Windows.Forms.KeyBoard();
			this.panelVoiceRecording = new System.Windows.Forms.Panel();
			this.buttonStopRecord = new SyteZa.Windows.Forms.ImageButton();
			this.buttonRemoveRecord = new SyteZa.Windows.Forms.ImageButton();
			this.buttonPlayRecord = new SyteZa.Windows.Forms.ImageButton();
			this.buttonStartRecord = new SyteZa.Windows.Forms.ImageButton();
			this.labelRecordTimer = new System.Windows.Forms.Label();
			this.timerRecordTime = new System.Windows.Forms.Timer();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			this.panelVoiceRecording.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxInput
			// 
			this.textBoxInput.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
			this.textBoxInput.Location = new System.Drawing.Point(50, 4);
			this.textBoxInput.Name = "textBoxInput";
			this.textBoxInput.Size = new System.Drawing.Size(141, 29);
			this.textBoxInput.TabIndex = 0;
			this.textBoxInput.GotFocus += new System.EventHandler(this.textBoxInput_GotFocus);
			this.textBoxInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxInput_KeyPress);
			// 
			// buttonRight
			// 
			this.buttonRight.AutoFocus = false;
			this.buttonRight.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.buttonRight.Location = new System.Drawing.Point(126, 40);
			this.buttonRight.Name = "buttonRight";
			this.buttonRight.Size = new System.Drawing.Size(65, 29);
			this.buttonRight.TabIndex = 3;
			this.buttonRight.TabStop = false;
			this.buttonRight.Text = ">";
			this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
			// 
			// buttonLeft
			// 
			this.buttonLeft.AutoFocus = false;
			this.buttonLeft.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.buttonLeft.Location = new System.Drawing.Point(50, 40);
			this.buttonLeft.Name = "buttonLeft";
			this.buttonLeft.Size = new System.Drawing.Size(65, 29);
			this.buttonLeft.TabIndex = 2;
			this.buttonLeft.TabStop = false;
			this.buttonLeft.Text = "<";
			this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoFocus = false;
			this.buttonCancel.ImageOnly = true;
			this.buttonCancel.Location = new System.Drawing.Point(200, 4);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(40, 29);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.TabStop = false;
			this.buttonCancel.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonAccept
			// 
			this.buttonAccept.AutoFocus = false;
			this.buttonAccept.ImageOnly = true;
			this.buttonAccept.Location = new System.Drawing.Point(4, 4);
			this.buttonAccept.Name = "buttonAccept";
			this.buttonAccept.Size = new System.Drawing.Size(40, 29);
			this.buttonAccept.TabIndex = 1;
			this.buttonAccept.TabStop = false;
			this.buttonAccept.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonAccept.Click += new System.EventHandler(this.buttonAccept_Click);
			// 
			// inputPanel
			// 
			this.inputPanel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.inputPanel.Location = new System.Drawing.Point(4, 75);
			this.inputPanel.Name = "inputPanel";
			this.inputPanel.Size = new System.Drawing.Size(233, 190);
			this.inputPanel.TabIndex = 5;
			this.inputPanel.TabStop = false;
			this.inputPanel.Text = "keyBoard1";
			// 
			// panelVoiceRecording
			// 
			this.panelVoiceRecording.Controls.Add(this.buttonStopRecord);
			this.panelVoiceRecording.Controls.Add(this.buttonRemoveRecord);
			this.panelVoiceRecording.Controls.Add(this.buttonPlayRecord);
			this.panelVoiceRecording.Controls.Add(this.buttonStartRecord);
			this.panelVoiceRecording.Controls.Add(this.labelRecordTimer);
			this.panelVoiceRecording.Location = new System.Drawing.Point(4, 271);
			this.panelVoiceRecording.Name = "panelVoiceRecording";
			this.panelVoiceRecording.Size = new System.Drawing.Size(233, 46);
			// 
			// buttonStopRecord
			// 
			this.buttonStopRecord.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonStopRecord.AutoFocus = false;
			this.buttonStopRecord.ImageOnly = true;
			this.buttonStopRecord.Location = new System.Drawing.Point(149, 5);
			this.buttonStopRecord.Name = "buttonStopRecord";
			this.buttonStopRecord.Size = new System.Drawing.Size(36, 36);
			this.buttonStopRecord.TabIndex = 10;
			this.buttonStopRecord.TabStop = false;
			this.buttonStopRecord.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonStopRecord.Click += new System.EventHandler(this.buttonStopRecord_Click);
			// 
			// buttonRemoveRecord
			// 
			this.buttonRemoveRecord.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRemoveRecord.AutoFocus = false;
			this.buttonRemoveRecord.ImageOnly = true;
			this.buttonRemoveRecord.Location = new System.Drawing.Point(196, 5);
			this.buttonRemoveRecord.Name = "buttonRemoveRecord";
			this.buttonRemoveRecord.Size = new System.Drawing.Size(36, 36);
			this.buttonRemoveRecord.TabIndex = 7;
			this.buttonRemoveRecord.TabStop = false;
			this.buttonRemoveRecord.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonRemoveRecord.Click += new System.EventHandler(this.buttonRemoveRecord_Click);
			// 
			// buttonPlayRecord
			// 
			this.buttonPlayRecord.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPlayRecord.AutoFocus = false;
			this.buttonPlayRecord.ImageOnly = true;
			this.buttonPlayRecord.Location = new System.Drawing.Point(102, 5);
			this.buttonPlayRecord.Name = "buttonPlayRecord";
			this.buttonPlayRecord.Size = new System.Drawing.Size(36, 36);
			this.buttonPlayRecord.TabIndex = 6;
			this.buttonPlayRecord.TabStop = false;
			this.buttonPlayRecord.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonPlayRecord.Click += new System.EventHandler(this.buttonPlayRecord_Click);
			// 
			// buttonStartRecord
			// 
			this.buttonStartRecord.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonStartRecord.AutoFocus = false;
			this.buttonStartRecord.ImageOnly = true;
			this.buttonStartRecord.Location = new System.Drawing.Point(55, 5);
			this.buttonStartRecord.Name = "buttonStartRecord";
			this.buttonStartRecord.Size = new System.Drawing.Size(36, 36);
			this.buttonStartRecord.TabIndex = 5;
			this.buttonStartRecord.TabStop = false;
			this.buttonStartRecord.TransparentImageColor = System.Drawing.Color.Fuchsia;
			this.buttonStartRecord.Click += new System.EventHandler(this.buttonStartRecord_Click);
			// 
			// labelRecordTimer
			// 
			this.labelRecordTimer.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
			this.labelRecordTimer.Location = new System.Drawing.Point(5, 11);
			this.labelRecordTimer.Name = "labelRecordTimer";
			this.labelRecordTimer.Size = new System.Drawing.Size(52, 20);
			this.labelRecordTimer.Text = "00:00";
			// 
			// timerRecordTime
			// 
			this.timerRecordTime.Tick += new System.EventHandler(this.timerRecordTime_Tick);
			// 
			// frmKeyBoard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Controls.Add(this.panelVoiceRecording);
			this.Controls.Add(this.textBoxInput);
			this.Controls.Add(this.buttonRight);
			this.Controls.Add(this.buttonLeft);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonAccept);
			this.Controls.Add(this.inputPanel);
			this.Name = "frmKeyBoard";
			this.Text = "frmKeyBoard";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Click += new System.EventHandler(this.frmKeyBoard_Click);
			this.panelVoiceRecording.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Input controller.
		/// </summary>
		public frmKeyBoard()
		{
			ArrayList cultures = new ArrayList();
			cultures.Add("en");
			cultures.Add("de");
            cultures.Add("ru");
			
			// Cleared before InitializeComponent, which assigns a fresh Container; the SIP input
			// panel is registered with it and Dispose releases it.
			this.components = null;
			m_recordState = RECORDING_STOP;
			m_activeTextBox = null;
			m_bAdvancedStyle = true;

			// Must run before the lines below, which configure the controls it creates.
			InitializeComponent();

			// Adapt to display size
			this.WindowState = FormWindowState.Normal;
			// Sizes the form to the whole primary screen, overriding the designer's Maximized
			// state and fixed client size.
			this.Size = Screen.PrimaryScreen.Bounds.Size;
			this.Menu = null;
			// The custom key panel stays hidden until ResizeFormControls(false) shows it.
			this.inputPanel.Visible = false;
			
			this.FormBorderStyle = FormBorderStyle.FixedDialog;

			this.CustomPaint = false;

			buttonAccept.ImageAlign = ImageAlignment.Center;
			buttonAccept.Image = Images.TakeOrders;
			buttonAccept.DisabledImage = Images.TakeOrdersDisabled;
			buttonAccept.ImageScale = AppInstance.ScreenScale;

		    buttonCancel.ImageAlign = ImageAlignment.Center;
			buttonCancel.Image = Images.Close;
			buttonCancel.ImageScale = AppInstance.ScreenScale;

			// Voice recording controllers setup
			buttonStartRecord.ImageAlign = ImageAlignment.Center;
			buttonStartRecord.Image = Images.MediaRecord;
			buttonStartRecord.DisabledImage = Images.MediaRecordDisabled;
			buttonStartRecord.ImageScale = AppInstance.ScreenScale;

			buttonPlayRecord.ImageAlign = ImageAlignment.Center;
			buttonPlayRecord.Image = Images.MediaPlay;
			buttonPlayRecord.DisabledImage = Images.MediaPlayDisabled;
			buttonPlayRecord.ImageScale = AppInstance.ScreenScale;

			buttonStopRecord.ImageAlign = ImageAlignment.Center;
			buttonStopRecord.Image = Images.MediaStop;
			buttonStopRecord.DisabledImage = Images.MediaStopDisabled;
			buttonStopRecord.ImageScale = AppInstance.ScreenScale;

			buttonRemoveRecord.ImageAlign = ImageAlignment.Center;
			buttonRemoveRecord.Image = Images.MediaDelete;
			buttonRemoveRecord.DisabledImage = Images.MediaDeleteDisabled;
			buttonRemoveRecord.ImageScale = AppInstance.ScreenScale;

			// Translate all controls
			Strings.Translate(this, "AppName");
		}

		#endregion

		#region Properties

		/// <summary>
		/// Assigning a different box copies its PasswordChar, text and selection into textBoxInput,
		/// and assigning null clears the input; assigning the same box again copies nothing, so
		/// edits made in it since then are not picked up.
		/// </summary>
		public TextBox ActiveTextBox
		{
			get { return m_activeTextBox; }
			set
			{
				if (value != m_activeTextBox)
				{
					m_activeTextBox = value;
					if (m_activeTextBox != null)
					{
						textBoxInput.PasswordChar = m_activeTextBox.PasswordChar;
						textBoxInput.Text = m_activeTextBox.Text;
						textBoxInput.SelectionStart = m_activeTextBox.SelectionStart;
						textBoxInput.SelectionLength = m_activeTextBox.SelectionLength;
					}
					else
						textBoxInput.Text = "";
				}
			}
		}

		/// <summary>
		/// Defaults to true in the constructor; a change relays the controls out at once.
		/// </summary>
		public bool AdvancedStyle
		{
			get { return m_bAdvancedStyle; }
			set
			{
				if (m_bAdvancedStyle != value)
				{
					m_bAdvancedStyle = value;
					RealignControls();
				}
			}
		}

		/// <summary>
		/// Pass-through to the key panel.
		/// </summary>
		public bool NumericOnly
		{
			get { return inputPanel.NumericOnly; }
			set { inputPanel.NumericOnly = value; }
		}

		public KeyType KeyType
		{
			get { return inputPanel.KeyType; }
			set { inputPanel.KeyType = value; }
		}

		/// <summary>
		/// Because accept and cancel clear the backing field without this setter, a later
		/// assignment of true still counts as a change and triggers a relayout.
		/// </summary>
		public bool RecordingEnabled
		{
			get { return m_bRcordingEnabled; }
			set
			{
				if (m_bRcordingEnabled != value)
				{
					m_bRcordingEnabled = value;
					RealignControls();
				}
			}
		}

		/// <summary>
		/// Null until a recording completes with usable data, and again after remove, accept or
		/// cancel.
		/// </summary>
		public byte[] RecordData
		{
			get { return m_recordData; }
		}

		/// <summary>
		/// Private state machine behind the record buttons; assigning the current value does
		/// nothing.
		/// </summary>
		private byte RecordState
		{
			get { return m_recordState; }
			set
			{
				if (m_recordState != value)
				{
					m_recordState = value;
					switch (m_recordState)
					{
						case RECORDING_START:
							#region Обработка состояния записи

							// Each start gets a fresh stream and recorder; the finish handler is
							// attached before RecordFor so the completion is reported. Recording
							// length is capped at Consts.VOICERECORD_MAX_SECONDS.
							m_recorderStream = new MemoryStream();
							m_voiceRecorder = new Recorder();
							m_voiceRecorder.RecordFinished += new WaveFinishedHandler(OnRecordFinished);
							m_voiceRecorder.RecordFor(m_recorderStream, Consts.VOICERECORD_MAX_SECONDS, SoundFormats.Mono11k8Bit);

							m_recordStartTime = DateTime.Now;

							// While recording, only Stop is usable.
							buttonStartRecord.Enabled = false;
							buttonPlayRecord.Enabled = false;
							buttonStopRecord.Enabled = true;
							buttonRemoveRecord.Enabled = false;
							labelRecordTimer.Text = "00:00";

							#endregion
							break;

						case RECORDING_STOP:
							#region Обработка состояния остановки

							// Exceptions from disposing, including when a failed start left no
							// recorder, are logged. The buttons are not re-enabled here;
							// CompleteRecordThreadProc does that when the recorder reports
							// completion.
							try
							{
								m_voiceRecorder.Dispose();
								m_voiceRecorder = null;
							}
							catch (Exception e)
							{
								ApplicationLog.LogException(e);
							}

							#endregion
							break;
					}

					// The timer runs only while recording, and App.Instance.VoiceRecording mirrors
					// the state for the rest of the application.
					timerRecordTime.Enabled = m_recordState == RECORDING_START;
					App.Instance.VoiceRecording = (m_recordState == RECORDING_START) ? true : false;
				}
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Called when color theme was changed.
		/// </summary>
		public override void OnColorThemeChanged(object sender)
		{
			// Only the recording panel follows the theme's FormBackColor.
			panelVoiceRecording.BackColor = App.Instance.ColorTheme.GetControlColor("FormBackColor");
		}

		public override void RealignControls()
		{
			// Calculate new size and position of controls
			Rectangle client = new Rectangle(0, 0, Width, Height);

			// The margin scales 5 px by ScreenScale, so a scale of 2 gives 10. The gap is a
			// fifteenth of the width: 32 for a width of 480.
			int offset = (int)(5 * AppInstance.ScreenScale);
			int gap = Width / 3 / 5;

			// Visibility of the voice recording controls
			buttonLeft.Visible = m_bAdvancedStyle;
			buttonRight.Visible = m_bAdvancedStyle;
			panelVoiceRecording.Visible = m_bRcordingEnabled;

			if (m_bAdvancedStyle)
			{
				// In advanced style, four buttons of Width/6 share one row separated by gap. For a
				// width of 480: Cancel 32–112, Left 144–224, Right 256–336, Accept 368–448.
				int i = Width / 6;
				buttonCancel.Bounds = new Rectangle(gap, offset, i, buttonCancel.Height);
				buttonLeft.Bounds = new Rectangle(buttonCancel.Right + gap, offset, i, buttonLeft.Height);
				buttonRight.Bounds = new Rectangle(buttonLeft.Right + gap, offset, i, buttonRight.Height);
				buttonAccept.Bounds = new Rectangle(buttonRight.Right + gap, offset, i, buttonCancel.Height);

				// The text box takes the height left below the button row, minus the recording
				// panel when it is shown.
				textBoxInput.Bounds = new Rectangle(offset, buttonAccept.Bottom + offset, client.Width - 2 * offset, Height -
					(m_bRcordingEnabled ? panelVoiceRecording.Height : 0) - buttonCancel.Height - 4 * offset);
				if (m_bRcordingEnabled)
				{
                    inputPanel.Bounds = new Rectangle(offset, textBoxInput.Bottom + offset, client.Width - 2 * offset, client.Height -
                        textBoxInput.Height - panelVoiceRecording.Height - buttonAccept.Height - 5 * offset);
					
                    // buttons necessary for recording
					panelVoiceRecording.Bounds = new Rectangle(offset, Height - panelVoiceRecording.Height - offset,
						client.Width - 2 * offset, panelVoiceRecording.Height);

					// Each record button is a fifth of the panel width right of the timer label
					// less BorderOffset, spaced by a fifth of that. For a panel width of 470,
					// label right 57 and BorderOffset 10: buttons 80 wide, 16 apart.
					int gap2 = (panelVoiceRecording.Width - labelRecordTimer.Right - App.Instance.BorderOffset) / 5;

					buttonStartRecord.Bounds = new Rectangle(labelRecordTimer.Right + gap2 / 5, buttonStartRecord.Top,
						gap2, buttonStartRecord.Height);
					buttonPlayRecord.Bounds = new Rectangle(buttonStartRecord.Right + gap2 / 5, buttonPlayRecord.Top,
						gap2, buttonPlayRecord.Height);
					buttonStopRecord.Bounds = new Rectangle(buttonPlayRecord.Right + gap2 / 5, buttonStopRecord.Top,
						gap2, buttonStopRecord.Height);
					buttonRemoveRecord.Bounds = new Rectangle(buttonStopRecord.Right + gap2 / 5, buttonRemoveRecord.Top,
						gap2, buttonRemoveRecord.Height);
				}
				else
				{
					inputPanel.Bounds = new Rectangle(offset, textBoxInput.Bottom + offset, client.Width - 2 * offset, client.Height -
						textBoxInput.Height - buttonAccept.Height - 3 * offset);
				}
			}
			else
			{
				// In standard style, Cancel sits left and Accept right at their current sizes,
				// with the text box between them.
				buttonCancel.Bounds = new Rectangle(offset, offset, buttonCancel.Width, buttonCancel.Height);
				buttonAccept.Bounds = new Rectangle(client.Width - offset - buttonAccept.Width, offset,
					buttonCancel.Width, buttonCancel.Height);

				textBoxInput.Bounds = new Rectangle(buttonCancel.Right + offset, offset, client.Width -
					2 * buttonCancel.Width - 4 * offset, textBoxInput.Height);

				if (m_bRcordingEnabled)
				{
					inputPanel.Bounds = new Rectangle(offset, textBoxInput.Height + 2 * offset, client.Width - 2 * offset, client.Height -
						panelVoiceRecording.Height - textBoxInput.Height - 5 * offset);
					// buttons necessary for recording
					panelVoiceRecording.Bounds = new Rectangle(offset, inputPanel.Bottom + offset, client.Width - 2 * offset,
						panelVoiceRecording.Height);
				}
				else
				{
					inputPanel.Bounds = new Rectangle(offset, textBoxInput.Height + 2 * offset, client.Width - 2 * offset, client.Height -
						textBoxInput.Height - 3 * offset);
				}
			}
		}

		/// <summary>
		/// Runs at each opening; Start is enabled only when at least one recording device exists.
		/// </summary>
		public override void UpdateData()
		{
			// Called at each opening: what the driver types goes into the text box.
			this.ActiveControl = textBoxInput;
			labelRecordTimer.Text = "00:00";
			bool bMicrophoneWorked = Recorder.NumDevices >= 1;
			buttonStartRecord.Enabled = bMicrophoneWorked;
			buttonPlayRecord.Enabled = false;
			buttonStopRecord.Enabled = false;
			buttonRemoveRecord.Enabled = false;
		}

		/// <summary>
		/// Offers Ok and Cancel items; if building them throws, the exception is logged and the
		/// base items are used.
		/// </summary>
		protected override IEnumerable<MenuButtonInfo> GetMenuItems()
		{
			try
			{
				List<MenuButtonInfo> items = new List<MenuButtonInfo>();
				items.Add(new MenuButtonInfo()
				{
					Command = MenuCommands.Ok,
					Text = Strings.StrOk,
					Image = Images.TakeOrders
				});
				items.Add(new MenuButtonInfo()
				{
					Command = MenuCommands.Cancel,
					Text = Strings.StrCancel,
					Image = Images.Cancel
				});
				return items;
			}
			catch (Exception e)
			{
				ApplicationLog.LogException(e);
			}
			return base.GetMenuItems();
		}

		/// <summary>
		/// Ok routes to the accept handler; any other command cancels.
		/// </summary>
		protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
		{
			if (command == MenuCommands.Ok)
				buttonAccept_Click(this, EventArgs.Empty);
			else
				buttonCancel_Click(this, EventArgs.Empty);
		}

		#endregion

		#region Event handling

		/// <summary>
		/// First entered on a pool thread: BeginInvoke reposts the call to the UI thread and
		/// returns, and the second pass does the work.
		/// </summary>
		private void CompleteRecordThreadProc(object stateInfo)
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(new WaitCallback(CompleteRecordThreadProc), new[] { stateInfo });
				return;
			}

			try
			{
				#region

				// Save record if we got something.
				m_recordData = null;
				try
				{
					// If ToArray throws, m_recordData stays null and the recording counts as
					// failed.
					m_recordData = m_recorderStream.ToArray();
				}
				catch { }

				// A stream of exactly 256 bytes is treated as no recording.
				if (m_recordData != null && m_recordData.Length == 256)
				{
					m_recordData = null;
				}

				bool bRecs = m_recordData != null;

				// Start is re-enabled, and Play and Remove only when there is data; Stop is left
				// as it was.
				buttonStartRecord.Enabled = true;
				buttonPlayRecord.Enabled = bRecs;
				buttonRemoveRecord.Enabled = bRecs;
				if (!bRecs)
					labelRecordTimer.Text = "00:00";

				// Finishes a deferred accept. Here InputAccepted is raised before the form is
				// popped, the reverse of the non-recording path, and m_recordData is kept.
				if (m_bSendVoice && bRecs)
				{
					string s = m_activeTextBox.Text;
					m_activeTextBox = null;
					textBoxInput.Focus();
					if (InputAccepted != null)
                    {
                        InputAccepted(this, s, m_recordData);
                    }

					App.Instance.FormStack.Pop(1);
				}
				else
				{
					// Without data an error is shown even when an accept was pending, so the form
					// stays open.
					if (!bRecs)
						MessageBox.Show(Strings.MsgSoundRecordError, Strings.StrInformation);
				}
				#endregion
			}
			catch (Exception) { }
			
			// Cleared after every completion so that a later recording does not accept on its own.
			m_bSendVoice = false;
			Application.DoEvents();
		}
		
		/// <summary>
		/// Calls that handler when recording is finished
		/// </summary>
		private void OnRecordFinished()
		{
			// The recorder's callback only queues the completion to a MonitoredThread work item.
			MonitoredThread.QueueUserWorkItem(new WaitCallback(CompleteRecordThreadProc), null);
		}

		#endregion

		#region Controls Event handling

        private void buttonAccept_Click(object sender, System.EventArgs e)
        {
            // Copy entered text
            if (m_activeTextBox != null)
            {
                m_activeTextBox.Text = textBoxInput.Text;
                m_activeTextBox.SelectionStart = textBoxInput.SelectionStart;
                m_activeTextBox.SelectionLength = textBoxInput.SelectionLength;
            }

            // Read after the copy-back, so it holds what was typed.
            string s = m_activeTextBox.Text;

            // While recording, Accept only requests a stop and defers sending and popping the
            // form to CompleteRecordThreadProc, because RecordData is not filled until the
            // recorder reports completion.
            if (RecordState == RECORDING_START)
            {
                m_bSendVoice = true;
                RecordState = RECORDING_STOP;
            }
            else
            {
                // The form is popped first; InputAccepted is raised afterwards.
                App.Instance.FormStack.Pop(1);
                // Clearing the box means a later ActiveTextBox assignment of the same box counts
                // as a change and copies its text again.
                m_activeTextBox = null;
                textBoxInput.Focus();
                if (InputAccepted != null)
                {
                    InputAccepted(this, s, m_recordData);
                }

                // Cleared after the event so the next opening starts without a recording.
                m_recordData = null;
                m_bRcordingEnabled = false;
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Pops first, then stops any recording; m_bSendVoice stays false, so a later
            // completion does not accept.
            App.Instance.FormStack.Pop(1);
            m_activeTextBox = null;
            textBoxInput.Focus();
            RecordState = RECORDING_STOP;
            m_recordData = null;
            m_bRcordingEnabled = false;

            if (InputAccepted != null)
            {
                // Handlers get an empty string and null data.
                InputAccepted(this, string.Empty, m_recordData);
            }
        }

		private void buttonLeft_Click(object sender, System.EventArgs e)
		{
			// Moves the caret one left, clamped at 0, and collapses the selection.
			textBoxInput.SelectionStart = Math.Max(0, textBoxInput.SelectionStart - 1);
			textBoxInput.SelectionLength = 0;
		}

		private void buttonRight_Click(object sender, System.EventArgs e)
		{
			// Moves the caret one right and collapses the selection.
			textBoxInput.SelectionStart = Math.Max(0, textBoxInput.SelectionStart + 1);
			textBoxInput.SelectionLength = 0;
		}

		private void textBoxInput_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		#region Voice recording computing

		private void buttonStartRecord_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Accept stays disabled while recording; the Stop handler re-enables it. Any
				// failure to start resets the state to stop and shows an error.
				buttonAccept.Enabled = false;
				RecordState = RECORDING_START;
			}
			catch
			{
				RecordState = RECORDING_STOP;
				Application.DoEvents();
				MessageBox.Show(Strings.MsgSoundRecordError, Strings.StrInformation);
			}
		}

		/// <summary>
		/// Plays only when a completed recording exists.
		/// </summary>
		private void buttonPlayRecord_Click(object sender, System.EventArgs e)
		{
			if (m_recordData != null)
			{
				App.Instance.PlaySoundData(m_recordData);
			}
		}

		private void buttonStopRecord_Click(object sender, System.EventArgs e)
		{
			try
			{
				buttonAccept.Enabled = true;

				// Stop ends an active recording; otherwise it stops playback.
				if (m_recordState == RECORDING_START)
				{
					RecordState = RECORDING_STOP;
				}
				else
				{
					App.Instance.StopSound();
				}
			}
			catch {}
		}

		private void buttonRemoveRecord_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (m_recordData != null)
				{
					// Playback is stopped only when there was data to play.
					App.Instance.StopSound();
				}
				m_recordData = null;
				buttonPlayRecord.Enabled = false;
				buttonStopRecord.Enabled = false;
				buttonRemoveRecord.Enabled = false;
				labelRecordTimer.Text = "00:00";
			}
			catch { }
		}


		private void timerRecordTime_Tick(object sender, System.EventArgs e)
		{
			// Определим прошедшее с начала записи время
			TimeSpan span = DateTime.Now - m_recordStartTime;
			// 15 секунд - максимальное время записи
			if (span.Seconds > Consts.VOICERECORD_MAX_SECONDS)
			{
				// At the limit the label shows the cap, and Stop is pressed in code. With a cap of
				// 15, "00:00:15" becomes "00:15".
				labelRecordTimer.Text = new TimeSpan(0, 0, Consts.VOICERECORD_MAX_SECONDS).ToString().Remove(0, 3);
				// The elapsed time is shown by dropping the first three characters of the TimeSpan
				// string, e.g. "00:00:07.1230000" becomes "00:07.1230000".
				timerRecordTime.Enabled = false;
				buttonStopRecord_Click(this, EventArgs.Empty);
			}
			else
				// немного подишируем "00:00:25.1320000"
				labelRecordTimer.Text = span.ToString().Remove(0, 3);
		}
		#endregion
		#endregion
		
		/// <summary>
		/// При необходимости меняю размер и настройки введенной строки в
		/// зависимости от параметра Standard
		/// </summary>
		/// <param name="standard">true - формат полугабаритный</param>
		public void ResizeFormControls(bool standard)
		{
			// The custom keyboard is the form's own key panel, in the language and layout chosen in
			// the keyboard preferences; the standard one is the device's input panel.
			inputPanel.Visible = !standard;
			// With standard true, the custom panel is hidden and the text box becomes multiline;
			// otherwise the panel takes its key map from the KBLanguage and KBLayout settings, and
			// the text box is fixed to one line of height 29.
			if (!standard)
				inputPanel.KeyMap = new LanguageMap(App.Instance.Settings.GetString("KBLanguage"), (KeyboardLayout)App.Instance.Settings.GetInt("KBLayout"));
			if (standard)
			{
				this.textBoxInput.Multiline = true;
			}
			else
			{
				textBoxInput.Height = 29;
				this.textBoxInput.Multiline = false;
			}
		}

		private void frmKeyBoard_Click(object sender, EventArgs e)
		{
			// Tapping the form background hides the device input panel by moving focus off the
			// text box; the text box's GotFocus turns it back on.
			SIP.Enabled = false;
			this.buttonAccept.Focus();
		}

		private void textBoxInput_GotFocus(object sender, EventArgs e)
		{
			SIP.Enabled = true;
		}

		public void ClearEvents()
		{
			// Removes every handler in InputAccepted's invocation list, so the next caller's
			// subscription is the only one raised.
			if (InputAccepted != null)
			{
				Delegate[] inv = this.InputAccepted.GetInvocationList();
				foreach (Delegate handler in inv)
					InputAccepted -= (KeyboardInputEventHandler)handler;
			}
			SIP.Enabled = false;
			this.buttonAccept.Focus();
		}
	}
}
