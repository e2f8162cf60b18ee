using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace MiteVo.DRABETRO.DriverClient
{
	partial class frmCurrentUserInfo
	{
		private System.ComponentModel.IContainer components;

		#region  Windows Form Designer generated code 

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		private System.Windows.Forms.Label labelDriverCaption;
		private System.Windows.Forms.Label labelDriverName;
		private System.Windows.Forms.Label labelCarNumber;
		private System.Windows.Forms.Label labelCarCaption;
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.Label labelBalanceValue;
		private System.Windows.Forms.Label labelBalanceCaption;
		private System.Windows.Forms.Label labelCurrentLocation;
		private System.Windows.Forms.Label labelLocationCaption;
		private void InitializeComponent()
		{
			this.labelDriverCaption = new System.Windows.Forms.Label();
			this.labelDriverName = new System.Windows.Forms.Label();
			this.labelCarNumber = new System.Windows.Forms.Label();
			this.labelCarCaption = new System.Windows.Forms.Label();
			this.labelCaption = new System.Windows.Forms.Label();
			this.labelBalanceValue = new System.Windows.Forms.Label();
			this.labelBalanceCaption = new System.Windows.Forms.Label();
			this.labelCurrentLocation = new System.Windows.Forms.Label();
			this.labelLocationCaption = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//'labelDriverCaption
			this.labelDriverCaption.Location = new System.Drawing.Point(21, 42);
			this.labelDriverCaption.Name = "labelDriverCaption";
			this.labelDriverCaption.Size = new System.Drawing.Size(62, 18);
			this.labelDriverCaption.Tag = "labelDriverCaption";
			this.labelDriverCaption.Text = "Driver:";
			this.labelDriverCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//'labelDriverName
			this.labelDriverName.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.labelDriverName.Location = new System.Drawing.Point(89, 42);
			this.labelDriverName.Name = "labelDriverName";
			this.labelDriverName.Size = new System.Drawing.Size(100, 20);
			this.labelDriverName.TextAlign = ContentAlignment.TopCenter;
			//'labelCarNumber
			this.labelCarNumber.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.labelCarNumber.Location = new System.Drawing.Point(108, 73);
			this.labelCarNumber.Name = "labelCarNumber";
			this.labelCarNumber.Size = new System.Drawing.Size(100, 20);
			//'labelCarCaption
			this.labelCarCaption.Location = new System.Drawing.Point(21, 73);
			this.labelCarCaption.Name = "labelCarCaption";
			this.labelCarCaption.Size = new System.Drawing.Size(62, 20);
			this.labelCarCaption.Tag = "labelCarCaption";
			this.labelCarCaption.Text = "Car:";
			this.labelCarCaption.TextAlign = ContentAlignment.TopRight;
			//'labelCaption
			this.labelCaption.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.labelCaption.Location = new System.Drawing.Point(54, 11);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(100, 20);
			this.labelCaption.Text = "Info";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			//'labelBalanceValue
			this.labelBalanceValue.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.labelBalanceValue.Location = new System.Drawing.Point(114, 137);
			this.labelBalanceValue.Name = "labelBalanceValue";
			this.labelBalanceValue.Size = new System.Drawing.Size(100, 20);
			this.labelBalanceValue.Text = "123/456";
			this.labelBalanceValue.TextAlign = ContentAlignment.TopCenter;
			//'labelBalanceCaption
			this.labelBalanceCaption.Location = new System.Drawing.Point(27, 137);
			this.labelBalanceCaption.Name = "labelBalanceCaption";
			this.labelBalanceCaption.Size = new System.Drawing.Size(92, 20);
			this.labelBalanceCaption.Tag = "labelBalanceCaption";
			this.labelBalanceCaption.Text = "Balance/Credit:";
			this.labelBalanceCaption.TextAlign = ContentAlignment.TopCenter;
			//'labelCurrentLocation
			this.labelCurrentLocation.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.labelCurrentLocation.Location = new System.Drawing.Point(114, 172);
			this.labelCurrentLocation.Name = "labelCurrentLocation";
			this.labelCurrentLocation.Size = new System.Drawing.Size(100, 20);
			//'labelLocationCaption
			this.labelLocationCaption.Location = new System.Drawing.Point(27, 172);
			this.labelLocationCaption.Name = "labelLocationCaption";
			this.labelLocationCaption.Size = new System.Drawing.Size(62, 20);
			this.labelLocationCaption.Tag = "labelLocationCaption";
			this.labelLocationCaption.Text = "I here:";
			this.labelLocationCaption.TextAlign = ContentAlignment.TopRight;
			//'frmCurrentUserInfo
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.labelCurrentLocation);
			this.Controls.Add(this.labelLocationCaption);
			this.Controls.Add(this.labelBalanceValue);
			this.Controls.Add(this.labelBalanceCaption);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.labelCarNumber);
			this.Controls.Add(this.labelCarCaption);
			this.Controls.Add(this.labelDriverName);
			this.Controls.Add(this.labelDriverCaption);
			this.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "frmCurrentUserInfo";
			this.Text = "frmCurrentUserInfo";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
