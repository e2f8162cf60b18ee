using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Minimum fare service: a fixed cost that includes some minutes and distance, applied under
    /// optional time, calendar and geo conditions.
    /// </summary>
    public class MinimalCostTravel : ICostService, IServiceConditions
    {
        private MinutesParameter m_includedMinutes;
        private TravelDistanceParameter m_includedDistance;

        [PropertyEditor(PropertyEditor.Properties.IncludedMinutes)]
        public MinutesParameter IncludedMinutes
        {
            get { return m_includedMinutes; }
            private set
            {
                m_includedMinutes = value;
                if (m_includedMinutes != null)
                {
                    // Included minutes and distance are part of the fare, not matching conditions,
                    // so they are marked as non-conditions whenever they are assigned.
                    m_includedMinutes.IsCondition = false;
                }
            }
        }

        [PropertyEditor(PropertyEditor.Properties.IncludedDistance)]
        public TravelDistanceParameter IncludedDistance
        {
            get { return m_includedDistance; }
            private set
            {
                m_includedDistance = value;
                if (m_includedDistance != null)
                {
                    m_includedDistance.IsCondition = false;
                }
            }
        }

        [PropertyEditor(PropertyEditor.Properties.TimeRange)]
        public TimeRangeParameter TimeRange { get; private set; }

        [PropertyEditor(PropertyEditor.Properties.MutexCalendarParameter)]
        public MutexCalendarParameter MutexCalendarParameter { get; private set; }

        [PropertyEditor(PropertyEditor.Properties.MutexGeoParameter)]
        public MutexGeoParameter MutexGeoParameter { get; protected set; }

        /// <summary>
        /// Cost is shown with no decimal places.
        /// </summary>
        public int CostDecimalCount
        {
            get { return 0; }
        }

        [PropertyEditor(PropertyEditor.Properties.Cost)]
        public decimal Cost { get; set; }

        public GroupServiceType GroupServiceType { get { return GroupServiceType.MinimalCost; } }

        public ParameterMeasure ParameterMeasure { get { return ParameterMeasure.Currency; } }

        public string ParameterConditions
        {
            get
            {
                var list = new List<string>();
                // Throws if any part was never parsed; the public constructor always sets all of
                // them.
                if (IncludedMinutes.IsEnabled)
                {
                    list.Add(IncludedMinutes.ToString());
                }
                if (IncludedDistance.IsEnabled)
                {
                    list.Add(IncludedDistance.ToString());
                }
                if (TimeRange.IsEnabled)
                {
                    list.Add(TimeRange.ToString());
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    list.Add(MutexCalendarParameter.ToString());
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    list.Add(MutexGeoParameter.ToString());
                }
                return string.Join(";", list.ToArray());
            }
        }

        public string ConditionsMeasure
        {
            get
            {
                var list = new List<string>();
                if (IncludedMinutes.IsEnabled)
                {
                    list.Add("Minutes");
                }
                if (IncludedDistance.IsEnabled)
                {
                    list.Add("TravelDistance");
                }
                if (TimeRange.IsEnabled)
                {
                    list.Add(TimeRangeParameter.ParameterName);
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    list.Add(MutexCalendarParameter.ParameterName);
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    list.Add(MutexGeoParameter.ParameterName);
                }
                return string.Join(";", list.ToArray());
            }
        }

        /// <summary>
        /// Количество выбранных параметров
        /// </summary>
        private int CountEnabledParameters
        {
            get
            {
                // Counts only the three condition groups; included minutes and distance are left
                // out, so the count goes from 0 to 3.
                int countParameters = 0;
                if (TimeRange.IsEnabled)
                {
                    countParameters++;
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    countParameters++;
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    countParameters++;
                }
                return countParameters;
            }
        }

        public IServiceCollection ParentCollection { get; set; }

        public object UiEditor { get; set; }

        /// <summary>
        /// Использована для ведения истории (только для добавление в историю)
        /// </summary>
        public HistoryValueItem HistoryValueItem { get; set; }

        /// <summary>
        /// Сколько из выбранных условий сейчас совпадает
        /// </summary>
        public int CacheCountMatches { get; private set; }

        /// <summary>
        /// Параметр из которого был создан
        /// </summary>
        public RawTariffParameter TariffParameter { get; private set; }

        private MinimalCostTravel()
        {
        }

        public MinimalCostTravel(RawTariffParameter parameter)
        {
            Cost = parameter.Cost;

            IncludedMinutes = MinutesParameter.Parse(parameter);
            TimeRange = TimeRangeParameter.Parse(parameter);
            IncludedDistance = TravelDistanceParameter.Parse(parameter);

            MutexCalendarParameter = new MutexCalendarParameter(HolidayParameter.Parse(parameter), DayOfWeekParameter.Parse(parameter));
            MutexGeoParameter = new MutexGeoParameter(GeoPointParameter.Parse(parameter), GeozoneParameter.Parse(parameter));

            TariffParameter = parameter;
        }

        public bool FindConflict(IEnumerable<ICostService> services)
        {
            // Only minimum fares with the same set of enabled condition groups are compared.
            var combination = services.Where(service =>
                service is MinimalCostTravel && service != this
                && ((MinimalCostTravel)service).TimeRange.IsEnabled == TimeRange.IsEnabled
                && ((MinimalCostTravel)service).MutexCalendarParameter.IsEnabled == MutexCalendarParameter.IsEnabled
                && ((MinimalCostTravel)service).MutexGeoParameter.IsEnabled == MutexGeoParameter.IsEnabled);

            foreach (MinimalCostTravel item in combination)
            {
                //Если два коэффициента без выбранных параметров, то конфликт
                if (item.CountEnabledParameters == 0 && CountEnabledParameters == 0)
                {
                    return true;
                }

                int exactMatchesCount = 0;

                if (TimeRange.FindConflict(item.TimeRange))
                {
                    exactMatchesCount++;
                }
                if (MutexCalendarParameter.FindConflict(item.MutexCalendarParameter))
                {
                    exactMatchesCount++;
                }
                if (MutexGeoParameter.FindConflict(item.MutexGeoParameter))
                {
                    exactMatchesCount++;
                }
                
                //Если все выбранные параметры попали в конфликт
                if (exactMatchesCount == CountEnabledParameters)
                {
                    return true;
                }
            }
            
            return false;
        }

        public void UpdateCacheCountMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            CacheCountMatches = CheckMatches(currentTime, driverPosition, funcMatch, transferGeoPoint);
        }

        private int CheckMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            // -1 marks a rule with no conditions, so it can be told apart from 0, a rule whose
            // conditions fail.
            if (!TimeRange.IsEnabled && !MutexCalendarParameter.IsEnabled && !MutexGeoParameter.IsEnabled)
            {
                return -1;
            }

            int matches = 0;
            if (TimeRange.IsEnabled)
            {
                // The first condition that fails ends the check with 0; otherwise the result is
                // the number of conditions that matched.
                if (!TimeRange.IsInRange(currentTime))
                {
                    return 0;
                }
                matches++;
            }
            // Checks the inner holiday and day-of-week flags directly instead of only the selected
            // one, so both can count, up to 2.
            if (MutexCalendarParameter.HolidayParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.HolidayParameter.IsMatch(currentTime))
                {
                    return 0;
                }
                matches++;
            }
            if (MutexCalendarParameter.DayOfWeekParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.DayOfWeekParameter.IsMatch(currentTime))
                {
                    return 0;
                }
                matches++;
            }
            if (MutexGeoParameter.GeozoneParameter.IsEnabled)
            {
                if (!MutexGeoParameter.GeozoneParameter.IsMatch(driverPosition, funcMatch))
                {
                    return 0;
                }
                matches++;
            }
            // The geo point is skipped, not failed, when there is no transfer point.
            if (MutexGeoParameter.GeoPointParameter.IsEnabled && transferGeoPoint != null)
            {
                if (!MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint))
                {
                    return 0;
                }
                matches++;
            }
            return matches;
        }

        public string GetDetails()
        {
            // Cost is truncated to a whole number here, while GetTotalCost rounds it.
            return string.Format("Минималка {0}Руб Включено {1}км. {2}мин. {3}", (int)Cost, IncludedDistance, IncludedMinutes, MutexGeoParameter.GetDetails());
        }

        public string GetTravelDetails()
        {
            var details = GetDetails();
            var m_detailRateAllowance = string.Empty;

            if (HistoryValueItem != null && HistoryValueItem.RateAllowance != null)
            {
                m_detailRateAllowance = string.Format(" {0} => ({1}руб)", HistoryValueItem.RateAllowance.GetDetails(), GetTotalCost().ToString("f0"));
            }
            return string.Format("{0}{1}", details, m_detailRateAllowance);
        }

        public decimal GetTotalCost()
        {
            decimal cost = Cost;
            if (HistoryValueItem != null && HistoryValueItem.RateAllowance != null)
            {
                // The allowance Cost acts as a multiplier: 150 × 1.2 = 180.
                cost = Cost * HistoryValueItem.RateAllowance.Cost;
            }

            // decimal.Round with no mode uses banker's rounding: 180.5 becomes 180, and 181.5
            // becomes 182.
            return decimal.Round(cost, 0);
        }
    }
}
