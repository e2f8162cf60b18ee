/*
 * A borderless form that lets the driver pick message recipients from the dispatchers and drivers
 * currently active. The constructor subscribes to the App.Instance lists of active dispatchers and
 * drivers. Each arrival is moved onto the UI thread, replaces the stored array and rebuilds the
 * whole panel: first a fixed "send to dispatchers" item with id -2, then one RecepientItem per
 * dispatcher, then one per driver. Checking items enables the send button. Clicking it raises
 * OnRecepientsSelected and hides the form, while OnResize recomputes every bound from the screen
 * scale.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using SyteZa.DORLELIO.Common;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
    public class FrmRecepients : Form
    {
        #region [UI Components]

        /// <summary>
        /// FillDriversDispatchersList picks images by fixed index (0–11), so the order in which the
        /// constructor adds them must not change.
        /// </summary>
        private readonly ImageList statusList;
        private MenuButton btnSelectRecepient;
        private Panel pnlRecepients;
        private Label labelRecepientCaption;
        private IContainer components = null;
        
        #endregion

        #region[Events]

        /// <summary>
        /// Receives the ids and names of the selected items as two arrays of equal length, in panel
        /// order.
        /// </summary>
        public event Action<int[], string[]> OnRecepientsSelected;

        #endregion

        #region [Fields]

        /// <summary>
        /// Each array is replaced whole when its event arrives, and the panel is always rebuilt
        /// from both of them.
        /// </summary>
        private ActiveManagerInfo[] activeDipatchers;
        private ActiveDriverInfo[] activeDrivers;

        #endregion

        #region [Ctor]

        public FrmRecepients()
        {
            this.InitializeComponent();

            Strings.Translate(this, "AppName");

            this.pnlRecepients.BackColor = this.labelRecepientCaption.BackColor = SystemColors.Window;
            
            statusList = new ImageList();
            float screenScale = AppInstance.ScreenScale;
            this.btnSelectRecepient.ImageScale = screenScale;
            // Icons are 48 px scaled, so a scale of 1.5 gives 72 x 72.
            statusList.ImageSize = new Size((int)( 48 * screenScale), (int)(48 * screenScale));
            statusList.Images.Add(Images.StatusUnknown);
            statusList.Images.Add(Images.StatusFree);
            statusList.Images.Add(Images.StatusBusy);
            statusList.Images.Add(Images.StatusWork);
            statusList.Images.Add(Images.StatusWarning);
            statusList.Images.Add(Images.DispatcherIncomingCall);
            statusList.Images.Add(Images.DispatcherNotWork);
            statusList.Images.Add(Images.DispatcherOutgoingCall);
            statusList.Images.Add(Images.DispatcherPause);
            statusList.Images.Add(Images.DispatcherWork);
            statusList.Images.Add(Images.ToAllUsers);
            statusList.Images.Add(Images.Dispatcher);
            
            // Empty arrays let the panel be built when only one of the two lists has arrived.
            this.activeDipatchers = new ActiveManagerInfo[0];
            this.activeDrivers = new ActiveDriverInfo[0];

            // These events may fire on other threads, so both handlers marshal themselves onto the
            // UI thread.
            App.Instance.ActiveDispatchersReceived += ActiveDispatchersReceived;
            App.Instance.ActiveDriversReceived += ActiveDriversReceived;
            App.Instance.OnLanguageChanged += () => Strings.Translate(this, "AppName");
        }


        #endregion

        #region [Overriden methods]

        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Layout from top to bottom is caption, panel and a button of scaled height 80,
                // separated by offset gaps. With a width of 240 and an offset of 3, the caption is
                // 234 wide and the button sits at x 60 with width 120.
                var offset = App.Instance.BorderOffset;
                var btnHeight = (int)(80 * AppInstance.ScreenScale);
                this.labelRecepientCaption.Bounds = new Rectangle(offset, offset, this.Width - 2 * offset, this.labelRecepientCaption.Height);
                this.pnlRecepients.Bounds = new Rectangle(offset, this.labelRecepientCaption.Bottom + offset, this.Width - 2 * offset, this.Height - 3 * offset - this.labelRecepientCaption.Bottom - btnHeight);
                this.btnSelectRecepient.Bounds = new Rectangle(this.Width / 4, this.pnlRecepients.Bottom + offset, this.Width / 2, btnHeight);

                // Items take their width from the panel, so they must be realigned after the panel
                // is resized.
                this.RealignItems();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), this.ClientRectangle);
                e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, this.Width - 1, this.Height - 1);

                // The panel border is drawn one pixel outside its bounds, so it appears on the
                // form's surface around the panel.
                var rcBody = this.pnlRecepients.Bounds;
                e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), rcBody);
                e.Graphics.DrawRectangle(new Pen(Color.Black), rcBody.X - 1, rcBody.Y - 1, rcBody.Width + 2, rcBody.Height + 2);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region [Public methods]

        /// <summary>
        /// Only removes the items; the next list arrival builds them again.
        /// </summary>
        public void Clear()
        {
            this.pnlRecepients.Controls.Clear();
        }

        /// <summary>
        /// Detaches every subscriber one by one, so a reused form does not call handlers left by an
        /// earlier caller.
        /// </summary>
        public void ClearEvent()
        {
            if (this.OnRecepientsSelected != null)
                foreach (Action<int[], string[]> o in this.OnRecepientsSelected.GetInvocationList())
                    this.OnRecepientsSelected -= o;
        }
        #endregion

        #region [Private methods]
        
        private void ActiveDriversReceived(ActiveDriverInfo[] drivers)
        {
            // Off the UI thread the method posts itself with BeginInvoke and returns. The posted
            // call then takes the else branch on the UI thread.
            if (this.InvokeRequired)
                this.BeginInvoke((Action<ActiveDriverInfo[]>)this.ActiveDriversReceived, new object[] { drivers });
            else
            {
                // Only the driver list changes; the dispatcher list from the last arrival is kept.
                this.activeDrivers = drivers;
                this.FillDriversDispatchersList();
            }
        }

        private void ActiveDispatchersReceived(ActiveManagerInfo[] dispatchers)
        {
            if (this.InvokeRequired)
                this.BeginInvoke((Action<ActiveManagerInfo[]>)this.ActiveDispatchersReceived, new object[]{dispatchers});
            else
            {
                this.activeDipatchers = dispatchers;
                this.FillDriversDispatchersList();
            }
        }

        private void FillDriversDispatchersList()
        {
            try
            {
                // The rebuild discards every selection, so the button stays disabled until an item
                // is checked again.
                this.btnSelectRecepient.Enabled = false;

                // The controls are copied to an array first because disposing a child control
                // removes it from the collection being enumerated.
                foreach (var oldItem in this.pnlRecepients.Controls.OfType<Control>().ToArray())
                    oldItem.Dispose();
                this.pnlRecepients.Controls.Clear();
                // This item always comes first, uses image 11 and carries id -2 in place of a real
                // dispatcher id.
                var recepient = new RecepientItem(statusList.Images[11], -2, Strings.StrSendToDispatchers);
                recepient.OnItemCheckChanged += this.OnRecepientItemCheckChanged;
                this.pnlRecepients.Controls.Add(recepient);

                if (activeDipatchers != null)
                    foreach (var dispatcher in activeDipatchers)
                    {
                        Image status = null;

                        // Dispatcher statuses map to images 5–9; for any other status the image
                        // stays null.
                        switch (dispatcher.Status)
                        {
                            case DispatcherStatus.InProcess:
                                status = statusList.Images[5];
                                break;
                            case DispatcherStatus.NotWork:
                                status = statusList.Images[6];
                                break;
                            case DispatcherStatus.Outgoing:
                                status = statusList.Images[7];
                                break;
                            case DispatcherStatus.Onpause:
                                status = statusList.Images[8];
                                break;
                            case DispatcherStatus.InWork:
                                status = statusList.Images[9];
                                break;
                        }

                        recepient = new RecepientItem(status, dispatcher.DispatcherId, dispatcher.DispatcherName);
                        recepient.OnItemCheckChanged += this.OnRecepientItemCheckChanged;
                        this.pnlRecepients.Controls.Add(recepient);
                    }

                if (this.activeDrivers != null)
                    foreach (var driver in this.activeDrivers)
                    {
                        Image status = null;

                        // Driver statuses map to images 0–4. The four in-work statuses share image
                        // 3, break and alarm share image 4, and all other statuses leave the image
                        // null.
                        switch (driver.DriverStatus)
                        {
                            case ClientStatus.Free:
                                status = statusList.Images[0];
                                break;
                            case ClientStatus.FreeExecutingOrder:
                                status = statusList.Images[1];
                                break;
                            case ClientStatus.Busy:
                                status = statusList.Images[2];
                                break;
                            case ClientStatus.InWork1:
                            case ClientStatus.InWork2:
                            case ClientStatus.InCustomerWay:
                            case ClientStatus.InWork3:
                                status = statusList.Images[3];
                                break;
                            case ClientStatus.Busy_driverBreak:
                            case ClientStatus.Busy_driverAlarm:
                                status = statusList.Images[4];
                                break;
                        }

                        recepient = new RecepientItem(status, driver.DriverID, driver.DriverName);
                        recepient.OnItemCheckChanged += this.OnRecepientItemCheckChanged;
                        this.pnlRecepients.Controls.Add(recepient);
                    }
                
                // Runs once after all items are added, so positions and stripes match the final
                // count.
                this.RealignItems();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void OnRecepientItemCheckChanged()
        {
            // The button is enabled exactly when at least one item is selected.
            this.btnSelectRecepient.Enabled = this.pnlRecepients.Controls.OfType<RecepientItem>().Any(item => item.IsSelected);
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Both queries walk the same controls in the same order, so ids and names line up
                // index by index.
                int[] recepientIds = this.pnlRecepients.Controls.OfType<RecepientItem>().Where(item => item.IsSelected).Select(item => item.RecepientId).ToArray();
                string[] recepientNames = this.pnlRecepients.Controls.OfType<RecepientItem>().Where(item => item.IsSelected).Select(item => item.RecepientName).ToArray();
                // The event fires only when something is selected, but the form hides in every
                // case.
                if (recepientIds.Length == recepientNames.Length && recepientIds.Length > 0)
                    if (OnRecepientsSelected != null)
                        OnRecepientsSelected(recepientIds, recepientNames);

                this.Hide();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void RealignItems()
        {
            // Rows are 56 px times the scale. Item i sits at y = 2 + dy * i, and even rows are
            // light gray. When all rows together are taller than the panel, 20 px is left for the
            // scrollbar, otherwise 4. For example, 5 rows × 56 = 280 > 210, so the width is 234 -
            // 20 = 214.
            int dy = (int)(56 * AppInstance.ScreenScale);
            for (int i = 0; i < this.pnlRecepients.Controls.Count; i++)
            {
                var item = this.pnlRecepients.Controls[i];
                item.Location = new Point(2, 2 + dy * i);
                item.Size = new Size(this.pnlRecepients.Width - (dy * pnlRecepients.Controls.Count > pnlRecepients.Height ? 20 : 4), dy);
                item.BackColor = (i & 1) == 0 ? Color.LightGray : Color.White;
            }
        }

        /// <summary>
        /// These are the initial designer bounds; OnResize replaces the bounds of all three
        /// controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmRecepients));
            this.labelRecepientCaption = new Label();
            this.btnSelectRecepient = new MenuButton();
            this.pnlRecepients = new Panel();
            this.SuspendLayout();
            // 
            // labelRecepientCaption
            // 
            this.labelRecepientCaption.Location = new Point(41, 12);
            this.labelRecepientCaption.Name = "labelRecepientCaption";
            this.labelRecepientCaption.Size = new Size(153, 20);
            this.labelRecepientCaption.Tag = "labelRecepientCaption";
            this.labelRecepientCaption.Text = "Получатель сообщения:";
            this.labelRecepientCaption.TextAlign = ContentAlignment.TopRight;
            // 
            // btnSelectRecepient
            // 
            this.btnSelectRecepient.Image = (Image)resources.GetObject("btnSelectRecepient.Image");
            this.btnSelectRecepient.ImageDisabled = (Image)resources.GetObject("btnSelectRecepient.ImageDisabled");
            this.btnSelectRecepient.Location = new Point(72, 251);
            this.btnSelectRecepient.Name = "btnSelectRecepient";
            this.btnSelectRecepient.NormalColor = Color.Gainsboro;
            this.btnSelectRecepient.PressedColor = Color.DarkGray;
            this.btnSelectRecepient.Size = new Size(98, 40);
            this.btnSelectRecepient.TabIndex = 3;
            this.btnSelectRecepient.Tag = "btnSelectRecepient";
            this.btnSelectRecepient.Text = "Послать";
            this.btnSelectRecepient.Click += new EventHandler(this.btnSend_Click);
            // 
            // pnlRecepients
            // 
            this.pnlRecepients.AutoScroll = true;
            this.pnlRecepients.Location = new Point(3, 35);
            this.pnlRecepients.Name = "pnlRecepients";
            this.pnlRecepients.Size = new Size(234, 210);
            // 
            // FrmRecepients
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.pnlRecepients);
            this.Controls.Add(this.btnSelectRecepient);
            this.Controls.Add(this.labelRecepientCaption);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FrmRecepients";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "FrmRecepients";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
