using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	public partial class frmCurrentUserInfo : Form
	{
		private bool lh;

		#region Designer support

		public bool FocusLost
		{
			get
			{
				return this.lh;
			}
			set
			{
				this.lh = value;
			}
		}

		public frmCurrentUserInfo()
		{
			InitializeComponent();

			this.Size = Screen.PrimaryScreen.Bounds.Size;
			Strings.Translate(this, "AppName");

			// Subscribe before requesting, so a reply that arrives quickly is not missed. The
			// handler is removed in OnClosing; without that App would keep calling into a closed
			// form.
			App.Instance.OnBalanceCreditReceived += OnBalanceCreditReceived;
			App.Instance.GetBalanceCredit();
			UpdateData();
			RealignControls();
		}

		private void UpdateData()
		{
			foreach (Control c in this.Controls)
				c.BackColor = SystemColors.Info;

			try
			{
				this.labelCaption.Text = string.Format("{0} {1}", Strings.AppName, App.Instance.Settings.GetString("AppVersion"));
				this.labelDriverName.Text = App.Instance.UserLogin;
				this.labelCarNumber.Text = App.Instance.CarNumber;

				// Balance stays blank until the server reply arrives, replacing the designer's
				// placeholder text.
				this.labelBalanceValue.Text = "";

				this.labelCurrentLocation.Text = App.Instance.IsGpsConnected
																				 ? Strings.StrPositionByGps
																				 : AddressUtils.HasSavedLocation()
																					 ? AddressUtils.GetStoredAddressString()
																					 : Strings.StrUndefined;
			} 
			catch (Exception e)
			{
				ApplicationLog.LogException(e);
			}

		}

		private void RealignControls()
		{
			try
			{
				var border = App.Instance.BorderOffset; 
				
				// Example: width 240 and border 10 give 210, so half is 105 and a third is 70.
				var labelCaptionWidth = this.Width - 3*border;

				var halfLabelWidth = labelCaptionWidth / 2;

				// Each row is placed under the previous row's Bottom, so this order must be kept
				// when rows are added or moved.
				this.labelCaption.Bounds = new Rectangle(border, border, this.Width - 2*border, this.labelCaption.Height);

				this.labelDriverCaption.Bounds = new Rectangle(border, this.labelCaption.Bottom + border/2, this.Width - 2*border, this.labelDriverCaption.Height);

				this.labelDriverName.Bounds = new Rectangle(border, this.labelDriverCaption.Bottom + border / 2, this.Width - 2 * border, this.labelDriverName.Height);

				this.labelCarCaption.Bounds = new Rectangle(border, this.labelDriverName.Bottom + border / 2, halfLabelWidth - border, this.labelCarCaption.Height);

				this.labelCarNumber.Bounds = new Rectangle(labelCarCaption.Right + border, this.labelDriverName.Bottom + border / 2, halfLabelWidth - border, this.labelCarNumber.Height);

				this.labelBalanceCaption.Bounds = new Rectangle(border, this.labelCarNumber.Bottom + border / 2, this.Width - 2 * border, this.labelBalanceCaption.Height);

				this.labelBalanceValue.Bounds = new Rectangle(border, this.labelBalanceCaption.Bottom + border / 2, this.Width - 2 * border, this.labelBalanceValue.Height);

				var thirdWidth = labelCaptionWidth / 3;

				this.labelLocationCaption.Bounds = new Rectangle(border, this.labelBalanceValue.Bottom + border / 2, thirdWidth, this.labelLocationCaption.Height);

				var currentLocationBounds = new Rectangle(this.labelLocationCaption.Right + border, this.labelBalanceValue.Bottom + border / 2, 2 * labelCaptionWidth / 3, this.labelBalanceValue.Height * 3);

				// Height follows the text as the label draws it, in its own font and wrapped to its width:
				// Mono draws no line that the label's height cuts, and a long stored address takes several.
				currentLocationBounds.Height = (int)Math.Ceiling(CreateGraphics().MeasureString(this.labelCurrentLocation.Text, this.labelCurrentLocation.Font, currentLocationBounds.Width).Height);

				labelCurrentLocation.Bounds = currentLocationBounds;

				// Form height shrinks to fit the content plus a border at the bottom, overriding
				// the full-screen height set in the constructor.
				this.Height = Math.Max(labelCurrentLocation.Bottom, labelLocationCaption.Bottom) + 2 * border;
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		#endregion

		/// <summary>
		/// Raised by App, possibly off the UI thread; marshals itself through Invoke so the label
		/// is only touched on the form's thread. A negative balance is recognised only by a leading
		/// minus sign, so "-5" shows red and "0" or "12" green.
		/// </summary>
		private void OnBalanceCreditReceived(string balance, string credit)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<string, string>(OnBalanceCreditReceived), new object[] { balance, credit });
			} 
			else
			{
				this.labelBalanceValue.ForeColor = balance.StartsWith("-") ? Color.Red : Color.Green;
				this.labelBalanceValue.Text = string.Format("{0}/{1}", balance, credit);	
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			App.Instance.OnBalanceCreditReceived -= OnBalanceCreditReceived;

			FocusLost = true;

			base.OnClosing(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(new SolidBrush(SystemColors.Info), this.ClientRectangle);

			var outer = this.ClientRectangle;
			// Shrink by one pixel so the right and bottom edges of the frame fall inside the
			// client area.
			outer.Width -= 1;
			outer.Height -= 1;
			e.Graphics.DrawRectangle(new Pen(Color.Black), outer);
		}
	}
}
