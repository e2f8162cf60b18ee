using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using SyteZa;

using MiteVo.DRABETRO.DriverClient.Controls;
using MiteVo.DRABETRO.DriverClient.Menus;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    /// <summary>
    /// Landscape taximeter view. Presenter pushes display text through the write-only properties
    /// and listens to the events; the form itself never computes fares.
    /// </summary>
    public class frmHorizontalViewTaximetr : StackableForm, IViewTaximetr
    {

        #region IViewTaximetr's event

        /// <summary>
        /// Supplies the status menu items; with no subscriber the menu is an empty array rather
        /// than null.
        /// </summary>
        public event Func<IEnumerable<MenuButtonInfo>> GetMenu;

        /// <summary>
        /// обрабатывает пунктов меню
        /// </summary>
        public event Action<MenuCommands, object> MenuItemSelected;

        public event Action OkButtonClick;

        public event Action ManualStart;

        public event Action ManualStop;

        #endregion

        /// <summary>
        /// Resets the colour on every write, so any other colour set on the fare label elsewhere
        /// lasts only until the next fare update.
        /// </summary>
        public String TotalCost
        {
            set
            {
                lblTotalCost.ForeColor = Color.SteelBlue;
                lblTotalCost.Text = value;
            }
        }

        public string CostKm
        {
            set { this.lblCostKm.Text = value; }
        }

        public string CostMin
        {
            set { this.lblCostMin.Text = value; }
        }

        public string MinOrderCost
        {
            set { this.lblMinOrderCost.Text = value; }
        }

        public string TimeInWayMin
        {
            set { this.lblTimeInWay.Text = value; }
        }

        public string DistanceTraveledKm
        {
            set { this.lblDistanceTraveledKm.Text = value; }
        }

        public string CustomerWaitingMin
        {
            set { this.lblCustomerWaiting.Text = value; }
        }

        public string Speed
        {
            set { lblSpeed.Text = value; }
        }

        public string TransferText
        {
            set { labelTransfer.Text = value; }
        }

        /// <summary>
        /// OK and Status share the bottom centre spot, so showing one always hides the other.
        /// </summary>
        public bool IsShowButtonOk
        {
            private get { return this.buttonOK.Visible; }
            set
            {
                buttonOK.Visible = value;
                buttonStatus.Visible = !value;
            }
        }

        public MenuButton ButtonStatus
        {
            get { return buttonStatus; }
        }

        /// <summary>
        /// Call again whenever the work mode, order or OK visibility changes, since visibility,
        /// enabled state and colour are only recomputed here.
        /// </summary>
        public void UpdateManualStartButtons()
        {
            // A fixed-cost trip never offers manual start or stop.
            if (App.Instance.OrdersForm.ViewTaximetr.IsFixedCost)
            {
                btnStop.Visible = btnStart.Visible = false;
            }
            else
            {
                // Shown only while OK is hidden, the mode is not Stop and there is no current
                // order (id below 1).
                btnStop.Visible = btnStart.Visible = !IsShowButtonOk && App.Instance.OrdersForm.ViewTaximetr.WorkMode != Mitevo.Drabetro.Tariffs2.Taximeter.WorkMode.Stop && App.Instance.CurrentOrderId < 1;
                // Start is active only in Move mode and Stop only in Manual mode, so at most one
                // is enabled at a time.
                btnStart.Enabled = App.Instance.OrdersForm.ViewTaximetr.WorkMode == Mitevo.Drabetro.Tariffs2.Taximeter.WorkMode.Move;
                btnStop.Enabled = App.Instance.OrdersForm.ViewTaximetr.WorkMode == Mitevo.Drabetro.Tariffs2.Taximeter.WorkMode.Manual;
                // Colour is set from Enabled after it is assigned; swapping these lines would
                // paint the previous state.
                btnStart.NormalColor = btnStart.Enabled ? Color.LimeGreen : Color.Gainsboro;
                btnStop.NormalColor = btnStop.Enabled ? Color.Tomato : Color.Gainsboro;
            }
        }

        public string FullNameType
        {
            get { return typeof(frmHorizontalViewTaximetr).FullName; }
        }

        #region ctor

        public frmHorizontalViewTaximetr()
        {
            components = null;
            InitializeComponent();

            // Fills the whole device screen instead of the 480x272 design size.
            Size = Screen.PrimaryScreen.Bounds.Size;
            WindowState = FormWindowState.Maximized;
            buttonStatus.ImageScale = AppInstance.ScreenScale;

            btnStart.Image = Images.TaxiPassanger;
            btnStart.ImageDisabled = Images.TaxiPassanger;
            // Fixed scale of 1, unlike the Status button which follows the screen scale.
            btnStart.ImageScale = 1;

            btnStop.Image = Images.Stop;
            btnStop.ImageDisabled = Images.Stop;
            btnStop.ImageScale = 1;
        }

        #endregion ctor

        /// <summary>
        /// Called by the base form to build the menu.
        /// </summary>
        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            return ((GetMenu != null) ? GetMenu() : new MenuButtonInfo[0]);
        }

        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            if (MenuItemSelected != null)
                MenuItemSelected(command, clientStatus);
            // Subscribers run before the base handling.
            base.OnMenuItemSelected(command, clientStatus);
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            if (OkButtonClick != null)
                OkButtonClick();
        }

        private void BtnStartClick(object sender, EventArgs e)
        {
            if (ManualStart != null)
                ManualStart();
        }

        private void BtnStopClick(object sender, EventArgs e)
        {
            if (ManualStop != null)
                ManualStop();
        }

        private void ButtonStatusClick(object sender, EventArgs e)
        {
            StatusMenu.ShowMenu();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Forms Designer generated code

        #region InitializeComponent

        private void InitializeComponent()
        {
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHorizontalViewTaximetr));
        	this.lblCustomerWaiting = new System.Windows.Forms.Label();
        	this.lblDistanceTraveledKm = new System.Windows.Forms.Label();
        	this.lblTimeInWay = new System.Windows.Forms.Label();
        	this.lblMinOrderCost = new System.Windows.Forms.Label();
        	this.lblCostMin = new System.Windows.Forms.Label();
        	this.lblCostKm = new System.Windows.Forms.Label();
        	this.lblTotalCost = new System.Windows.Forms.Label();
        	this.buttonOK = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
        	this.btnStop = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
        	this.btnStart = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
        	this.panel1 = new System.Windows.Forms.Panel();
        	this.lblSpeed = new System.Windows.Forms.Label();
        	this.buttonStatus = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
        	this.labelTransfer = new System.Windows.Forms.Label();
        	var label3 = new System.Windows.Forms.Label();
        	var label2 = new System.Windows.Forms.Label();
        	var label1 = new System.Windows.Forms.Label();
        	var label4 = new System.Windows.Forms.Label();
        	this.panel1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// label3
        	// 
        	label3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        	label3.Location = new System.Drawing.Point(3, 42);
        	label3.Name = "label3";
        	label3.Size = new System.Drawing.Size(139, 20);
        	label3.Text = "Ожид. клиента:";
        	label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
        	// 
        	// label2
        	// 
        	label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        	label2.Location = new System.Drawing.Point(3, 22);
        	label2.Name = "label2";
        	label2.Size = new System.Drawing.Size(139, 20);
        	label2.Text = "Путь(км):";
        	label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
        	// 
        	// label1
        	// 
        	label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        	label1.Location = new System.Drawing.Point(3, 2);
        	label1.Name = "label1";
        	label1.Size = new System.Drawing.Size(139, 20);
        	label1.Text = "Время в пути:";
        	label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
        	// 
        	// label4
        	// 
        	label4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        	label4.Location = new System.Drawing.Point(3, 62);
        	label4.Name = "label4";
        	label4.Size = new System.Drawing.Size(139, 20);
        	label4.Text = "Скорость(км/ч):";
        	label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
        	// 
        	// lblCustomerWaiting
        	// 
        	this.lblCustomerWaiting.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblCustomerWaiting.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        	this.lblCustomerWaiting.Location = new System.Drawing.Point(141, 42);
        	this.lblCustomerWaiting.Name = "lblCustomerWaiting";
        	this.lblCustomerWaiting.Size = new System.Drawing.Size(76, 20);
        	this.lblCustomerWaiting.Text = "customer waiting";
        	// 
        	// lblDistanceTraveledKm
        	// 
        	this.lblDistanceTraveledKm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblDistanceTraveledKm.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        	this.lblDistanceTraveledKm.Location = new System.Drawing.Point(141, 22);
        	this.lblDistanceTraveledKm.Name = "lblDistanceTraveledKm";
        	this.lblDistanceTraveledKm.Size = new System.Drawing.Size(76, 20);
        	this.lblDistanceTraveledKm.Text = "way km";
        	// 
        	// lblTimeInWay
        	// 
        	this.lblTimeInWay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblTimeInWay.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        	this.lblTimeInWay.Location = new System.Drawing.Point(141, 2);
        	this.lblTimeInWay.Name = "lblTimeInWay";
        	this.lblTimeInWay.Size = new System.Drawing.Size(75, 20);
        	this.lblTimeInWay.Text = "time in way";
        	// 
        	// lblMinOrderCost
        	// 
        	this.lblMinOrderCost.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        	this.lblMinOrderCost.Location = new System.Drawing.Point(372, 0);
        	this.lblMinOrderCost.Name = "lblMinOrderCost";
        	this.lblMinOrderCost.Size = new System.Drawing.Size(105, 20);
        	this.lblMinOrderCost.Text = "min order cost";
        	this.lblMinOrderCost.TextAlign = System.Drawing.ContentAlignment.TopRight;
        	// 
        	// lblCostMin
        	// 
        	this.lblCostMin.Anchor = System.Windows.Forms.AnchorStyles.Top;
        	this.lblCostMin.Location = new System.Drawing.Point(174, 0);
        	this.lblCostMin.Name = "lblCostMin";
        	this.lblCostMin.Size = new System.Drawing.Size(133, 20);
        	this.lblCostMin.Text = "cost min";
        	this.lblCostMin.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        	// 
        	// lblCostKm
        	// 
        	this.lblCostKm.Location = new System.Drawing.Point(3, 0);
        	this.lblCostKm.Name = "lblCostKm";
        	this.lblCostKm.Size = new System.Drawing.Size(126, 20);
        	this.lblCostKm.Text = "cost km";
        	// 
        	// lblTotalCost
        	// 
        	this.lblTotalCost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblTotalCost.Font = new System.Drawing.Font("Tahoma", 66F, System.Drawing.FontStyle.Regular);
        	this.lblTotalCost.ForeColor = System.Drawing.Color.SteelBlue;
        	this.lblTotalCost.Location = new System.Drawing.Point(0, -3);
        	this.lblTotalCost.Name = "lblTotalCost";
        	this.lblTotalCost.Size = new System.Drawing.Size(480, 98);
        	this.lblTotalCost.Text = "0";
        	this.lblTotalCost.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        	// 
        	// buttonOK
        	// 
        	this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        	this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
        	this.buttonOK.Location = new System.Drawing.Point(188, 221);
        	this.buttonOK.Name = "buttonOK";
        	this.buttonOK.NormalColor = System.Drawing.Color.YellowGreen;
        	this.buttonOK.PressedColor = System.Drawing.Color.DarkGray;
        	this.buttonOK.Size = new System.Drawing.Size(103, 27);
        	this.buttonOK.TabIndex = 24;
        	this.buttonOK.Text = "OK";
        	this.buttonOK.Visible = false;
        	this.buttonOK.Click += new System.EventHandler(this.ButtonOkClick);
        	// 
        	// btnStop
        	// 
        	this.btnStop.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        	this.btnStop.Enabled = false;
        	this.btnStop.Location = new System.Drawing.Point(413, 205);
        	this.btnStop.Name = "btnStop";
        	this.btnStop.NormalColor = System.Drawing.Color.Gainsboro;
        	this.btnStop.PressedColor = System.Drawing.Color.DarkGray;
        	this.btnStop.Size = new System.Drawing.Size(50, 50);
        	this.btnStop.TabIndex = 37;
        	this.btnStop.Visible = false;
        	this.btnStop.Click += new System.EventHandler(this.BtnStopClick);
        	// 
        	// btnStart
        	// 
        	this.btnStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        	this.btnStart.Location = new System.Drawing.Point(16, 205);
        	this.btnStart.Name = "btnStart";
        	this.btnStart.NormalColor = System.Drawing.Color.Gainsboro;
        	this.btnStart.PressedColor = System.Drawing.Color.DarkGray;
        	this.btnStart.Size = new System.Drawing.Size(50, 50);
        	this.btnStart.TabIndex = 36;
        	this.btnStart.Visible = false;
        	this.btnStart.Click += new System.EventHandler(this.BtnStartClick);
        	// 
        	// panel1
        	// 
        	this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        	this.panel1.Controls.Add(label4);
        	this.panel1.Controls.Add(this.lblSpeed);
        	this.panel1.Controls.Add(label1);
        	this.panel1.Controls.Add(label2);
        	this.panel1.Controls.Add(label3);
        	this.panel1.Controls.Add(this.lblTimeInWay);
        	this.panel1.Controls.Add(this.lblDistanceTraveledKm);
        	this.panel1.Controls.Add(this.lblCustomerWaiting);
        	this.panel1.Location = new System.Drawing.Point(127, 135);
        	this.panel1.Name = "panel1";
        	this.panel1.Size = new System.Drawing.Size(227, 83);
        	// 
        	// lblSpeed
        	// 
        	this.lblSpeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblSpeed.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        	this.lblSpeed.Location = new System.Drawing.Point(141, 62);
        	this.lblSpeed.Name = "lblSpeed";
        	this.lblSpeed.Size = new System.Drawing.Size(53, 20);
        	this.lblSpeed.Text = "speed";
        	// 
        	// buttonStatus
        	// 
        	this.buttonStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        	this.buttonStatus.Image = ((System.Drawing.Image)(resources.GetObject("buttonStatus.Image")));
        	this.buttonStatus.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("buttonStatus.ImageDisabled")));
        	this.buttonStatus.Location = new System.Drawing.Point(173, 221);
        	this.buttonStatus.Name = "buttonStatus";
        	this.buttonStatus.NormalColor = System.Drawing.Color.Gainsboro;
        	this.buttonStatus.PressedColor = System.Drawing.Color.DarkGray;
        	this.buttonStatus.Size = new System.Drawing.Size(144, 40);
        	this.buttonStatus.TabIndex = 42;
        	this.buttonStatus.Text = "Статус";
        	this.buttonStatus.Click += new System.EventHandler(this.ButtonStatusClick);
        	// 
        	// labelTransfer
        	// 
        	this.labelTransfer.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        	this.labelTransfer.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        	this.labelTransfer.Location = new System.Drawing.Point(3, 112);
        	this.labelTransfer.Name = "labelTransfer";
        	this.labelTransfer.Size = new System.Drawing.Size(474, 20);
        	this.labelTransfer.Text = "Transfer";
        	this.labelTransfer.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        	// 
        	// frmHorizontalViewTaximetr
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.ClientSize = new System.Drawing.Size(480, 272);
        	this.ControlBox = false;
        	this.Controls.Add(this.labelTransfer);
        	this.Controls.Add(this.panel1);
        	this.Controls.Add(this.buttonStatus);
        	this.Controls.Add(this.lblMinOrderCost);
        	this.Controls.Add(this.btnStop);
        	this.Controls.Add(this.btnStart);
        	this.Controls.Add(this.buttonOK);
        	this.Controls.Add(this.lblCostMin);
        	this.Controls.Add(this.lblCostKm);
        	this.Controls.Add(this.lblTotalCost);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "frmHorizontalViewTaximetr";
        	this.Text = "Таксометр";
        	this.panel1.ResumeLayout(false);
        	this.ResumeLayout(false);
        }

        #endregion InitializeComponent

        private IContainer components;

        private System.Windows.Forms.Label lblCustomerWaiting;
        private System.Windows.Forms.Label lblDistanceTraveledKm;
        private System.Windows.Forms.Label lblTimeInWay;
        private System.Windows.Forms.Label lblMinOrderCost;
        private System.Windows.Forms.Label lblCostMin;
        private System.Windows.Forms.Label lblCostKm;
        private System.Windows.Forms.Label lblTotalCost;

        private MenuButton buttonOK;

        private MenuButton btnStop;
        private MenuButton btnStart;
        private Label lblSpeed;
        private Panel panel1;
        private MenuButton buttonStatus;
        private Label labelTransfer;

        #endregion Windows Forms Designer generated code

    }

}
