/*
 * Shows one order as a list item, with a scaled check image on the left and a text label
 * describing the order on the right. Each of the four public constructors fixes the order kind and
 * passes the order object to the private constructor. That constructor stores the object in Tag,
 * reads its id, builds the child controls and then sets the unchecked image. The properties that
 * cast Tag depend on Type having been set first. Clicking the image flips IsChecked, swaps the
 * image and raises OnOrderCheckClick, while resizing lays the label out again beside the image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Tools;
using Strings = MiteVo.DRABETRO.DriverClient.Properties.Resources;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public class BourseOrderMessageItem : ContainerListItem
    {
        #region Признак того, что заявка отмечена

        /// <summary>
        /// Set to false in the constructor and changed only by clicks on the check image;
        /// ChangeCheckCondition reads it to pick the image.
        /// </summary>
        public bool IsChecked { get; private set; }

        #endregion

        #region Временные переменные для бирж

        /// <summary>
        /// The explicit add and remove accessors of OnOrderCheckClick forward subscriptions to this
        /// delegate, which OrderCheckBox_Click invokes with no arguments after the checked state
        /// and image have been updated.
        /// </summary>
        private Action _orderCheckClickEvent;
        public event Action OnOrderCheckClick
        {
            add { _orderCheckClickEvent += value; }
            remove { _orderCheckClickEvent -= value; }
        }

        #endregion

        #region Идентификатор заявки

        /// <summary>
        /// Read from the wrapped order in the constructor, or -1 when the type matches none of the
        /// four handled kinds; the control names and the description text also use it.
        /// </summary>
        public int OrderId { get; private set; }

        #endregion

        #region Тип
        /// <summary>
        /// Set once by the private constructor; every cast of Tag below chooses its target type
        /// from this value, so it must match the object stored in Tag.
        /// </summary>
        private ContainerOrderType type;
        public ContainerOrderType Type
        {
            get { return type; }
            private set { type = value; }
        }
        #endregion

        #region Визуальные элементы

        /// <summary>
        /// Created in InitializeContainer; ChangeCheckCondition replaces its Image, so that method
        /// has to run after InitializeContainer.
        /// </summary>
        private PictureBox OrderCheckBox { get; set; }

        /// <summary>
        /// Null until InitializeContainer creates it, so OnResize skips the layout while it is
        /// missing.
        /// </summary>
        private Label LabelOrderDescription { get; set; }

        #endregion

        #region Вспомогательные методы


        /// <summary>
        /// Приоритетная высота
        /// </summary>
        public int PreferredHeight
        {
            get
            {
                // Measures the label text against the label's client rectangle and adds 20 pixels
                // of padding; for example, text measuring 60 pixels high gives 80.
                return StringMeasureUtils.GetStringSize(CreateGraphics(), LabelOrderDescription.Text, LabelOrderDescription.ClientRectangle, false).Height + 20;
            }
        }

        /// <summary>
        /// Адрес (для груза)
        /// </summary>
        private string OrderAddress
        {
            get
            {
                // Bourse and auction orders return their address, but general and external orders
                // return their offer message text; any other type gives an empty string.
                switch (Type)
                {
                    case ContainerOrderType.BourseOrder:
                        return ((SyteZa.MiteVo.DataStructures.MobileBourseOrder)this.Tag).Address;
                    case ContainerOrderType.GeneralOrder:
                        return ((SyteZa.MiteVo.DataStructures.OfferOrder)this.Tag).OfferOrderMessage;
                    case ContainerOrderType.AuctionOrder:
                        return ((SyteZa.MiteVo.DataStructures.MobileAuction)this.Tag).Address;
                    case ContainerOrderType.ExternalOrder:
                        return ((SyteZa.MiteVo.DataStructures.OfferExternalOrder)this.Tag).OfferOrderMessage;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Начало заявки
        /// </summary>
        private string OrderStartDate
        {
            get
            {
                // Bourse and auction orders supply the start time as text; any type without a
                // case, external orders included, returns an empty string.
                switch (Type)
                {
                    case ContainerOrderType.BourseOrder:
                        return ((SyteZa.MiteVo.DataStructures.MobileBourseOrder)this.Tag).StartTime;
                    case ContainerOrderType.GeneralOrder:
                        return ((SyteZa.MiteVo.DataStructures.TextOrderInfoEx)this.Tag).Order.StartTime.ToString("G");
                    case ContainerOrderType.AuctionOrder:
                        return ((SyteZa.MiteVo.DataStructures.MobileAuction)this.Tag).StartTime;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Свойства
        /// </summary>
        private string OrderProperties
        {
            get
            {
                switch (Type)
                {
                    case ContainerOrderType.BourseOrder:
                        SyteZa.MiteVo.DataStructures.MobileBourseOrder bourseOrder = (SyteZa.MiteVo.DataStructures.MobileBourseOrder)this.Tag;
                        // Bourse text is built as cost, then a separator only if that text is
                        // non-empty, then the route with its own separator, then Description, or
                        // Properties when Description is null or empty.
                        string prop = string.Format(Strings.StrOrderCost, bourseOrder.Cost);

                        if (!string.IsNullOrEmpty(prop)) prop += ";";

                        prop += string.Format(Strings.StrOrderRoute, bourseOrder.Route) + ";";
                        prop += string.IsNullOrEmpty(bourseOrder.Description) ? bourseOrder.Properties : bourseOrder.Description;
                        return prop;
                    case ContainerOrderType.AuctionOrder:
                        SyteZa.MiteVo.DataStructures.MobileAuction auction = (SyteZa.MiteVo.DataStructures.MobileAuction)this.Tag;
                        // The offered value is appended after the cost in parentheses with a minus
                        // sign, so an OfferedValue of 150 adds "(-150)".
                        string auctionText = string.Format(Strings.StrOrderCost, auction.Cost) + "(-" + auction.OfferedValue + ")";

                        if (!string.IsNullOrEmpty(auctionText)) auctionText += ";";

                        auctionText += string.Format(Strings.StrOrderRoute, auction.Route) + ";";
                        // Unlike the bourse case, both Description and Properties are included,
                        // each null replaced by an empty string, joined by "; ".
                        auctionText += (auction.Description ?? string.Empty) + "; " + (auction.Properties ?? string.Empty);
                        return auctionText;
                    // General and external orders show no properties.
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region Конструктор

        private BourseOrderMessageItem(object orderObj, Rectangle rect, ContainerOrderType type)
        {
            // Null is rejected before it is stored, since every cast of Tag below expects an
            // object to be present.
            if (orderObj == null) throw new ArgumentNullException("orderObj");

            // Tag and Type must be set before the switch below and before InitializeContainer,
            // because both read them.
            this.Tag = orderObj; 
            this.Bounds = rect; 
            this.Type = type;

            this.IsChecked = false;

            // OrderId is read here, before InitializeContainer, because the control names and the
            // description text include it.
            switch (Type)
            {
                case ContainerOrderType.BourseOrder:
                    this.OrderId = ((SyteZa.MiteVo.DataStructures.MobileBourseOrder)this.Tag).OrderId;
                    break;
                case ContainerOrderType.GeneralOrder:
                    this.OrderId = ((SyteZa.MiteVo.DataStructures.OfferOrder)this.Tag).OrderId;
                    break;
                case ContainerOrderType.AuctionOrder:
                    this.OrderId = ((SyteZa.MiteVo.DataStructures.MobileAuction)this.Tag).OrderId;
                    break;
                case ContainerOrderType.ExternalOrder:
                    this.OrderId = ((SyteZa.MiteVo.DataStructures.OfferExternalOrder)this.Tag).OrderId;
                    break;
                default:
                    this.OrderId = -1;
                    break;
            }

            // InitializeContainer creates OrderCheckBox, so ChangeCheckCondition, which assigns
            // its Image, has to run after it.
            InitializeContainer();
            ChangeCheckCondition();

            // Set to the check image's right edge plus 5, the same offset at which the label
            // starts; a 48-pixel image at scale 1 placed at x=5 gives 5+48+5=58.
            WidthCorrection = OrderCheckBox.Right + 5;
        }

        /// <summary>
        /// Each public constructor fixes the order kind, so the casts in the private constructor
        /// match the argument type.
        /// </summary>
        public BourseOrderMessageItem(SyteZa.MiteVo.DataStructures.MobileBourseOrder order, Rectangle rect) :
            this((object)order, rect, ContainerOrderType.BourseOrder)
        {
        }

        public BourseOrderMessageItem(SyteZa.MiteVo.DataStructures.OfferOrder order, Rectangle rect) :
            this((object)order, rect, ContainerOrderType.GeneralOrder)
        {
        }

        public BourseOrderMessageItem(SyteZa.MiteVo.DataStructures.MobileAuction auction, Rectangle rect) :
            this((object)auction, rect, ContainerOrderType.AuctionOrder)
        {
        }

        public BourseOrderMessageItem(SyteZa.MiteVo.DataStructures.OfferExternalOrder externalOrder, Rectangle rect) :
            this((object)externalOrder, rect, ContainerOrderType.ExternalOrder)
        {
        }

        #endregion        

        #region Инициализация контейнера

        /// <summary>
        /// Фоновый цвет панели
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // The label background follows the panel color, and the check image follows it on
                // its next repaint because its Paint handler clears with BackColor; the setter
                // expects the label to exist already.
                base.BackColor = value;
                this.LabelOrderDescription.BackColor = value;
            }
        }

        /// <summary>
        /// Инициализация и заполнение контейнера
        /// </summary>
        private void InitializeContainer()
        {
            // Any exception while building the controls is logged and swallowed, which can leave
            // the item partly built.
            try
            {
                this.Name = "panel_" + OrderId;
                this.Location = new Point(this.Bounds.X, this.Bounds.Y);
                this.Size = new Size(this.Bounds.Width, this.Bounds.Height);

                // The check image is a square of 48 pixels times the screen scale, for example 72
                // pixels at a scale of 1.5, placed 5 pixels from the top-left corner.
                this.OrderCheckBox = new PictureBox()
                {
                    Location = new Point(5, 5),
                    Size = new Size((int)(48 * AppInstance.ScreenScale), (int)(48 * AppInstance.ScreenScale)),
                    Visible = true,
                    Name = "OrderCheckBox_" + OrderId
                };
                this.OrderCheckBox.Click += new EventHandler(OrderCheckBox_Click);
                // Custom painting draws the image over the item's background color.
                this.OrderCheckBox.Paint += OrderCheckBox_Paint;

                string description = string.Empty;

                // Bourse and auction orders list start date, address and properties on separate
                // lines, while general and external orders show a header line and the message
                // text; any other type leaves the description empty.
                switch (Type)
                {
                    case ContainerOrderType.BourseOrder:
                        description = string.Format("{0} #{1}\r\n{2} {3}\r\n{4} {5}\r\n{6}: {7}", Strings.StrOrder, OrderId, Strings.StrOrderStartDate, OrderStartDate, Strings.StrOrderAddress, OrderAddress, Strings.StrInformation, OrderProperties);
                        break;
                    case ContainerOrderType.GeneralOrder:
                        // The extra header text is appended only when HideOffer is false.
                        description = string.Format("{0} #{1}\r\n{2}", Strings.StrOrder + (((SyteZa.MiteVo.DataStructures.OfferOrder)this.Tag).HideOffer ? "" : "(отказ.)"), OrderId, OrderAddress);
                        break;
                    case ContainerOrderType.ExternalOrder:
                        // The external system name follows the order label in the header,
                        // separated by a space.
                        description = string.Format("{0} #{1}\r\n{2}", Strings.StrOrder + " " + ((SyteZa.MiteVo.DataStructures.OfferExternalOrder)this.Tag).ExternalSystem, OrderId, OrderAddress);
                        break;
                    case ContainerOrderType.AuctionOrder:
                        description = string.Format("{0} #{1}\r\n{2} {3}\r\n{4} {5}\r\n{6}", Strings.StrAuction, OrderId, Strings.StrOrderStartDate, OrderStartDate, Strings.StrOrderAddress, OrderAddress, OrderProperties);
                        break;
                }

                // The label starts 5 pixels right of the check image; its width is the panel width
                // minus the image width minus 5, and its height is the panel height minus 4.
                // OnResize recomputes the same rectangle.
                this.LabelOrderDescription = new Label()
                {
                    Bounds = new Rectangle(
                        OrderCheckBox.Right + 5,
                        5,
                    this.Bounds.Width - this.OrderCheckBox.Width - 5,
                        this.Bounds.Height - 4),
                    Visible = true,
                    Name = "LabelOrderDescription_" + OrderId,
                    Text = description
                };

                // Auction items are tinted light green when the driver already made an offer and
                // light coral otherwise; other order kinds keep their default background.
                if (Type == ContainerOrderType.AuctionOrder)
                {
                    SyteZa.MiteVo.DataStructures.MobileAuction auction = (SyteZa.MiteVo.DataStructures.MobileAuction)this.Tag;
                    BackColor = Color.White;
                    if (auction.WasOfferFromDriver)
                        BackColor = Color.LightGreen;
                    else
                        BackColor = Color.LightCoral;
                }

                // ItemText holds the same description text as the label.
                this.ItemText = description;

                this.Controls.Add(OrderCheckBox);
                this.Controls.Add(LabelOrderDescription);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Перерисовка CheckBox'а
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderCheckBox_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // The sender is the check image, the only control this handler is attached to.
                PictureBox pb = (PictureBox)sender;

                // Clearing with the item's background before drawing with transparency lets the
                // item color, including the auction tints, show through the image's transparent
                // areas.
                e.Graphics.Clear(BackColor);
                GraphicsExtension.DrawImageTransparent(e.Graphics, pb.Image, pb.ClientRectangle);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Обработчик события, вызываемый при клике на CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OrderCheckBox_Click(object sender, EventArgs e)
        {
            // The state and image are updated before subscribers are notified, so handlers already
            // see the new IsChecked.
            IsChecked = !IsChecked;
            ChangeCheckCondition();

            // Subscribers are invoked only when at least one is attached.
            if (this._orderCheckClickEvent != null)
                this._orderCheckClickEvent();
        }

        private void ChangeCheckCondition()
        {
            // A new image list is built on each call at the scaled check size; index 0 is the
            // checked image and index 1 the unchecked one, so the order of the two Add calls must
            // match the index chosen below.
            ImageList checkedImages = new ImageList()
            {
                ImageSize = new Size((int)(48 * AppInstance.ScreenScale), (int)(48 * AppInstance.ScreenScale))
            };

            checkedImages.Images.Add(Images.Checked);
            checkedImages.Images.Add(Images.Unchecked);

            OrderCheckBox.Image = checkedImages.Images[this.IsChecked ? 0 : 1];
        }

        /// <summary>
        /// Изменение размера
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Layout is skipped while the label does not exist yet, for example when Bounds is
                // set in the constructor before InitializeContainer creates the label.
                if (this.LabelOrderDescription != null)
                    this.LabelOrderDescription.Bounds = new Rectangle(
                        OrderCheckBox.Right + 5,
                        5,
                    this.Bounds.Width - this.OrderCheckBox.Width - 5,
                        this.Bounds.Height - 4);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Установка видимости
        /// </summary>
        /// <param name="visible"></param>
        public void MakeVisible(bool visible)
        {
            // Visibility is set on the panel and on both children explicitly, so both children
            // must already exist.
            this.Visible = visible;
            this.OrderCheckBox.Visible = visible;
            this.LabelOrderDescription.Visible = visible;
        }

        #endregion
    }
}
