/*
 * Models a minimum-cost rent tariff service. It is built from one raw tariff parameter, from which
 * it parses the included hours, a time range, a calendar condition (holiday and day of week) and a
 * geo condition (geozone and geo point), and it holds a cost. ParameterConditions and
 * ConditionsMeasure list the enabled parts in the same order (hours, time range, calendar, geo),
 * joined by semicolons. FindConflict only compares against other MinimalCostRent services whose
 * time, calendar and geo groups are enabled in the same way. UpdateCacheCountMatches stores the
 * score from CheckMatches in CacheCountMatches.
 */
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    public class MinimalCostRent : ICostService, IServiceConditions
    {
        #region App

        private HoursParameter m_includedHours;

        private MinimalCostRent()
        {
        }

        /// <summary>
        /// Every parameter is parsed from the same raw parameter, which is also kept in
        /// TariffParameter.
        /// </summary>
        public MinimalCostRent(RawTariffParameter parameter)
        {
            Cost = parameter.Cost;
            IncludedHours = HoursParameter.Parse(parameter);
            TimeRange = TimeRangeParameter.Parse(parameter);
            MutexCalendarParameter = new MutexCalendarParameter(HolidayParameter.Parse(parameter), DayOfWeekParameter.Parse(parameter));
            MutexGeoParameter = new MutexGeoParameter(GeoPointParameter.Parse(parameter), GeozoneParameter.Parse(parameter));
            TariffParameter = parameter;
        }

        [PropertyEditor(PropertyEditor.Properties.IncludedHours)]
        public HoursParameter IncludedHours
        {
            get { return m_includedHours; }
            // A non-null value is marked as not being a condition. Included hours are also left
            // out of CountEnabledParameters and CheckMatches, so they never take part in matching
            // or conflict checks.
            private set
            {
                m_includedHours = value;
                if (m_includedHours != null)
                {
                    m_includedHours.IsCondition = false;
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
        /// Costs of this service are treated as whole numbers with no decimal places.
        /// </summary>
        public int CostDecimalCount => 0;

        [PropertyEditor(PropertyEditor.Properties.Cost)]
        public decimal Cost { get; set; }

        #endregion App

        #region IServiceConditions

        public GroupServiceType GroupServiceType => GroupServiceType.MinimalCostRent;

        public ParameterMeasure ParameterMeasure => ParameterMeasure.Currency;

        public string ParameterConditions
        {
            get
            {
                var parameters = new List<string>();
                if (IncludedHours.IsEnabled) parameters.Add(IncludedHours.ToString());
                if (TimeRange.IsEnabled) parameters.Add(TimeRange.ToString());
                if (MutexCalendarParameter.IsEnabled) parameters.Add(MutexCalendarParameter.ToString());
                if (MutexGeoParameter.IsEnabled) parameters.Add(MutexGeoParameter.ToString());
                return string.Join(";", parameters.ToArray());
            }
        }

        public string ConditionsMeasure
        {
            get
            {
                var parameters = new List<string>();
                if (IncludedHours.IsEnabled) parameters.Add("Hours");
                if (TimeRange.IsEnabled) parameters.Add("TimeRange");
                if (MutexCalendarParameter.IsEnabled) parameters.Add(MutexCalendarParameter.ParameterName);
                if (MutexGeoParameter.IsEnabled) parameters.Add(MutexGeoParameter.ParameterName);
                return string.Join(";", parameters.ToArray());
            }
        }

        /// <summary>
        /// Counts only the time, calendar and geo groups, not included hours, so the result ranges
        /// from 0 to 3.
        /// </summary>
        private int CountEnabledParameters
        {
            get
            {
                int count = 0;
                if (TimeRange.IsEnabled) count++;
                if (MutexCalendarParameter.IsEnabled) count++;
                if (MutexGeoParameter.IsEnabled) count++;
                return count;
            }
        }

        public IServiceCollection ParentCollection { get; set; }
        public object UiEditor { get; set; }

        public int CacheCountMatches { get; private set; }

        public RawTariffParameter TariffParameter { get; private set; }

        #endregion IServiceConditions

        public bool FindConflict(IEnumerable<ICostService> services)
        {
            // Because the filter requires the same enabled flags, every candidate has the same
            // CountEnabledParameters as this service.
            var filteredServices =
                services.Where(
                    service =>
                        service is MinimalCostRent && service != this && ((MinimalCostRent)service).TimeRange.IsEnabled == TimeRange.IsEnabled
                        && ((MinimalCostRent)service).MutexCalendarParameter.IsEnabled == MutexCalendarParameter.IsEnabled
                        && ((MinimalCostRent)service).MutexGeoParameter.IsEnabled == MutexGeoParameter.IsEnabled);

            foreach (MinimalCostRent service in filteredServices)
            {
                // Two services that have no condition groups enabled always conflict.
                if (service.CountEnabledParameters == 0 && CountEnabledParameters == 0)
                    return true;
                var mached = 0;
                if (TimeRange.FindConflict(service.TimeRange)) mached++;
                if (MutexCalendarParameter.FindConflict(service.MutexCalendarParameter)) mached++;
                if (MutexGeoParameter.FindConflict(service.MutexGeoParameter)) mached++;
                // A conflict needs every enabled group to overlap. For example, if both services
                // enable only TimeRange, the count is 1, and overlapping ranges give mached = 1,
                // which means a conflict.
                if (mached == CountEnabledParameters) return true;
            }
            return false;
        }

        public void UpdateCacheCountMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            CacheCountMatches = CheckMatches(currentTime, driverPosition, funcMatch, transferGeoPoint);
        }

        /// <summary>
        /// Returns -1 when no group is enabled, and 0 as soon as any enabled check fails. Otherwise
        /// it returns how many sub-parameters matched, counting holiday and day of week separately,
        /// and geozone and geo point separately.
        /// </summary>
        private int CheckMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            if (!TimeRange.IsEnabled && !MutexCalendarParameter.IsEnabled && !MutexGeoParameter.IsEnabled)
                return -1;

            int count = 0;
            if (TimeRange.IsEnabled)
            {
                // For example, with a time range that contains currentTime and a matching day of
                // week, and nothing else enabled, the result is 2.
                if (!TimeRange.IsInRange(currentTime))
                    return 0;
                count++;
            }

            if (MutexCalendarParameter.HolidayParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.HolidayParameter.IsMatch(currentTime))
                    return 0;
                count++;
            }

            if (MutexCalendarParameter.DayOfWeekParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.DayOfWeekParameter.IsMatch(currentTime))
                    return 0;
                count++;
            }

            // The driver's position and funcMatch are passed through to the geozone check.
            if (MutexGeoParameter.GeozoneParameter.IsEnabled)
            {
                if (!MutexGeoParameter.GeozoneParameter.IsMatch(driverPosition, funcMatch))
                    return 0;
                count++;
            }

            // When transferGeoPoint is null, an enabled geo point is skipped: it neither fails the
            // match nor adds to the count.
            if (MutexGeoParameter.GeoPointParameter.IsEnabled && transferGeoPoint != null)
            {
                if (!MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint))
                    return 0;
                count++;
            }

            return count;
        }
    }
}
