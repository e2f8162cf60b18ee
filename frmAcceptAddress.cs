using System.Windows.Forms;
using System;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using SyteZa.MiteVo.Addresses;
using System.Collections.Generic;
using SyteZa.DORLELIO.Common;
using System.Drawing;
using SyteZa.MiteVo;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Tools;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Lets the driver pick a pickup address or parking spot from a list; a pick sends its point,
    /// saves it and returns to the orders screen.
    /// </summary>
    public class frmAcceptAddress : StackableForm
    {		
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MultiLineListBox AddressListBox;
        private Label lblAcceptAddress;

        #region Конструктор
	    public frmAcceptAddress()
		{
			InitializeComponent();

            Size = Screen.PrimaryScreen.Bounds.Size;
			Strings.Translate(this, "frmAcceptAddress");
		}	
		#endregion
		
		#region Действия
       /// <summary>
       /// May be called from a non-UI thread; it re-invokes itself on the UI thread. A null list
       /// changes nothing, an empty list clears the list box.
       /// </summary>
       public void SetAddressList(List<AddressInfo> addressInfos)
       {
           try
           {
               if (addressInfos == null) return;
               if (this.InvokeRequired)
               {
                   this.Invoke(new Action<List<AddressInfo>>(this.SetAddressList), addressInfos);
                   return;
               }

               // When the last location came from a postcode, the first match is offered in a
               // Yes/No box instead of the list, and the list is left untouched either way.
               if (App.Instance.LastLocationType == LocationType.PostCode && addressInfos.Count > 0)
               {
                   string streetName = string.Empty;
                   if (!string.IsNullOrEmpty(addressInfos[0].StreetName))
                       streetName = string.Format(Strings.StrStreetDistrict, addressInfos[0].StreetName);

                   var msg = string.Format(Strings.MsgSetLocationViaPostcode, addressInfos[0].PostalCode, addressInfos[0].CityName, streetName);

                   // Button2 makes No the default, so an accidental confirm does not send the
                   // address.
                   var res = App.Instance.ShowMessageBox(msg, Strings.FrmAcceptAddress, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                   if (res ==System.Windows.Forms.DialogResult.Yes)
                   {
                       var AutoCompletePostCode = new AddressesAutoComplete(false);
                       AutoCompletePostCode.Add(addressInfos[0]);

                       AddressUtils.SaveSelectedAddress(addressInfos[0]);
                       
                       App.Instance.SendSelectedAddress(addressInfos[0].GeoPoint);
                   }
                   return;
               }


               //чистим список
               AddressListBox.Items.Clear();
               foreach (AddressInfo ai in addressInfos)
               {
                   AddressListBox.AddItem(new MultilineListBoxItem(ai.ToString(), null, ai));
               }
           }
           catch (Exception exc)
           {
               ApplicationLog.LogException(exc);
           }
       }

        /// <summary>
        /// Fills the list with parking spots and changes the heading. A null or empty array leaves
        /// the screen as it was, unlike SetAddressList, which clears on empty.
        /// </summary>
        public void SetGeoMarksList(GeoMark[] parkings)
        {
            try
            {
                if (parkings == null || parkings.Length == 0) return;

                #region <<< ReDraw >>>
                if (this.InvokeRequired)
                {
                    // The cast to object keeps the array as a single argument to Invoke instead of
                    // spreading it as the params array.
                    this.Invoke(new Action<GeoMark[]>(this.SetGeoMarksList), (object)parkings);
                    return;
                }
                #endregion
                //меняем заголовок
                lblAcceptAddress.Text = Strings.StrAcceptParking;
                //чистим список
                AddressListBox.Items.Clear();
                foreach (GeoMark gm in parkings)
                {
                    AddressListBox.Items.Add(new MultilineListBoxItem(gm.ToString(), null, gm));
                }
            }
            catch (Exception exc)
            {
                ApplicationLog.LogException(exc);
            }
        }


        public override void RealignControls()
        {
            // The gap between the form top and the client area top, e.g. the caption height, is
            // taken off so the list ends above the status bar.
            int height = RectangleToScreen(ClientRectangle).Top - Top;
            AddressListBox.Bounds = new Rectangle(3, 3, Width - 6, this.Height - 6 - App.Instance.StatusBarHeight - height);
        }

        private void AddressListBox_Click(object sender, EventArgs e)
        {
          	try
			{
				// Throws if the selected object is not a MultilineListBoxItem; the outer catch
				// only logs it, and the form still closes.
				MultilineListBoxItem item = (MultilineListBoxItem)(AddressListBox.SelectedObject);
				if (item == null || item.Tag == null) return;
				if (item.Tag is AddressInfo)
				{
					AddressInfo ai = (AddressInfo)item.Tag;
					App.Instance.SendSelectedAddress(ai.GeoPoint);
					// An auto-complete failure is logged on its own so the address is still saved
					// after it has already been sent.
					try
					{
						var Ac = new AddressesAutoComplete(false);
						Ac.Add(ai);
					}
					catch (Exception exc)
					{
						ApplicationLog.LogException(exc);
					}

                    AddressUtils.SaveSelectedAddress(ai);
				}
				else if (item.Tag is GeoMark)
				{
					GeoMark gm = (GeoMark)item.Tag;
					// Only the first point of the mark is sent; a mark with no points throws and
					// nothing is saved.
					App.Instance.SendSelectedAddress(gm.Points[0]);

                    AddressUtils.SaveSelectedGeoMark(gm);
				}
			}
			catch (Exception exc)
			{
				ApplicationLog.LogException(exc);
			}
			finally
			{
				this.Close();
				App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
			}
        }
        #endregion

        #region" Menu"
        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            try
            {
                return new List<MenuButtonInfo>()
                {
                    new MenuButtonInfo()
                    {
						Command = MenuCommands.GoToOrders,
						Text = Strings.StrOrders,
						Image = Images.Orders
                    },
                    new MenuButtonInfo()
                    {
						Image = Images.Bourse,
						Command = MenuCommands.GoToBourse,
						Text = Strings.StrOrdersBourse
                    },
                    new MenuButtonInfo()
					{
						Image =Images.Messages,
						Command = MenuCommands.GoToMessages,
						Text=Strings.StrMessages
					},
                    new MenuButtonInfo()
                    {
						Image =Images.ChangeUser,
						Command = MenuCommands.ChangeUser,
						Text = Strings.StrChangeUser
                    },
                    new MenuButtonInfo()
                    {
						Image =Images.Options,
						Command = MenuCommands.GoToSettings,
						Text = Strings.StrSettingsInfo
                    }
                };
            }
            catch(Exception exc)
            {
                ApplicationLog.LogException(exc);
            }
            // Reached only if building the list throws; then the base menu is used instead.
            return base.GetMenuItems();
        }
        #endregion		

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.AddressListBox = new MultiLineListBox();
            this.lblAcceptAddress = new Label();
            this.SuspendLayout();
            // 
            // AddressListBox
            // 
            this.AddressListBox.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.AddressListBox.Location = new Point(11, 23);
            this.AddressListBox.Name = "AddressListBox";
            this.AddressListBox.Size = new Size(216, 232);
            this.AddressListBox.TabIndex = 0;
            this.AddressListBox.Click += new EventHandler(this.AddressListBox_Click);
            // 
            // lblAcceptAddress
            // 
            this.lblAcceptAddress.Dock = DockStyle.Top;
            this.lblAcceptAddress.Location = new Point(0, 0);
            this.lblAcceptAddress.Name = "lblAcceptAddress";
            this.lblAcceptAddress.Size = new Size(240, 20);
            this.lblAcceptAddress.Tag = "lblAcceptAddress";
            this.lblAcceptAddress.Text = "Accept address";
            this.lblAcceptAddress.TextAlign = ContentAlignment.TopCenter;
            // 
            // frmAcceptAddress
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.AddressListBox);
            this.Controls.Add(this.lblAcceptAddress);
            this.Name = "frmAcceptAddress";
            this.Text = "frmAcceptAddress";
            this.ResumeLayout(false);
        }
    }
}
