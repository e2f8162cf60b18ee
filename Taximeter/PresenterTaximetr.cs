using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using SyteZa.MiteVo;
using SyteZa.MiteVo.Tariffs2;
using Mitevo.Common.Diagnostics;
using Mitevo.Drabetro.Tariffs2;
using Mitevo.Drabetro.Tariffs2.ParametersMutex;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using Mitevo.Drabetro.Tariffs2.Parameters;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.DataStructures;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    public class PresenterTaximetr
    {
        #region Fields

        private TypeLoadTariff m_typeLoadTariff;
        private Mitevo.Drabetro.Tariffs2.Taximeter.Taximeter m_taximeter;

        #endregion

        #region Event

        public event Action TotalCostChanged;

        void InvokeTotalCostChanged()
        {
            try
            {
                // The handler is copied first so a concurrent unsubscribe cannot leave a null
                // delegate between the check and the call.
                var temp = TotalCostChanged;
                // The view refresh is marshalled to the orders form; subscribers run afterwards on
                // the calling thread. Any exception here, including from Invoke, is only logged,
                // so a failing subscriber never reaches the meter.
                App.Instance.OrdersForm.Invoke(new Action(UpdateView));
                if (temp != null)
                    temp();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion
        #region Property

        public SpecialService[] SpecialServices { get; private set; }
        private IViewTaximetr m_viewTaximetr;
        private IViewTaximetr ViewTaximetr
        {
            get
            {
                // Resolved lazily because the orders form may not exist yet; while it is missing
                // this stays null and the refresh methods return early.
                return m_viewTaximetr ?? (m_viewTaximetr = GetViewTaximetr());
            }
            set
            {
                m_viewTaximetr = value;
            }
        }

        public MenuButton ButtonStatus
        {
            get
            {
                return ViewTaximetr.ButtonStatus;
            }
        }

        public decimal TotalCost
        {
            get 
            { 
                if (m_taximeter == null)
                    return 0;

                var result = m_taximeter.ViewData.TotalCost;

                if (SpecialServices != null)
                {
                    // Percentage surcharges are summed and applied once to the meter total before
                    // flat surcharges are added, so flat ones are never scaled. Example: a meter
                    // total of 200 with checked 10% and 5% services plus a flat 50 gives 200 +
                    // 200*15/100 + 50 = 280.
                    result += (result * SpecialServices.Where(item => item.Checked && item.Percentage).Sum(item => item.Value)) / 100;
                    result += SpecialServices.Where(item => item.Checked && !item.Percentage).Sum(item => item.Value);
                }

                return result;
            }
        }

        public WorkMode WorkMode
        {
            get
            {
                return m_taximeter == null ? WorkMode.Waiting : m_taximeter.CurrentWorkMode;
            }
        }

        private bool m_isFixedCost = false;
        /// <summary>
        /// Признак расчета фиксисированной цены 
        /// </summary>
        public bool IsFixedCost { get => m_isFixedCost; private set => m_isFixedCost = value; }

        /// <summary>
        /// Признак безналичной заявки
        /// </summary>
        public bool IsCashlessOrder
        {
            get
            {
                var order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                return order != null && order.IsCashlessOrder;
            }
        }

        #endregion

        #region Constructor
        public PresenterTaximetr()
        {
            var formStack = App.Instance.FormStack;
            var keyVert = typeof(frmVerticalViewTaximetr).FullName;
            var keyHorisont = typeof(frmHorizontalViewTaximetr).FullName;
            // Both orientation forms are created up front and wired to the same handlers, so the
            // presenter works regardless of which one is shown later.
            formStack.Push(keyVert, false);
            formStack.Push(keyHorisont, false);
            ((IViewTaximetr)formStack.Get(keyHorisont)).GetMenu +=
                new Func<IEnumerable<MenuButtonInfo>>(GetMenu);
            ((IViewTaximetr)formStack.Get(keyVert)).GetMenu +=
                new Func<IEnumerable<MenuButtonInfo>>(GetMenu);
            ((IViewTaximetr)formStack.Get(keyHorisont)).MenuItemSelected +=
                new Action<MenuCommands, Object>(OnMenuItemSelected);
            ((IViewTaximetr)formStack.Get(keyVert)).MenuItemSelected +=
                new Action<MenuCommands, Object>(OnMenuItemSelected);

            ((IViewTaximetr)formStack.Get(keyHorisont)).OkButtonClick += new Action(OkButtonClick);
            ((IViewTaximetr)formStack.Get(keyVert)).OkButtonClick += new Action(OkButtonClick);
            ((IViewTaximetr)formStack.Get(keyHorisont)).ManualStart += new Action(TaximetrManualStart);
            ((IViewTaximetr)formStack.Get(keyVert)).ManualStart += new Action(TaximetrManualStart);
            ((IViewTaximetr)formStack.Get(keyHorisont)).ManualStop += new Action(TaximetrManualStop);
            ((IViewTaximetr)formStack.Get(keyVert)).ManualStop += new Action(TaximetrManualStop);
            formStack.FormDectivate += new System.EventHandler(FormStackFormDectivate);
            
            m_typeLoadTariff = TypeLoadTariff.Unknown;
            App.Instance.OnTaximeterTariffReceived += new Action<RawTariffParameter[]>(OnTaximeterTariffReceived);
            // This callback only replaces the array; the displayed total is refreshed by the next
            // cost change.
            App.Instance.OnTaximeterSpecialServicesReceived += (services) => { SpecialServices = services; };
            App.Instance.OnTaximeterSpecialTravelReceived += (travel) =>
                {
                    if (m_taximeter != null)
                        m_taximeter.SetSpecialTravel(travel);
                };
            GeoPointHelper.SelectTransferGeoPoint = SelectTransferGeoPoint;
        }

        private void LoadTariff()
        {
            try
            {
                App.Instance.GetTaximeterTariff();

                // Services are fetched once per presenter; on later loads the cached list is
                // reused with every checkbox cleared so a new order starts without surcharges.
                if (SpecialServices == null)
                    App.Instance.GetTaximeterSpecialServices();
                else
                    foreach (var item in SpecialServices)
                        item.Checked = false;
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
        }

        #endregion

        #region Callback

        private void OnTaximeterTariffReceived(RawTariffParameter[] tariffParameters)
        {
            // An empty or null tariff means the order has a fixed price: no meter is built,
            // m_taximeter keeps its previous value and the view shows the order's own OrderCost.
            IsFixedCost = tariffParameters == null || tariffParameters.Length == 0;
            var orderId = App.Instance.CurrentOrderId;

            if (!IsFixedCost)
            {
                var order = App.Instance.OrdersManager.GetOrder(orderId);

                var isPreOrder = false;
                var basicTariffId = -1;
                if (order != null)
                {
                    isPreOrder = order.OrderTravelType == OrderTravelType.Predvariatelniy;
                    basicTariffId = order.BasicTariffId;
                }

                // With no current order (id -1) the meter runs in Modeling mode; OkButtonClick
                // then stops it, clears the saved state and returns to the orders list without
                // finishing any order.
                m_taximeter = new Mitevo.Drabetro.Tariffs2.Taximeter.Taximeter(tariffParameters, orderId == -1 ? WorkMode.Modeling : WorkMode.Normal, orderId, isPreOrder, basicTariffId);
                m_taximeter.TotalCostChanged += InvokeTotalCostChanged;
                m_taximeter.ValueChanged += UpdateView;
                m_taximeter.GetSpecialTravel += OnGetSpecialTravel;

                // The deferred action is applied on the UI thread, after the handlers above are
                // attached, so the first transition already raises cost and view updates. Load
                // alone leaves the meter idle until WaitingForCustomer or CustomerOnBoard is
                // called.
                App.Instance.OrdersForm.Invoke(new Action(() =>
                    {
                        if (m_typeLoadTariff == TypeLoadTariff.LoadAndWaiting)
                            m_taximeter.WaitingForCustomer();

                        if (m_typeLoadTariff == TypeLoadTariff.LoadAndStart)
                            m_taximeter.CustomerOnBoard();
                    }));
            }
            InvokeTotalCostChanged();
        }

        private void OnGetSpecialTravel(int basicTariffId, LatLong transferPoint)
        {
            try
            {
                var order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                // Travel is requested from the first route point to the transfer point. If the
                // order, its route or the request fails, a null special travel is passed back so
                // the meter does not keep waiting for an answer.
                App.Instance.GetTaximeterSpecialTravel(basicTariffId, new[] {order.Route.First(), transferPoint});
            }
            catch
            {
                if (m_taximeter != null)
                    m_taximeter.SetSpecialTravel(null);
            }
        }

        private void FormStackFormDectivate(object sender, System.EventArgs e)
        {
            try
            {
                // Only deactivation of a taximeter form hides the OK button; other forms on the
                // stack leave it unchanged.
                if (ViewTaximetr != null && (sender is frmVerticalViewTaximetr || sender is frmHorizontalViewTaximetr))
                {
                    ViewTaximetr.IsShowButtonOk = false;
                    ViewTaximetr.UpdateManualStartButtons();
                }
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
        }

        private void UpdateView()
        {
            if (ViewTaximetr == null)
                return;

            // When called off the UI thread the method re-enters itself through Invoke; a failed
            // Invoke is swallowed, so that refresh is simply skipped.
            if (App.Instance.OrdersForm.InvokeRequired)
            {
                try
                {
                    App.Instance.OrdersForm.Invoke(new Action(UpdateView));
                }
                catch{}
            }
            else
            {
                UpdateTravelInfo();
                UpdateTotalCost();
                UpdateServiceCost();
                ViewTaximetr.UpdateManualStartButtons();
            }
        }

        private void UpdateTotalCost()
        {
            // A cashless order hides every amount; this check comes before the fixed-cost branch
            // so it wins even for fixed-price orders.
            if (IsCashlessOrder)
            {
                ViewTaximetr.TotalCost = "Безнал";
            }
            else if (IsFixedCost)
            {
                var order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);
                ViewTaximetr.TotalCost = order == null ? "0" : order.OrderCost.ToString();
            }
            else
            {
                // The running fare is shown rounded to whole units.
                ViewTaximetr.TotalCost = decimal.Round(TotalCost, 0).ToString();
            }
        }

        private void UpdateServiceCost()
        {
            if (IsCashlessOrder)
            {
                ViewTaximetr.CostKm = string.Empty;
                ViewTaximetr.CostMin = string.Empty;
                ViewTaximetr.MinOrderCost = string.Empty;
            }
            else if (m_taximeter != null)
            {
                ViewTaximetr.CostKm = string.Format("{0} р/км ({1})",
                    m_taximeter.ViewData.CostTravelDistance, decimal.Round(m_taximeter.ViewData.TotalDistanceTraveled, 1));
                ViewTaximetr.CostMin = string.Format("{0} р/мин ({1})",
                    m_taximeter.ViewData.CostMin, decimal.Round(m_taximeter.ViewData.TotalMinutesInWay, 0));
                ViewTaximetr.MinOrderCost = string.Format("{0} р/минимум",
                    decimal.Round(m_taximeter.ViewData.MinimalCost, 0));
            }
            else
            {
                ViewTaximetr.CostKm = "- р/км";
                ViewTaximetr.CostMin = "- р/мин";
                ViewTaximetr.MinOrderCost = "- р/минимум";
            }
        }

        private void UpdateTravelInfo()
        {
            // Without a meter every field falls back to zero or empty.
            ViewTaximetr.DistanceTraveledKm = decimal.Round(m_taximeter != null ? m_taximeter.ViewData.DistanceTraveled : 0, 2).ToString();
            // TimeSpan.ToString gives "hh:mm:ss" first, so the first eight characters drop
            // fractional seconds, for example 2.5 minutes shows as 00:02:30.
            ViewTaximetr.CustomerWaitingMin = TimeSpan.FromMinutes((double)(m_taximeter != null ? m_taximeter.ViewData.MinutesWaiting : 0)).ToString().Substring(0, 8);
            ViewTaximetr.TimeInWayMin = TimeSpan.FromMinutes((double)(m_taximeter != null ? m_taximeter.ViewData.MinutesInWay : 0)).ToString().Substring(0, 8);
            ViewTaximetr.Speed = m_taximeter != null ? m_taximeter.Speed.ToString() : "0";
            ViewTaximetr.TransferText = m_taximeter != null ? m_taximeter.ViewData.TransferText : string.Empty;
        }

        #endregion

        #region Menu

        private IEnumerable<MenuButtonInfo> GetMenu()
        {
            var result = new List<MenuButtonInfo>();

            result.Add(new MenuButtonInfo() { Image = Images.Orders, Command = MenuCommands.GoToOrders, Text = Strings.StrOrders });
            result.Add(new MenuButtonInfo() { Image = Images.Messages, Command = MenuCommands.GoToMessages, Text = Strings.StrMessages });
            result.Add(new MenuButtonInfo() { Image = Images.Bourse, Command = MenuCommands.GoToBourse, Text = Strings.StrOrdersBourse });
            result.Add(new MenuButtonInfo() { Image = Images.Options, Command = MenuCommands.GoToSettings, Text = Strings.StrSettingsInfo });

            // Extra menu entries appear only once a metered tariff is loaded.
            if (SpecialServices != null && m_taximeter != null)
                result.Add(new MenuButtonInfo() { Command = MenuCommands.ShowSpecialServices, Text = "Спец услуги" });

            if (m_taximeter != null)
                result.Add(new MenuButtonInfo() { Image = Images.Information, Command = MenuCommands.ShowTravelInfo, Text = "Подробности поездки" });

            return result;
        }

        private void OnMenuItemSelected(MenuCommands menuCommands, object o)
        {
            if (menuCommands == MenuCommands.ShowSpecialServices)
            {
                if (SpecialServices != null)
                {
                    var frmSpecialServices = new frmSpecialServices(SpecialServices);
                   // The total is recalculated only when the services dialog closes, since
                   // checkbox changes do not raise events.
                   frmSpecialServices.Closed +=(sender, args)=> InvokeTotalCostChanged();
                    frmSpecialServices.Show();
                }
            }
            
            if (menuCommands == MenuCommands.ShowTravelInfo)
            {
                var result = new TaximeterWorkHistory();
                result.Show();
            }
        }
        #endregion

        #region Private

        private IViewTaximetr GetViewTaximetr()
        {
            if (App.Instance.OrdersForm == null) return null;

            // Landscape orientation is decided by comparing the orders form's width and height;
            // ShowTaximeter re-evaluates this each time, so rotation picks the matching form.
            if (App.Instance.OrdersForm.Width > App.Instance.OrdersForm.Height)
            {
                return (IViewTaximetr)App.Instance.FormStack.Get(typeof(frmHorizontalViewTaximetr).FullName);
            }
            return (IViewTaximetr)App.Instance.FormStack.Get(typeof(frmVerticalViewTaximetr).FullName);
        }

        private void OkButtonClick()
        {
            if (m_taximeter != null && m_taximeter.CurrentWorkMode == WorkMode.Modeling)
            {
                StopTaximeter(true);
                App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
                return;
            }
            // In Normal mode the fare either goes to the fare-edit form when editing is allowed
            // and the order is not cashless, or is written into the order when the meter is in
            // use, and the order is finished. The meter is stopped in every branch here.
            if (!IsFixedCost && m_taximeter != null)
            {
                if (m_taximeter.CurrentWorkMode == WorkMode.Normal)
                {
                    if (App.Instance.AllowChangeFare && !IsCashlessOrder)
                        App.Instance.FormStack.Push(typeof(frmOrderCost).FullName, true);
                    else
                    {
                        if (App.Instance.UseTaximeter)
                        {
                            // The rounded value shown to the driver is not used; the stored cost
                            // keeps the surcharged TotalCost with its fraction.
                            App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId).OrderCost = (double) TotalCost;
                        }
                        App.Instance.FinishOrder(false);
                        App.Instance.FormStack.Push(typeof (frmOrders).FullName, true);
                    }
                }
                else
                {
                    App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
                }
                if (m_taximeter != null)
                    m_taximeter.StopTaximeter();
            }
            // Checked separately after the meter branch, so a fixed-price order finishes without
            // touching a meter.
            if (IsFixedCost)
            {
                if (App.Instance.AllowChangeFare)
                    App.Instance.FormStack.Push(typeof(frmOrderCost).FullName, true);
                else
                {
                    App.Instance.FinishOrder(false);
                    App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
                }
            }
        }

        private void TaximetrManualStart()
        {
            try
            {
                m_typeLoadTariff = TypeLoadTariff.LoadAndStart;
                LoadTariff();
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
        }

        private void TaximetrManualStop()
        {
            try
            {
                // A manual stop keeps the accumulated cost and then shows the view with the OK
                // button so the driver can finish the order.
                StopTaximeter(false);
                OnOrderFinish();
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
        }

        private GeoPointParameter SelectTransferGeoPoint()
        {
            try
            {
                var order = App.Instance.OrdersManager.GetOrder(App.Instance.CurrentOrderId);

                // With exactly two route points the destination alone decides the transfer point;
                // otherwise, or on error, the driver is asked whether the trip is in town or a
                // transfer.
                if (order != null && order.Route.Length == 2)
                {
                    return GeoPointHelper.GetTransferGeoPoint(ConditionsUseGeoPoint.In, order.Route.Last());
                }
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
            var mb = MessageBoxEx.Show("Цель поездки?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, new string[] { "Город", "Трансфер" }, App.Instance.OrdersForm);
            // The first button means a town trip, which returns null for no transfer point.
            if (mb == System.Windows.Forms.DialogResult.Yes)
                return null;
            var frm = new frmSelectTransferPoint();
            frm.ShowDialog();
            return frm.SelectedGeoPoint;
        }

        #endregion

        #region Public

        public void ShowTaximeter()
        {
            ViewTaximetr = GetViewTaximetr();
            UpdateView();
            App.Instance.FormStack.Show(ViewTaximetr.FullNameType);
        }

        public void OnOrderFinish()
        {
            if (ViewTaximetr == null)
                return;
            // The flag is set before ShowTaximeter so the refreshed view already contains the OK
            // button.
            ViewTaximetr.IsShowButtonOk = true;
            ShowTaximeter();
        }

        public string GetTaximeterWorkHistory()
        {
            if (m_taximeter == null)
                return string.Empty;

            var result = string.Empty;

            if (m_taximeter.ViewData.CostWaiting != null)
                result += string.Format("Ожидание {0} р/мин. бесплатно {1} мин. Время ожидания {2} мин.\r\n",
                    m_taximeter.ViewData.CostWaiting.Cost.ToString("F0"),
                    m_taximeter.ViewData.CostWaiting.FreeMinutes,
                    m_taximeter.ViewData.MinutesWaiting.ToString("F0"));
            if (m_taximeter.ViewData.MinimalCostTravel != null)
                result += string.Format("Минималка {0}, бесплатно {1} мин и {2} км.\r\n",
                    m_taximeter.ViewData.MinimalCostTravel.Cost.ToString("F0"),
                    m_taximeter.ViewData.MinimalCostTravel.IncludedMinutes,
                    m_taximeter.ViewData.MinimalCostTravel.IncludedDistance);
            if (m_taximeter.ViewData.MinimalCostRent != null)
                result += string.Format("Минималка {0}, бесплатно {1} час\r\n",
                    m_taximeter.ViewData.MinimalCostRent.Cost.ToString("F0"),
                    m_taximeter.ViewData.MinimalCostRent.IncludedHours);

            if (m_taximeter.ViewData.MinuteTravelCollection != null)
            { 
                result += GetHistoryMinutes();
            }

            if (m_taximeter.ViewData.TravelDistanceCollection != null)
            { 
                result += GetHistoryTravel();
            }

            if (m_taximeter.ViewData.HourTravelCollection != null)
            { 
                result += GetHistoryHours();
            }

            if (m_taximeter.ViewData.OneTimeCostCollection != null)
            { 
                result += GetHistoryOneTimeCost();
            }

            result += string.Format("\r\n\r\nИтого {0} мин. и {1} км.", m_taximeter.ViewData.MinutesInWay.ToString("F2"), m_taximeter.ViewData.DistanceTraveled.ToString("F2"));

            result += "\r\n\r\n-Спец услуги";
            // Checked services are appended sorted by name; the seed string makes the result valid
            // even when there are none.
            return (SpecialServices ?? new SpecialService[0]).Where(item => item.Checked).OrderBy(item => item.LocalName).Aggregate(result, (current, service) => current + string.Format("\r\n{0}: {1}{2}", service.LocalName, service.Value, service.Percentage ? "%" : "руб."));
        }

        private string GetHistoryMinutes()
        {
            var result = string.Empty;
            // Only tariff items that actually accumulated history are listed; if none did, the
            // whole section header is omitted.
            var minuteTravels = m_taximeter.ViewData.MinuteTravelCollection.Where(item => item.HistoryValues.Count > 0).ToList();
            if (minuteTravels.Count == 0)
                return string.Empty;

            result += "\r\n-Минуты:";
            foreach (var item in minuteTravels)
            {
                var groupedHistory = item.HistoryValues.GetHistoryGroups();
                foreach (var group in groupedHistory)
                {
                    // Each history group is keyed by a coefficient, shown only when the key is
                    // present.
                    var ratio = group.Key != null ? string.Format(" коэф. {0};", group.Key.Cost.ToString("F2")) : string.Empty;
                    result += string.Format("\r\n{0}р/мин;{1} проехали {2}мин. {3}{4}",
                        item.Cost.ToString("F0"),
                        ratio,
                        group.Sum(i => i.Value).ToString("F2"),
                        GetGeozoneText(item),
                        GetClientInCarText(item));
                }
            }
            return result;
        }

        private string GetHistoryHours()
        {
            var result = string.Empty;
            var hourTravels = m_taximeter.ViewData.HourTravelCollection.Where(item => item.HistoryValues.Count > 0).ToList();
            if (hourTravels.Count == 0)
                return string.Empty;

            result += "\r\n-Часы:";
            foreach (var item in hourTravels)
            {
                var groupedHistory = item.HistoryValues.GetHistoryGroups();
                foreach (var group in groupedHistory)
                {
                    var ratio = group.Key != null ? string.Format(" коэф. {0};", group.Key.Cost.ToString("F2")) : string.Empty;
                    // Hourly items are reported with the same minute total as the minute section.
                    result += string.Format("\r\n{0}р/час;{1} проехали {2}мин. {3}{4}",
                        item.Cost.ToString("F0"),
                        ratio,
                        group.Sum(i => i.Value).ToString("F2"),
                        GetGeozoneText(item),
                        GetClientInCarText(item));
                }
            }
            return result;
        }

        private string GetHistoryTravel()
        {
            var result = string.Empty;
            var travels = m_taximeter.ViewData.TravelDistanceCollection.Where(item => item.HistoryValues.Count > 0).ToList();
            if (travels.Count == 0)
                return string.Empty;

            result += "\r\n-Километры:";
            foreach (var item in travels)
            {
                var groupedHistory = item.HistoryValues.GetHistoryGroups();
                foreach (var group in groupedHistory)
                {
                    var ratio = group.Key != null ? string.Format(" коэф. {0};", group.Key.Cost.ToString("F2")) : string.Empty;
                    result += string.Format("\r\n{0}р/км;{1} проехали {2}км. {3}{4}",
                        item.Cost.ToString("F0"),
                        ratio,
                        group.Sum(i => i.Value).ToString("F2"),
                        GetGeozoneText(item),
                        GetClientInCarText(item));
                }
            }
            return result;
        }

        private string GetHistoryOneTimeCost()
        {
            var result = string.Empty;
            // One-time costs have no history; only items marked as used are listed.
            var oneTimeCosts = m_taximeter.ViewData.OneTimeCostCollection.Where(item => item.IsUsed).ToList();
            if (oneTimeCosts.Count == 0)
                return string.Empty;

            result += "\r\n-За количество всего:";
            foreach (var item in oneTimeCosts)
            {
                result += string.Format("\r\n{0}р. {1}{2}", item.Cost.ToString("F0"), GetGeozoneText(item), GetClientInCarText(item));
            }
            return result;
        }

        private string GetGeozoneText(MainCostBase costBase)
        {
            var geoParam = costBase.MutexGeoParameter.GeozoneParameter;
            if (!geoParam.IsEnabled)
                return string.Empty;

            var action = string.Empty;
            switch (geoParam.ConditionsUse)
            {
                case ConditionsUseGeozone.In:
                    action = "В";
                    break;
                case ConditionsUseGeozone.Border:
                    action = "По границе";
                    break;
                case ConditionsUseGeozone.Out:
                    action = "За";
                    break;
            }
            try
            {
                // A district lookup failure only drops the geozone text instead of breaking the
                // whole breakdown.
                return string.Format("{0} {1}", action, DistrictHelper.GetDistrictNameById(geoParam.GeozoneId));
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
                return string.Empty;
            }
        }

        private string GetClientInCarText(MainCostBase costBase)
        {
            // Items that apply without the client in the car are tagged as car delivery.
            if (costBase.ClientInCarParameter.ClientInCar)
                return string.Empty;
            return ";(Подача машины)";
        }

        public void StartTaximeter()
        {
            try
            {
                m_typeLoadTariff = TypeLoadTariff.Load;
                LoadTariff();
            }
            catch (Exception x)
            {
                ApplicationLog.LogException(x);
            }
        }

        /// <summary>
        /// With no meter yet, the request is remembered and applied once the tariff arrives.
        /// </summary>
        public void WaitingForCustomer()
        {
            if (m_taximeter != null)
            {
                m_taximeter.WaitingForCustomer();
            }
            else
            {
                m_typeLoadTariff = TypeLoadTariff.LoadAndWaiting;
                LoadTariff();
            }
        }

        public void CustomerOnBoard()
        {
            if (m_taximeter != null)
            {
                m_taximeter.CustomerOnBoard();
            }
            else
            {
                m_typeLoadTariff = TypeLoadTariff.LoadAndStart;
                LoadTariff();
            }
        }

        /// <summary>
        /// Passing true discards the meter and deletes its saved state file for the current order,
        /// so a later load starts from zero; false keeps the meter so its cost stays visible.
        /// </summary>
        public void StopTaximeter(bool clearCost)
        {
            if (m_taximeter != null)
                m_taximeter.StopTaximeter();
            if (clearCost)
            {
                m_taximeter = null;
                // Resetting the fixed-cost flag keeps the next order from inheriting the
                // fixed-price display.
                IsFixedCost = false;
                var path = string.Format("{0}\\Taximeter\\{1}.tmr", App.Instance.DataPath, App.Instance.CurrentOrderId);
                if (File.Exists(path))
                    File.Delete(path);
            }
            InvokeTotalCostChanged();
        }

        #endregion

        /// <summary>
        /// Decides which transition OnTaximeterTariffReceived performs after the tariff loads.
        /// </summary>
        private enum TypeLoadTariff
        {
            Unknown,
            Load,
            LoadAndStart,
            LoadAndWaiting
        }
    }
}
