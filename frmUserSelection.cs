/*
 * Lets a driver pick themselves from a list and then a car, in two steps driven by the Step
 * property. Each assignment to Step runs OnNextStep, which either requests drivers from App or
 * loads the driver's cars from ServerProxy and hands them to CarsReceived. A tap, or Enter or
 * Space, goes through listBoxSelect_MouseDown. In step 1 it moves to step 2. In step 2 it stores
 * the car number, requests authentication and saves or clears the auto-login data. Each list ends
 * with a grey row tagged -1 that opens a manual entry form instead. The App events
 * DriverIdReceived and CarIdReceived move the flow forward, and the form unsubscribes from them
 * when it closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;

using SyteZa.Windows.Forms;
using System.Drawing;

using SyteZa.DORLELIO;
using SyteZa.Windows;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo;

using SyteZa.MiteVo.DataStructures;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Controls;
using MiteVo.DRABETRO.DriverClient.Service;
using MiteVo.DRABETRO.DriverClient.Tools;

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmUserSelection : StackableForm
    {
        /// <summary>
        /// Current step: 1 shows the driver list and 2 shows the car list; assign it through Step
        /// so that the list is reloaded.
        /// </summary>
        private int m_step;
        /// <summary>
        /// Drivers last received; row i of the list shows m_drivers[i], because FillDriversList
        /// adds them in order before the trailing row.
        /// </summary>
        private ShortNameInfo[] m_drivers;
        /// <summary>
        /// Cars of the current driver; emptied every time step 1 is shown or a new driver is
        /// picked.
        /// </summary>
        private ShortCarInfo[] m_cars;
        /// <summary>
        /// Index into m_drivers of the chosen driver, or -1 for none; -1 makes OnNextStep request
        /// the drivers again instead of only redrawing them.
        /// </summary>
        private int m_selectedDriver;
        /// <summary>
        /// Index into m_cars of the chosen car, or -1 for none; -1 makes step 2 fetch the cars
        /// again.
        /// </summary>
        private int m_selectedCar;

        /// <summary>
        /// Every assignment runs OnNextStep, even one that keeps the same value; Refresh relies on
        /// this by assigning the current step back.
        /// </summary>
        public int Step
        {
            get { return m_step; }
            set
            {
                m_step = value;
                OnNextStep();
            }
        }

        /// <summary>
        /// конструктор
        /// </summary>
        public frmUserSelection()
            : base()
        {
            components = null;

            // Set on the field rather than through Step so that OnNextStep does not run before the
            // controls exist.
            m_step = 1;
            m_selectedDriver = -1;
            m_selectedCar = -1;

            InitializeComponent();

            Size = Screen.PrimaryScreen.Bounds.Size;
            
            // Empty arrays rather than null, so the Length checks in MouseDown work before any
            // data arrives.
            m_drivers = new ShortNameInfo[0];
            m_cars = new ShortCarInfo[0];

            // Scrollbar width follows the screen scale: at scale 1.5 it is 72 pixels.
            listBoxSelect.ScrollBar.Width = (int)(48 * AppInstance.ScreenScale);
            listBoxSelect.Height = listBoxSelect.Height + 2;
            Strings.Translate(this, "AppName");
            //
            // подписка на события
            //
            App.Instance.DriverIdReceived += new DriverIdReceivedEventHandler(DriverIdReceived);
            App.Instance.CarIdReceived += new CarIdReceivedEventHandler(CarIdReceived);

            m_selectedDriver = -1;
            m_selectedCar = -1;
            // Shows the placeholder row until the first list arrives.
            ClearList();
        } // frmUserSelection

        #region IThemeChangeable Members

        public override void OnColorThemeChanged(object sender)
        {
        }

        #endregion

        #region IRealignable Members

        public override void RealignControls()
        {
            try
            {
                int borderWidth = App.Instance.BorderWidth;
                int statusBarHeight = App.Instance.StatusBarHeight;
                int borderOffset = App.Instance.BorderOffset;

                float scale = AppInstance.ScreenScale;
                // Portrait: the list spans the width less the borders, and its height is rounded
                // down to whole rows, e.g. at scale 1 the item height is 48, so 500 pixels of
                // space gives 10 rows, or 480 pixels.
                if (Height > Width)
                {
                    int width = Width - 2 * borderOffset;
                    int itemHeight = (int)(48 * scale);
                    int height = Height - statusBarHeight - 2 * borderOffset - labelUserNames.Height - 1;

                    listBoxSelect.ItemHeight = itemHeight;

                    labelUserNames.Bounds = new Rectangle
                        (borderOffset, borderOffset, width, labelUserNames.Height);

                    listBoxSelect.Bounds = new Rectangle
                        (borderOffset, labelUserNames.Bottom + borderOffset, width, itemHeight * (height / itemHeight));
                }
                else
                {
                    // Landscape: the list is 240 wide and centred, and it is one row shorter than
                    // what fits, so 500 pixels of space gives 9 rows.
                    int width = 240;
                    int itemHeight = (int)(48 * scale);
                    int height = Height - statusBarHeight - labelUserNames.Height - 3 * borderOffset;

                    listBoxSelect.ItemHeight = itemHeight;

                    labelUserNames.Bounds = new Rectangle
                        (borderOffset, borderOffset, Width - 2 * borderOffset, labelUserNames.Height);

                    listBoxSelect.Bounds = new Rectangle
                        ((Width - width) / 2, labelUserNames.Bottom + borderOffset, width, itemHeight * (height / itemHeight - 1));
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion

        #region StackableForm members

        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            try
            {
                // The first button depends on Step: in step 1 it offers the car list, otherwise
                // the driver list.
                return new List<MenuButtonInfo>
                {
                    Step == 1
                        ? new MenuButtonInfo { Image = Images.CarsList, Command = MenuCommands.GoToCarList, Text = Strings.StrCars }
                        : new MenuButtonInfo { Image = Images.UsersList, Command = MenuCommands.GoToUserList, Text = Strings.StrDrivers },
                    new MenuButtonInfo { Image = Images.Refresh, Command = MenuCommands.Refresh, Text = Strings.StrRefresh },                    
                    new MenuButtonInfo { Image = Images.Options, Command = MenuCommands.GoToSettings, Text = Strings.StrSettingsInfo },
                };
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            // Reached only when building the buttons threw; the menu is then empty.
            return new MenuButtonInfo[0];
        }

        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            switch (command)
            {
                // Switching lists clears the choice on the target list, so its data is fetched
                // again.
                case MenuCommands.GoToCarList:
                    m_selectedCar = -1;
                    Step = 2;
                    break;
                case MenuCommands.GoToUserList:
                    m_selectedDriver = -1;
                    Step = 1;
                    break;
                case MenuCommands.Refresh:
                    // Refresh clears only the current step's choice and then re-enters the same
                    // step, so OnNextStep reloads that list.
                    if (Step == 1)
                        m_selectedDriver = -1;
                    else
                        m_selectedCar = -1;
                    Step = m_step;
                    break;
            }
            base.OnMenuItemSelected(command, clientStatus);
        }

        #endregion

        private void OnNextStep()
        {
            switch (Step)
            {
                case 1:
                    // Emptying cars lets the next driver tap advance even for the same driver, and
                    // with no car choice step 2 fetches that driver's cars.
                    m_cars = new ShortCarInfo[0];
                    m_selectedCar = -1;
                    labelUserNames.Text = Strings.StrUserNames;
                    // With a remembered driver the cached list is only redrawn; otherwise the
                    // placeholder is shown and a new list is requested from App.
                    if (m_selectedDriver == -1)
                    {
                        ClearList();
                        App.Instance.GetDrivers();
                    }
                    else
                        FillDriversList();
                    break;
                case 2:
                    // A driver picked from the list is copied into App. After DriverIdReceived the
                    // index is -1, so the values set there are kept.
                    if (m_selectedDriver != -1)
                    {
                        App.Instance.UserLogin = m_drivers[m_selectedDriver].Name;
                        App.Instance.DriverId = m_drivers[m_selectedDriver].Id;
                    }

                    labelUserNames.Text = Strings.StrCarNumbers;
                    if (m_selectedCar == -1)
                    {
                        ClearList();
                        try
                        {
                            // The cars are fetched synchronously for the current DriverId. A
                            // failure is shown in a message box and logged, and the placeholder
                            // row stays.
                            var cs =  ServerProxy.Instance.GetCars(App.Instance.DriverId);

                            CarsReceived(cs);
                        }
                        catch (Exception ex)
                        {
                            App.ShowMessageBox(ex.Message, "Ошибка");
                            ApplicationLog.LogException(ex);
                        }
                        // Runs after a failure too, so the form stays usable.
                        EnableControls(true);
                    }
                    else
                        FillCarsList();
                    break;
            }
        }

        private void frmUserSelection_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            listBoxSelect.Items.Clear();
            listBoxSelect.Invalidate();
            // A closed login screen leaves the form stack (the next login is a new one) and its answers.
            App.Instance.DriverIdReceived -= DriverIdReceived;
            App.Instance.CarIdReceived -= CarIdReceived;
            // This reruns OnNextStep for step 1, which empties the cars. With a driver chosen it
            // redraws the driver list; otherwise it requests the drivers again.
            Step = 1;
        }

        /// <summary>
        /// One row per driver, tagged with the driver Id, and then the grey row tagged -1 that
        /// opens manual login.
        /// </summary>
        private void FillDriversList()
        {
            listBoxSelect.BeginUpdate();
            listBoxSelect.Items.Clear();
            listBoxSelect.SelectedIndex = -1;
            foreach (ShortNameInfo driverInfo in m_drivers)
            {
                var li = new ListItem();
                li.Text = driverInfo.Name;
                li.BackColor = listBoxSelect.BackColor;
                li.Tag = driverInfo.Id;
                listBoxSelect.Items.Add(li);
            }
            var last = new ListItem();
            last.Text = Strings.StrAnotherUser + "...";
            listBoxSelect.Items.Add(last);
            last.BackColor = Color.Gainsboro;
            last.Tag = -1;
            // Highlights the remembered driver; -1 leaves no row selected.
            listBoxSelect.SelectedIndex = m_selectedDriver;
            listBoxSelect.EndUpdate();
            EnableControls(true);
        }

        /// <summary>
        /// Same layout as the driver list, but each row's Tag holds its index into m_cars.
        /// </summary>
        private void FillCarsList()
        {
            listBoxSelect.BeginUpdate();
            listBoxSelect.Items.Clear();
            listBoxSelect.SelectedIndex = -1;
            for (int carNum = 0; carNum < m_cars.Length; carNum++)
            {
                var li = new ListItem();
                li.Text = m_cars[carNum].CarNumber;
                li.BackColor = listBoxSelect.BackColor;
                li.Tag = carNum;
                listBoxSelect.Items.Add(li);
            }
            var last = new ListItem();
            last.Text = Strings.StrAnotherAuto + "...";
            listBoxSelect.Items.Add(last);
            last.BackColor = Color.Gainsboro;
            last.Tag = -1;
            listBoxSelect.SelectedIndex = m_selectedCar;
            listBoxSelect.EndUpdate();

            EnableControls(true);
        }

        /// <summary>
        /// Replaces the list with a single "receiving data" row.
        /// </summary>
        private void ClearList()
        {
            listBoxSelect.Items.Clear();
            var li = new ListItem();
            li.Text = Strings.StrDataReceiving;
            li.BackColor = listBoxSelect.BackColor;
            listBoxSelect.Items.Add(li);
            listBoxSelect.Invalidate();
        }

        /// <summary>
        /// Обработка списка водителей, принятого от менеджера команд
        /// </summary>
        /// <param name="drivers">список водителей</param>
        public void DriversReceived(ShortNameInfo[] drivers)
        {
            // A null array only re-enables the controls and leaves the placeholder. Calls from
            // another thread are posted to the UI thread with BeginInvoke and handled there.
            if (drivers == null)
            {
                EnableControls(true);
            }
            else if (InvokeRequired)
            {
                BeginInvoke(new Action(delegate() { DriversReceived(drivers); }));
            }
            else
            {
                if (drivers.Length == 0)
                {
                    // With no drivers at all, the manual authentication form is pushed instead of
                    // showing an empty list.
                    App.Instance.FormStack.Push(typeof(frmAuthentication).FullName, true);
                }
                else
                {
                    m_drivers = drivers;
                    // Preselects the first driver, so it is highlighted and a later re-entry of
                    // step 1 redraws the list instead of requesting it.
                    if (m_drivers.Length > 0)
                        m_selectedDriver = 0;                    
                    FillDriversList();
                }
                EnableControls(true);
            }
        }

        /// <summary>
        /// Обработка списка машин, принятого от менеджера команд
        /// </summary>
        /// <param name="cars">список машин</param>
        private void CarsReceived(ShortCarInfo[] cars)
        {
            // Works like DriversReceived: null only re-enables the controls, a call from another
            // thread is re-posted, and an empty array opens car number entry.
            if (cars == null)
            {
                EnableControls(true);
            }
            else if (InvokeRequired)
            {
                BeginInvoke(new Action(delegate() { CarsReceived(cars); }));
            }
            else
            {
                if (cars.Length == 0)
                {
                    App.Instance.FormStack.Push(typeof(frmCarNumber).FullName, true);
                }
                else
                {
                    m_cars = cars;
                    // Preselects the first car, so it is highlighted in the list.
                    if (m_cars.Length > 0)
                        m_selectedCar = 0;
                    FillCarsList();
                }
            }
        }

        /// <summary>
        /// Handles a driver identified outside the list. It stores the id and name in App and moves
        /// straight to the car step, marshalled to the UI thread when needed.
        /// </summary>
        private void DriverIdReceived(int driverId, string driverName)
        {
            if (InvokeRequired)
                BeginInvoke(new DriverIdReceivedEventHandler(DriverIdReceived), new object[] { driverId, driverName });
            else
            {
                // Cleared before Step = 2 so that OnNextStep does not overwrite the DriverId and
                // UserLogin just set with an entry from the drivers list, and fetches the cars.
                m_selectedDriver = -1;
                m_selectedCar = -1;
                App.Instance.DriverId = driverId;
                App.Instance.UserLogin = driverName;
                labelUserNames.Text = Strings.StrCarNumbers;
                Step = 2;
            }
        }

        /// <summary>
        /// Handles a car identified outside the list by clearing the car choice and requesting
        /// authentication on the UI thread.
        /// </summary>
        private void CarIdReceived(int carId)
        {
            if (InvokeRequired)
                BeginInvoke(new CarIdReceivedEventHandler(CarIdReceived), new object[] { carId });
            else
            {
                m_selectedCar = -1;
                App.Instance.GetAuthentication();
            }
        }

        /// <summary>
        /// Обработка перемещения выбора в списке менеджеров или машин
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">аргументы</param>
        private void listBoxSelect_MouseDown(object sender, MouseEventArgs e)
        {
            // Works only from SelectedIndex, which lets KeyPress call this with null arguments.
            int idx = listBoxSelect.SelectedIndex;
            if ((idx >= 0) && (idx < listBoxSelect.Items.Count))
            {
                ListItem li = listBoxSelect.Items[idx] as ListItem;
                // The trailing row opens the manual entry form for the current step: driver
                // authentication in step 1, car number in step 2.
                if (li.Tag == -1)
                {
                    switch (Step)
                    {
                        case 1:
                            m_selectedDriver = -1;
                            App.Instance.FormStack.Push(typeof(frmAuthentication).FullName, true);
                            break;
                        case 2:
                            m_selectedCar = -1;
                            App.Instance.FormStack.Push(typeof(frmCarNumber).FullName, true);
                            break;
                    }
                }
                else
                {
                    // Only data rows pass; the last index belongs to the trailing row.
                    if (idx > listBoxSelect.Items.Count - 2)
                        return;

                    switch (Step)
                    {
                        case 1:
                            // Example: when driver 2 is selected and its cars are loaded, tapping
                            // driver 2 again does nothing. After a return to step 1 the cars are
                            // empty, so the same tap moves on.
                            if ((m_selectedDriver != idx && m_drivers.Length >= idx + 1) || (m_cars.Length == 0))
                            {
                                m_selectedDriver = idx;
                                App.Instance.UserLogin = m_drivers[idx].Name;
                                App.Instance.DriverId = m_drivers[idx].Id;
                                // Emptying the cars and then incrementing Step makes OnNextStep
                                // fetch this driver's cars, because step 1 already cleared
                                // m_selectedCar.
                                m_cars = new ShortCarInfo[0];
                                Step++;
                            }
                            break;
                        case 2:
                            // Picking a car stores its number and requests authentication. It then
                            // saves the driver id, car number and login for auto-login when the
                            // box is checked, and clears the saved data otherwise.
                            if (m_cars.Length >= idx + 1)
                            {
                                m_selectedCar = idx;
                                App.Instance.CarNumber = m_cars[idx].CarNumber;
                                App.Instance.GetAuthentication();

                                if (checkBoxAutoLogin.Checked)
                                    AutoLoginHelper.Save(new AutoLoginInfo(App.Instance.DriverId, App.Instance.CarNumber, App.Instance.UserLogin));
                                else
                                    AutoLoginHelper.Clear();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Обработка перемещения выбора в списке менеджеров или машин с клавиатуры
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">аргументы</param>
        private void listBoxSelect_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (13) and Space (32) act as a tap on the selected row.
            switch (Convert.ToInt32(e.KeyChar))
            {
                case 13:
                case 32:
                    listBoxSelect_MouseDown(this, null);
                    break;
            }
        }

        private void frmUserSelection_GotFocus(object sender, EventArgs e)
        {
        }

    } // frmUserSelection
}
