using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using System.Linq;
using MiteVo.DRABETRO.DriverClient.Tools;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Driver;
using SyteZa.MiteVo;
using SyteZa.MiteVo.Addresses;
using SyteZa.WindowsMobile.GPS;
using Mitevo.Common.Diagnostics;
using System.Drawing;
using SyteZa.Configuration;
using SyteZa.Windows.Forms;
using SyteZa.MiteVo.Driver;

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmSendPosition : StackableForm
    {
        private int m_controlHeight;

        /// <summary>
        /// The constructor only builds the controls and restores the last entered values;
        /// CreateForm picks and shows the layout afterwards.
        /// </summary>
        public frmSendPosition()
        {
            components = null;
            m_controlHeight = (int)(40 * AppInstance.ScreenScale);
            InitializeComponent();
            Size = Screen.PrimaryScreen.Bounds.Size;
            Menu = null;

            Strings.Translate(this, "AppName");

            ShowAutoComplete = true;
            // Every control stays hidden until one of the Create*Form methods lays out the fields
            // for the current location type.
            foreach (Control control in Controls) control.Hide();
            // Dispatch replies to SendGetDriverParkings through this event, which can be raised
            // off the UI thread.
            App.Instance.OnTaxiParkingsReceived += OnTaxiParkingsReceived;
            AutoComplete = new AddressesAutoComplete(true);
            ImageSize = new Size((int)(48 * AppInstance.ScreenScale), (int)(48 * AppInstance.ScreenScale));
            var l = new ImageList { ImageSize = ImageSize };
            l.Images.Add(Images.LocationTaxiParking);
            l.Images.Add(Images.LocationAddress);
            l.Images.Add(Images.LocationPostcode);
            l.Images.Add(Images.LocationObject);
            l.Images.Add(Images.GpsSettings);
            l.Images.Add(Images.Send);

            picParking.Image = l.Images[0];
            picAddress.Image = l.Images[1];
            picPostcode.Image = l.Images[2];
            picObject.Image = l.Images[3];
            picGps.Image = l.Images[4];
            picSend.Image = l.Images[5];
            RestoreAddressFromSettings();
        }

        #region Properties

        private AddressesAutoComplete AutoComplete { get; set; }
        private Size ImageSize { get; set; }
        private bool ShowAutoComplete { get; set; }
        private AddressInfo SelectedAddress { get; set; }

        #endregion

        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            var l = new List<MenuButtonInfo>
                {
                    new MenuButtonInfo
                    {
                        Command = MenuCommands.GoToOrders,
                        Text = Strings.StrOrders,
                        Image = Images.Orders
                    },
                    new MenuButtonInfo
                    {
                        Command = MenuCommands.GoToBourse,
                        Text = Strings.StrOrdersBourse,
                        Image = Images.Bourse
                    },
                    new MenuButtonInfo
                    {
                        Command = MenuCommands.GoToMessages,
                        Text = Strings.StrMessages,
                        Image = Images.Messages
                    }
                };
            // The turn-on-GPS entry is offered only while GPS is not connected.
            if (!App.Instance.IsGpsConnected)
                l.Add(new MenuButtonInfo { Command = MenuCommands.TurnOnGps, Text = Strings.StrTurnOnGPS, Image = Images.GpsSettings });
            l.Add(new MenuButtonInfo { Command = MenuCommands.GoToSettings, Text = Strings.StrSettingsInfo, Image = Images.Options });
            return l;
        }

        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            base.OnMenuItemSelected(command, clientStatus);
            switch (command)
            {
                case MenuCommands.GoToOrders:
                // Turning on GPS falls through to the same path, so GPS is started and the orders
                // screen is then shown. Other commands are left to the base class.
                case MenuCommands.TurnOnGps:
                    if (command == MenuCommands.TurnOnGps) App.Instance.StartGps();
                    App.Instance.ShowOrdersForm();
                    break;
            }
        }

        #region Events

        public override void OnMoveLeft()
        {
            OnMove(false);
        }

        public override void OnMoveRight()
        {
            OnMove(true);
        }

        private void OnTaxiParkingsReceived(GeoMark[] parkings)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Re-enters this same handler on the UI thread, because the list box may only
                    // be touched from the thread that created it.
                    Invoke(new Action<GeoMark[]>(OnTaxiParkingsReceived), new object[] { parkings });
                    return;
                }
                listboxParkings.Items.Clear();
                // A null or empty reply shows a single placeholder row with no Tag, which
                // listboxParkings_Click then ignores.
                if (parkings == null || parkings.Length == 0)
                    listboxParkings.AddItem(new MultilineListBoxItem(Strings.StrNoParkingsFound));
                else foreach (var p in parkings) listboxParkings.AddItem(new MultilineListBoxItem(p.ToString(), null, p));
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        private void listboxParkings_Click(object sender, EventArgs e)
        {
            try
            {
                var item = (MultilineListBoxItem)listboxParkings.SelectedObject;
                // Rows without a Tag are the "loading" or "none found" placeholders and are never
                // sent.
                if (item == null || item.Tag == null) return;
                var parking = (GeoMark)item.Tag;
                // Only the first point of the mark is sent. A mark with no points throws here, and
                // the catch only logs it.
                App.Instance.SendSelectedAddress(parking.Points[0]);
                AddressUtils.SaveSelectedGeoMark(parking);
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        /// <summary>
        /// Cycles through the four entry modes: right goes Address, Postcode, Object, Parking, then
        /// back to Address, and left goes the other way. Any other LocationType leaves the screen
        /// unchanged.
        /// </summary>
        public void OnMove(bool right)
        {
            switch (App.Instance.LastLocationType)
            {
                case LocationType.Address:
                    if (right) CreatePostcodeForm();
                    else CreateTaxiParkingForm();
                    break;
                case LocationType.PostCode:
                    if (right) CreateObjectNameForm();
                    else CreateAddressForm();
                    break;
                case LocationType.ObjectName:
                    if (right) CreateTaxiParkingForm();
                    else CreatePostcodeForm();
                    break;
                case LocationType.TaxiParking:
                    if (right) CreateAddressForm();
                    else CreateObjectNameForm();
                    break;
            }
        }

        #endregion

        private void RestoreAddressFromSettings()
        {
            comboCity.Items.Clear();
            // Empty city entries are dropped, so list indexes count only the non-empty cities.
            var cities = AddressUtils.GetSettingsValuesList("locCity").Where(city => !string.IsNullOrEmpty(city));
            foreach (var city in cities)
                comboCity.Items.Add(city);
            var settings = App.Instance.Settings;
            try
            {
                // The stored current city may be an index into the city list or a city name. When
                // parsing as an index fails, the catch matches it by name instead, ignoring case.
                int index = int.Parse(settings.GetString(SettingKeys.LOCCurrentCity));
                // An index outside the list leaves the selection unchanged and does not fall
                // through to the name match.
                if (index >= 0 && index < comboCity.Items.Count && comboCity.Items.Count > 0)
                    comboCity.SelectedIndex = index;

            }
            catch
            {
                var city = settings.GetString(SettingKeys.LOCCurrentCity);
                foreach (var item in comboCity.Items)
                {
                    if (!string.IsNullOrEmpty((string)item) && city.Equals((string)item, StringComparison.OrdinalIgnoreCase))
                    {
                        comboCity.SelectedItem = item;
                        break;
                    }
                }
            }
            textStreet.Text = settings.GetString("locStreet");
            textHouseNumber.Text = settings.GetString("locHouseNumber");
            textObjectName.Text = settings.GetString("locObjectName");
            textPostcode.Text = settings.GetString("locPostcode");
        }

        public void CreateForm()
        {
            switch (App.Instance.LastLocationType)
            {
                case LocationType.Address:
                    CreateAddressForm();
                    break;
                case LocationType.PostCode:
                    CreatePostcodeForm();
                    break;
                case LocationType.ObjectName:
                    CreateObjectNameForm();
                    break;
                case LocationType.TaxiParking:
                    CreateTaxiParkingForm();
                    break;
            }
        }

        public void CreateAddressForm()
        {
            try
            {
                App.Instance.LastLocationType = LocationType.Address;
                AlignControls(new Control[] { labelCity, comboCity, labelStreet, textStreet, labelHouseNumber, textHouseNumber });
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        public void CreatePostcodeForm()
        {
            try
            {
                App.Instance.LastLocationType = LocationType.PostCode;
                AlignControls(new Control[] { labelPostcode, textPostcode });
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        public void CreateObjectNameForm()
        {
            try
            {
                App.Instance.LastLocationType = LocationType.ObjectName;
                AlignControls(new Control[] { labelCity, comboCity, labelObject, textObjectName });
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        public void CreateTaxiParkingForm()
        {
            try
            {
                App.Instance.LastLocationType = LocationType.TaxiParking;
                // An empty array still hides every control and lays out the six buttons. The
                // parking list therefore has to be made visible after this call, not before it.
                AlignControls(new Control[] { });
                listboxParkings.Visible = true;
                // The list leaves room for the two rows of buttons at the bottom. At scale 1 that
                // is 2 × 90 = 180 px below the list.
                int bottomHeight = (int)(90 * AppInstance.ScreenScale);
                listboxParkings.Bounds = new Rectangle
                                                 {
                                                     X = App.Instance.BorderOffset,
                                                     Y = App.Instance.BorderOffset,
                                                     Width = Width - 2 * App.Instance.BorderOffset,
                                                     Height = Height - App.Instance.StatusBarHeight - bottomHeight * 2
                                                              - 2 * App.Instance.BorderOffset
                                                 };
                listboxParkings.Items.Clear();
                // The "loading" row stays until OnTaxiParkingsReceived replaces the list contents.
                listboxParkings.AddItem(Strings.StrLoading);
                App.Instance.SendGetDriverParkings();
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        private bool CheckValues()
        {
            switch (App.Instance.LastLocationType)
            {
                case LocationType.Address:
                    if (!CheckValue(comboCity.SelectedItem, Strings.StrCity))
                        return false;
                    if (!CheckValue(textStreet.Text, Strings.StrStreet))
                        return false;
                    if (!CheckValue(textHouseNumber.Text, Strings.StrHouse))
                        return false;
                    break;
                case LocationType.PostCode:
                    if (!CheckValue(textPostcode.Text, Strings.StrPostcode))
                        return false;
                    break;
                case LocationType.ObjectName:
                    if (!CheckValue(comboCity.SelectedItem, Strings.StrCity))
                        return false;
                    if (!CheckValue(textObjectName.Text, Strings.StrObject))
                        return false;
                    break;
                // Parking needs no field check, because a parking is sent directly from the list
                // click.
                case LocationType.TaxiParking:
                    break;
                default:
                    // Any location type not listed here is rejected. buttonSend_Click's catch logs
                    // the exception and sends nothing.
                    throw new ArgumentOutOfRangeException();
            }
            return true;
        }

        private void AlignControls(Control[] controls)
        {
            try
            {
                foreach (Control control in Controls) control.Hide();

                int bottomHeight = (int)(90 * AppInstance.ScreenScale);
                int borderOffset = App.Instance.BorderOffset;

                for (int i = 0; i < controls.Length; i++)
                {
                    Control control = controls[i];
                    control.Left = 3 * borderOffset;
                    control.Height = m_controlHeight;
                    // Rows are stacked with half a border offset above each one. For example, with
                    // a height of 40 and an offset of 4, row 0 starts at 2, row 1 at 44 and row 2
                    // at 86.
                    control.Top = i * m_controlHeight + (i + 1) * (borderOffset / 2);
                    // Tab order follows the order of the array, so focus moves down the fields as
                    // they are shown.
                    control.TabIndex = i;
                    control.TabStop = true;
                    control.Visible = true;
                    control.Width = Width - 6 * borderOffset;
                }
                // The order of this array fixes the grid. Indices 0 to 2 make the upper row
                // (Parking, Address, Send) and 3 to 5 the lower row (Postcode, Object, GPS).
                PictureBox[] pictures = { picParking, picAddress, picPostcode, picObject, picGps, picSend };
                var currentType = App.Instance.LastLocationType;
                int height = Height - App.Instance.StatusBarHeight - 2;
                // Three columns with one pixel spare. For example, a width of 480 gives columns
                // 159 wide.
                int width = Width / 3 - 1;
                for (int i = 0; i < pictures.Length; i++)
                {
                    pictures[i].Visible = true;
                    pictures[i].BackColor = Color.White;
                    pictures[i].Bounds = new Rectangle
                                                {
                                                    X = i == 0 || i == 3 ? 0 : pictures[i - 1].Right,
                                                    Y = height - bottomHeight * (i > 2 ? 1 : 2),
                                                    Width = width,
                                                    Height = bottomHeight
                                                };
                }
                // Only the button for the active entry mode is highlighted; every other button
                // keeps the white set just above.
                switch (currentType)
                {
                    case LocationType.Address:
                        picAddress.BackColor = Color.Gainsboro;
                        break;
                    case LocationType.PostCode:
                        picPostcode.BackColor = Color.Gainsboro;
                        break;
                    case LocationType.ObjectName:
                        picObject.BackColor = Color.Gainsboro;
                        break;
                    case LocationType.TaxiParking:
                        picParking.BackColor = Color.Gainsboro;
                        break;
                }
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckValues()) return;
                var type = App.Instance.LastLocationType;
                AddressInfo address;
                // The address picked from autocomplete is reused, with its stored GeoPoint, only
                // while the visible fields still match it. Parking mode never reuses it.
                if (SelectedAddress != null && CompareAddresses() && type != LocationType.TaxiParking)
                {
                    address = SelectedAddress;
                    App.Instance.SendSelectedAddress(SelectedAddress.GeoPoint);
                }
                else
                {
                    address = new AddressInfo
                    {
                        CityName = comboCity.SelectedItem == null ? string.Empty : (string)comboCity.SelectedItem,
                        StreetName = type == LocationType.Address ? textStreet.Text : "*",
                        HouseNumber = type == LocationType.Address ? textHouseNumber.Text : "*",
                        ObjectName = type == LocationType.ObjectName ? textObjectName.Text : string.Empty,
                        PostalCode = type == LocationType.PostCode ? textPostcode.Text : string.Empty
                    };
                    App.Instance.SendAddressLocation(address);
                }
                // Whichever address was sent is saved, so that it feeds later autocomplete
                // suggestions and restored values.
                AddressUtils.SaveSelectedAddress(address);
                // The form closes before the orders screen is shown.
                Close();
                App.Instance.ShowOrdersForm();
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        private static bool CheckValue(object value, string errorMessage)
        {
            // Any value whose text is null or empty counts as missing. A message is shown naming
            // the field that is empty.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                App.Instance.ShowMessageBox(string.Format(Strings.StrAlertControlEmpry, errorMessage),
                    Strings.StrInformation);
                return false;
            }
            return true;
        }

        private void picAddress_Click(object sender, EventArgs e)
        {
            CreateAddressForm();
        }

        private void picPostcode_Click(object sender, EventArgs e)
        {
            CreatePostcodeForm();
        }

        private void picObject_Click(object sender, EventArgs e)
        {
            CreateObjectNameForm();
        }
        private void picParking_Click(object sender, EventArgs e)
        {
            CreateTaxiParkingForm();
        }

        private void picGps_Click(object sender, EventArgs e)
        {
            // Closing without sending anything; the position is expected to come from GPS from now
            // on.
            App.Instance.StartGps();
            Close();
        }

        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            var pb = (PictureBox)sender;
            var rect = pb.ClientRectangle;
            e.Graphics.FillRectangle(new SolidBrush(pb.BackColor), 0, 0, rect.Width, rect.Height);
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, rect.Width, rect.Height);

            // The icon is centred horizontally and placed 3 px from the top when it fits. When it
            // does not fit, it is drawn at 0 on that axis.
            var image = new Rectangle((pb.Width > pb.Image.Width) ? (pb.Width - pb.Image.Width) / 2 : 0,
                (pb.Height > pb.Image.Height) ? 3 : 0,
                pb.Image.Width, pb.Image.Height);
            e.Graphics.DrawImageTransparent(pb.Image, image);

            var text = string.Empty;
            if (sender == picParking) text = Strings.StrParking;
            else if (sender == picAddress) text = Strings.StrAddress;
            else if (sender == picObject) text = Strings.StrObject;
            else if (sender == picPostcode) text = Strings.StrPostcode;
            else if (sender == picGps) text = Strings.StrGps;
            else if (sender == picSend) text = Strings.StrSend;
            if (!string.IsNullOrEmpty(text))
            {
                var font = new Font(this.Font.Name, 8, FontStyle.Regular);
                var size = e.Graphics.MeasureString(text, font).ToSize().Width;
                // Label width is capped at the button width minus 6 px. Longer text is limited to
                // the rectangle passed to DrawString.
                if (size > (rect.Width - 6)) size = rect.Width - 6;
                var newrect = new Rectangle
                                  {
                                      X = (rect.Width - size) / 2,
                                      Y = image.Bottom,
                                      Width = Math.Max(size, (rect.Width - 6)),
                                      Height = rect.Height - 6 - image.Height
                                  };
                e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), newrect);
            }
        }

        private void textObjectName_TextChanged(object sender, EventArgs e)
        {
            // Lookups start at three characters. A false ShowAutoComplete skips exactly one
            // change: the one caused by filling the box from a chosen suggestion. The flag is then
            // reset so that the next keystroke searches again.
            if (textObjectName.Text.Length < 3 || !ShowAutoComplete) {
                ShowAutoComplete = true;
                return;
            }
            // An empty result hides the list. Otherwise the list is placed directly under the text
            // box, 100 px high and unscaled.
            var addresses = AutoComplete.GetSimilarByObject(textObjectName.Text);
            if (addresses.Length == 0)
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Visible = false;
            }
            else
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Bounds = new Rectangle
                                                  {
                                                      X = textObjectName.Left,
                                                      Y = textObjectName.Bottom - 1,
                                                      Width = textObjectName.Width,
                                                      Height = 100
                                                  };
                foreach (var address in addresses) listboxAutoComplete.Items.Add(address);
                listboxAutoComplete.Visible = true;
            }
        }

        private void textStreet_TextChanged(object sender, EventArgs e)
        {
            // Same three-character minimum and one-shot suppression as the object name box.
            if (textStreet.Text.Length < 3 || !ShowAutoComplete)
            {
                ShowAutoComplete = true;
                return;
            }
            var addresses = AutoComplete.GetSimilarByStreet(textStreet.Text);
            if (addresses.Length == 0)
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Visible = false;
            }
            else
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Bounds = new Rectangle
                {
                    X = textStreet.Left,
                    Y = textStreet.Bottom - 1,
                    Width = textStreet.Width,
                    Height = 100
                };
                foreach (var address in addresses) listboxAutoComplete.Items.Add(address);
                listboxAutoComplete.Visible = true;
            }
        }

        private void textPostcode_TextChanged(object sender, EventArgs e)
        {
            // Same three-character minimum and one-shot suppression as the object name box.
            if (textPostcode.Text.Length < 3 || !ShowAutoComplete)
            {
                ShowAutoComplete = true;
                return;
            }
            var addresses = AutoComplete.GetSimilarByPostcode(textPostcode.Text);
            if (addresses.Length == 0)
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Visible = false;
            }
            else
            {
                listboxAutoComplete.Items.Clear();
                listboxAutoComplete.Bounds = new Rectangle
                {
                    X = textPostcode.Left,
                    Y = textPostcode.Bottom - 1,
                    Width = textPostcode.Width,
                    Height = 100
                };
                foreach (var address in addresses) listboxAutoComplete.Items.Add(address);
                listboxAutoComplete.Visible = true;
            }
        }

        private void listboxAutoComplete_LostFocus(object sender, EventArgs e)
        {
            listboxAutoComplete.Visible = false;
        }

        /// <summary>
        /// Tapping the empty form area dismisses both the suggestion list and the on-screen
        /// keyboard.
        /// </summary>
        private void frmSendPosition_Click(object sender, EventArgs e)
        {
            listboxAutoComplete.Visible = false;
            SIP.Enabled = false;
        }

        private void listboxAutoComplete_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Clearing Items can also raise this event with no selection, so a null selection
                // is ignored.
                SelectedAddress = (AddressInfo)listboxAutoComplete.SelectedItem;
                if (SelectedAddress == null) return;
                listboxAutoComplete.Visible = false;
                // Must be set before the text boxes are filled below, so that their TextChanged
                // handlers do not reopen the list.
                ShowAutoComplete = false;

                switch (App.Instance.LastLocationType)
                {
                    case LocationType.Address:
                        textStreet.Text = SelectedAddress.StreetName;
                        textHouseNumber.Text = SelectedAddress.HouseNumber;
                        // A suggested city that is missing from the list is added first, because
                        // the combo is a DropDownList and can only select existing items.
                        if (!comboCity.Items.Contains(SelectedAddress.CityName)) comboCity.Items.Add(SelectedAddress.CityName);
                        comboCity.SelectedItem = SelectedAddress.CityName;
                        break;
                    case LocationType.PostCode:
                        textPostcode.Text = SelectedAddress.PostalCode;
                        break;
                    case LocationType.ObjectName:
                        if (!comboCity.Items.Contains(SelectedAddress.CityName)) comboCity.Items.Add(SelectedAddress.CityName);
                        comboCity.SelectedItem = SelectedAddress.CityName;
                        textObjectName.Text = SelectedAddress.ObjectName;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex) { ApplicationLog.LogException(ex); }
        }

        /// <summary>
        /// True only when the fields used by the current mode equal the chosen suggestion, ignoring
        /// case. Any edit after choosing makes the send use the typed values instead.
        /// </summary>
        private bool CompareAddresses()
        {
            if (SelectedAddress == null) return false;
            switch (App.Instance.LastLocationType)
            {
                case LocationType.Address:
                    return SelectedAddress.StreetName.Equals(textStreet.Text, StringComparison.OrdinalIgnoreCase)
                            && SelectedAddress.HouseNumber.Equals(textHouseNumber.Text, StringComparison.OrdinalIgnoreCase)
                            && SelectedAddress.CityName.Equals(comboCity.Text, StringComparison.OrdinalIgnoreCase);
                case LocationType.PostCode:
                    return SelectedAddress.PostalCode.Equals(textPostcode.Text, StringComparison.OrdinalIgnoreCase);
                case LocationType.ObjectName:
                    return SelectedAddress.CityName.Equals(comboCity.Text, StringComparison.OrdinalIgnoreCase)
                           && SelectedAddress.ObjectName.Equals(textObjectName.Text, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// The on-screen keyboard is shown while any input field has focus.
        /// </summary>
        private void TextBoxtGotFocus(object sender, EventArgs e)
        {
           SIP.Enabled = true; 
        }

        /// <summary>
        /// The keyboard is hidden again when an input field loses focus.
        /// </summary>
        private void TextBoxtLostFocus(object sender, EventArgs e)
        {
           SIP.Enabled = false;
        }

    }
}
