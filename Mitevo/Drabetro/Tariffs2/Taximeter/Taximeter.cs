using System;
using System.Threading;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceCollections;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using SyteZa.MiteVo.GeoUtils;
using SyteZa.MiteVo.Tariffs2;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    /// <summary>
    /// Prices an order once a second from GPS offset, elapsed time and tariff collections, and
    /// keeps the order's state in a backup so it survives a restart.
    /// </summary>
    public class Taximeter
    {
        public event Action TotalCostChanged;
        public event Action ValueChanged;
        public event Action<int, LatLong> GetSpecialTravel;

        public TaximetetViewData ViewData { get; private set; }

        private LatLong Position
        {
            get { return GetPosition != null ? GetPosition() : new LatLong(); }
        }

        public WorkMode CurrentWorkMode { get; private set; }

        private const int TimerInterval = 1000;
        private readonly TaximeterModel m_model;
        private readonly Timer m_timer;
        private readonly object m_sync = new object();

        public static Func<int> GetSpeed;
        public static Func<LatLong> GetPosition;
        private decimal m_offsetDistance;

        public int Speed
        {
            get { return GetSpeed != null ? GetSpeed() : 0; }
        }

        public Taximeter(RawTariffParameter[] parameters, WorkMode workMode, int orderId, bool rent, int basicTariffId)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // With an empty parameter set no model or timer is created, so every other member
            // would fail on the null model.
            if (parameters.Length == 0)
            {
                return;
            }

            CurrentWorkMode = workMode;

            m_model = new TaximeterModel(parameters, orderId, rent, basicTariffId)
            {
                TaximeterStatus = TaximeterStatus.Free,
                LastPosition = LatLong.Invalid
            };
            // Only "TotalCost" raises TotalCostChanged; any other property change raises
            // ValueChanged.
            m_model.PropertyChanged += s =>
            {
                if (s == "TotalCost")
                {
                    InvokeTotalCostChanged();
                    return;
                }

                InvokeValueChanged();
            };
            ViewData = new TaximetetViewData(m_model, GetSpeed);

            // Loading the backup after the handler is attached means restored values raise change
            // events; the explicit call below still publishes the total once.
            BackupHelper.Load(ref m_model);
            InvokeTotalCostChanged();
            // First tick after one second, then every second on a thread-pool thread, so ticks run
            // concurrently with the public status methods.
            m_timer = new Timer(TimerTick, this, TimerInterval, TimerInterval);
        }

        private void TimerTick(object sender)
        {
            // One tick at a time. The status methods take no lock: a tick waits on the UI thread
            // when a cost change is shown, and they are called on it.
            lock (m_sync)
            {
                // Runs before pricing so every Change method sees this tick's distance.
                UpdateOffsetDistance();

                // Free with an order means driving to the pickup; services are priced with clientInCar
                // false, and ChangeHours is called too.
                if (m_model.TaximeterStatus == TaximeterStatus.Free && m_model.OrderId != -1)
                {
                    ChangeDistance(false);
                    ChangeMinutes(false);
                    ChangeHours(false);
                    ChangeOneTimeCost(false);
                }

                if (m_model.TaximeterStatus == TaximeterStatus.WaitingForCustomer)
                {
                    ChangeWaitingTime();
                }

                if (m_model.TaximeterStatus == TaximeterStatus.Work)
                {
                    ChangeDistance(true);
                    ChangeMinutes(true);
                    ChangeHours(true);
                    ChangeOneTimeCost(true);
                }

                // Orders with id -1 are never backed up.
                if (m_model.OrderId != -1)
                {
                    BackupHelper.Save(m_model.OrderId, new BackupTaximeter(m_model));
                }
            }
        }

        private void UpdateOffsetDistance()
        {
            // First valid fix only seeds the last position; no distance is charged for the jump
            // from an invalid point.
            if (!m_model.LastPosition.IsValid)
            {
                m_model.LastPosition = Position;
                m_offsetDistance = 0M;
                return;
            }

            var currentPosition = Position;

            // A lost fix keeps the old last position, so the distance covered during the gap is
            // charged on the next valid fix.
            if (!currentPosition.IsValid)
            {
                m_offsetDistance = 0M;
                return;
            }

            m_offsetDistance = GeoTools.CalculateDistance(m_model.LastPosition, currentPosition, GeoTools.Units.Kilometers);
            m_model.LastPosition = new LatLong(currentPosition);
        }

        /// <summary>
        /// Minutes per tick: 1000 / 1000 / 60 = 1/60 of a minute, so 60 ticks add one minute.
        /// </summary>
        private const decimal MinutesInterval = TimerInterval / 1000m / 60m; //(each second taximeter calculates totalMinute price)

        private void ChangeWaitingTime()
        {
            if (m_model.MinuteWaitingCollection == null)
            {
                return;
            }

            var mw = m_model.MinuteWaitingCollection.GetSuitableInstance(
                DateTime.Now,
                Position,
                DistrictHelper.IsConditionSatisfied,
                m_model.TransferGeoPoint);

            if (mw == null)
            {
                return;
            }

            // Waiting minutes count only while a waiting tariff applies, so free minutes run down
            // only then.
            m_model.MinutesWaiting += MinutesInterval;

            // Charging starts when free minutes are off or used up; e.g. 5 free minutes begin
            // charging on the 300th counted tick.
            if (!mw.FreeMinutes.IsEnabled || (mw.FreeMinutes.IsEnabled && mw.FreeMinutes.Value <= m_model.MinutesWaiting))
            {
                // A zero waiting price falls back to distance, minute and one-time pricing as if
                // the client were on board.
                if (mw.Cost > 0)
                {
                    m_model.TotalCost += mw.Cost * MinutesInterval;
                    return;
                }

                ChangeDistance(true);
                ChangeMinutes(true);
                ChangeOneTimeCost(true);
            }

        }

        /// <summary>
        /// Adds this tick's GPS offset in kilometres to the totals and charges it, counting
        /// distance included in the minimal fare as already paid.
        /// </summary>
        private void ChangeDistance(bool clientInCar)
        {
            var distance = m_offsetDistance;

            if (distance == 0)
            {
                return;
            }

            // Total distance counts only with the client on board, while the charge below can
            // apply in both cases.
            if (clientInCar)
            {
                m_model.TotalDistanceTraveled += distance;
            }

            if (m_model.TravelDistanceCollection == null)
            {
                return;
            }

            var td = m_model.TravelDistanceCollection.GetSuitableInstance(
                DateTime.Now,
                Speed,
                m_model.LastPosition,
                DistrictHelper.IsConditionSatisfied,
                clientInCar,
                m_model.TransferGeoPoint,
                distance);
            if (td == null)
            {
                return;
            }

            try
            {
                if (m_model.MinimalCostTravel == null || !m_model.MinimalCostTravel.IncludedDistance.IsEnabled)
                {
                    m_model.DistanceTraveled += distance;
                    m_model.TotalCost += td.Cost * distance;
                    return;
                }

                // Tick that crosses the included distance: only the part above it is charged. E.g.
                // included 5, traveled 4.9, step 0.3 gives 0.2 km charged.
                if (m_model.DistanceTraveled < m_model.MinimalCostTravel.IncludedDistance.Value &&
                    (m_model.DistanceTraveled + distance) > m_model.MinimalCostTravel.IncludedDistance.Value) // оплата превышений
                {
                    m_model.DistanceTraveled += distance;
                    m_model.TotalCost += td.Cost * (m_model.DistanceTraveled - m_model.MinimalCostTravel.IncludedDistance.Value);
                    return;
                }

                // Still within the included distance: counted but not charged.
                if (m_model.DistanceTraveled < m_model.MinimalCostTravel.IncludedDistance.Value)
                {
                    m_model.DistanceTraveled += distance;
                    return;
                }

                m_model.DistanceTraveled += distance;
                m_model.TotalCost += td.Cost * distance;
            }
            finally
            {
                // History is recorded for every tick a tariff was found, whether charged or free,
                // as one second's worth.
                td.HistoryValues.AddValue(distance, 1, m_model.ActiveRateAllowance);
            }
        }

        /// <summary>
        /// Adds one tick of ride time and charges it past any minutes included in the minimal fare.
        /// </summary>
        private void ChangeMinutes(bool clientInCar)
        {
            if (clientInCar)
            {
                m_model.TotalMinutesInWay += MinutesInterval;
            }

            if (m_model.MinuteTravelCollection == null)
            {
                return;
            }

            var mt = m_model.MinuteTravelCollection.GetSuitableInstance(
                DateTime.Now,
                Speed,
                m_model.LastPosition,
                DistrictHelper.IsConditionSatisfied,
                clientInCar,
                m_model.TransferGeoPoint,
                m_offsetDistance);
            if (mt == null)
            {
                return;
            }

            try
            {
                if (m_model.MinimalCostTravel == null ||
                    !m_model.MinimalCostTravel.IncludedMinutes.IsEnabled)
                {
                    m_model.MinutesInWay += MinutesInterval;
                    m_model.TotalCost += mt.Cost * MinutesInterval;
                    return;
                }

                // Unlike distance there is no partial split; a tick at most 1/60 minute long needs
                // none.
                if (m_model.MinutesInWay < m_model.MinimalCostTravel.IncludedMinutes.Value)
                {
                    m_model.MinutesInWay += MinutesInterval;
                    return;
                }

                m_model.MinutesInWay += MinutesInterval;
                m_model.TotalCost += mt.Cost * MinutesInterval;
            }
            finally
            {
                mt.HistoryValues.AddValue(MinutesInterval, 1, m_model.ActiveRateAllowance);
            }
        }

        /// <summary>
        /// Hourly rent: one hour's price per tariff instance, charged once the instance has run the
        /// rounding threshold within its hour.
        /// </summary>
        private void ChangeHours(bool clientInCar)
        {
            if (m_model.HourTravelCollection == null)
            {
                return;
            }

            // ChangeMinutes adds to MinutesInWay too, but only a rent tariff has hour rates and it
            // has no minute rates, so a tick is counted once.
            m_model.MinutesInWay += MinutesInterval;

            // Time included in the minimal rent (hours × 60 minutes) is not charged.
            if (m_model.MinimalCostRent != null &&
                m_model.MinimalCostRent.IncludedHours.IsEnabled &&
                m_model.MinutesInWay < m_model.MinimalCostRent.IncludedHours.Value * 60)
            {
                return;
            }

            // After 60 minutes on one instance it is reset and released so the next hour picks a
            // new one and can charge again.
            if (m_model.HourTravel != null &&
                m_model.HourTravel.TravelMinutesOfThisInstance >= 60)
            {
                m_model.HourTravel.TravelMinutesOfThisInstance = 0;
                m_model.HourTravel.IsUsedCost = false;
                m_model.HourTravel = null;
            }

            if (m_model.HourTravel == null)
            {
                m_model.HourTravel = m_model.HourTravelCollection.GetSuitableInstance(
                    DateTime.Now,
                    Speed,
                    m_model.LastPosition,
                    DistrictHelper.IsConditionSatisfied,
                    clientInCar,
                    m_model.TransferGeoPoint,
                    m_offsetDistance);
            }


            if (m_model.HourTravel == null)
            {
                return;
            }

            m_model.HourTravel.HistoryValues.AddValue(MinutesInterval, 1, m_model.ActiveRateAllowance);
            m_model.HourTravel.TravelMinutesOfThisInstance += MinutesInterval;

            if (m_model.HourTravel.IsUsedCost)
            {
                return;
            }

            // Minutes into the hour before it is charged: 30 unless a rounding rule matches the
            // hours elapsed.
            int minuteToApply = 30;

            // Integer division rounds down: 125 minutes gives hour 2.
            var roundHour = m_model.RoundHoursCollection != null
                ? m_model.RoundHoursCollection.GetSuitableInstance((int)(m_model.MinutesInWay / 60))
                : null;

            if (roundHour != null)
            {
                minuteToApply = (int)roundHour.Cost;
            }

            if (m_model.HourTravel.TravelMinutesOfThisInstance < minuteToApply)
            {
                return;
            }

            m_model.TotalCost += m_model.HourTravel.Cost;
            m_model.HourTravel.IsUsedCost = true;
        }

        /// <summary>
        /// Adds any one-time charge found this tick; whether a used one can be picked again depends
        /// on the collection.
        /// </summary>
        private void ChangeOneTimeCost(bool clientInCar)
        {
            if (m_model.OneTimeCostCollection == null)
            {
                return;
            }

            var ot = m_model.OneTimeCostCollection.GetSuitableInstance(
                DateTime.Now,
                Speed,
                m_model.LastPosition,
                DistrictHelper.IsConditionSatisfied,
                clientInCar,
                m_model.TransferGeoPoint,
                m_offsetDistance);

            if (ot == null)
            {
                return;
            }

            m_model.TotalCost += ot.Cost;
            ot.IsUsed = true;
        }

        /// <summary>
        /// Only allowed from Free; fixes the waiting tariff shown without using a position.
        /// </summary>
        public void WaitingForCustomer()
        {
            if (m_model.TaximeterStatus != TaximeterStatus.Free || m_model.TaximeterStatus == TaximeterStatus.WaitingForCustomer)
            {
                return;
            }

            if (m_model.MinuteWaitingCollection != null)
            {
                m_model.CostWaiting = m_model.MinuteWaitingCollection.GetSuitableInstance(
                    DateTime.Now,
                    LatLong.Invalid,
                    DistrictHelper.IsConditionSatisfied,
                    m_model.TransferGeoPoint);
            }

            m_model.TaximeterStatus = TaximeterStatus.WaitingForCustomer;
        }

        public void CustomerOnBoard()
        {
            if (m_model.TaximeterStatus == TaximeterStatus.Work)
            {
                return;
            }

            // Transfer point at the start position, otherwise the fallback condition point.
            m_model.TransferGeoPoint = GeoPointHelper.GetTransferGeoPoint(ConditionsUseGeoPoint.Start, Position)
                ?? GeoPointHelper.GetInConditionUsePoint();

            if (m_model.IsRent == false)
            {
                // With a basic tariff and a transfer point the minimal fare comes through the
                // GetSpecialTravel event, which should answer with SetSpecialTravel.
                if (m_model.BasicTariffId != -1 &&
                    m_model.TransferGeoPoint != null)
                {
                    var transferPoint = GeoPointHelper.GetTransferPointPosition(m_model.TransferGeoPoint.GeoPointId);
                    InvokeGetSpecialTravel(m_model.BasicTariffId, transferPoint);
                }
                else
                {
                    SetSuitableMinimalCostTravel();
                }
            }
            else
            {
                if (m_model.MinimalCostRentCollection != null)
                {
                    m_model.MinimalCostRent = m_model.MinimalCostRentCollection.GetSuitableInstance(DateTime.Now, m_model.LastPosition, DistrictHelper.IsConditionSatisfied, m_model.TransferGeoPoint);
                }

                if (m_model.MinimalCostRent != null)
                {
                    // Minimal rent price is charged once, at boarding.
                    m_model.TotalCost += m_model.MinimalCostRent.Cost;
                }
            }

            m_model.TaximeterStatus = TaximeterStatus.Work;
        }

        private void SetSuitableMinimalCostTravel()
        {
            if (m_model.MinimalCostTravelCollection != null)
            {
                m_model.MinimalCostTravel = m_model.MinimalCostTravelCollection.GetSuitableInstance(DateTime.Now,
                                                                                                    m_model.LastPosition, DistrictHelper.IsConditionSatisfied, m_model.TransferGeoPoint);
            }

            if (m_model.MinimalCostTravel != null)
            {
                m_model.TotalCost += m_model.MinimalCostTravel.Cost;
            }
        }

        /// <summary>
        /// Ignored once a minimal fare is set, so a repeated answer cannot add the price twice.
        /// </summary>
        public void SetSpecialTravel(TaximeterSpecialTravel specialTravel)
        {
            if (m_model.MinimalCostTravel != null)
            {
                return;
            }

            if (specialTravel == null)
            {
                SetSuitableMinimalCostTravel();
                return;
            }

            // Builds a minimal fare from the special price, then sets only the included limits
            // that were given.
            m_model.MinimalCostTravel = new MinimalCostTravel(new RawTariffParameter(GroupServiceType.PriceSettings,
                                                                                     ParameterMeasure.Rouble,
                                                                                     specialTravel.Cost,
                                                                                     string.Empty,
                                                                                     string.Empty));

            if (specialTravel.FreeKilometers != null)
            {
                m_model.MinimalCostTravel.IncludedDistance.IsEnabled = true;
                m_model.MinimalCostTravel.IncludedDistance.Value = specialTravel.FreeKilometers.Value;
            }

            if (specialTravel.FreeMinutes != null)
            {
                m_model.MinimalCostTravel.IncludedMinutes.IsEnabled = true;
                m_model.MinimalCostTravel.IncludedMinutes.Value = specialTravel.FreeMinutes.Value;
            }

            m_model.TotalCost += specialTravel.Cost;
        }

        /// <summary>
        /// Dispose stops later ticks but does not wait for one that is already running.
        /// </summary>
        public void StopTaximeter()
        {
            m_model.TaximeterStatus = TaximeterStatus.Finish;
            m_timer.Dispose();
            InvokeTotalCostChanged();
        }

        private void InvokeTotalCostChanged()
        {
            if (TotalCostChanged != null)
            {
                TotalCostChanged();
            }
        }

        private void InvokeValueChanged()
        {
            // Copying the delegate first keeps a handler removed on another thread from causing a
            // null call.
            var handler = ValueChanged;
            if (handler != null) handler();
        }

        private void InvokeGetSpecialTravel(int basicTariffId, LatLong transferPoint)
        {
            var handler = GetSpecialTravel;
            if (handler != null) handler(basicTariffId, transferPoint);
        }
    }
}
