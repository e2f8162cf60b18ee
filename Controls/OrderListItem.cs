/*
 * A list row for one order message. It shows the order text in an inset label and paints its own
 * background, with an optional divider along the bottom. It also builds a context menu whose
 * entries depend on the order's state. OnMenuItemSelected handles the chosen entry: it raises
 * OnCallToCustomer, asks the app to cancel the order, or sends a message to a navigation program's
 * window, and ShowInfo reuses the double-click path.
 */
namespace MiteVo.DRABETRO.DriverClient.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	using SyteZa.MiteVo.DataStructures;
	using MiteVo.DRABETRO.Common;

	public class OrderListItem : ContainerListItem
	{
		#region Declarations

		/// <summary>
		/// Imported from the Windows CE core library; finds another program's top-level window by
		/// its title and returns IntPtr.Zero when no such window exists.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern IntPtr FindWindow(
		string lpClassName,
		string stringlpWindowName);
		/// <summary>
		/// Handlers receive the customer's phone number when the call entry is chosen.
		/// </summary>
		private Action<string> m_onCallToCustomer;
		private Label m_labelOrderMessage;
		private MessageItem m_message;
		private Boolean m_drawSeparateLine;

		#endregion

		#region Events

		public event Action<string> OnCallToCustomer
		{
			add { m_onCallToCustomer += value; }
			remove { m_onCallToCustomer -= value; }
		}

		#endregion

		#region Properties

		private System.Windows.Forms.Label LabelOrderMessage
		{
			get { return m_labelOrderMessage; }
			set { m_labelOrderMessage = value; }
		}

		public MessageItem Message
		{
			get { return m_message; }
			private set { m_message = value; }
		}

		public string OrderText
		{
			// Empty when no message is attached; otherwise order 42 with text "Lenina 5" gives
			// StrOrder followed by " #42, Lenina 5".
			get { return Message != null ? string.Format("{0} #{1}, {2}", Strings.StrOrder, Message.OrderID, Message.Text) : string.Empty; }
		}

		public int OrderId
		{
			// -1 marks a row that has no message.
			get { return Message != null ? Message.OrderID : -1; }
		}

		public Boolean DrawSeparateLine
		{
			get { return m_drawSeparateLine; }
			set { m_drawSeparateLine = value; }
		}

		public Color ItemColor
		{
			// Set-only; has the same effect as assigning BackColor, which already recolors the
			// label.
			set
			{
				this.BackColor = value;
				if (this.LabelOrderMessage != null)
					this.LabelOrderMessage.BackColor = value;
			}
		}

		#endregion

		#region Constructor

		public OrderListItem(MessageItem message)
		{
			// Must run first, because it creates the label that the text assignment below checks
			// for.
			this.InitializeContainer();

			this.WidthCorrection = 10;

			this.Message = message;
			// Tag holds the order details, or null, while the label shows OrderText.
			this.Tag = message != null ? message.OrderInfo : null;
			this.ItemText = message != null && message.OrderInfo != null ? message.OrderInfo.OrderMessage : null;
			if (this.LabelOrderMessage != null)
				this.LabelOrderMessage.Text = this.OrderText;

			this.DrawSeparateLine = true;
		}

		private void InitializeContainer()
		{
			this.BackColor = Color.White;
			this.LabelOrderMessage = new Label();
			this.Controls.Add(this.LabelOrderMessage);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Info, call and navigation entries are always present. Accept appears only for an order
		/// not yet accepted, and Cancel only for a preorder that is not the app's current order,
		/// e.g. preorder 42 while order 17 is current.
		/// </summary>
		protected override IEnumerable<MenuButtonInfo> GetContextMenuItems()
		{
			var buttons = new List<MenuButtonInfo>
			{
				new MenuButtonInfo(){Command = MenuCommands.ShowInfo , Text = Strings.StrInformation},
				new MenuButtonInfo(){Command = MenuCommands.CallToCustomer , Text = Strings.StrCallToCustomer}
			};
			buttons.Add(new MenuButtonInfo() { Command = MenuCommands.SendAddressToShturman, Text = "Штурман" });

			if (Message != null && Message.OrderInfo != null && !Message.OrderInfo.IsAccepted)
			{
				buttons.Add(new MenuButtonInfo { Command = MenuCommands.AcceptOrder, Text = Strings.StrAcceptOrder });
			}

			var order = this.Message != null ? this.Message.OrderInfo : null;

			int currentOrder = App.Instance.CurrentOrderId;
			if (order != null && order.OrderType == SyteZa.DORLELIO.Common.OrderType.Preorder && currentOrder != order.OrderId)
				buttons.Add(new MenuButtonInfo { Command = MenuCommands.CancelOrder, Text = string.Format(Strings.StrCancelOrder, Message.OrderID) });

			return buttons;
		}

		protected override void OnMenuItemSelected(MenuCommands command, Object tag)
		{
			switch (command)
			{
				case MenuCommands.ShowInfo:
					this.InvokeOnItemDoubleClick();
					break;
				case MenuCommands.CallToCustomer:
					if (m_onCallToCustomer != null)
						m_onCallToCustomer(this.Message.PhoneNumber);
					break;
				case MenuCommands.CancelOrder:
						// Rows without order details ignore the cancel command. Otherwise a Yes/No
						// box defaulting to No is shown, and only Yes sends the ignore choice for
						// this order.
						if (this.Message == null || this.Message.OrderInfo == null)
							return;
						var dialogResult = App.Instance.ShowMessageBox(
							string.Format(Strings.StrRefuseOrderWarning, this.Message.OrderInfo.OrderId),
							Strings.StrWarning,
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2
							);
						if (dialogResult == DialogResult.Yes)
							App.Instance.SendOrderConfirmation(
								this.Message.OrderInfo.OrderId, 
								SyteZa.DORLELIO.Common.OrderChoice.IWillIgnoreThis
								);
					break;
				case MenuCommands.SendAddressToShturman:

					int WM_USER = 0x0400; // constant from user32.h
					// The window is matched by its exact title; if none is found, the user is told
					// and nothing is sent.
					IntPtr hWnd = FindWindow(null, "SHTURMANN Navigation");
					if (hWnd != IntPtr.Zero)
					{
						// We know Shturmann is running 			
						Microsoft.WindowsCE.Forms.Message msg = new Microsoft.WindowsCE.Forms.Message();
						msg.HWnd = hWnd;
						// The message id is an offset from WM_USER and carries no parameters.
						msg.Msg = WM_USER + 101;
						Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref msg);
					}
					else {
						MessageBox.Show("Программа навигации Штурман не запущена!");
					}

					break;
			}
		}

		#endregion

		protected override void OnResize(EventArgs e)
		{
			// Keeps a 2-pixel border: a 200x40 row gives the label the bounds (2, 2, 196, 36).
			this.LabelOrderMessage.Bounds = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			var clientRect = this.ClientRectangle;
			e.Graphics.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
			if (this.DrawSeparateLine)
				e.Graphics.DrawLine(new Pen(Color.Black), clientRect.X, this.Height - 1, this.Width, this.Height - 1);
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				// The null check is needed because InitializeContainer sets BackColor before the
				// label exists.
				if (this.LabelOrderMessage != null)
					this.LabelOrderMessage.BackColor = value;
				this.Invalidate();
			}
		}

	
	}
}
