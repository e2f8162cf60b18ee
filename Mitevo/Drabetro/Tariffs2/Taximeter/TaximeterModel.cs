using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    internal class TaximeterModel
    {
        private decimal m_minutesWaiting;

        public event Action<string> PropertyChanged;

        /// <summary>
        /// The handler is copied into no local, so a handler removed on another thread between the
        /// check and the call can still fault. The model is meant to be used from one thread.
        /// </summary>
        private void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(propertyName);
        }

        public ServiceCollections.MinimalCostTravelCollection MinimalCostTravelCollection { get; private set; }

        public ServiceCollections.TravelDistanceCollection TravelDistanceCollection { get; private set; }

        public ServiceCollections.MinuteTravelCollection MinuteTravelCollection { get; private set; }

        public ServiceCollections.MinuteWaitingCollection MinuteWaitingCollection { get; private set; }

        public ServiceCollections.RateAllowanceCollection RateAllowanceCollection { get; private set; }

        public ServiceCollections.RoundCostCollection RoundCostCollection { get; private set; }

        public ServiceCollections.OneTimeCostCollection OneTimeCostCollection { get; private set; }

        public ServiceTypes.RateAllowance ActiveRateAllowance { get; private set; }

        public ServiceCollections.MinimalCostRentCollection MinimalCostRentCollection { get; private set; }

        public ServiceCollections.HourTravelCollection HourTravelCollection { get; private set; }

        public ServiceCollections.RoundHoursCollection RoundHoursCollection { get; private set; }

        public int OrderId { get; private set; }

        public TaximeterStatus TaximeterStatus { get; set; }

        public bool IsRent { get; private set; }

        public int BasicTariffId { get; private set; }

        /// <summary>
        /// Used by the TotalCost setter to choose the rate allowance.
        /// </summary>
        public LatLong LastPosition { get; set; }

        /// <summary>
        /// Used with LastPosition when choosing the rate allowance.
        /// </summary>
        public Parameters.GeoPointParameter TransferGeoPoint { get; set; }

        /// <summary>
        /// Like the other tracked values, this raises PropertyChanged with the property name only
        /// when the value actually changes.
        /// </summary>
        public decimal MinutesWaiting
        {
            get { return m_minutesWaiting; }
            set
            {
                if (m_minutesWaiting == value)
                    return;
                m_minutesWaiting = value;
                InvokePropertyChanged("MinutesWaiting");
            }
        }

        public ServiceTypes.MinimalCostTravel MinimalCostTravel { get; set; }

        public ServiceTypes.MinimalCostRent MinimalCostRent { get; set; }

        public ServiceTypes.MinuteWaiting CostWaiting { get; set; }

        public ServiceTypes.HourTravel HourTravel { get; set; }

        private decimal m_minutesInWay;

        public decimal MinutesInWay
        {
            get { return m_minutesInWay; }
            set
            {
                if (m_minutesInWay == value)
                    return;
                m_minutesInWay = value;
                InvokePropertyChanged("MinutesInWay");
            }
        }

        private decimal m_totalDistanceTraveled;

        private decimal m_distanceTraveled;

        public decimal DistanceTraveled
        {
            get { return m_distanceTraveled; }
            set
            {
                if (m_distanceTraveled == value)
                    return;
                m_distanceTraveled = value;
                InvokePropertyChanged("DistanceTraveled");
            }
        }

        public decimal TotalDistanceTraveled
        {
            get { return m_totalDistanceTraveled; }
            set
            {
                if (m_totalDistanceTraveled == value)
                    return;
                m_totalDistanceTraveled = value;
                InvokePropertyChanged("TotalDistanceTraveled");
            }
        }

        private decimal m_hoursInWay;

        public decimal HoursInWay
        {
            get { return m_hoursInWay; }
            private set
            {
                if (m_hoursInWay == value)
                    return;
                m_hoursInWay = value;
                InvokePropertyChanged("HoursInWay");
            }
        }

        private decimal m_totalCost;

        public decimal TotalCost
        {
            get
            {
                // Rounding applies only once the ride is finished, so a running meter shows the
                // exact amount. The step is picked by the truncated whole part of the cost, e.g.
                // 137.9 looks up 137.
                if (TaximeterStatus == TaximeterStatus.Finish)
                {
                    var roundToDecimals = RoundCostCollection != null
                        ? RoundCostCollection.GetSuitableInstance((int) m_totalCost)
                        : null;
                    if (roundToDecimals != null)
                        return decimal.Round(m_totalCost/roundToDecimals.Cost, 0)*roundToDecimals.Cost;
                }

                return m_totalCost;
            }

            set
            {
                // An unchanged value skips the allowance lookup, leaves ActiveRateAllowance as it
                // was and raises no event.
                if (m_totalCost == value)
                    return;

                // The allowance is chosen on every change from the current clock, LastPosition and
                // TransferGeoPoint. Set those before assigning a new cost, or the surcharge is
                // judged by stale data.
                var rangeType = RateAllowanceCollection != null
                    ? RateAllowanceCollection.GetSuitableInstance(DateTime.Now, LastPosition,
                        DistrictHelper.IsConditionSatisfied, TransferGeoPoint)
                    : null;
                // This reflects the allowance found on the latest change that got past the
                // equality check. Null when none is in force.
                ActiveRateAllowance = rangeType;
                if (rangeType == null)
                    m_totalCost = value;
                else
                {
                    // Only the increase is multiplied, so earlier fare keeps the multiplier that
                    // was in force when it accrued. For example, a stored 100 assigned 110 under a
                    // multiplier of 1.5 becomes 100 + 10 × 1.5 = 115. Callers should therefore
                    // assign the current TotalCost plus an increment, not a total kept elsewhere,
                    // because the stored value can differ from what was assigned.
                    var delta = value - m_totalCost;
                    m_totalCost = m_totalCost + delta*rangeType.Cost;
                }

                InvokePropertyChanged("TotalCost");
            }
        }

        private decimal m_totalMinutesInWay;

        public decimal TotalMinutesInWay
        {
            get { return m_totalMinutesInWay; }
            set
            {
                if (m_totalMinutesInWay == value)
                    return;
                m_totalMinutesInWay = value;
                InvokePropertyChanged("TotalMinutesInWay");
            }
        }


        /// <summary>
        /// Builds the tariff for one order. Collections stay null for any service type that has no
        /// parameters, so every consumer must null-check them. The rent and travel branches fill
        /// different sets.
        /// </summary>
        public TaximeterModel(RawTariffParameter[] parameters, int orderId, bool rent, int basicTariffId)
        {
            OrderId = orderId;
            IsRent = rent;
            BasicTariffId = basicTariffId;

            var districts = rent
                ? FillTariffForRent(parameters)
                : FillTariffForTravel(parameters);

            // Zones must be registered with DistrictHelper before any cost is assigned, because
            // the rate allowance lookup tests positions against them.
            DistrictHelper.UpdateDistricts(districts.ToArray());
            // A failure while collecting geo points is logged and swallowed. The model is still
            // built, without point-based conditions.
            try
            {
                FillGeoPointIds();
            }
            catch (Exception ex)
            {
                Common.Diagnostics.ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// The rent tariff registers zones from minimal rent cost, hourly travel and rate
        /// allowances. It leaves the travel collections (minimal travel cost, distance, minute
        /// travel, waiting) null.
        /// </summary>
        private List<int> FillTariffForRent(RawTariffParameter[] parameters)
        {
            var districts = new List<int>();
            var minimalCost = parameters.Where(parameter => parameter.ServiceType == ServiceType.MinimalCostRent).ToArray();
            if (minimalCost.Length > 0)
            {
                MinimalCostRentCollection = new ServiceCollections.MinimalCostRentCollection(minimalCost);
                // Only enabled geozones are registered. Ids may repeat across collections.
                districts.AddRange(
                    MinimalCostRentCollection
                        .Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled)
                        .Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).ToArray());
            }

            var oneTimeCost = parameters.Where(parameter => parameter.ServiceType == ServiceType.OneTimeCost).ToArray();
            if (oneTimeCost.Length > 0)
            {
                OneTimeCostCollection = new ServiceCollections.OneTimeCostCollection(oneTimeCost);
            }

            var hourTravel = parameters.Where(parameter => parameter.ServiceType == ServiceType.HourTravel).ToArray();
            if (hourTravel.Length > 0)
            {
                HourTravelCollection = new ServiceCollections.HourTravelCollection(hourTravel);
                districts.AddRange(
                    HourTravelCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled).
                        Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).
                        ToArray());
            }

            var rateAllowance = parameters.Where(parameter => parameter.ServiceType == ServiceType.RateAllowance).ToArray();
            if (rateAllowance.Length > 0)
            {
                RateAllowanceCollection = new ServiceCollections.RateAllowanceCollection(rateAllowance);
                districts.AddRange(
                    RateAllowanceCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled).
                        Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).
                        ToArray());
            }

            var roundCost = parameters.Where(parameter => parameter.ServiceType == ServiceType.RoundCost).ToArray();
            if (roundCost.Length > 0)
            {
                RoundCostCollection = new ServiceCollections.RoundCostCollection(roundCost);
            }

            var roundHours = parameters.Where(parameter => parameter.ServiceType == ServiceType.RoundHours).ToArray();
            if (roundHours.Length > 0)
            {
                RoundHoursCollection = new ServiceCollections.RoundHoursCollection(roundHours);
            }

            return districts;
        }

        /// <summary>
        /// The travel tariff registers zones from minimal travel cost, distance, minute travel and
        /// rate allowances. Waiting, round cost and one-time cost register none.
        /// </summary>
        private List<int> FillTariffForTravel(RawTariffParameter[] parameters)
        {
            var districts = new List<int>();
            var minimalCostTravel = parameters.Where(parameter => parameter.ServiceType == ServiceType.MinimalCostTravel).ToArray();
            if (minimalCostTravel.Length > 0)
            {
                MinimalCostTravelCollection = new ServiceCollections.MinimalCostTravelCollection(minimalCostTravel);
                districts.AddRange(
                    MinimalCostTravelCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled).
                        Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).
                        ToArray());
            }

            var travelDistance = parameters.Where(parameter => parameter.ServiceType == ServiceType.TravelDistance).ToArray();
            if (travelDistance.Length > 0)
            {
                TravelDistanceCollection = new ServiceCollections.TravelDistanceCollection(travelDistance);
                districts.AddRange(
                    TravelDistanceCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled).
                        Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).
                        ToArray());
            }

            var minuteTravel = parameters.Where(parameter => parameter.ServiceType == ServiceType.MinuteTravel).ToArray();
            if (minuteTravel.Length > 0)
            {
                MinuteTravelCollection = new ServiceCollections.MinuteTravelCollection(minuteTravel);
                districts.AddRange(
                    MinuteTravelCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled)
                        .Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).ToArray());
            }

            var minuteWaiting = parameters.Where(parameter => parameter.ServiceType == ServiceType.MinuteWaiting).ToArray();
            if (minuteWaiting.Length > 0)
            {
                MinuteWaitingCollection = new ServiceCollections.MinuteWaitingCollection(minuteWaiting);
            }

            var rateAllowance = parameters.Where(parameter => parameter.ServiceType == ServiceType.RateAllowance).ToArray();
            if (rateAllowance.Length > 0)
            {
                RateAllowanceCollection = new ServiceCollections.RateAllowanceCollection(rateAllowance);
                districts.AddRange(
                    RateAllowanceCollection.Where(item => item.MutexGeoParameter.GeozoneParameter.IsEnabled).
                        Select(item => item.MutexGeoParameter.GeozoneParameter.GeozoneId).
                        ToArray());
            }

            var roundCost = parameters.Where(parameter => parameter.ServiceType == ServiceType.RoundCost).ToArray();
            if (roundCost.Length > 0)
            {
                RoundCostCollection = new ServiceCollections.RoundCostCollection(roundCost);
            }

            var oneTimeCost = parameters.Where(parameter => parameter.ServiceType == ServiceType.OneTimeCost).ToArray();
            if (oneTimeCost.Length > 0)
            {
                OneTimeCostCollection = new ServiceCollections.OneTimeCostCollection(oneTimeCost);
            }
            return districts;
        }

        /// <summary>
        /// Gathers the enabled geo points from the cost collections that exist and hands them to
        /// GeoPointHelper. A point counts only when both the mutex parameter and its point are
        /// enabled. For a rent order only one-time cost and rate allowances can contribute, since
        /// the other collections are null.
        /// </summary>
        private void FillGeoPointIds()
        {
            var mainCostList = new List<ServiceTypes.MainCostBase>();
            if (MinuteTravelCollection != null)
                mainCostList.AddRange(MinuteTravelCollection.ToArray());
            if (TravelDistanceCollection != null)
                mainCostList.AddRange(TravelDistanceCollection.ToArray());
            if (OneTimeCostCollection != null)
                mainCostList.AddRange(OneTimeCostCollection.ToArray());

            var geoPointParameters = mainCostList.Where(
                mainCost =>
                    mainCost.MutexGeoParameter.IsEnabled &&
                    mainCost.MutexGeoParameter.GeoPointParameter.IsEnabled).Select(
                        mainCost =>
                            mainCost.MutexGeoParameter.GeoPointParameter).ToList();
            if (MinimalCostTravelCollection != null)
            {
                geoPointParameters.AddRange(MinimalCostTravelCollection
                    .Where(minimalCostTravel => minimalCostTravel.MutexGeoParameter.IsEnabled &&
                                                minimalCostTravel.MutexGeoParameter.GeoPointParameter.IsEnabled)
                    .Select(minimalCostTravel => minimalCostTravel.MutexGeoParameter.GeoPointParameter));
            }
            if (RateAllowanceCollection != null)
            {
                geoPointParameters.AddRange(RateAllowanceCollection
                    .Where(minimalCostTravel => minimalCostTravel.MutexGeoParameter.IsEnabled &&
                                                minimalCostTravel.MutexGeoParameter.GeoPointParameter.IsEnabled)
                    .Select(minimalCostTravel => minimalCostTravel.MutexGeoParameter.GeoPointParameter));
            }
            GeoPointHelper.UpdateGeoPoint(geoPointParameters.ToArray());
        }
    }
}
