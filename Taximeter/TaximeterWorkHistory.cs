/*
 * A read-only report window that fills its text box with the taximeter work history from the
 * orders form when it loads; its single button closes it.
 */
namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
	using System;
	using System.Windows.Forms;

	public class TaximeterWorkHistory : Form
	{
		private Button button1;
		private TextBox textBox1;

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

		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.button1.Location = new System.Drawing.Point(286, 431);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 20);
			this.button1.TabIndex = 0;
			this.button1.Text = "Закрыть";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			this.textBox1.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(3, 3);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(632, 423);
			this.textBox1.TabIndex = 1;
			// 
			// TaximeterWorkHistory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaximeterWorkHistory";
			this.Text = "Отчет";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;

		public TaximeterWorkHistory()
		{
			this.InitializeComponent();
			// The history is fetched when the form loads, not when it is constructed.
			this.Load += this.OnLoad;
		}

		private void OnLoad(object sender, EventArgs eventArgs)
		{
			this.textBox1.Text = App.Instance.OrdersForm.ViewTaximetr.GetTaximeterWorkHistory();
		}
	
		private void button1_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
