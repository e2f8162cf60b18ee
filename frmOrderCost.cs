/*
 * Lets the driver confirm the current order's cost and payment type before finishing it. Load
 * fetches the order, fills the box with its cost or the rounded taximeter total, and allows cost
 * editing only for cash. Send accepts a positive decimal or empty text, stores an edited cash cost
 * on the order, then finishes the order and returns to the orders form. The input panel opens
 * while the cost box has focus.
 */
using Microsoft.WindowsCE.Forms;
using System;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	public class frmOrderCost : StackableForm
	{
		private System.ComponentModel.IContainer components;

		private Label lblInputOrderCost;

		private RadioButton rbtCash;

		private RadioButton rbtNonCash;

		private TextBox txtCost;

		private Button btnSendOrderCost;

		private InputPanel SIP;

		private Panel panel1;

		/// <summary>
		/// Set once in Load, and read and updated by the send handler; it stays null if no order
		/// matches the current order id.
		/// </summary>
		private SyteZa.MiteVo.DataStructures.MobileOrderInfo m_currentOrder;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblInputOrderCost = new System.Windows.Forms.Label();
			this.rbtCash = new System.Windows.Forms.RadioButton();
			this.rbtNonCash = new System.Windows.Forms.RadioButton();
			this.txtCost = new System.Windows.Forms.TextBox();
			this.btnSendOrderCost = new System.Windows.Forms.Button();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			base.SuspendLayout();
			this.lblInputOrderCost.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblInputOrderCost.Location = new System.Drawing.Point(3, 0);
			this.lblInputOrderCost.Name = "lblInputOrderCost";
			this.lblInputOrderCost.Size = new System.Drawing.Size(247, 19);
			this.lblInputOrderCost.Text = "Укажите стоимость заказа";
			this.rbtCash.Location = new System.Drawing.Point(3, 45);
			this.rbtCash.Name = "rbtCash";
			this.rbtCash.Size = new System.Drawing.Size(100, 20);
			this.rbtCash.TabIndex = 1;
			this.rbtCash.Text = "Наличными";
			this.rbtCash.CheckedChanged += new System.EventHandler(this.rbtCash_CheckedChanged);
			this.rbtNonCash.Location = new System.Drawing.Point(109, 45);
			this.rbtNonCash.Name = "rbtNonCash";
			this.rbtNonCash.Size = new System.Drawing.Size(117, 21);
			this.rbtNonCash.TabIndex = 2;
			this.rbtNonCash.Text = "Безналичный расчет";
			this.rbtNonCash.CheckedChanged += new System.EventHandler(this.rbtCash_CheckedChanged);
			this.txtCost.Location = new System.Drawing.Point(3, 9);
			this.txtCost.Name = "txtCost";
			this.txtCost.Size = new System.Drawing.Size(100, 23);
			this.txtCost.TabIndex = 3;
			this.txtCost.GotFocus += new System.EventHandler(this.txtCost_GotFocus);
			this.txtCost.LostFocus += new System.EventHandler(this.txtCost_LostFocus);
			this.btnSendOrderCost.Location = new System.Drawing.Point(109, 3);
			this.btnSendOrderCost.Name = "btnSendOrderCost";
			this.btnSendOrderCost.Size = new System.Drawing.Size(122, 35);
			this.btnSendOrderCost.TabIndex = 4;
			this.btnSendOrderCost.Text = "Отправить";
			this.btnSendOrderCost.Click += new System.EventHandler(this.btnSendOrderCost_Click);
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.panel1.Controls.Add(this.rbtCash);
			this.panel1.Controls.Add(this.btnSendOrderCost);
			this.panel1.Controls.Add(this.rbtNonCash);
			this.panel1.Controls.Add(this.txtCost);
			this.panel1.Location = new System.Drawing.Point(8, 19);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(234, 72);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new System.Drawing.Size(250, 268);
			base.ControlBox = false;
			base.Controls.Add(this.panel1);
			base.Controls.Add(this.lblInputOrderCost);
			base.Name = "frmOrderCost";
			this.Text = "frmOrderCost";
			base.Click += new System.EventHandler(frmOrderCost_Click);
			base.Load += new System.EventHandler(frmOrderCost_Load);
			this.panel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		public frmOrderCost()
		{
			this.components = null;
			InitializeComponent();
			// Sizing to the full screen after InitializeComponent replaces the designer's 250 x
			// 268 client size.
			this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
			this.Menu = null;
			Strings.Translate(this, "AppName");
		}

		public override void RealignControls()
		{
		}

		public override void UpdateData()
		{
		}

		private void frmOrderCost_Load(object sender, System.EventArgs e)
		{
			this.m_currentOrder = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
			// With no order found, every control keeps its designer default.
			if ((object)this.m_currentOrder != null)
			{
				if (!this.m_currentOrder.IsFixedCost)
				{
					// A non-fixed cost is replaced by the taximeter total rounded to whole units.
					// decimal.Round uses banker's rounding, so 152.5 becomes 152 and 153.5 becomes
					// 154.
					this.m_currentOrder.OrderCost = (double)decimal.Round(App.Instance.OrdersForm.ViewTaximetr.TotalCost, 0);
				}
				this.txtCost.Text = this.m_currentOrder.OrderCost.ToString();
				this.rbtNonCash.Checked = this.m_currentOrder.IsCashlessOrder;
				this.rbtCash.Checked = !this.m_currentOrder.IsCashlessOrder;
				// Both payment options are enabled only for cashless orders, so a cash order
				// cannot be switched.
				this.rbtNonCash.Enabled = this.m_currentOrder.IsCashlessOrder;
				this.rbtCash.Enabled = this.m_currentOrder.IsCashlessOrder;
				// The cost can be edited only while cash is selected.
				this.txtCost.Enabled = this.rbtCash.Checked;
			}
		}

		private void btnSendOrderCost_Click(object sender, System.EventArgs e)
		{
			// flag ends true only when the text parses to an amount above zero.
			bool flag = false;
			decimal num = new decimal(0);
			try
			{
				// Convert.ToDecimal parses with the current culture; any parse failure is logged
				// and treated as invalid.
				num = System.Convert.ToDecimal(this.txtCost.Text);
				flag = true;
			}
			catch (System.Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
			// Zero or negative amounts are rejected.
			if (flag && num <= new decimal(0))
			{
				flag = false;
			}
			// Empty text is also accepted, and the order then finishes with its existing cost.
			if (flag || string.IsNullOrEmpty(this.txtCost.Text))
			{
				// Non-cash payment or empty text leaves the stored cost as it was.
				if (this.rbtCash.Checked && !string.IsNullOrEmpty(this.txtCost.Text))
				{
					// The cost is marked as a driver correction only when the entered value
					// differs from the stored cost.
					if ((decimal)this.m_currentOrder.OrderCost != num)
					{
						this.m_currentOrder.CostType = SyteZa.MiteVo.Enums.ReasonChangeCost.DriverCorrect;
					}
					this.m_currentOrder.OrderCost = (double)num;
				}
				// The order is finished before this form closes and the orders form is pushed.
				App.Instance.FinishOrder(false);
				CloseForm();
				App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
			}
			else
			{
				App.ShowMessageBox(Strings.MsgIncorrectOrderCost, Strings.StrError);
			}
		}

		/// <summary>
		/// Both radio buttons share this handler, so a change to either one re-evaluates whether
		/// the box is editable.
		/// </summary>
		private void rbtCash_CheckedChanged(object sender, System.EventArgs e)
		{
			this.txtCost.Enabled = this.rbtCash.Checked;
		}

		private void frmOrderCost_Click(object sender, System.EventArgs e)
		{
			this.SIP.Enabled = false;
		}

		private void txtCost_GotFocus(object sender, System.EventArgs e)
		{
			this.SIP.Enabled = true;
		}

		private void txtCost_LostFocus(object sender, System.EventArgs e)
		{
			this.SIP.Enabled = false;
		}
	}
}
