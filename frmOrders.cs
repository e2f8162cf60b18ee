/*
 * Runs the driver's main screen. It shows one of three pages at a time inside a shared background
 * panel: accepted orders, chat messages, or an exchange of offered orders (bourse orders,
 * auctions, order offers and external orders). The arrow pictures or the menu switch between
 * pages. Handlers for App.Instance events check InvokeRequired and move work to the UI thread,
 * where they rebuild a panel from the app's stores and stack its rows by measured text height.
 * Client status changes drive the taximeter presenter, the highlighted row of the current order,
 * and the status button, whose text and image are copied onto the taximeter's own button. Exchange
 * rows live in m_bourseItems, locked while it changes, and checked rows are taken, accepted or
 * refused through the server proxy or App.Instance.
 */
namespace MiteVo.DRABETRO.DriverClient
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	using MiteVo.MessageID;
	using MiteVo.DRABETRO.DriverClient.Controls;
	using MiteVo.DRABETRO.DriverClient.Menus;
	using MiteVo.DRABETRO.DriverClient.Service;
	using MiteVo.DRABETRO.DriverClient.Structs;
	using MiteVo.DRABETRO.DriverClient.Tools;
	using SyteZa.DORLELIO.Common;
	using Microsoft.WindowsCE.Forms;
	using SyteZa.MiteVo.DataStructures;
	using SyteZa.MiteVo.Entities;
	using SyteZa.MiteVo.Enums;
	using MiteVo.DRABETRO.DriverClient.Taximeter;
	using MiteVo.DRABETRO.DriverClient.Properties;
	using MiteVo.DRABETRO.DriverClient.TelecomDevice;
	using Mitevo.Common;
	using Mitevo.Common.Diagnostics;
	using Mitevo.Common.Threading;
	using Mitevo.Drabetro.Tariffs2.Taximeter;

	public class frmOrders : StackableForm
	{
		#region constants

		/// <summary>
		/// Width reserved for the panel's vertical scroll bar: when the stacked rows are taller
		/// than their panel, each row is narrowed by this instead of the usual 8 pixels.
		/// </summary>
		private static int ScrollWidth => 25;

		/// <summary>
		/// Base height of the bottom buttons before screen scaling; RealignControls multiplies it
		/// by AppInstance.ScreenScale, so at scale 1.5 the buttons are 120 pixels tall.
		/// </summary>
		private const int ButtonSize = 80;
		/// <summary>
		/// Starting height of every list row; the realign methods then replace it with the measured
		/// text height plus spacing.
		/// </summary>
		private const int ItemHeight = 80;

		#endregion

		#region fields

		/// <summary>
		/// User information pop-up; null means it is closed, and picInfoLeft_Click toggles it
		/// between shown and null.
		/// </summary>
		private frmCurrentUserInfo userInfo;
		/// <summary>
		/// Off-screen text box handed to the keyboard form as its target; it is cleared after each
		/// message is sent.
		/// </summary>
		private TextBox m_activeTextBox;
		private bool readyByCompletion;
		private bool taximeterShown;
        private ImageList imageList;
        private SyteZa.Windows.Forms.CustomListBox listBoxDrivers;
        private Panel panelOrders;
        private PictureBox picLeft;
        private PictureBox picRight;
        private MenuButton buttonStatus;
        private Label labelPageCaption;
        private Panel pnlBourseOrders;
        private PictureBox picDestRight;
        private PictureBox picDestLeft;
        private ImageList navigationImageList;
        private MenuButton buttonTakeOrder;
        public PictureBox picInfoLeft;
        private PictureBox picInfoRight;
        private MenuButton buttonCreateMessage;
        private Panel panelMessages;
        private Label labelOrderCost;
        private Panel pnlBackground;
        private InputPanel SIP;
        private frmDistricts DistrictsForm { get; set; }
        public PresenterTaximetr ViewTaximetr { get; private set; }
	    private FrmRecepients RecepientsForm { get; set; }
	    /// <summary>
	    /// Marks the current order as ready for completion; while it is true, the status button
	    /// shows the ready text and picInfoLeft opens the districts form instead of the user info.
	    /// </summary>
	    public bool ReadyByCompletion
	    {
            get
            {
                return this.readyByCompletion;
            }
            set
            {
                this.readyByCompletion = value;

                // Clearing the flag restores the Information icon (navigation index 6) that
                // DistrictsChanged may have replaced with the District icon.
                if (!readyByCompletion)
                    picInfoLeft.Image = navigationImageList.Images[6];

                this.UpdateStatusButton();
            }
        }
        /// <summary>
        /// Keeps messages whose correspondence is Undefined, Chat or Messaging; the negated pair
        /// reduces to "Undefined or Chat", so any other correspondence type never reaches the
        /// messages page.
        /// </summary>
        private Func<MessageItem, bool> isChatMessages = (messageItem => (!(messageItem.Correspondence != CorrespondenceType.Undefined && messageItem.Correspondence != CorrespondenceType.Chat)
                                                                          || messageItem.Correspondence == CorrespondenceType.Messaging));
        /// <summary>
        /// Rows of the exchange page, kept in the same order as they were added to pnlBourseOrders;
        /// the list also serves as the lock object for every change to those rows.
        /// </summary>
        readonly List<BourseOrderMessageItem> m_bourseItems = new List<BourseOrderMessageItem>();

        #endregion

        #region properties

        /// <summary>
        /// Side of the square icons, 48 pixels times the screen scale; it is also the minimum row
        /// content height in every list layout.
        /// </summary>
        private Size ImageSize { get; set; }
        public PageTypes CurrentPage { get; set; }

        #endregion

        #region designer fields

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region constructor

        /// <summary>
        /// Builds the controls, fills both image lists in a fixed order that later code indexes by
        /// number, subscribes to app events, and connects the taximeter's static data providers to
        /// App.Instance.
        /// </summary>
        public frmOrders()
		{
			this.InitializeComponent();

			this.WindowState = FormWindowState.Maximized;

			// The soft input panel stays off until a text entry needs it; the activation handler
			// turns it off again each time the form is activated.
			this.SIP.Enabled = false;

			//{ language translation
			Strings.Translate(this, "AppName");
			//}

            this.m_activeTextBox = new TextBox();
            // The form always opens on the orders page.
            this.CurrentPage = PageTypes.OrdersPage;

            var scale = AppInstance.ScreenScale;
            // For example, ScreenScale 1.5 gives 72×72 icons; the same size is used for the image
            // lists and every navigation picture.
            this.ImageSize = new Size((int)(48 * scale), (int)(48 * scale));

            buttonStatus.ImageScale = AppInstance.ScreenScale;
            buttonTakeOrder.ImageScale = AppInstance.ScreenScale;
            buttonCreateMessage.ImageScale = AppInstance.ScreenScale;

            // Index order matters: MessageReceived takes index 15 (TextMessage) and 16
            // (VoiceMessage), and the status icons sit at 5 to 9.
            imageList.Images.Add(Images.IncomingMessage);
            imageList.Images.Add(Images.OutMessage);
            imageList.Images.Add(Images.Acoustic);
            imageList.Images.Add(Images.ToAllUsers);
            imageList.Images.Add(Images.Dispatcher);
            imageList.Images.Add(Images.StatusUnknown);
            imageList.Images.Add(Images.StatusFree);
            imageList.Images.Add(Images.StatusBusy);
            imageList.Images.Add(Images.StatusWork);
            imageList.Images.Add(Images.StatusWarning);
            imageList.Images.Add(Images.DispatcherIncomingCall);
            imageList.Images.Add(Images.DispatcherNotWork);
            imageList.Images.Add(Images.DispatcherOutgoingCall);
            imageList.Images.Add(Images.DispatcherPause);
            imageList.Images.Add(Images.DispatcherWork);
            imageList.Images.Add(Images.TextMessage);
            imageList.Images.Add(Images.VoiceMessage);

            imageList.ImageSize = this.ImageSize;

            // Navigation indices used elsewhere: 0 GoLeft, 1 GoRight, 2 Orders, 3 Bourse, 4
            // Messages, 5 District, 6 Information, 7 UserHelp.
            navigationImageList.ImageSize = this.ImageSize;
            navigationImageList.Images.Add(Images.GoLeft);
            navigationImageList.Images.Add(Images.GoRight);
            navigationImageList.Images.Add(Images.Orders);
            navigationImageList.Images.Add(Images.Bourse);
            navigationImageList.Images.Add(Images.Messages);
            navigationImageList.Images.Add(Images.District);
            navigationImageList.Images.Add(Images.Information);
            navigationImageList.Images.Add(Images.UserHelp);

            // The drivers list scroll bar is scaled the same way as the icons, 48 pixels times the
            // screen scale.
            this.listBoxDrivers.ScrollBar.Width = (int)(48 * scale);

            //{ event subscribers
            App.Instance.DistrictsChanged += this.DistrictsChanged;
            App.Instance.SendOrderTaximeterInfoAnswerReceived += this.OnOrderTaximeterInfoCommited;
		    App.Instance.OrdersManager.OrdersListChanged += OrdersListChanged;
		    App.Instance.ClientStatusChanged += this.OnClientStatusChanged;
		    App.Instance.Messages.OnMessagesChanged += OnMessageStorageChanged;
            this.Activated += this.frmOrdersAndMessages_Activated;
            // Mono activates a window only through a window manager that names the active one, so
            // showing the form runs the handler too.
            this.VisibleChanged += this.frmOrdersAndMessages_Activated;
			//}

			this.userInfo = null;
            this.CustomPaint = true;

            // Index 7 is the UserHelp icon.
            this.picInfoRight.Image = this.navigationImageList.Images[7];

		    //Taximeter
            this.ViewTaximetr = new PresenterTaximetr();
            // Any change in the taximeter total rewrites the cost label through
            // OrderTotalCostChanged.
            this.ViewTaximetr.TotalCostChanged += OrderTotalCostChanged;

            // The taximeter library reads districts and geo marks through these static hooks, so
            // it sees App.Instance's data from the moment this form is built.
            Mitevo.Drabetro.Tariffs2.Taximeter.DistrictHelper.GetDistrictsForTaximeter += dictionary => App.Instance.GetDistrictsForTaximeter(dictionary);
		    Mitevo.Drabetro.Tariffs2.Taximeter.GeoPointHelper.GetTransfrPointsForTaximeter += geoMarksIds => App.Instance.GetGeoMarksForTaximeter(geoMarksIds);
		    // Speed is reported as 0 whenever the GPS position is invalid; a valid speed is
		    // truncated to a whole number by the int cast.
		    Mitevo.Drabetro.Tariffs2.Taximeter.Taximeter.GetSpeed = () => App.Instance.GpsDevice.IsPositionValid ? (int)App.Instance.GpsDevice.LastSpeed : 0;
		    Mitevo.Drabetro.Tariffs2.Taximeter.Taximeter.GetPosition = () => App.Instance.LastPos;

            this.taximeterShown = false;
            this.RecepientsForm = new FrmRecepients();

            this.labelOrderCost.Text = "0.00";

		    // Left and right arrows, then the Information icon for the top-left picture.
		    this.picLeft.Image = this.navigationImageList.Images[0];
            this.picRight.Image = this.navigationImageList.Images[1];
            this.picInfoLeft.Image = this.navigationImageList.Images[6];
		}

        /// <summary>
        /// Lays out the form for the current screen: a caption row at the top, the background panel
        /// holding the active page, and one bottom button flanked by arrow pictures. In portrait
        /// (Angle0), the three page panels and the three bottom buttons share the same rectangle,
        /// because only one of each is visible at a time. Errors are logged rather than thrown.
        /// </summary>
        public override void RealignControls()
        {
            try
            {
                this.Width = Screen.PrimaryScreen.Bounds.Width;
                this.Height = Screen.PrimaryScreen.Bounds.Height;
                // Angle0 is taken as portrait; any other orientation goes to the landscape branch.
                bool isVerticalOrientation = SystemSettings.ScreenOrientation == ScreenOrientation.Angle0;
                int statusBarHeight = App.Instance.StatusBarHeight;
                int borderOffset = App.Instance.BorderOffset;
                // Example: scale 1.5 gives 80 × 1.5 = 120 pixels for the bottom button row.
                int controlsHeight = (int)(ButtonSize * AppInstance.ScreenScale);

                this.picLeft.Size = ImageSize;
                this.picRight.Size = ImageSize;
                this.picDestLeft.Size = ImageSize;
                this.picDestRight.Size = ImageSize;
                this.picInfoLeft.Size = ImageSize;
                this.picInfoRight.Size = ImageSize;

                // picInfoLeft sits at the top left; the caption starts at its right edge and is
                // narrowed by two icon widths and four border offsets, leaving room for the
                // picture at each end.
                this.picInfoLeft.Location = new Point(borderOffset, 3);
                this.labelPageCaption.Bounds = new Rectangle(this.picInfoLeft.Right, borderOffset,
                                                            this.Width - this.ImageSize.Width * 2 - 4 * borderOffset, this.labelPageCaption.Height);
                this.labelOrderCost.Bounds = new Rectangle(borderOffset, 3,
                                                            this.labelPageCaption.Left - 2 * borderOffset, ImageSize.Height);
                this.picInfoRight.Location = new Point(this.labelPageCaption.Right + borderOffset, 3);
                this.labelOrderCost.Location = new Point(this.labelPageCaption.Right + borderOffset, 3);

                // The bottom button gets what is left after four icon widths (two arrows, two
                // destination pictures), two border offsets and 12 pixels. For example, width 480,
                // icons 48, border 5 gives 480 − 192 − 10 − 12 = 266, capped to 150.
                int statusButtonWidth = this.Width - this.ImageSize.Width * 4 - borderOffset * 2 - 12;
                if (statusButtonWidth > 150)
                    statusButtonWidth = 150; // max width

                // Portrait layout: the background panel fills the space between caption and bottom
                // row, and each page panel is placed inside it.
                if (isVerticalOrientation)
                {
                    this.pnlBackground.Bounds = new Rectangle(1, this.labelPageCaption.Bottom + borderOffset,
                                                              this.Width - 2, this.Height - 3 * borderOffset - this.labelPageCaption.Bottom - statusBarHeight - controlsHeight);
                    // Page panels are children of pnlBackground, so their rectangle is relative to
                    // it: offset by 1, 6 pixels narrower than the form and 2 pixels shorter than
                    // the background panel, keeping its drawn border visible.
                    var rect = new Rectangle(1, 1, this.Width - 6, 
                        this.Height - 2 - 3 * borderOffset - this.labelPageCaption.Bottom - statusBarHeight - controlsHeight);
                    this.panelOrders.Bounds = rect;
                    this.pnlBourseOrders.Bounds = rect;
                    this.panelMessages.Bounds = rect;

                    // The bottom button is centred horizontally: at width 480 with a 150-pixel
                    // button, its left edge is (480 − 150) / 2 = 165.
                    var boundsBottom = new Rectangle((this.Width - statusButtonWidth) / 2, this.pnlBackground.Bottom + borderOffset,
                                                              statusButtonWidth, controlsHeight);
                    buttonStatus.Bounds = boundsBottom;
                    buttonTakeOrder.Bounds = boundsBottom;
                    buttonCreateMessage.Bounds = boundsBottom;

                    // Arrow pictures are centred vertically on the button: an 80-pixel button with
                    // 48-pixel pictures puts them 16 pixels below its top.
                    int topNavigation = buttonStatus.Top + (buttonStatus.Height - this.picLeft.Height) / 2;

                    this.picLeft.Location = new Point(3, topNavigation);
                    this.picDestLeft.Location = new Point(this.picLeft.Right + 3, topNavigation);
                    this.picRight.Location = new Point(this.Width - this.picRight.Width - 3, topNavigation);
                    this.picDestRight.Location = new Point(this.Width - this.picRight.Width * 2 - 6, topNavigation);
                }
                else
                {
                    // Landscape layout sizes only the orders panel and the status button; the
                    // other controls keep the positions they already had.
                    this.panelOrders.Bounds = new Rectangle(1, this.labelPageCaption.Bottom + borderOffset,
                                                            this.Width - 2, this.Height - controlsHeight - borderOffset * 5 - this.labelPageCaption.Height);
                    this.buttonStatus.Bounds = new Rectangle((this.Width - statusButtonWidth) / 2, this.panelOrders.Bottom + borderOffset,
                                                              statusButtonWidth, controlsHeight);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Refreshes the text of the message and take-order buttons from the current string table,
        /// then the status button and the take-order button's enabled state.
        /// </summary>
        public override void UpdateData()
        {
            this.buttonCreateMessage.Text = Strings.StrCreateMessage;
            this.buttonTakeOrder.Text = Strings.StrTakeOrder;

            UpdateStatusButton();
            OnBourseOrderCheckClick();
        }

        #endregion
        
        #region форма вывода информации по заказу, маршруту, модулю

        protected override void FromStackCleanUp()
        {
            App.Instance.FormStack.Pop(1u);
        }

        /// <summary>
        /// Moves to the previous page; from OrdersPage it wraps to BoursePage. The pages are thus
        /// treated as a cycle in enum order, with OrdersPage first and BoursePage last.
        /// </summary>
        public override void OnMoveLeft()
        {
            this.CurrentPage = this.CurrentPage == PageTypes.OrdersPage ? PageTypes.BoursePage : this.CurrentPage - 1;
            this.ShowCurrentPage();
        }

        /// <summary>
        /// Moves to the next page; from BoursePage, or from any value at or above it, it wraps back
        /// to OrdersPage.
        /// </summary>
        public override void OnMoveRight()
        {
            this.CurrentPage = this.CurrentPage < PageTypes.BoursePage ? this.CurrentPage + 1 : PageTypes.OrdersPage;
            this.ShowCurrentPage();
        }

        #endregion

        #region general events handlers

        /// <summary>
        /// Runs on every activation and on every visibility change. It skips hidden states and
        /// rebuilds the current page, the status button, the orders list and the messages list from
        /// the app's stores.
        /// </summary>
        private void frmOrdersAndMessages_Activated(object sender, System.EventArgs e)
        {
            if (!this.Visible)
                return;
            // Pop-up forms shown over this one need it not to stay on top.
            this.TopMost = false;
            this.SIP.Enabled = false;


            this.ShowCurrentPage();
            this.UpdateStatusButton();
            this.OrdersListChanged();
            this.OnMessageStorageChanged();
        }

        /// <summary>
        /// Rebuilds the messages page from scratch: the old rows are disposed, because
        /// Controls.Clear alone would only detach them, and then every stored message is added
        /// again.
        /// </summary>
        void OnMessageStorageChanged()
        {
            foreach (var oldItem in this.panelMessages.Controls.OfType<Control>().ToArray())
                oldItem.Dispose();
            this.panelMessages.Controls.Clear();
            this.MessagesReceived(App.Instance.Messages.Messages);
        }

        /// <summary>
        /// Called with the districts list when App.Instance reports a change; it swaps the top-left
        /// icon to District (index 5) and opens the districts pop-up.
        /// </summary>
        private void DistrictsChanged(District[] districts)
        {
            try
            {
                // Posts itself to the UI thread with the same argument and returns; the real work
                // happens on the second call.
                if (this.InvokeRequired)
                    this.BeginInvoke(new DistrictsChangedEventHandler(this.DistrictsChanged), new object[] { districts });
                else
                {
                    this.picInfoLeft.Image = this.navigationImageList.Images[5];
                    this.ShowDistrictsForm(districts);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// The districts pop-up is created once and reused. A null list keeps the districts it
        /// already holds, which is how picInfoLeft_Click reopens it.
        /// </summary>
        private void ShowDistrictsForm(District[] districts)
        {
            if (this.DistrictsForm == null)
                this.DistrictsForm = new frmDistricts();

            if (districts != null)
                this.DistrictsForm.DistrictsReceived(districts);

            var point = this.PointToScreen(new Point(0, this.picInfoLeft.Bottom + 5));
            // The pop-up is two thirds of the form's width and horizontally centred: at width 480
            // it is 320 wide with left edge (480 − 320) / 2 = 80. It starts 5 pixels below
            // picInfoLeft and is as tall as the orders panel.
            this.DistrictsForm.Bounds = new Rectangle((this.Width - 2 * this.Width / 3) / 2, point.Y, 2 * this.Width / 3, this.panelOrders.Height);
            this.DistrictsForm.RealignControls();
            this.DistrictsForm.Show();
            
        }

        private void buttonStatus_Click(object sender, System.EventArgs e)
        {
            StatusMenu.ShowMenu();
        }
        #endregion

        #region Messages events handlers

        /// <summary>
        /// Adds a row for each chat-type message and then restacks the page; off the UI thread it
        /// re-posts itself first.
        /// </summary>
        void MessagesReceived(IEnumerable<MessageItem> messageItems)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new Action<IEnumerable<MessageItem>>(MessagesReceived), new object[] {messageItems});
            else
            {
                // Because MessageReceived puts each new row at child index 0, the last message of
                // the sequence ends up at the top of the panel.
                foreach (var messageItem in messageItems.Where(isChatMessages).ToList())
                    MessageReceived(messageItem);

                this.RealignMessageItems();
            }
        }

        /// <summary>
        /// Builds one message row with a type icon and inserts it at child index 0, so it becomes
        /// the first row. Non-chat messages are ignored, and exceptions are logged.
        /// </summary>
        private void MessageReceived(MessageItem message)
        {
            try
            {
                if (this.InvokeRequired)
                    this.BeginInvoke(new MessageReceivedEventHandler(this.MessageReceived), new object[] { message });
                else
                {
                    if (isChatMessages(message))
                    {
                        // Types outside the six listed leave the image null, so the row is built
                        // without an icon.
                        Image image = null;
                        switch (message.Type)
                        {
                            case MessageType.TextOrderRush:
                            case MessageType.TextOrderPreliminary:
                            case MessageType.Text:
                                image = this.imageList.Images[15];
                                break;

                            case MessageType.VoiceOrderRush:
                            case MessageType.VoiceOrderPreliminary:
                            case MessageType.Voice:
                                image = this.imageList.Images[16];
                                break;
                        }

                        // The bounds are provisional; RealignMessageItems sets the final position,
                        // width and height.
                        var messageContainer = new MessageListItem(message, image)
                                                {
                                                    Bounds = new Rectangle(2, 2,
                                                        this.panelMessages.Width - 8, ItemHeight)
                                                };

                        // Presses and releases on a row go to the form's shared mouse handlers,
                        // and a double click opens the message text in the order info pop-up.
                        messageContainer.MouseDown += this.OnMouseDown;
                        messageContainer.MouseUp += this.OnMouseUp;
                        messageContainer.OnItemDoubleClick += this.OnContainerItemClick;
                        this.panelMessages.Controls.Add(messageContainer);
                        this.panelMessages.Controls.SetChildIndex(messageContainer, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Stacks the message rows top to bottom with heights fitted to their text and alternating
        /// background colours. A first pass only decides whether a scroll bar will be needed, and a
        /// second pass sets the bounds.
        /// </summary>
        private void RealignMessageItems()
        {
            try
            {
                // Each row takes max(text height, icon height) plus 15. With 48-pixel icons, a
                // 30-pixel text gives 63 and a 70-pixel text gives 85.
                int sumHeight = 0;
                int spaceBetweenItems = 15;

                //Get number of messages visible currently
                foreach (var control in this.panelMessages.Controls)
                {
                    // The direct cast assumes panelMessages holds only MessageListItem rows.
                    Size labelSize = StringMeasureUtils.GetStringSize(this.CreateGraphics(), ((MessageListItem)control).Message.Message,
                        new Rectangle(0, 0, this.panelMessages.Width - 8 - ((MessageListItem)control).WidthCorrection, ItemHeight), false, App.Instance.MessageFont);

                    sumHeight += labelSize.Height <= ImageSize.Height ? ImageSize.Height + spaceBetweenItems : labelSize.Height + spaceBetweenItems;

                    // The first pass stops as soon as the total exceeds the panel, since that
                    // alone settles the scroll bar question. For example, a 300-pixel panel
                    // overflows at the fifth 63-pixel row (315).
                    if (sumHeight > this.panelMessages.Height) // too much for the screen
                        break;
                }

                int controlTop = 0;
                for (int i = 0; i < this.panelMessages.Controls.Count; i++)
                {
                    var control = this.panelMessages.Controls[i];
                    control.Location = new Point(2, 2 + controlTop);

                    // Rows lose ScrollWidth (25) of width when the content overflows, leaving room
                    // for the auto-scroll bar, and 8 otherwise.
                    control.Size = new Size(this.panelMessages.Width - (sumHeight > this.panelMessages.Height ? ScrollWidth : 8), ItemHeight);
                    Size labelSize = StringMeasureUtils.GetStringSize(this.CreateGraphics(), ((MessageListItem) control).ItemText,
                        new Rectangle(0, 0, control.ClientRectangle.Width - ((MessageListItem) control).WidthCorrection, ItemHeight), false, App.Instance.MessageFont);

                    // The height is recomputed with the final width, so the text can wrap
                    // differently than it did in the first pass.
                    control.Height = labelSize.Height <= ImageSize.Height ? ImageSize.Height + spaceBetweenItems : labelSize.Height + spaceBetweenItems;

                    controlTop += control.Height;

                    // Rows with odd indices (1, 3, …) are light grey, and the others use the
                    // window colour.
                    control.BackColor = i%2 != 0 ? Color.LightGray : SystemColors.Window; //alternative colour for odd index
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion

        #region client status events handlers

        /// <summary>
        /// Reacts to a new client status on the UI thread. Depending on the status, it clears the
        /// ready flag, drops the current order, highlights the current order's row, or drives the
        /// taximeter. The cost label and status button are then refreshed; statuses with no case
        /// only refresh the button.
        /// </summary>
        public void OnClientStatusChanged(ClientStatus clientStatus)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new ClientStatusChangedEventHandler(this.OnClientStatusChanged), new object[] { clientStatus });
            else
            {
                try
                {
                    // Statuses not listed below fall through to the status button update only.
                    switch (clientStatus)
                    {
                        //{ don't open taximeter

                        case ClientStatus.Unknown:
                        case ClientStatus.Free:
                        case ClientStatus.Busy:
                            // Free, busy or unknown means no order is being served, so the current
                            // order, if any (−1 means none), is removed from both the app and the
                            // orders manager.
                            ReadyByCompletion = false;
                            OrderTotalCostChanged();
                            if (App.Instance.CurrentOrderId != -1)
                            {
                                // Read once: RemoveGeneralOrder resets the current order id.
                                int orderId = App.Instance.CurrentOrderId;
                                RemoveGeneralOrder(orderId);
                                App.Instance.OrdersManager.RemoveOrder(orderId);
                                OrderTotalCostChanged();
                            }
                            break;
                        //}
                        
                        case ClientStatus.Assigned:
                        {
                            // Highlights the row of the current order in pink; the break after the
                            // first match colours just one row even if several match.
                            var controls = ((panelOrders.Controls.Cast<Control>()).Where(control => control is OrderListItem && ((OrderListItem) control).OrderId == App.Instance.CurrentOrderId));
                            foreach (var cont in controls)
                            {
                                cont.BackColor = Color.LightPink;
                                break;
                            }
                            break;
                        }
                        case ClientStatus.WaitingForCustomer:
                        case ClientStatus.WaitingClient:
                        {
                            var controls = ((panelOrders.Controls.Cast<Control>()).Where(control => control is OrderListItem && ((OrderListItem) control).OrderId == App.Instance.CurrentOrderId));
                            foreach (var cont in controls)
                            {
                                cont.BackColor = Color.LightPink;
                                break;
                            }
                            // Waiting for the customer also switches the taximeter into its
                            // waiting mode before the cost is refreshed.
                            ViewTaximetr.WaitingForCustomer();
                            OrderTotalCostChanged();
                            break;
                        }
                        case ClientStatus.OrderConfirmed:
                        case ClientStatus.InWayToPoint:
                        {
                            var controls = ((panelOrders.Controls.Cast<Control>()).Where(control => control is OrderListItem && ((OrderListItem) control).OrderId == App.Instance.CurrentOrderId));
                            foreach (var cont in controls)
                            {
                                cont.BackColor = Color.LightPink;
                                break;
                            }
                            // Once the order is confirmed or the driver is heading to the pickup
                            // point, the taximeter starts.
                            ViewTaximetr.StartTaximeter();
                            OrderTotalCostChanged();
                            break;
                        }
                        case ClientStatus.CustomerOnBoard:
                        case ClientStatus.InWayToClient:
                        {
                            // The cost label is refreshed before the taximeter is told the
                            // customer is on board.
                            OrderTotalCostChanged();
                            ViewTaximetr.CustomerOnBoard();
                            break;
                        }
                        case ClientStatus.Alarm:
                        {
                            // Alarm and Pause only clear the ready flag and refresh the cost; the
                            // order and its row stay as they are.
                            ReadyByCompletion = false;
                            OrderTotalCostChanged();
                            break;
                        }

                        case ClientStatus.Pause:
                        {
                            ReadyByCompletion = false;
                            OrderTotalCostChanged();
                            break;
                        }

                    }
                    UpdateStatusButton();
                }
                catch (Exception ex)
                {
                    ApplicationLog.LogException(ex);
                }
            }
        }


        public void OnOrderFinished()
        {
            try
            {            
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion

        #region status button

        /// <summary>
        /// Sets the same text and image on the form's status button and on the taximeter's button.
        /// Priority: the ready flag first, then the two waiting statuses, then a per-status image.
        /// A status missing from the switch keeps the previous image. Off the UI thread it re-posts
        /// itself.
        /// </summary>
        public void UpdateStatusButton()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new Action(this.UpdateStatusButton));
            else
            {
                if(ReadyByCompletion)
                {
                    ViewTaximetr.ButtonStatus.Text = buttonStatus.Text = Strings.StrReadyByCompletition;
                    ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusWorking;
                }
                else if(App.Instance.ClientStatus == ClientStatus.WaitingForCustomer || App.Instance.ClientStatus == ClientStatus.WaitingClient)
                {
                    ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusWaiting;
                    ViewTaximetr.ButtonStatus.Text = buttonStatus.Text = Strings.StrStatusWaitingCustomer;
                }
                else
                {
                    // The status text also depends on whether an order is current (CurrentOrderId
                    // other than −1).
                    ViewTaximetr.ButtonStatus.Text = buttonStatus.Text = StatusUtils.GetStatusText(App.Instance.ClientStatus, App.Instance.CurrentOrderId != -1);
                    switch (App.Instance.ClientStatus)
                    {
                        case ClientStatus.Unknown:
                        case ClientStatus.DriverPrepareNotToGo:
                        case ClientStatus.DriverPrepareToGo:
                        case ClientStatus.OrderProcessingGGAD:
                        case ClientStatus.ReferenceRequest:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusUnknown;
                            break;
                        case ClientStatus.Free:
                        case ClientStatus.FreeButGetOrder:
                        case ClientStatus.RunningScript:
                        case ClientStatus.OrderServicePreparation:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusFree;
                            break;
                        case ClientStatus.Busy:
                        case ClientStatus.Unavailable:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusBusy;
                            break;
                        case ClientStatus.OrderConfirmed:
                        case ClientStatus.CustomerOnBoard:
                        case ClientStatus.Assigned:
                        case ClientStatus.WaitingForCustomer:
                        case ClientStatus.InWayToPoint:
                        case ClientStatus.InWayToClient:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusWorking;
                            break;
                        case ClientStatus.Pause:
                        case ClientStatus.DriverBrokeDown:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusBreak;
                            break;
                        case ClientStatus.Alarm:
                            ViewTaximetr.ButtonStatus.Image = buttonStatus.Image = Images.DriverStatusAlarm;
                            break;
                    }
                }
            }
        }

        #endregion
        
        #region form controls events handlers

        private void buttonCreateMessage_Click(object sender, EventArgs e)
        {
            // An empty text and an empty voice array make ResendMessage open the keyboard after
            // the recipients are chosen.
            this.ResendMessage(string.Empty, new byte[0]);
        }

        /// <summary>
        /// Asks the user for recipients and then sends to each of them. A non-empty messageText is
        /// sent as it is. Otherwise the keyboard form collects text or voice, and that input is
        /// sent. Recipient ids and names are paired by index.
        /// </summary>
        public void ResendMessage(string messageText, byte[] voiceData)
        {
            try
            {
                // Requests fresh driver and dispatcher lists before the recipients pop-up is
                // shown.
                App.Instance.GetActiveDrivers();
                App.Instance.GetActiveDispatchers();

                // The pop-up covers the form's width from just below picInfoLeft, as tall as the
                // orders panel plus the status bar.
                this.RecepientsForm.Location = this.PointToScreen(new Point(0, this.picInfoLeft.Bottom + 5));
                this.RecepientsForm.Width = this.Width;
                this.RecepientsForm.Height = this.panelOrders.Height + App.Instance.StatusBarHeight;
                // A pop-up left without a selection keeps its handler: only this opening's one runs.
                this.RecepientsForm.ClearEvent();
                this.RecepientsForm.OnRecepientsSelected += (recepients, names) =>
                {
                    this.RecepientsForm.ClearEvent();

                    if (!string.IsNullOrEmpty(messageText))
                    {
                        // recepients[i] goes with names[i], so both arrays are expected to have
                        // the same length.
                        for (int i = 0; i < recepients.Length; i++)
                        {
                            App.Instance.SendMessage(recepients[i], messageText, voiceData, CorrespondenceType.Chat, names[i]);
                        }
                        this.m_activeTextBox.Text = "";
                    }
                    else
                    {
                        // Reuses a keyboard form already on the form stack, or creates one with a
                        // non-showing push; the second push below with true then brings it up.
                        var frmKb = App.Instance.FormStack.Get(typeof(frmKeyBoard).FullName) as frmKeyBoard ??
                                    (frmKeyBoard)App.Instance.FormStack.Push(typeof(frmKeyBoard).FullName, false);
                        if (frmKb != null)
                        {
                            frmKb.ResizeFormControls(App.Instance.Keyboard == KeyboardType.Standard);
                            frmKb.ActiveTextBox = this.m_activeTextBox;
                            frmKb.RecordingEnabled = true;
                            App.Instance.FormStack.Push(typeof(frmKeyBoard).FullName, true);
                            // The handler detaches itself and re-activates this form before
                            // checking the input, so a cancelled or empty entry still returns the
                            // user here.
                            frmKb.InputAccepted += (sen, text, voice) =>
                            {
                                this.Activate();
                                frmKb.ClearEvents();

                                // Input with blank text and no voice (also a cancel) sends nothing.
                                if (string.IsNullOrEmpty(text.Trim()) && voice == null)
                                {
                                    return;
                                }
                                
                               for (int i = 0; i < recepients.Length; i++)
                                {
                                    // The voice recorded on the keyboard, else the voiceData passed
                                    // to ResendMessage.
                                    App.Instance.SendMessage(recepients[i], text, voice ?? voiceData, CorrespondenceType.Chat, names[i]);
                                }
                                this.m_activeTextBox.Text = "";

                                this.SIP.Enabled = false;
                            };
                        }
                    }
                };
                this.RecepientsForm.Show();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
 

        /// <summary>
        /// Lets each message row release its content through OnRemove, empties the app's message
        /// store, and then detaches every row from the panel.
        /// </summary>
        public void RemoveAllMessages()
        {
            try
            {
                foreach (MessageListItem item in this.panelMessages.Controls.OfType<MessageListItem>())
                {
                    item.OnRemove();
                }
                App.Instance.Messages.Clear();
                this.panelMessages.Controls.Clear();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the current order's data in a message box; nothing happens when no order matches
        /// CurrentOrderId.
        /// </summary>
        private void ShowOrderMessage()
        {
            try
            {
                // The current order's message, in the box that shows order messages.
                TextOrderInfoEx order = App.Instance.OrdersManager.GetOrderEx(App.Instance.CurrentOrderId);
                if (order != null)
                    this.ShowMessage(new MessageItem(order.OrderId, order));
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the order info pop-up with the current order's message; an unknown order id does
        /// nothing.
        /// </summary>
        private void ShowCurrentOrder()
        {
            try
            {
                // The current order's details, as a tap on its row shows them.
                TextOrderInfoEx order = App.Instance.OrdersManager.GetOrderEx(App.Instance.CurrentOrderId);
                if (order != null)
                    this.OnContainerItemClick(order.OrderMessage);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the call pop-up; an empty number is passed when CurrentOrderId matches no order.
        /// </summary>
        private void CallToCustomer()
        {
            try
            {
                // The customer of the current order; with none the driver types the number.
                MobileOrderInfo order = App.Instance.GetOrderById(App.Instance.CurrentOrderId);
                this.OnCallToCustomer(order != null ? order.CustomerPhone : string.Empty);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Confirms every checked order offer.
        /// </summary>
        private void AcceptOrder()
        {
            try
            {
                AnswerCheckedOffers(OrderChoice.Confirmed);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Refuses every checked order offer.
        /// </summary>
        private void RefuseOrder()
        {
            try
            {
                AnswerCheckedOffers(OrderChoice.Refuse);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// The offers checked on the exchange page are taken or refused; they leave the page at once.
        /// </summary>
        private void AnswerCheckedOffers(OrderChoice choice)
        {
            // CheckedOffers returns an array, so removing rows from m_bourseItems inside this loop
            // does not disturb the enumeration.
            foreach (var offer in this.CheckedOffers)
            {
                App.Instance.SendOrderConfirmation(offer.OrderId, choice);
                RemoveBourseOrder(offer.OrderId, ContainerOrderType.GeneralOrder);
            }
        }

        #endregion
        #region general orders handling

        /// <summary>
        /// Removes the order from the app; a failure is logged and not rethrown, so callers carry
        /// on.
        /// </summary>
        public void RemoveGeneralOrder(int orderId)
        {
            try
            {
                App.Instance.RemoveOrder(orderId);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion
        #region messages list handling

        /// <summary>
        /// Shows a message's text in a message box captioned "order" for text order types and
        /// "message" otherwise; a null message shows nothing.
        /// </summary>
        public void ShowMessage(MessageItem mi)
        {
            string caption = Strings.StrMessage;

            if (mi != null)
            {
                if (mi.Type == MessageType.TextOrderPreliminary || mi.Type == MessageType.TextOrderRush)
                {                    
                    caption = Strings.StrOrder;
                }
                App.Instance.ShowMessageBox(mi.Text, caption);
            }
        }

        /// <summary>
        /// Removes one message row: its OnRemove hook runs first, then the message leaves the store
        /// and the row leaves the panel. A null row is ignored.
        /// </summary>
        public void DeleteMessage(MessageListItem message)
        {
            if (message == null) return;

            message.OnRemove();
            App.Instance.Messages.Remove(message.Message);
            this.panelMessages.Controls.Remove(message);
        }

        #endregion
        #region orders

        /// <summary>
        /// Rebuilds the orders page from the orders manager: old rows are disposed, and each
        /// accepted order gets a row, earliest start time first. The current order's row is pink.
        /// Off the UI thread it re-posts itself.
        /// </summary>
        void OrdersListChanged()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new Action(OrdersListChanged), new object[] { });
            else
            {
                TextOrderInfoEx[] orders = App.Instance.OrdersManager.Orders;
                // Rows are disposed before the panel is cleared, because Clear only detaches them.
                foreach (var oldItem in this.panelOrders.Controls.OfType<Control>().ToArray())
                    oldItem.Dispose();
                this.panelOrders.Controls.Clear();

                // With no orders the panel stays empty and no layout is run.
                if (orders == null || orders.Length == 0)
                    return;

                foreach (var order in orders.OrderBy(order => order.Order.StartTime))
                {
                    // Orders not yet accepted are left off this page.
                    if (!order.IsAccepted)
                        continue;

                    var item = new OrderListItem(new MessageItem(order.OrderId, order))
                               {
                                   BackColor = order.OrderId == App.Instance.CurrentOrderId ? Color.LightPink : Color.White,
                                   Bounds = new Rectangle(2, 2, this.panelOrders.Width - 8, ItemHeight)
                               };
                    item.OnItemDoubleClick += this.OnContainerItemClick;
                    item.MouseDown += this.OnMouseDown;
                    item.MouseUp += this.OnMouseUp;
                    item.OnCallToCustomer += OnCallToCustomer;
                    this.panelOrders.Controls.Add(item);
                    // Restacks after each added row; rows keep insertion order, so the earliest
                    // start time stays at the top.
                    this.RealignOrderItems();
                }
            }
        }
	 
	    /// <summary>
	    /// Opens the call pop-up for a phone number, two thirds of the form's width and centred on
	    /// the form.
	    /// </summary>
	    private void OnCallToCustomer(string phoneNumber)
	    {
			try
            {
                var form = new FrmCall(phoneNumber){Location = this.PointToScreen(new Point(0, this.picInfoLeft.Bottom + 5)), Width = this.Width};

                // The width is set again after RealignControls, which may resize the pop-up, so
                // that it ends at two thirds. At width 480 that is 320.
                form.Width = 2 * Width / 3;
                form.RealignControls();
                form.Width = 2 * Width / 3;

                // Centres the pop-up on the form. With form 480×640 and pop-up 320×200, the client
                // point is (80, 220), converted to screen coordinates.
                form.Location = this.PointToScreen(new Point((Width - form.Width) / 2, (Height - form.Height) / 2));

                form.Show();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
	    }

		/// <summary>
		/// Stacks the order rows the same way as the message rows: a first pass decides on the
		/// scroll bar, a second sets position, width and a height of max(text, icon) plus 15.
		/// Unlike messages, order rows keep the background colour set when they were created.
		/// </summary>
		private void RealignOrderItems()
        {
            int spaceBetweenItems = 15;
            int sumHeight = 0;

            // The casts assume panelOrders holds only OrderListItem rows.
            foreach (var control in panelOrders.Controls)
            {
				Size labelSize = StringMeasureUtils.GetStringSize(this.CreateGraphics(), ((OrderListItem) control).OrderText,
                    new Rectangle(0, 0, this.panelOrders.Width - 8 - ((OrderListItem) control).WidthCorrection, ItemHeight), false);

				sumHeight += labelSize.Height <= this.ImageSize.Height ? this.ImageSize.Height + spaceBetweenItems : labelSize.Height + spaceBetweenItems;
            
                if (sumHeight > panelOrders.Height)
                    break;
            }

            int controlTop = 0;
            for (int i = 0; i < panelOrders.Controls.Count; i++ )
            {
                var control = this.panelOrders.Controls[i];
                control.Location = new Point(2, 2 + controlTop);
                // An overflowing list narrows rows by ScrollWidth (25) instead of 8.
                control.Size = new Size(this.panelOrders.Width - (sumHeight > panelOrders.Height ? ScrollWidth : 8), ItemHeight);

				Size labelSize = StringMeasureUtils.GetStringSize(this.CreateGraphics(), ((OrderListItem)control).OrderText,
				    new Rectangle(0, 0, control.ClientRectangle.Width - ((OrderListItem) control).WidthCorrection, ItemHeight), false);

				control.Height = labelSize.Height <= this.ImageSize.Height ? this.ImageSize.Height + spaceBetweenItems : labelSize.Height + spaceBetweenItems;
                
                controlTop += control.Height;
            }
        }

        #endregion

        #region оффер

        /// <summary>
        /// True when any exchange row of any type is checked; it drives the take-order button and
        /// menu item.
        /// </summary>
        private bool HasSelectedOrders 
        {
            get { return m_bourseItems.Any(container => container.IsChecked); }
        }

        /// <summary>
        /// Only checked rows of the GeneralOrder type (order offers), copied to an array so callers
        /// may remove rows while looping.
        /// </summary>
        private BourseOrderMessageItem[] CheckedOffers
        {
            get { return m_bourseItems.Where(container => container.IsChecked && container.Type == ContainerOrderType.GeneralOrder).ToArray(); }
        }

        /// <summary>
        /// Acts on every checked exchange row by its type. A bourse order is taken from the server,
        /// an order offer is confirmed and removed from the page, an auction gets a higher bid
        /// asynchronously, and an external order is confirmed. Each synchronous call has its own
        /// try block, so one failure is shown and logged while the rest continue.
        /// </summary>
        private void TakeSelectedOrders()
        {
            if (!HasSelectedOrders)
                return;

            // A snapshot, because confirming an offer removes its row from m_bourseItems during
            // the loop.
            var selected = m_bourseItems.Where(container => container.IsChecked).ToArray();
            foreach (var container in selected)
            {
                Func<AuctionOfferResult> action = null;
                switch (container.Type)
                {
                    case ContainerOrderType.BourseOrder:
                        try
                        {
                            // The app's FilterBourseOrdersByWorkingTime setting is passed along
                            // with the order id.
                            ServerProxy.Instance.TakeBourseOrder(((MobileBourseOrder)container.Tag).OrderId, App.Instance.Settings.GetBool("FilterBourseOrdersByWorkingTime"));
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.LogException(ex);
                            App.ShowMessageBox(ex.Message, "Ошибка");
                        }
                        break;
                    case ContainerOrderType.GeneralOrder:
                        try
                        {
                            var offerOrder = (OfferOrder)container.Tag;
                            if (offerOrder != null)
                            {
                                App.Instance.SendOrderConfirmation(offerOrder.OrderId, OrderChoice.Confirmed);
                                RemoveBourseOrder(offerOrder.OrderId, ContainerOrderType.GeneralOrder);
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.LogException(ex);
                            App.ShowMessageBox(ex.Message, "Ошибка");
                        }
                        break;
                    // The bid is the current offered value plus 0.01, in percent units. For
                    // example, an offer of 5.00 becomes 5.01.
                    case ContainerOrderType.AuctionOrder:
                        var auctionInfo = (MobileAuction) container.Tag;
                        if (auctionInfo != null)
                        {
                            action = () => ServerProxy.ExecuteUntilReturns(() =>
                                ServerProxy.Instance.MakeAuctionOffer(auctionInfo.AuctionId,
                                        auctionInfo.OfferedValue + 0.01, AuctionUnit.Percents, 0));

                            // The bid runs off the UI thread; only a failure is reported, through
                            // a message box and the log.
                            AsyncAction.Run(action, (exception, result) =>
                            {
                                if (exception != null)
                                {
                                    App.ShowMessageBox(exception.Message, "Ошибка");
                                    ApplicationLog.LogException(exception);
                                }
                            });
                        }
                        break;
                    case ContainerOrderType.ExternalOrder:
                        try
                        {
                            var externalOrder = (OfferExternalOrder)container.Tag;
                            if (externalOrder != null)
                                ServerProxy.Instance.ConfirmExternalOrder(externalOrder.OrderId, externalOrder.ExternalSystem);
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.LogException(ex);
                            App.ShowMessageBox(ex.Message, "Ошибка");
                        }
                        break;
                }
            }
        }

        #endregion

        #region биржа заказов

        /// <summary>
        /// Adds exchange rows for bourse orders while holding the m_bourseItems lock. The page is
        /// restacked after each row, and the app's "new exchange orders" flag is set when any row
        /// remains.
        /// </summary>
        public void UpdateBourseOrdersList(MobileBourseOrder[] bourseOrders)
        {
            lock (m_bourseItems)
            {
                foreach (MobileBourseOrder order in bourseOrders)
                {
                    int orderId = order.OrderId;
                    
                    // An id already listed as anything other than an order offer is not added a
                    // second time.
                    var exists = m_bourseItems.FirstOrDefault(item => item.OrderId == orderId);
                    if (exists != null)
                    {
                        if (exists.Type != ContainerOrderType.GeneralOrder)
                            continue;
                        RemoveBourseOrder(orderId, ContainerOrderType.BourseOrder);
                    }

                    // The bounds are provisional; RealignBourseContainers sets the final ones.
                    var region = new Rectangle(2, 2, pnlBourseOrders.Width - 8, ItemHeight);
                    var bourseMessage = new BourseOrderMessageItem(order, region);
                    
                    bourseMessage.OnItemDoubleClick += OnContainerItemClick;
                    bourseMessage.OnOrderCheckClick += OnBourseOrderCheckClick;
                    bourseMessage.MouseDown += OnMouseDown;
                    bourseMessage.MouseUp += OnMouseUp;
                    pnlBourseOrders.Controls.Add(bourseMessage);
                    bourseMessage.MakeVisible(true);
                    // The row is added to both the panel and m_bourseItems, which must stay in
                    // step, because RemoveBourseOrder and the layout rely on the list.
                    m_bourseItems.Add(bourseMessage);
                    RealignBourseContainers();
                }
                App.Instance.SetBourseOrderIncome(m_bourseItems.Count > 0);
            }
        }

        /// <summary>
        /// Adds auction rows; an earlier auction row with the same order id is removed first, so
        /// each order keeps a single auction row.
        /// </summary>
        public void UpdateBourseOrdersList(MobileAuction[] auctions)
        {
            lock (m_bourseItems)
            {
                foreach (MobileAuction auction in auctions)
                {
                    int orderId = auction.OrderId;
                    RemoveBourseOrder(orderId, ContainerOrderType.AuctionOrder);
                    
                    var region = new Rectangle(2, 2, pnlBourseOrders.Width - 8, ItemHeight);
                    var bourseMessage = new BourseOrderMessageItem(auction, region);
                    bourseMessage.OnItemDoubleClick += OnContainerItemClick;
                    bourseMessage.OnOrderCheckClick += OnBourseOrderCheckClick;
                    bourseMessage.MouseDown += OnMouseDown;
                    bourseMessage.MouseUp += OnMouseUp;
                    pnlBourseOrders.Controls.Add(bourseMessage);
                    bourseMessage.MakeVisible(true);
                    m_bourseItems.Add(bourseMessage);
                    RealignBourseContainers();
                }
                App.Instance.SetBourseOrderIncome(m_bourseItems.Count > 0);
            }
        }

        /// <summary>
        /// Adds or replaces the single row of an order offer, keyed by its order id and the
        /// GeneralOrder type.
        /// </summary>
        public void UpdateBourseOrdersList(OfferOrder offerOrder)
        {
            lock (m_bourseItems)
            {
                int orderId = offerOrder.OrderId;
                RemoveBourseOrder(orderId, ContainerOrderType.GeneralOrder);

                var region = new Rectangle(2, 2, pnlBourseOrders.Width - 8, ItemHeight);
                var bourseMessage = new BourseOrderMessageItem(offerOrder, region);
                bourseMessage.OnItemDoubleClick += OnContainerItemClick;
                bourseMessage.OnOrderCheckClick += OnBourseOrderCheckClick;
                bourseMessage.MouseDown += OnMouseDown;
                bourseMessage.MouseUp += OnMouseUp;
                pnlBourseOrders.Controls.Add(bourseMessage);
                bourseMessage.MakeVisible(true);
                m_bourseItems.Add(bourseMessage);
                RealignBourseContainers();
            }
        }

        /// <summary>
        /// Adds external order rows, replacing any earlier external row with the same order id.
        /// </summary>
        public void UpdateBourseOrdersList(OfferExternalOrder[] offerExternalOrders)
        {
            lock (m_bourseItems)
            {
                foreach (OfferExternalOrder order in offerExternalOrders)
                {
                    int orderId = order.OrderId;
                    RemoveBourseOrder(orderId, ContainerOrderType.ExternalOrder);

                    var region = new Rectangle(2, 2, pnlBourseOrders.Width - 8, ItemHeight);
                    var bourseMessage = new BourseOrderMessageItem(order, region);
                    bourseMessage.OnItemDoubleClick += OnContainerItemClick;
                    bourseMessage.OnOrderCheckClick += OnBourseOrderCheckClick;
                    bourseMessage.MouseDown += OnMouseDown;
                    bourseMessage.MouseUp += OnMouseUp;
                    pnlBourseOrders.Controls.Add(bourseMessage);
                    bourseMessage.MakeVisible(true);
                    m_bourseItems.Add(bourseMessage);
                    RealignBourseContainers();
                }
                App.Instance.SetBourseOrderIncome(m_bourseItems.Count > 0);
            }
        }

        /// <summary>
        /// Enables the take-order button only while some exchange row is checked.
        /// </summary>
        void OnBourseOrderCheckClick()
        {
            this.buttonTakeOrder.Enabled = this.HasSelectedOrders;
        }
        
        /// <summary>
        /// Opens the order info pop-up with the given text just below the caption row; null or
        /// empty text opens nothing.
        /// </summary>
        void OnContainerItemClick(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            var form = new frmOrderInfo(message)
            {
                Location = this.PointToScreen(new Point(0, this.picInfoLeft.Bottom + 5)),
                Width = this.Width,
                Height = this.panelOrders.Height + App.Instance.StatusBarHeight
            };
            form.Show();
        }
        
        /// <summary>
        /// Removes the exchange row that matches both order id and type, updates the app's incoming
        /// flag, and restacks the page. Off the UI thread it runs synchronously through Invoke.
        /// </summary>
        public void RemoveBourseOrder(int orderId, ContainerOrderType orderType)
        {
            if (this.InvokeRequired)
                this.Invoke(new Action(() => this.RemoveBourseOrder(orderId, orderType)));
            else
            {
                // Ids of zero or below are ignored.
                if (orderId <= 0)
                    return;

                lock (m_bourseItems)
                {
                    // Matching on type as well as id lets, for example, an auction row and an
                    // offer row for the same order live side by side.
                    var exists = m_bourseItems.FirstOrDefault(container => container.OrderId == orderId && container.Type == orderType);
                    if (exists != null)
                    {
                        this.pnlBourseOrders.Controls.Remove(exists);
                        m_bourseItems.Remove(exists);
                        exists.MakeVisible(false);
                    }
                    
                    // The flag is recomputed even when nothing matched, so it always reflects
                    // whether any row is left.
                    App.Instance.SetBourseOrderIncome(m_bourseItems.Count > 0);
                }
                RealignBourseContainers();
            }
        }
        
        /// <summary>
        /// Stacks the exchange rows like the other lists (scroll bar check, then bounds and heights
        /// of max(text, icon) plus 15) and gives them alternating White and Gainsboro backgrounds.
        /// </summary>
        private void RealignBourseContainers()
        {
            lock (m_bourseItems)
            {
                int sumHeight = 0;
                int spaceBetweenItems = 15;

                // A copy, so the layout does not depend on later changes to the list.
                var items = m_bourseItems.ToArray(); //return copy of list

                //Get number of messages visible currently
                foreach (var item in items)
                {
                    var size = StringMeasureUtils.GetStringSize(this.CreateGraphics(), item.ItemText,
                        new Rectangle(0, 0, pnlBourseOrders.Width - 8 - item.WidthCorrection, ItemHeight), false);
                    sumHeight += size.Height <= ImageSize.Height ? ImageSize.Height + spaceBetweenItems : size.Height + spaceBetweenItems;

                    if (sumHeight > pnlBourseOrders.Height) // too much for the screen
                        break;
                }

                int controlTop = 0;
                // The alternation flag flips for every row, auctions included, while auction rows
                // keep their own background. Rows 0, 1, 2 get White, Gainsboro, White unless one
                // of them is an auction.
                bool alternativeColor = false;
                foreach (var item in items)
                {
                    item.Location = new Point(2, 2 + controlTop);
                    item.Size = new Size(pnlBourseOrders.Width - (sumHeight > pnlBourseOrders.Height ? ScrollWidth : 8), ItemHeight);

                    var size = StringMeasureUtils.GetStringSize(this.CreateGraphics(), item.ItemText,
                        new Rectangle(0, 0, item.ClientRectangle.Width - item.WidthCorrection, ItemHeight), false);
                    item.Height = size.Height <= ImageSize.Height ? ImageSize.Height + spaceBetweenItems : size.Height + spaceBetweenItems;
                    if (item.Type != ContainerOrderType.AuctionOrder)
                        item.BackColor = alternativeColor ? Color.Gainsboro : Color.White;
                    alternativeColor = !alternativeColor;
                    controlTop += item.Height;
                }
            }
        }

        /// <summary>
        /// A press on the form closes the user info pop-up if it is open.
        /// </summary>
        private void frmOrders_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.userInfo != null)
            {
                this.userInfo.Close();
                this.userInfo = null;
            }
        }

        #endregion

        #region current view

        /// <summary>
        /// Shows the current page. It hides every control, collects the shared header and
        /// navigation controls plus the page's panel and button, puts that panel alone into
        /// pnlBackground, sets the caption and destination icons, and then shows the collected
        /// controls with mouse and click handlers attached. Finally it fits the caption to its text
        /// and puts the cost label to its right.
        /// </summary>
        public void ShowCurrentPage()
        {
            try 
            {
                // Everything is hidden first, so controls of the previous page do not stay
                // visible.
                foreach (Control control in this.Controls)
                    control.Visible = false;

                var controlsList = new List<Control> {picRight, picLeft, labelPageCaption, picDestLeft, picDestRight, picInfoLeft,pnlBackground,labelOrderCost};
                var status = App.Instance.ClientStatus;
                controlsList.Add(status == ClientStatus.OrderConfirmed || status == ClientStatus.CustomerOnBoard ? labelOrderCost : this.picInfoLeft);
                
                int bgCnt = controlsList.Count;
                // pnlBackground holds only the active page's panel.
                this.pnlBackground.Controls.Clear();
                
                switch (this.CurrentPage)
                {
                    case PageTypes.OrdersPage:
                        this.labelPageCaption.Text = Strings.StrOrders;
                        controlsList.AddRange(new Control[] { this.panelOrders, this.buttonStatus });
                        this.picDestLeft.Image = this.navigationImageList.Images[4];
                        this.picDestRight.Image = this.navigationImageList.Images[3];
                        this.pnlBackground.Controls.Add(this.panelOrders);
                        break;

                    case PageTypes.MessagesPage:
                        this.labelPageCaption.Text = Strings.StrMessages;
                        controlsList.AddRange(new Control[] { this.panelMessages, this.listBoxDrivers, this.buttonCreateMessage });

                        this.picDestLeft.Image = this.navigationImageList.Images[3];
                        this.picDestRight.Image = this.navigationImageList.Images[2];
                        this.pnlBackground.Controls.Add(this.panelMessages);
                        // Opening the messages page clears the app's incoming-message flag.
                        App.Instance.SetMessageIncome(false);
                        break;

                    case PageTypes.BoursePage:
                        this.labelPageCaption.Text = Strings.StrOrdersBourse;
                        controlsList.AddRange(new Control[] { pnlBourseOrders, buttonTakeOrder});

                        this.picDestLeft.Image = this.navigationImageList.Images[2];
                        this.picDestRight.Image = this.navigationImageList.Images[4];
                        this.pnlBackground.Controls.Add(this.pnlBourseOrders);
                        // Opening the exchange page clears the incoming exchange-order flag.
                        App.Instance.SetBourseOrderIncome(false);
                        break;
                }
                this.Invalidate();

                // When CurrentPage is none of the three pages, nothing was added, so the method
                // returns with all controls still hidden.
                if (controlsList.Count == bgCnt) return;

                // Each page switch comes here again, so a handler added before is removed first.
                foreach (Control control in controlsList)
                {
                    control.MouseDown -= this.OnMouseDown;
                    control.MouseDown += this.OnMouseDown;
                    control.MouseUp -= this.OnMouseUp;
                    control.MouseUp += this.OnMouseUp;
                    control.Visible = true;
                    control.Click -= OnFrmOrdersClick;
                    control.Click += OnFrmOrdersClick;
                    if (control is BourseOrderMessageItem)
                        ((BourseOrderMessageItem)control).MakeVisible(true);
                }

                // Rows of the orders and exchange panels get the same mouse handlers; messages
                // rows already got them in MessageReceived.
                switch (this.CurrentPage)
                {
                    case PageTypes.OrdersPage:
                        foreach (Control control in this.panelOrders.Controls)
                        {
                            control.MouseDown -= this.OnMouseDown;
                            control.MouseDown += this.OnMouseDown;
                            control.MouseUp -= this.OnMouseUp;
                            control.MouseUp += this.OnMouseUp;
                        }
                        this.UpdateStatusButton();
                        break;

                    case PageTypes.BoursePage:
                        // Exchange rows are restacked and made visible, because they were hidden
                        // along with everything else.
                        this.RealignBourseContainers();
                        foreach (Control control in this.pnlBourseOrders.Controls)
                        {
                            control.MouseDown -= this.OnMouseDown;
                            control.MouseDown += this.OnMouseDown;
                            control.MouseUp -= this.OnMouseUp;
                            control.MouseUp += this.OnMouseUp;
                            control.Visible = true;
                        }
                        break;
                }

                // The caption is fitted to its text plus 10 pixels and centred. A 90-pixel text on
                // a 480-pixel form gives width 100 at left (480 − 100) / 2 = 190.
                var cPC = this.CreateGraphics().MeasureString(this.labelPageCaption.Text, this.labelPageCaption.Font).ToSize();
                var labelPageCaptionWidth = cPC.Width + 10;
                this.labelPageCaption.Width = labelPageCaptionWidth;
                this.labelPageCaption.Left = (this.Width - labelPageCaptionWidth)/2;

                // The cost label takes the space from the caption's right edge to the form's edge,
                // minus two border offsets, and is right-aligned there.
                this.labelOrderCost.Location = new Point(this.labelPageCaption.Right + App.Instance.BorderOffset,
                                                         this.labelOrderCost.Top);
                this.labelOrderCost.Width = this.Width - this.labelPageCaption.Right - 2 * App.Instance.BorderOffset;
                this.labelOrderCost.TextAlign = ContentAlignment.TopRight;
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion
        #region menu

        /// <summary>
        /// Builds the menu for the current page: navigation to the other two pages, plus take,
        /// accept and refuse items on the exchange page when rows are checked. The common items
        /// come after that. If building fails, the base menu is returned.
        /// </summary>
        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            try
            {
                var menuItems = new List<MenuButtonInfo>();
                switch (this.CurrentPage)
                {
                    case PageTypes.OrdersPage:
                        menuItems.Add(new MenuButtonInfo { Image = Images.Bourse, Command = MenuCommands.GoToBourse, Text = Strings.StrOrdersBourse });
                        menuItems.Add(new MenuButtonInfo { Image = Images.Messages, Command = MenuCommands.GoToMessages, Text = Strings.StrMessages });
                        break;

                    case PageTypes.MessagesPage:
                        menuItems.Add(new MenuButtonInfo { Command = MenuCommands.GoToOrders, Text = Strings.StrOrders, Image = Images.Orders });
                        menuItems.Add(new MenuButtonInfo { Command = MenuCommands.GoToBourse, Text = Strings.StrOrdersBourse, Image = Images.Bourse });
                        break;

                    case PageTypes.BoursePage:
                        // Take appears for any checked row; accept and refuse appear only when a
                        // checked row is an order offer.
                        if (HasSelectedOrders)
                            menuItems.Add(new MenuButtonInfo { Command = MenuCommands.TakeBourseOrder, Text = Strings.StrTakeOrders, Image = Images.TakeOrders });
                        // A checked order offer can also be refused.
                        if (CheckedOffers.Length > 0)
                        {
                            menuItems.Add(new MenuButtonInfo { Command = MenuCommands.AcceptOrder, Text = Strings.ButtonAcceptOrder });
                            menuItems.Add(new MenuButtonInfo { Command = MenuCommands.RefuseOrder, Text = Strings.ButtonRefuseOrder });
                        }
                        menuItems.Add(new MenuButtonInfo { Command = MenuCommands.GoToMessages, Text = Strings.StrMessages, Image = Images.Messages });
                        menuItems.Add(new MenuButtonInfo { Command = MenuCommands.GoToOrders, Text = Strings.StrOrders, Image = Images.Orders });
                        break;
                }

                // The manual location item appears only when the app allows work without GPS.
                if (App.Instance.AllowWorkWithoutGps)
                    menuItems.Add(new MenuButtonInfo { Image = Images.SetLocation, Command = MenuCommands.GoToSetLocation, Text = Strings.StrSetLocation });

                menuItems.Add(new MenuButtonInfo { Image = Images.ChangeUser, Command = MenuCommands.ChangeUser, Text = Strings.StrChangeUser });
                menuItems.Add(new MenuButtonInfo { Image = Images.Options, Command = MenuCommands.GoToSettings, Text = Strings.StrSettingsInfo });
                menuItems.Add(new MenuButtonInfo { Image = Images.Minimize, Command = MenuCommands.MinimizeApp, Text = Strings.StrMinimizeApp });

                menuItems.Add(new MenuButtonInfo { Image = Images.Taximeter, Command = MenuCommands.GoToTaximeter, Text = Strings.StrTaximeter });
                menuItems.Add(new MenuButtonInfo { Image = Images.Refresh, Command = MenuCommands.UpdateOrders, Text = Strings.StrUpdateOrders });
                menuItems.Add(new MenuButtonInfo { Command = MenuCommands.GoToQiwiBill, Text = Strings.strQiwiBill });

                // The "message the customer" item appears only while waiting for the customer.
                if (App.Instance.ClientStatus == ClientStatus.WaitingForCustomer || App.Instance.ClientStatus == ClientStatus.WaitingClient)
                    menuItems.Add(new MenuButtonInfo { Image = Images.ChatRoom, Command = MenuCommands.SendMessageToCustomer, Text = "Сообщить клиенту..." });

                menuItems.Add(new MenuButtonInfo { Image = Images.Cancel, Command = MenuCommands.RemoveDriverFromDevice, Text = "Удалить видителя с устройства" });

                return menuItems;
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            return base.GetMenuItems();
        }

        /// <summary>
        /// Runs the base handling first, ignores None, and then dispatches the commands this form
        /// handles; the others are left to the base. Exceptions are logged.
        /// </summary>
        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            base.OnMenuItemSelected(command, clientStatus);
            if(command == MenuCommands.None)
                return;
            try
            {
                switch (command)
                {
                    case MenuCommands.ShowOrderMessage:
                        this.ShowOrderMessage();
                        break;

                    case MenuCommands.ShowCurrentOrder:
                        this.ShowCurrentOrder();
                        break;

                    case MenuCommands.CallToCustomer:
                        this.CallToCustomer();
                        break;

                    case MenuCommands.AcceptOrder:
                        this.AcceptOrder();
                        break;

                    case MenuCommands.RefuseOrder:
                        this.RefuseOrder();
                        break;

                    case MenuCommands.TakeBourseOrder:
                        this.TakeSelectedOrders();
                        break;

                    case MenuCommands.ChangeUser:
                        App.Instance.ChangeUser(true);
                        break;
                    case MenuCommands.GoToTaximeter:
                        this.ViewTaximetr.ShowTaximeter();
                        break;
                    case MenuCommands.UpdateOrders:
                        App.Instance.UpdateOrders();
                        App.Instance.FillBourseOrders();
                        break;

                    case MenuCommands.SendMessageToCustomer:
                        App.Instance.OfferSendMessageToCustomer();
                        break;

                    case MenuCommands.RemoveDriverFromDevice:
                        App.Instance.RemoveDriverFromDevice();
                        break;
                    // Minimizing hides the form together with every pop-up it owns, so none stays
                    // on screen alone.
                    case MenuCommands.MinimizeApp:
                        if (this.userInfo != null) this.userInfo.Hide();
                        if (this.RecepientsForm != null) this.RecepientsForm.Hide();
                        if (this.DistrictsForm != null) this.DistrictsForm.Hide();
                        this.Hide();
                        break;

					// GoToSettings and GoToSetLocation do nothing here beyond what the base
					// handling did.
					case MenuCommands.GoToSettings:
                        break;

                    case MenuCommands.GoToSetLocation:
                        break;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Right arrow and right destination picture both move to the next page; exceptions are
        /// logged.
        /// </summary>
        private void picRight_Click(object sender, EventArgs e)
        {
            try
            {
                this.OnMoveRight();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void picLeft_Click(object sender, EventArgs e)
        {
            try
            {
                this.OnMoveLeft();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// When the order is ready for completion and the current order has no route, the districts
        /// pop-up reopens with its last list. When not ready, a tap toggles the user info pop-up
        /// below the caption row.
        /// </summary>
        private void picInfoLeft_Click(object sender, EventArgs e)
        {
            if (this.ReadyByCompletion)
            {
                if (App.Instance.CurrentOrderId != -1)
                {
                    MobileOrderInfo order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                    // An unknown order id or an order with a route does nothing.
                    if (order != null && !order.HasRoute && this.ReadyByCompletion)
                    {
                        this.ShowDistrictsForm(null);
                    }
                }
            }
            else
            {
                // This toggle works because OnFrmOrdersClick skips closing the pop-up when the tap
                // came from picInfoLeft.
                if (this.userInfo == null)
                {
                    var point = this.PointToScreen(new Point(0, this.picInfoLeft.Bottom + 5));
                    this.userInfo = new frmCurrentUserInfo { Location = new Point(point.X, point.Y), Width = this.Width };
                    this.userInfo.Show();
                }
                else
                {
                    this.userInfo.Close();
                    this.userInfo = null;
                }
            }
        }

        private void picInfoRight_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Acts on all checked exchange rows, the same as the menu's take command.
        /// </summary>
        private void buttonTakeOrder_Click(object sender, EventArgs e)
        {
            TakeSelectedOrders();
        }

        /// <summary>
        /// A release inside the cost label's bounds (in form coordinates) opens the taximeter.
        /// </summary>
        private void frmOrders_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.labelOrderCost.Bounds.Contains(e.X, e.Y))
            {
                ViewTaximetr.ShowTaximeter();
            }
        }

        /// <summary>
        /// Writes the current order's price into the cost label. A cashless order gets a fixed
        /// word, a fixed-cost order gets its stored cost, and otherwise the taximeter total is
        /// shown, rounded to a whole number. Off the UI thread it runs synchronously through
        /// Invoke.
        /// </summary>
        public void OrderTotalCostChanged()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(OrderTotalCostChanged));
            }
            else
            {
                // The default text is "0", for example when no order is current and the taximeter
                // has not run.
                labelOrderCost.Text = "0";
                MobileOrderInfo order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                if (order != null && order.IsCashlessOrder)
                {
                    labelOrderCost.Text = "Безнал";
                }
                else if (order != null && order.IsFixedCost)
                {
                    labelOrderCost.Text = order.OrderCost.ToString();
                }
                else
                {
                    // Decimal.Round rounds halves to even, so a total of 12.5 shows as 12 and 13.5
                    // shows as 14.
                    labelOrderCost.Text = Decimal.Round(ViewTaximetr.TotalCost, 0).ToString();
                }
            }
        }

        /// <summary>
        /// Paints the background panel white with a black frame; the frame stops 3 pixels short of
        /// the right edge and 1 pixel short of the bottom.
        /// </summary>
        private void pnlBackground_Paint(object sender, PaintEventArgs e)
        {
            var controlArea = pnlBackground.ClientRectangle;
            Graphics graphics = e.Graphics;
            var color = Color.White;
            var brush = new SolidBrush(color);
            graphics.FillRectangle(brush, controlArea);
            var pen = new Pen(Color.Black);
            graphics.DrawRectangle(pen, 0, 0, controlArea.Width - 3, controlArea.Height - 1);
        }
        
        /// <summary>
        /// Reports the server's answer to a taximeter info submission; only a failed answer shows a
        /// notification. Off the UI thread it runs synchronously through Invoke.
        /// </summary>
        private void OnOrderTaximeterInfoCommited(bool result)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(OnOrderTaximeterInfoCommited), new object[] { result });
            }
            else
            {
                if (!result)
                    App.Instance.ShowNotification(Strings.StrOrderInfoSubmitFailed);
            }     
        }

        /// <summary>
        /// Any click on the form or a shown control closes the user info pop-up, except a click on
        /// picInfoLeft, whose own handler does the toggling.
        /// </summary>
        private void OnFrmOrdersClick(object sender, EventArgs e)
        {
            try
            {
                if (userInfo != null && sender != picInfoLeft)
                {
                    this.userInfo.Close();
                    this.userInfo = null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
		
        #region Windows Form Designer generated code

        /// <summary>
        /// The components container owns the soft input panel, so disposing it here releases the
        /// panel too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls with design-time positions and sizes. RealignControls and
        /// ShowCurrentPage later replace most of these bounds, the visibility and the panel
        /// parents. It also wires each arrow picture and each destination picture to its page move.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmOrders));
            this.imageList = new System.Windows.Forms.ImageList();
            this.panelOrders = new System.Windows.Forms.Panel();
            this.picLeft = new System.Windows.Forms.PictureBox();
            this.picRight = new System.Windows.Forms.PictureBox();
            this.buttonStatus = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.labelPageCaption = new System.Windows.Forms.Label();
            this.pnlBourseOrders = new System.Windows.Forms.Panel();
            this.picDestRight = new System.Windows.Forms.PictureBox();
            this.picDestLeft = new System.Windows.Forms.PictureBox();
            this.navigationImageList = new System.Windows.Forms.ImageList();
            this.buttonTakeOrder = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.picInfoLeft = new System.Windows.Forms.PictureBox();
            this.picInfoRight = new System.Windows.Forms.PictureBox();
            this.listBoxDrivers = new SyteZa.Windows.Forms.CustomListBox();
            this.buttonCreateMessage = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.panelMessages = new System.Windows.Forms.Panel();
            this.labelOrderCost = new System.Windows.Forms.Label();
            this.pnlBackground = new System.Windows.Forms.Panel();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size(32, 32);

            // 
            // panelOrders
            // 
            this.panelOrders.Location = new System.Drawing.Point(3, 48);
            this.panelOrders.Name = "panelOrders";
            this.panelOrders.Size = new System.Drawing.Size(225, 162);
            // 
            // picLeft
            // 
            this.picLeft.Image = ((System.Drawing.Image)(resources.GetObject("picLeft.Image")));
            this.picLeft.Location = new System.Drawing.Point(0, 227);
            this.picLeft.Name = "picLeft";
            this.picLeft.Size = new System.Drawing.Size(48, 48);
            this.picLeft.Click += new System.EventHandler(this.picLeft_Click);
            // 
            // picRight
            // 
            this.picRight.Image = ((System.Drawing.Image)(resources.GetObject("picRight.Image")));
            this.picRight.Location = new System.Drawing.Point(249, 227);
            this.picRight.Name = "picRight";
            this.picRight.Size = new System.Drawing.Size(48, 48);
            this.picRight.Click += new System.EventHandler(this.picRight_Click);
            // 
            // buttonStatus
            // 
            this.buttonStatus.Image = ((System.Drawing.Image)(resources.GetObject("buttonStatus.Image")));
            this.buttonStatus.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("buttonStatus.ImageDisabled")));
            this.buttonStatus.Location = new System.Drawing.Point(84, 227);
            this.buttonStatus.Name = "buttonStatus";
            this.buttonStatus.NormalColor = System.Drawing.Color.Gainsboro;
            this.buttonStatus.PressedColor = System.Drawing.Color.DarkGray;
            this.buttonStatus.Size = new System.Drawing.Size(118, 47);
            this.buttonStatus.TabIndex = 5;
            this.buttonStatus.Text = "Статус";
            this.buttonStatus.Click += new System.EventHandler(this.buttonStatus_Click);
            // 
            // labelPageCaption
            // 
            this.labelPageCaption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelPageCaption.Location = new System.Drawing.Point(338, 255);
            this.labelPageCaption.Name = "labelPageCaption";
            this.labelPageCaption.Size = new System.Drawing.Size(100, 20);
            this.labelPageCaption.Text = "Заказы";
            this.labelPageCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlBourseOrders
            // 
            this.pnlBourseOrders.AutoScroll = true;
            this.pnlBourseOrders.Location = new System.Drawing.Point(886, 4);
            this.pnlBourseOrders.Name = "pnlBourseOrders";
            this.pnlBourseOrders.Size = new System.Drawing.Size(223, 223);
            // 
            // picDestRight
            // 
            this.picDestRight.Location = new System.Drawing.Point(208, 234);
            this.picDestRight.Name = "picDestRight";
            this.picDestRight.Size = new System.Drawing.Size(24, 24);
            this.picDestRight.Click += new System.EventHandler(this.picRight_Click);
            // 
            // picDestLeft
            // 
            this.picDestLeft.Location = new System.Drawing.Point(54, 242);
            this.picDestLeft.Name = "picDestLeft";
            this.picDestLeft.Size = new System.Drawing.Size(24, 24);
            this.picDestLeft.Click += new System.EventHandler(this.picLeft_Click);
            // 
            // navigationImageList
            // 
            this.navigationImageList.ImageSize = new System.Drawing.Size(48, 48);
            // 
            // buttonTakeOrder
            // 
            this.buttonTakeOrder.Image = ((System.Drawing.Image)(resources.GetObject("buttonTakeOrder.Image")));
            this.buttonTakeOrder.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("buttonTakeOrder.ImageDisabled")));
            this.buttonTakeOrder.Location = new System.Drawing.Point(859, 234);
            this.buttonTakeOrder.Name = "buttonTakeOrder";
            this.buttonTakeOrder.NormalColor = System.Drawing.Color.Gainsboro;
            this.buttonTakeOrder.PressedColor = System.Drawing.Color.DarkGray;
            this.buttonTakeOrder.Size = new System.Drawing.Size(167, 48);
            this.buttonTakeOrder.TabIndex = 9;
            this.buttonTakeOrder.Text = "Принять";
            this.buttonTakeOrder.Click += new System.EventHandler(this.buttonTakeOrder_Click);
            // 
            // picInfoLeft
            // 
            this.picInfoLeft.Location = new System.Drawing.Point(16, 4);
            this.picInfoLeft.Name = "picInfoLeft";
            this.picInfoLeft.Size = new System.Drawing.Size(46, 42);
            this.picInfoLeft.Click += new System.EventHandler(this.picInfoLeft_Click);
            // 
            // picInfoRight
            // 
            this.picInfoRight.Location = new System.Drawing.Point(182, 4);
            this.picInfoRight.Name = "picInfoRight";
            this.picInfoRight.Size = new System.Drawing.Size(46, 42);
            this.picInfoRight.Visible = false;
            this.picInfoRight.Click += new System.EventHandler(this.picInfoRight_Click);
            // 
            // listBoxDrivers
            // 
            this.listBoxDrivers.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.listBoxDrivers.ImageList = this.imageList;
            this.listBoxDrivers.ItemHeight = 40;
            this.listBoxDrivers.LineColor = System.Drawing.SystemColors.WindowFrame;
            this.listBoxDrivers.Location = new System.Drawing.Point(559, 34);
            this.listBoxDrivers.MultiSelect = false;
            this.listBoxDrivers.Name = "listBoxDrivers";
            this.listBoxDrivers.ShowImages = true;
            this.listBoxDrivers.ShowScrollbar = true;
            this.listBoxDrivers.Size = new System.Drawing.Size(224, 165);
            this.listBoxDrivers.TabIndex = 0;
            // 
            // buttonCreateMessage
            // 
            this.buttonCreateMessage.Image = ((System.Drawing.Image)(resources.GetObject("buttonCreateMessage.Image")));
            this.buttonCreateMessage.Location = new System.Drawing.Point(428, 211);
            this.buttonCreateMessage.Name = "buttonCreateMessage";
            this.buttonCreateMessage.NormalColor = System.Drawing.Color.Gainsboro;
            this.buttonCreateMessage.PressedColor = System.Drawing.Color.DarkGray;
            this.buttonCreateMessage.Size = new System.Drawing.Size(119, 47);
            this.buttonCreateMessage.TabIndex = 17;
            this.buttonCreateMessage.Text = "New Message";
            this.buttonCreateMessage.Click += new System.EventHandler(this.buttonCreateMessage_Click);
            // 
            // panelMessages
            // 
            this.panelMessages.AutoScroll = true;
            this.panelMessages.Location = new System.Drawing.Point(284, 34);
            this.panelMessages.Name = "panelMessages";
            this.panelMessages.Size = new System.Drawing.Size(240, 171);
            // 
            // labelOrderCost
            // 
            this.labelOrderCost.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.labelOrderCost.Location = new System.Drawing.Point(629, 234);
            this.labelOrderCost.Name = "labelOrderCost";
            this.labelOrderCost.Size = new System.Drawing.Size(100, 24);
            this.labelOrderCost.Text = "--.--";
            // 
            // pnlBackground
            // 
            this.pnlBackground.Location = new System.Drawing.Point(799, 48);
            this.pnlBackground.Name = "pnlBackground";
            this.pnlBackground.Size = new System.Drawing.Size(100, 100);
            this.pnlBackground.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlBackground_Paint);
            // 
            // frmOrders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1129, 293);
            this.ControlBox = false;
            this.Controls.Add(this.pnlBackground);
            this.Controls.Add(this.labelOrderCost);
            this.Controls.Add(this.panelMessages);
            this.Controls.Add(this.buttonCreateMessage);
            this.Controls.Add(this.picInfoRight);
            this.Controls.Add(this.picInfoLeft);
            this.Controls.Add(this.buttonTakeOrder);
            this.Controls.Add(this.picDestRight);
            this.Controls.Add(this.picDestLeft);
            this.Controls.Add(this.pnlBourseOrders);
            this.Controls.Add(this.labelPageCaption);
            this.Controls.Add(this.buttonStatus);
            this.Controls.Add(this.picRight);
            this.Controls.Add(this.picLeft);
            this.Controls.Add(this.panelOrders);
            this.Controls.Add(this.listBoxDrivers);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "frmOrders";
            this.Text = "frmOrdersAndMessages";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmOrders_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmOrders_MouseUp);
            this.Click += new System.EventHandler(this.OnFrmOrdersClick);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
