using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Shared base for rate rules; conflicts are checked only among rules with the same
    /// ParameterMeasure.
    /// </summary>
    public abstract class RateBase : ICostService, IServiceConditions
    {
        public abstract ParameterMeasure ParameterMeasure { get; }

        [PropertyEditor(PropertyEditor.Properties.TimeRange)]
        public TimeRangeParameter TimeRange { get; protected set; }

        [PropertyEditor(PropertyEditor.Properties.MutexCalendarParameter)]
        public MutexCalendarParameter MutexCalendarParameter { get; protected set; }

        [PropertyEditor(PropertyEditor.Properties.MutexGeoParameter)]
        public MutexGeoParameter MutexGeoParameter { get; protected set; }

        [PropertyEditor(PropertyEditor.Properties.Value)]
        public decimal Cost { get; set; }

        /// <summary>
        /// Rates carry two decimals, matching the "f2" format in GetDetails.
        /// </summary>
        public int CostDecimalCount => 2;

        #region IServiceConditions

        public GroupServiceType GroupServiceType => GroupServiceType.RateAllowance;

        public string ParameterConditions
        {
            get
            {
                var parameters = new List<string>();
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
                if (TimeRange.IsEnabled) parameters.Add("TimeRange");
                if (MutexCalendarParameter.IsEnabled) parameters.Add(MutexCalendarParameter.ParameterName);
                if (MutexGeoParameter.IsEnabled) parameters.Add(MutexGeoParameter.ParameterName);
                return string.Join(";", parameters.ToArray());
            }
        }

        /// <summary>
        /// Must count the same kinds that FindConflict compares, or matches could never equal the
        /// count.
        /// </summary>
        private int CountEnabledParameters
        {
            get
            {
                int count = 0;
                if (MutexCalendarParameter.IsEnabled) count++;
                if (TimeRange.IsEnabled) count++;
                if (MutexGeoParameter.IsEnabled) count++;
                return count;
            }
        }

        public IServiceCollection ParentCollection { get; set; }

        public object UiEditor { get; set; }

        public int CacheCountMatches { get; private set; }

        #endregion IServiceConditions

        protected RateBase()
        {
        }

        protected RateBase(RawTariffParameter parameter)
        {
            Cost = parameter.Cost;
            TimeRange = TimeRangeParameter.Parse(parameter);
            MutexCalendarParameter = new MutexCalendarParameter(HolidayParameter.Parse(parameter),
                DayOfWeekParameter.Parse(parameter));
            MutexGeoParameter = new MutexGeoParameter(GeoPointParameter.Parse(parameter),
                GeozoneParameter.Parse(parameter));
        }

        /// <summary>
        /// Conflict means the same enabled condition kinds with every one overlapping; two
        /// unconditioned rules of the same measure always conflict.
        /// </summary>
        public bool FindConflict(IEnumerable<ICostService> services)
        {
            var filteredServices =
                services.Where(
                    service =>
                        service is RateBase && service != this &&
                        ((RateBase)service).ParameterMeasure == ParameterMeasure &&
                        ((RateBase)service).TimeRange.IsEnabled == TimeRange.IsEnabled &&
                        ((RateBase)service).MutexCalendarParameter.IsEnabled == MutexCalendarParameter.IsEnabled &&
                        ((RateBase)service).MutexGeoParameter.IsEnabled == MutexGeoParameter.IsEnabled);

            foreach (RateBase service in filteredServices)
            {
                if (service.CountEnabledParameters == 0 && CountEnabledParameters == 0)
                    return true;
                var mached = 0;
                if (TimeRange.FindConflict(service.TimeRange)) mached++;
                if (MutexCalendarParameter.FindConflict(service.MutexCalendarParameter)) mached++;
                if (MutexGeoParameter.FindConflict(service.MutexGeoParameter)) mached++;
                if (mached == CountEnabledParameters) return true;
            }
            return false;
        }

        public void UpdateCacheCountMatches(DateTime currentDate, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            CacheCountMatches = CheckMatches(currentDate, driverPosition, funcMatch, transferGeoPoint);
        }

        /// <summary>
        /// Returns -1 with no conditions, 0 on the first failed condition, else how many passed.
        /// Callers rank by this value, so more conditions mean higher priority.
        /// </summary>
        public int CheckMatches(DateTime currentDate, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            if (!TimeRange.IsEnabled && !MutexCalendarParameter.IsEnabled && !MutexGeoParameter.IsEnabled)
                return -1;

            int count = 0;
            if (TimeRange.IsEnabled)
            {
                if (!TimeRange.IsInRange(currentDate))
                    return 0;
                count++;
            }
            if (MutexCalendarParameter.HolidayParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.HolidayParameter.IsMatch(currentDate))
                    return 0;
                count++;
            }

            if (MutexCalendarParameter.DayOfWeekParameter.IsEnabled)
            {
                if (!MutexCalendarParameter.DayOfWeekParameter.IsMatch(currentDate))
                    return 0;
                count++;
            }

            if (MutexGeoParameter.GeozoneParameter.IsEnabled)
            {
                if (!MutexGeoParameter.GeozoneParameter.IsMatch(driverPosition, funcMatch))
                    return 0;
                count++;
            }

            // Unlike MinimalCostRent, a null pickup point is passed on here rather than skipped.
            // The collection filters point-bound rules out first when no point is given.
            if (MutexGeoParameter.GeoPointParameter.IsEnabled)
            {
                if (!MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint))
                    return 0;
                count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Класс параметров сервиса надбавок (коэффициентов)
    /// </summary>
    public class RateAllowance : RateBase
    {
        public override ParameterMeasure ParameterMeasure => ParameterMeasure.Allowance;

        private RateAllowance()
        {
        }

        public RateAllowance(RawTariffParameter parameter)
           : base(parameter)
        {
        }

        public string GetDetails()
        {
            // Shows the coefficient rounded to two decimals, e.g. 1.5 gives "1.50".
            return string.Format("Коэффициэнт {0}", Cost.ToString("f2"));
        }
    }
}
