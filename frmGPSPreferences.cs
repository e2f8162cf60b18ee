/*
 * Shows a GPS settings screen with a list of live receiver readings, an auto-connect option,
 * options to replay or record a GPS log file, and a start/stop button. The constructor subscribes
 * the form to application-wide GPS and device events. Handlers raised on other threads re-post
 * themselves to the UI thread before touching controls. Readings are held in m_nameValues, and
 * UpdateProperties copies them into list rows by position. Receiver discovery progress and results
 * appear in a temporary gray label drawn by ShowDiscoverLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyteZa.Configuration;
using SyteZa.Windows.Forms;
using DORLELIO.WindowsMobile.GPS;
using DORLELIO.WindowsMobile.GPS.Positions;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Summary description for frmGPSPreferences.
	/// </summary>
	public class frmGPSPreferences : SettingsForm
	{
		#region Fields

		private IContainer components = null;
		private SyteZa.Windows.Forms.ImageButton buttonBack;
		private CheckBox chkLogLoad;
		private CheckBox chkGPSAutoConnect;
		private Label labelAutoConnect;
		private CheckBox chkLogSave;
		private SeparateLabel labelGPSInfo;
		private CustomListBox listBoxGPSInfo;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;
		private ImageButton buttonGPSConnect;
		private Label lblDiscoverMessage;
		/// <summary>
		/// Maps a translated field caption to its displayed value; the keys come from Strings, so
		/// ListInitialization rebuilds the whole dictionary on a language change, and its entry
		/// count must equal the number of list rows.
		/// </summary>
		private IDictionary<string, string> m_nameValues = new Dictionary<string, string>();

		#endregion //Fields

		#region Constructor

		/// <summary>
		/// The list is built before the GPS events are subscribed, so a handler that fires early
		/// finds every row in place; the back button is shown only on WM5 or earlier.
		/// </summary>
		public frmGPSPreferences()
		{
			InitializeComponent();
			Size = Screen.PrimaryScreen.Bounds.Size;
			WindowState = FormWindowState.Normal;
			Menu = null;
			ListInitialization();
			
			buttonBack.Image = Images.ArrowBack;
			buttonBack.ImageScale = AppInstance.ScreenScale;
			buttonBack.Visible = AppInstance.WmVersion <= WmVersion.WM5;
			
			App.Instance.GpsDataReceived += GpsPositionChanged;
			App.Instance.GpsDevice.OnDeviceStateChanged += DeviceStateChanged;
			App.Instance.GpsStarted += GPSStarted;
			App.Instance.GpsStopped += GPSStopped;
			App.Instance.GpsDevice.OnAutoDiscoverChanged += OnAutoDiscoverChanged;
			App.Instance.GpsDevice.OnDiscoverStarted += OnDiscoverStarted;
			App.Instance.GpsDevice.OnDiscoverSuccess += OnDiscoverSuccess;
			App.Instance.GpsDevice.OnGPSNotFound += OnGpsNotFound;
			App.Instance.GpsDevice.OnDiscoveringError += OnDiscoverError;
			App.Instance.GpsDevice.OnDiscoverSystemSettings += OnDiscoverSystemSettings;
			App.Instance.GpsDevice.OnDiscoverSavedSettings += OnDiscoverSavedSettings;
			App.Instance.GpsDevice.OnDiscoverBaudrate += OnDiscoverBaudrate;
			Strings.Translate(this, "frmGPSPreferences");
			OnAutoDiscoverChanged();
		}

		#endregion //Constructor

		#region IColorThemeControl Members

		public override void OnColorThemeChanged(object sender)
		{
			buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
		}
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Portrait stacks everything under a list nine rows tall (scale 1 gives ItemHeight 34, so
		/// the list is 306 px). Landscape puts an eight-row list on the left, at half the width but
		/// at most 240 (width 320 gives 160, width 640 gives 240), with the options in a column to
		/// its right.
		/// </summary>
		public override void RealignControls()
		{
			var border = App.Instance.BorderWidth;
			var statusBarHeight = App.Instance.StatusBarHeight;
			var borderOffset = App.Instance.BorderOffset;
			var scale = AppInstance.ScreenScale;
			
			listBoxGPSInfo.ItemHeight = (int)(34 * scale);
			
			if (Height > Width)
			{
				labelGPSInfo.Bounds = new Rectangle(borderOffset, 0, Width - borderOffset * 2, labelGPSInfo.Height);
				listBoxGPSInfo.Bounds = new Rectangle(borderOffset, labelGPSInfo.Bottom, Width - 2 * borderOffset, 9 * listBoxGPSInfo.ItemHeight);
				chkGPSAutoConnect.Bounds = new Rectangle(borderOffset, listBoxGPSInfo.Bottom + borderOffset, chkGPSAutoConnect.Width, chkGPSAutoConnect.Height);
				labelAutoConnect.Bounds = new Rectangle(chkGPSAutoConnect.Right, listBoxGPSInfo.Bottom + borderOffset, (int)(368 * scale), (int)(30 * scale));
				chkLogLoad.Bounds = new Rectangle(borderOffset, chkGPSAutoConnect.Bottom + borderOffset, chkLogLoad.Width, chkLogLoad.Height);
				chkLogSave.Bounds = new Rectangle(borderOffset, chkLogLoad.Bottom + borderOffset, chkLogSave.Width, chkLogSave.Height);
				buttonGPSConnect.Bounds = new Rectangle(Width/2 - buttonGPSConnect.Width/2, chkLogSave.Bottom + borderOffset, buttonGPSConnect.Width, buttonGPSConnect.Height);
			}
			else
			{
				labelGPSInfo.Bounds = new Rectangle(borderOffset, 0, Width - borderOffset * 2, labelGPSInfo.Height);
				int listWidth = Width/2;
				if (listWidth > 240)
					listWidth = 240;
				listBoxGPSInfo.Bounds = new Rectangle(borderOffset, labelGPSInfo.Bottom, listWidth, 8 * listBoxGPSInfo.ItemHeight);
				labelAutoConnect.Bounds = new Rectangle(listBoxGPSInfo.Right + borderOffset, listBoxGPSInfo.Top, labelAutoConnect.Width, labelAutoConnect.Height);
				chkGPSAutoConnect.Bounds = new Rectangle(labelAutoConnect.Right + borderOffset, labelAutoConnect.Top, chkGPSAutoConnect.Width, chkGPSAutoConnect.Height);
				chkLogLoad.Bounds = new Rectangle(listBoxGPSInfo.Right + borderOffset, labelAutoConnect.Bottom + borderOffset, chkLogLoad.Width, chkLogLoad.Height);
				chkLogSave.Bounds = new Rectangle(listBoxGPSInfo.Right + borderOffset, chkLogLoad.Bottom + borderOffset, chkLogSave.Width, chkLogSave.Height);
				// Centres the button in the space right of the list, offset by half the leftover
				// width after the list and button widths.
				buttonGPSConnect.Bounds = new Rectangle(listBoxGPSInfo.Right + ((Width - buttonGPSConnect.Width - listBoxGPSInfo.Width + borderOffset)/2), chkLogSave.Bottom + 2 * borderOffset, buttonGPSConnect.Width, buttonGPSConnect.Height);
				lblDiscoverMessage.Bounds = new Rectangle(Width / 5,
					Height - statusBarHeight - labelAutoConnect.Height - 2 * borderOffset - TitleBarHeight,
					Width * 3 / 5, labelAutoConnect.Height);
			}
			// The back button fills the status bar strip at the bottom edge, 4 px from the left.
			buttonBack.Bounds = new Rectangle(4, Height - statusBarHeight + border, buttonBack.Width, statusBarHeight - border);
		}
		
		/// <summary>
		/// Refreshes captions, then mirrors the stored setting and the device log flags into the
		/// checkboxes. The options can be edited only while the receiver is neither connected,
		/// connecting nor auto-discovering, and the log-replay box is shown only to an
		/// authenticated user.
		/// </summary>
		public override void UpdateData()
		{
			LanguageChanged();
			SettingsManager settings = App.Instance.Settings;
			chkGPSAutoConnect.Checked = settings.GetBool("GPSAutoConnect");
			chkLogLoad.Checked = App.Instance.GpsDevice.ReadLog;
			chkLogSave.Checked = App.Instance.GpsDevice.WriteLog;
			EnableControls(!App.Instance.GpsDevice.IsConnected && !App.Instance.GpsDevice.IsConnecting && !App.Instance.GpsDevice.AutoDiscover);
			chkLogLoad.Visible = App.Instance.IsUserAuthenticated;
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		private void LanguageChanged()
		{
			ListInitialization();
			buttonGPSConnect.Text = App.Instance.IsGpsConnected ? Strings.StrStop : Strings.StrStart;
		}
		
		/// <summary>
		/// Changes made to Checked while the form is hidden are not written back to settings.
		/// </summary>
		private void SettingsChanged(object sender, EventArgs e)
		{
			if (!Visible)
				return;
			SettingsManager settings = App.Instance.Settings;
			if (sender == chkGPSAutoConnect)
				settings.SetValue("GPSAutoConnect", chkGPSAutoConnect.Checked);
		}

		/// <summary>
		/// A null position resets every row, including the device name, through ListInitialization.
		/// While connected, each of the eight reading fields shows its formatted value, or
		/// StrUndefined when the receiver marks it invalid. BeginInvoke lets the raising thread
		/// continue without waiting for the repaint.
		/// </summary>
		private void GpsPositionChanged(GpsPositionCommon position)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<GpsPositionCommon>(GpsPositionChanged), position);
				return;
			}
			if (position == null)
			{
				ListInitialization();
				return;
			}

			if (App.Instance.IsGpsConnected)
			{
				m_nameValues[Strings.StrLatitude] = position.LatitudeValid ? position.LatitudeString : Strings.StrUndefined;
				m_nameValues[Strings.StrLongitude] = position.LongitudeValid ? position.LongitudeString : Strings.StrUndefined;
				m_nameValues[Strings.StrSpeed] = position.SpeedValid ? string.Format("{0} {1}", position.SpeedString, Strings.StrKmPh) : Strings.StrUndefined;
				m_nameValues[Strings.StrSeaLevel] = position.SeaLevelValid ? string.Format("{0} {1}", position.SeaLevelString, Strings.StrMeters) : Strings.StrUndefined;
				m_nameValues[Strings.StrDate] = position.DateValid ? position.DateString : Strings.StrUndefined;
				m_nameValues[Strings.StrTime] = position.TimeValid ? position.TimeString : Strings.StrUndefined;
				m_nameValues[Strings.StrVisible] = position.SatellitesInSolutionValid ? string.Format("{0} {1}", position.SatellitesInSolution, Strings.StrSatellites) : Strings.StrUndefined;
				m_nameValues[Strings.StrActive] = position.SatellitesInViewValid ? string.Format("{0} {1}", position.SatellitesInViewString, Strings.StrSatellites) : Strings.StrUndefined;
			}
			else
			{
				// The keys are copied first because assigning values while enumerating the live
				// Keys collection would throw.
				foreach (var key in m_nameValues.Keys.ToList())
					m_nameValues[key] = Strings.StrUndefined;

			}
			UpdateProperties();
		}

		/// <summary>
		/// Row i receives the i-th dictionary entry as "Name :  Value", so this needs exactly as
		/// many rows as entries, which ListInitialization sets up. BeginUpdate and EndUpdate batch
		/// all the row changes into one repaint.
		/// </summary>
		private void UpdateProperties()
		{
			listBoxGPSInfo.BeginUpdate();
			for (int i = 0; i < m_nameValues.Count; i++)
			{
				var nameValue = m_nameValues.ElementAt(i);
				listBoxGPSInfo.Items[i].Text = string.Format("{0} :  {1}", nameValue.Key, nameValue.Value);
				listBoxGPSInfo.Items[i].BackColor = listBoxGPSInfo.BackColor;

			}
			listBoxGPSInfo.EndUpdate();
		}

		/// <summary>
		/// The start/stop button is not included here, so it stays usable while the options are
		/// locked.
		/// </summary>
		private void EnableControls(bool value)
		{
			labelAutoConnect.Enabled = value;
			chkGPSAutoConnect.Enabled = value;
			chkLogLoad.Enabled = value;
			chkLogSave.Enabled = value;
		}

		/// <summary>
		/// Runs on the UI thread; it locks the options, relabels the button and hides any discovery
		/// message.
		/// </summary>
		private void GPSStarted()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(GPSStarted));
				return;
			}
			EnableControls(false);
			buttonGPSConnect.Text = Strings.StrStop;
			ShowDiscoverLog(false, string.Empty, 0);
		}

		private void GPSStopped()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(GPSStopped));
				return;
			}
			// Passing null rebuilds the list with every value undefined.
			GpsPositionChanged(null);
			EnableControls(true);
			buttonGPSConnect.Text = Strings.StrStart;
		}

		/// <summary>
		/// The button text is not changed here; it follows later through GPSStarted and GPSStopped.
		/// TurnedOffManually records whether the user stopped the receiver.
		/// </summary>
		private void buttonGPSConnect_Click(object sender, EventArgs e)
		{
			if (App.Instance.IsGpsConnected)
			{
				App.Instance.StopGps();
				if (App.Instance.GpsDevice != null)
					App.Instance.GpsDevice.TurnedOffManually = true;
			}
			else
			{
				App.Instance.StartGps();
				if (App.Instance.GpsDevice != null)
					App.Instance.GpsDevice.TurnedOffManually = false;
			}
		}

		private void OnDiscoverSuccess()
		{
			try
			{
				// The raising thread waits while the message is shown for 2000 ms and then hidden
				// (GPSStarted hides it sooner once the receiver runs); ShowDiscoverLog runs on the
				// UI thread, which stays free to paint the message. The same pattern is used for the
				// not-found and error handlers.
				ShowDiscoverLog(true, Strings.StrDiscoverGpsFound, 0);
				Thread.Sleep(2000);
				ShowDiscoverLog(false, string.Empty, 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// A null exception falls back to the generic error text inside the formatted message.
		/// </summary>
		private void OnDiscoverError(Exception e)
		{
			try
			{
				ShowDiscoverLog(true, string.Format(Strings.StrDiscoverError, (e != null) ? e.Message : Strings.StrError), 0);
				Thread.Sleep(2000);
				ShowDiscoverLog(false, string.Empty, 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		private void OnGpsNotFound()
		{
			try
			{
				ShowDiscoverLog(true, Strings.StrDiscoverGpsNotFound, 0);
				Thread.Sleep(2000);
				ShowDiscoverLog(false, string.Empty, 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// Uses the blocking Invoke, so the discovery thread continues only once the message is on
		/// screen; the message stays until another call replaces or hides it.
		/// </summary>
		private void OnDiscoverStarted()
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action(OnDiscoverStarted));
					return;
				}
				ShowDiscoverLog(true, Strings.StrDiscoverStarted, 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// A nonzero lastError makes ShowDiscoverLog add the system description of that error on a
		/// second line.
		/// </summary>
		private void OnDiscoverBaudrate(string port, int baudRate, uint lastError)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action<string, int, uint>(OnDiscoverBaudrate), port, baudRate, lastError);
					return;
				}
				ShowDiscoverLog(true, string.Format(Strings.StrDiscoverPortBaudrate, port, baudRate), (int)lastError);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// Reports the port and baud rate being tried, without an error line.
		/// </summary>
		private void OnDiscoverSystemSettings(string port, int baudRate)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action<string, int>(OnDiscoverSystemSettings), port, baudRate);
					return;
				}
				ShowDiscoverLog(true, string.Format(Strings.StrDiscoverSystemSettings, port, baudRate), 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		private void OnDiscoverSavedSettings(string port, int baudRate)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action<string, int>(OnDiscoverSavedSettings), port, baudRate);
					return;
				}
				ShowDiscoverLog(true, string.Format(Strings.StrDiscoverSavedSettings, port, baudRate), 0);
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		private void OnAutoDiscoverChanged()
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action(OnAutoDiscoverChanged));
					return;
				}
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// Replaying and recording a log are mutually exclusive, so recording is switched off
		/// first. Auto-connect is held off while the file dialog is open and allowed again
		/// afterwards. Unchecking the box or cancelling the dialog leaves replay off and the box
		/// cleared.
		/// </summary>
		private void chkLogLoad_Click(object sender, EventArgs e)
		{
			try
			{
				App.Instance.AllowGpsAutoConnect = false;
				chkLogSave.Checked = false;
				App.Instance.GpsDevice.WriteLog = false;
				openFileDialog.Filter = Strings.StrGpsLogFileFilter;

				if (chkLogLoad.Checked && DialogResult.OK == openFileDialog.ShowDialog())
				{
					App.Instance.GpsDevice.ReadLog = true;
					App.Instance.GpsDevice.LogFile = openFileDialog.FileName;
				}
				else
				{
					App.Instance.GpsDevice.ReadLog = false;
					chkLogLoad.Checked = false;
				}

				App.Instance.AllowGpsAutoConnect = true;
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}


		/// <summary>
		/// Mirrors chkLogLoad_Click: replay is switched off, and recording starts only when the box
		/// is checked and a file is chosen.
		/// </summary>
		private void chkLogSave_Click(object sender, EventArgs e)
		{
			try
			{
				App.Instance.AllowGpsAutoConnect = false;
				chkLogLoad.Checked = false;
				App.Instance.GpsDevice.ReadLog = false;
				saveFileDialog.Filter = Strings.StrGpsLogFileFilter;
				
				if (chkLogSave.Checked && DialogResult.OK == saveFileDialog.ShowDialog())
				{
					App.Instance.GpsDevice.WriteLog = true;
					App.Instance.GpsDevice.LogFile = saveFileDialog.FileName;
				}
				else
				{
					App.Instance.GpsDevice.WriteLog = false;
					chkLogSave.Checked = false;
				}

				App.Instance.AllowGpsAutoConnect = true;
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// The order of the Add calls sets the row order of the nine rows. Add throws
		/// ArgumentException if two captions translate to the same text.
		/// </summary>
		private void ListInitialization()
		{
			m_nameValues.Clear();
			m_nameValues.Add(Strings.StrDeviceName, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrDate, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrTime, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrLatitude, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrLongitude, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrVisible, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrActive, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrSpeed, Strings.StrUndefined);
			m_nameValues.Add(Strings.StrSeaLevel, Strings.StrUndefined);
			listBoxGPSInfo.Items.Clear();
			for (int i = 0; i < m_nameValues.Count; i++)
				listBoxGPSInfo.Items.Add(new ListItem());
			// Passing null returns at once, so the device name stays undefined until a real state
			// change arrives.
			DeviceStateChanged(null);
			UpdateProperties();
		}

		/// <summary>
		/// Null states are ignored. The name is shown only while the GPS is connected and the
		/// device reports a non-empty friendly name.
		/// </summary>
		private void DeviceStateChanged(GpsDeviceState state)
		{
			if (state == null)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new Action<GpsDeviceState>(DeviceStateChanged), state);
				return;
			}
			m_nameValues[Strings.StrDeviceName] = (App.Instance.IsGpsConnected && !string.IsNullOrEmpty(state.FriendlyName)) ? state.FriendlyName : Strings.StrUndefined;
			UpdateProperties();
		}

		/// <summary>
		/// Uses the blocking Invoke, so callers on other threads resume only after the label is
		/// updated. With errorCode 0 the label is one line high. Otherwise the system message for
		/// the code goes on a second line, and the label grows to twice the line height plus one
		/// border and moves up to keep its bottom edge. For example, with line height 15 and
		/// BorderOffset 4, the height goes from 15 to 34 and Top moves up by 19.
		/// </summary>
		private void ShowDiscoverLog(bool show, string message, int errorCode)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new Action<bool, string, int>(ShowDiscoverLog), show, message, errorCode);
					return;
				}
				if (!show)
				{
					lblDiscoverMessage.Visible = false;
					return;
				}
				if (errorCode == 0)
				{
					lblDiscoverMessage.Height = labelAutoConnect.Height;
					lblDiscoverMessage.Top = Height - App.Instance.StatusBarHeight - labelAutoConnect.Height - 2 * App.Instance.BorderOffset - TitleBarHeight;
				}
				else
				{
					Win32Exception ex = new Win32Exception(errorCode);
					message = message + "\r\n" + ex.Message;
					lblDiscoverMessage.Height = labelAutoConnect.Height * 2 + App.Instance.BorderOffset;
					lblDiscoverMessage.Top = Height - App.Instance.StatusBarHeight - labelAutoConnect.Height * 2 - 3 * App.Instance.BorderOffset - TitleBarHeight;
				}
				lblDiscoverMessage.BackColor = Color.LightGray;
				lblDiscoverMessage.Visible = true;
				lblDiscoverMessage.Text = message;
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}
		#endregion //Methods

		#region Disposing

		/// <summary>
		/// Disposes the designer component container before the base form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Disposing

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
			this.chkLogLoad = new System.Windows.Forms.CheckBox();
			this.chkGPSAutoConnect = new System.Windows.Forms.CheckBox();
			this.labelAutoConnect = new System.Windows.Forms.Label();
			this.chkLogSave = new System.Windows.Forms.CheckBox();
			this.labelGPSInfo = new SyteZa.Windows.Forms.SeparateLabel();
			this.listBoxGPSInfo = new SyteZa.Windows.Forms.CustomListBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.buttonGPSConnect = new SyteZa.Windows.Forms.ImageButton();
			this.lblDiscoverMessage = new System.Windows.Forms.Label();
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
			// chkLogLoad
			// 
			this.chkLogLoad.Location = new System.Drawing.Point(8, 181);
			this.chkLogLoad.Name = "chkLogLoad";
			this.chkLogLoad.Size = new System.Drawing.Size(140, 15);
			this.chkLogLoad.TabIndex = 5;
			this.chkLogLoad.Tag = "chkLogLoad";
			this.chkLogLoad.Text = "Загрузить из файла";
			this.chkLogLoad.Click += new System.EventHandler(this.chkLogLoad_Click);
			// 
			// chkGPSAutoConnect
			// 
			this.chkGPSAutoConnect.Location = new System.Drawing.Point(8, 160);
			this.chkGPSAutoConnect.Name = "chkGPSAutoConnect";
			this.chkGPSAutoConnect.Size = new System.Drawing.Size(20, 15);
			this.chkGPSAutoConnect.TabIndex = 3;
			this.chkGPSAutoConnect.CheckStateChanged += new System.EventHandler(this.SettingsChanged);
			// 
			// labelAutoConnect
			// 
			this.labelAutoConnect.Location = new System.Drawing.Point(34, 160);
			this.labelAutoConnect.Name = "labelAutoConnect";
			this.labelAutoConnect.Size = new System.Drawing.Size(184, 15);
			this.labelAutoConnect.Tag = "labelAutoConnect";
			this.labelAutoConnect.Text = "Автоматическое соединение";
			// 
			// chkLogSave
			// 
			this.chkLogSave.Location = new System.Drawing.Point(8, 202);
			this.chkLogSave.Name = "chkLogSave";
			this.chkLogSave.Size = new System.Drawing.Size(138, 15);
			this.chkLogSave.TabIndex = 6;
			this.chkLogSave.Tag = "chkLogSave";
			this.chkLogSave.Text = "Записывать в файл";
			this.chkLogSave.Click += new System.EventHandler(this.chkLogSave_Click);
			// 
			// labelGPSInfo
			// 
			this.labelGPSInfo.Location = new System.Drawing.Point(7, 3);
			this.labelGPSInfo.Name = "labelGPSInfo";
			this.labelGPSInfo.Size = new System.Drawing.Size(211, 16);
			this.labelGPSInfo.TabIndex = 59;
			this.labelGPSInfo.TabStop = false;
			this.labelGPSInfo.Tag = "labelGPSInfo";
			this.labelGPSInfo.Text = "separateLabel1";
			// 
			// listBoxGPSInfo
			// 
			this.listBoxGPSInfo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.listBoxGPSInfo.ItemHeight = 34;
			this.listBoxGPSInfo.LineColor = System.Drawing.SystemColors.WindowFrame;
			this.listBoxGPSInfo.Location = new System.Drawing.Point(5, 25);
			this.listBoxGPSInfo.Name = "listBoxGPSInfo";
			this.listBoxGPSInfo.ShowScrollbar = false;
			this.listBoxGPSInfo.Size = new System.Drawing.Size(223, 127);
			this.listBoxGPSInfo.TabIndex = 0;
			this.listBoxGPSInfo.Text = "customListBox1";
			// 
			// openFileDialog
			// 
			this.openFileDialog.FileName = "logGPS";
			this.openFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.FileName = "logGPS";
			this.saveFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			// 
			// buttonGPSConnect
			// 
			this.buttonGPSConnect.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.buttonGPSConnect.ImageIndex = 0;
			this.buttonGPSConnect.Location = new System.Drawing.Point(75, 234);
			this.buttonGPSConnect.Name = "buttonGPSConnect";
			this.buttonGPSConnect.ShowBorder = true;
			this.buttonGPSConnect.Size = new System.Drawing.Size(85, 25);
			this.buttonGPSConnect.Standard = true;
			this.buttonGPSConnect.TabIndex = 8;
			this.buttonGPSConnect.Tag = "buttonGPSConnect";
			this.buttonGPSConnect.Text = "Применить";
			this.buttonGPSConnect.Transparent = false;
			this.buttonGPSConnect.TransparentImageColor = System.Drawing.Color.Magenta;
			this.buttonGPSConnect.Click += new System.EventHandler(this.buttonGPSConnect_Click);
			// 
			// lblDiscoverMessage
			// 
			this.lblDiscoverMessage.BackColor = System.Drawing.Color.LightGray;
			this.lblDiscoverMessage.Location = new System.Drawing.Point(37, 110);
			this.lblDiscoverMessage.Name = "lblDiscoverMessage";
			this.lblDiscoverMessage.Size = new System.Drawing.Size(166, 75);
			this.lblDiscoverMessage.Text = "Discovering";
			this.lblDiscoverMessage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lblDiscoverMessage.Visible = false;
			// 
			// frmGPSPreferences
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.lblDiscoverMessage);
			this.Controls.Add(this.buttonGPSConnect);
			this.Controls.Add(this.chkLogLoad);
			this.Controls.Add(this.chkGPSAutoConnect);
			this.Controls.Add(this.labelAutoConnect);
			this.Controls.Add(this.chkLogSave);
			this.Controls.Add(this.labelGPSInfo);
			this.Controls.Add(this.listBoxGPSInfo);
			this.Controls.Add(this.buttonBack);
			this.Name = "frmGPSPreferences";
			this.Text = "frmGPSPreferences";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
