using System;
using SyteZa.MiteVo.GeoUtils;
using Mitevo.Drabetro.Tariffs2.ServiceCollections;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    /// <summary>
    /// Read-only view of the model for display; values are computed on every read.
    /// </summary>
    public class TaximetetViewData
    {
        public HourTravelCollection HourTravelCollection
        {
            get { return m_model.HourTravelCollection; }
        }

        public MinimalCostRent MinimalCostRent
        {
            get { return m_model.MinimalCostRent; }
        }


        /// <summary>
        /// Per-minute price for the current conditions with zero distance, truncated to whole
        /// units; 0 when no tariff applies.
        /// </summary>
        public int CostMin
        {
            get
            {
                var mt = m_model.MinuteTravelCollection != null ? m_model.MinuteTravelCollection.GetSuitableInstance(
                    DateTime.Now,
                    GetSpeed != null ? GetSpeed() : 0,
                    m_model.LastPosition,
                    DistrictHelper.IsConditionSatisfied,
                    m_model.TaximeterStatus == TaximeterStatus.Work,
                    m_model.TransferGeoPoint,
                    0) : null;

                // The int cast drops fractions, e.g. 12.75 shows as 12.
                return (int)(mt != null ? mt.Cost : 0);
            }
        }

        /// <summary>
        /// Per-kilometre price with zero distance, truncated the same way.
        /// </summary>
        public int CostTravelDistance
        {
            get
            {
                var td = m_model.TravelDistanceCollection != null ? m_model.TravelDistanceCollection.GetSuitableInstance(
                    DateTime.Now,
                    GetSpeed != null ? GetSpeed() : 0,
                    m_model.LastPosition,
                    DistrictHelper.IsConditionSatisfied,
                    m_model.TaximeterStatus == TaximeterStatus.Work,
                    m_model.TransferGeoPoint,
                    0) : null;

                return (int)(td != null ? td.Cost : 0);
            }
        }

        public MinuteTravelCollection MinuteTravelCollection
        {
            get { return m_model.MinuteTravelCollection; }
        }

        public TravelDistanceCollection TravelDistanceCollection
        {
            get { return m_model.TravelDistanceCollection; }
        }

        public OneTimeCostCollection OneTimeCostCollection
        {
            get { return m_model.OneTimeCostCollection; }
        }

        public string TransferText
        {
            get
            {
                if (m_model.TransferGeoPoint == null)
                {
                    return string.Empty;
                }

                var transferPoint = GeoPointHelper.GetGeoMarkById(m_model.TransferGeoPoint.GeoPointId);

                if (transferPoint == null)
                {
                    return string.Empty;
                }

                // Prefix "В" marks a transfer point at the end of the trip, "Из" one at the start.
                var directionPrefix = m_model.TransferGeoPoint.ConditionsUse == ConditionsUseGeoPoint.End ? "В" : "Из";

                return string.Format("{0}-{1}", directionPrefix, transferPoint.Name);
            }
        }

        public decimal TotalCost
        {
            get { return m_model.TotalCost; }
        }

        public decimal MinimalCost
        {
            get { return m_model.MinimalCostTravel == null ? 0 : m_model.MinimalCostTravel.Cost; }
        }

        public decimal DistanceTraveled
        {
            get { return m_model.DistanceTraveled; }
        }

        public decimal MinutesWaiting
        {
            get { return m_model.MinutesWaiting; }
        }

        public decimal MinutesInWay
        {
            get { return m_model.MinutesInWay; }
        }

        public MinuteWaiting CostWaiting
        {
            get { return m_model.CostWaiting; }
        }

        public MinimalCostTravel MinimalCostTravel
        {
            get { return m_model.MinimalCostTravel; }
        }

        public decimal TotalDistanceTraveled
        {
            get { return m_model.TotalDistanceTraveled; }
        }

        public decimal TotalMinutesInWay
        {
            get { return m_model.TotalMinutesInWay; }
        }

        /// <summary>
        /// Public and settable, so it can differ from the Taximeter's static GetSpeed.
        /// </summary>
        public Func<int> GetSpeed;

        private readonly TaximeterModel m_model;

        internal TaximetetViewData(TaximeterModel model, Func<int> getSpeed)
        {
            m_model = model;
            GetSpeed = getSpeed;
        }
    }
}
