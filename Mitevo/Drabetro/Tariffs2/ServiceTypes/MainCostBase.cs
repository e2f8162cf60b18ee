using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Base for accumulating rate rules. Every condition parameter must be set by the parameter
    /// constructor, because the members below dereference them without null checks.
    /// </summary>
    public abstract class MainCostBase : IAccumulativeService, IServiceConditions
    {
        /// <summary>
        /// Measured in
        /// </summary>
        public abstract ParameterMeasure ParameterMeasure { get; }
        /// <summary>
        /// Подача
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.ClientInCar)]
        public ClientInCarParameter ClientInCarParameter { get; protected set; }
        /// <summary>
        /// Скорость
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.SpeedRange)]
        public SpeedRangeParameter SpeedRange { get; protected set; }
        /// <summary>
        /// Время
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.TimeRange)]
        public TimeRangeParameter TimeRange { get; protected set; }
        /// <summary>
        /// Геозона или геоточка
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.MutexGeoParameter)]
        public MutexGeoParameter MutexGeoParameter { get; protected set; }
        /// <summary>
        /// Календарь
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.MutexCalendarParameter)]
        public MutexCalendarParameter MutexCalendarParameter { get; protected set; }
        /// <summary>
        /// Диапазон расстояний
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.DistanceRange)]
        public DistanceRangeParameter DistanceRange { get; protected set; }  
        /// <summary>
        /// Значение
        /// </summary>
        [PropertyEditor(PropertyEditor.Properties.Cost)]
        public decimal Cost { get; set; }
        /// <summary>
        /// Costs are always shown with two decimal places.
        /// </summary>
        public int CostDecimalCount
        {
            get { return 2; }
        }
        
        public GroupServiceType GroupServiceType { get { return GroupServiceType.Default; }}
        public string ParameterConditions
        {
            get
            {
                var conditions = new List<string>();
                if (ClientInCarParameter.IsEnabled)
                {
                    conditions.Add(ClientInCarParameter.ToString());
                }
                if (SpeedRange.IsEnabled)
                {
                    conditions.Add(SpeedRange.ToString());                    
                }
                if (TimeRange.IsEnabled)
                {
                    conditions.Add(TimeRange.ToString());                    
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    conditions.Add(MutexGeoParameter.ToString());     
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    conditions.Add(MutexCalendarParameter.ToString());   
                }
                if (DistanceRange.IsEnabled)
                {
                    conditions.Add(DistanceRange.ToString());     
                }

                return string.Join(";", conditions.ToArray());
            }
        }

        public string ConditionsMeasure
        {
            get
            {
                var conditions = new List<string>();
                if (ClientInCarParameter.IsEnabled)
                {
                    conditions.Add(ClientInCarParameter.ParameterName);
                }
                if (SpeedRange.IsEnabled)
                {
                    conditions.Add("SpeedRange");
                }
                if (TimeRange.IsEnabled)
                {
                    conditions.Add("TimeRange");
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    conditions.Add(MutexGeoParameter.ParameterName);
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    conditions.Add(MutexCalendarParameter.ParameterName);
                }
                if (DistanceRange.IsEnabled)
                {
                    conditions.Add("DistanceRange");
                }

                return string.Join(";", conditions.ToArray());
            }
        }


        /// <summary>
        /// Counts the enabled conditions. FindConflict compares this count with the number of
        /// conflicting conditions.
        /// </summary>
        public int CountEnabledParameters
        {
            get
            {
                var result = 0;
                if (ClientInCarParameter.IsEnabled)
                {
                    result++;
                }
                if (SpeedRange.IsEnabled)
                {
                    result++;
                }
                if (TimeRange.IsEnabled)
                {
                    result++;
                }
                if (MutexGeoParameter.IsEnabled)
                {
                    result++;
                }
                if (MutexCalendarParameter.IsEnabled)
                {
                    result++;
                }
                if (DistanceRange.IsEnabled)
                {
                    result++;
                }
                return result;
            }
        }

        public IServiceCollection ParentCollection { get; set; }
        public object UiEditor { get; set; }

        public HistoryValues HistoryValues { get; private set; }
        public int CacheCountMatches { get; private set; }

        protected MainCostBase()
        {
        }

        /// <summary>
        /// The calendar condition combines holiday and day-of-week settings, and the geo condition
        /// combines point and zone settings; MutexGeoParameter prefers the zone when it is enabled.
        /// </summary>
        protected MainCostBase(RawTariffParameter parameter)
        {
            Cost = parameter.Cost;

            ClientInCarParameter = ClientInCarParameter.Parse(parameter);
            SpeedRange = SpeedRangeParameter.Parse(parameter);
            TimeRange = TimeRangeParameter.Parse(parameter);
            MutexGeoParameter = new MutexGeoParameter(GeoPointParameter.Parse(parameter), GeozoneParameter.Parse(parameter));
            MutexCalendarParameter = new MutexCalendarParameter(HolidayParameter.Parse(parameter), DayOfWeekParameter.Parse(parameter));
            DistanceRange = DistanceRangeParameter.Parse(parameter);
            HistoryValues = new HistoryValues();
        }

        /// <summary>
        /// Only rules with the same measure and the same set of enabled conditions are compared. A
        /// conflict is reported when every enabled condition overlaps, or when both rules have no
        /// enabled conditions at all.
        /// </summary>
        public bool FindConflict(IEnumerable<ICostService> services)
        {
            var selected = services.Where(service => service is MainCostBase
                && service != this
                && ((MainCostBase)service).ParameterMeasure == ParameterMeasure
                && ((MainCostBase)service).TimeRange.IsEnabled == TimeRange.IsEnabled
                && ((MainCostBase)service).ClientInCarParameter.IsEnabled == ClientInCarParameter.IsEnabled
                && ((MainCostBase)service).SpeedRange.IsEnabled == SpeedRange.IsEnabled
                && ((MainCostBase)service).MutexGeoParameter.IsEnabled == MutexGeoParameter.IsEnabled
                && ((MainCostBase)service).MutexCalendarParameter.IsEnabled == MutexCalendarParameter.IsEnabled
                && ((MainCostBase)service).DistanceRange.IsEnabled == DistanceRange.IsEnabled);

            foreach (MainCostBase item in selected)
            {
                if (item.CountEnabledParameters == 0 && CountEnabledParameters == 0)
                {
                    return true;
                }

                var countConflict = 0;
                if (TimeRange.FindConflict(item.TimeRange)) countConflict++;
                if (ClientInCarParameter.FindConflict(item.ClientInCarParameter)) countConflict++;
                if (SpeedRange.FindConflict(item.SpeedRange)) countConflict++;
                if (MutexGeoParameter.FindConflict(item.MutexGeoParameter)) countConflict++;
                if (MutexCalendarParameter.FindConflict(item.MutexCalendarParameter)) countConflict++;
                if (DistanceRange.FindConflict(item.DistanceRange)) countConflict++;

                // Conflict results of disabled conditions also add to the count, so the count can
                // exceed CountEnabledParameters and the test can fail.
                if (countConflict == CountEnabledParameters)
                {
                    return true;
                }
            }

            return false;
        }

        public void UpdateCacheCountMatches(DateTime currentTime, int currentSpeed, LatLong driverPosition,
                                            Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch,
                                            bool clientInCar,
                                            GeoPointParameter transferGeoPoint,
                                            decimal offsetDistance)
        {
            CacheCountMatches = CheckMatches(currentTime, currentSpeed, driverPosition, funcMatch, clientInCar, transferGeoPoint, offsetDistance);
        }

        /// <summary>
        /// Returns 0 when any enabled condition fails, the number of matched conditions otherwise,
        /// and -1 when no condition is enabled, so an unconditional rule still passes a nonzero
        /// filter while ranking below rules that match something.
        /// </summary>
        private int CheckMatches(DateTime currentTime, int currentSpeed,
            LatLong driverPosition,
            Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch,
            bool clientInCar,
            GeoPointParameter transferGeoPoint,
            decimal offsetDistance)
        {
            var result = 0;
            if (this.TimeRange.IsEnabled)
            {
                if (this.TimeRange.IsInRange(currentTime) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            if (this.SpeedRange.IsEnabled)
            {
                if (this.SpeedRange.IsInRange(currentSpeed) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            // Zone and point are checked directly rather than through the mutex, so both can count
            // when both are enabled.
            if (this.MutexGeoParameter.GeozoneParameter.IsEnabled)
            {
                if (this.MutexGeoParameter.GeozoneParameter.IsMatch(driverPosition, funcMatch) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            if (this.MutexGeoParameter.GeoPointParameter.IsEnabled)
            {
                if (this.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            if (MutexCalendarParameter.HolidayParameter.IsEnabled)
            {
                if (MutexCalendarParameter.HolidayParameter.IsMatch(currentTime) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            if (MutexCalendarParameter.DayOfWeekParameter.IsEnabled)
            {
                if (MutexCalendarParameter.DayOfWeekParameter.IsMatch(currentTime) == false)
                {
                    return 0; // враг не пройдет!
                }

                result++;
            }

            // The passenger state is compared even when the parameter is disabled, and a match
            // does not raise the count.
            if (this.ClientInCarParameter.ClientInCar != clientInCar)
            {
                return 0; // враг не пройдет!
            }

            if (this.DistanceRange.IsEnabled)
            {
                // The distance offset is added after the check, so it only affects the next
                // evaluation.
                var isMatch = this.DistanceRange.IsMatch();
                this.DistanceRange.AddOffsetDistance(offsetDistance);
                if (isMatch)
                {
                    result++;
                }
                else
                {
                    return 0;
                    // враг не пройдет!
                }
            }

            return result == 0 ? -1 : result;
        }

        public string GetDetails()
        {
            var measureText = GetParameterMeasureText();
            // The "(Подача)" marker is shown when the rule applies while no passenger is on board.
            var clientInCarText = ClientInCarParameter.ClientInCar ? string.Empty : "(Подача)";

            // The cost is cast to int, so its fraction is dropped from the text.
            var result = String.Format("{0}{1}{2} {3}{4}{5}{6}{7}",
                                        (int)this.Cost,
                                        measureText,
                                        clientInCarText,
                                        SpeedRange.GetDetails(),
                                        TimeRange.GetDetails(),
                                        MutexCalendarParameter.GetDetails(),
                                        MutexGeoParameter.GetDetails(),
                                        DistanceRange.GetDetails());

            return result;
        }

        public string GetTravelDetails()
        {
            var result = string.Empty;

            foreach (var historyItem in HistoryValues.GetHistoryGroups())
            {
                var rateAllowance = historyItem.Key;

                var rateAllowenceDetails = rateAllowance == null ? string.Empty : rateAllowance.GetDetails();
                var historyValue = GetValueByHistoryItems(historyItem.ToArray());

                // Groups whose rounded value is zero or negative are left out of the trip details.
                if (historyValue <= 0)
                    continue;

                var historyText = string.Empty;
                if (ParameterMeasure != ParameterMeasure.None)
                {
                    historyText = String.Format(" {0}{1}", historyValue, this.GetParameterUnitText());
                }

                result += String.Format("{0} {1} =>{2} ({3}руб)\r\n",
                                            this.GetDetails(),
                                            rateAllowenceDetails,
                                            historyText,
                                            GetGroupCost(historyItem).ToString("f0"));
            }

            return result.Trim();
        }

        public decimal GetTotalCost()
        {
            return HistoryValues.GetHistoryGroups().Sum(history => GetGroupCost(history));
        }

        public decimal GetTotalHistoryValue()
        {
            return HistoryValues.GetHistoryGroups().Sum(history => decimal.Round(history.Sum(item => item.Value), 0));
        }

        /// <summary>
        /// The value is rounded to whole units before the rate is applied, then rounded again.
        /// Example: 2.6 km gives 3, at a cost of 15 that is 45, and with a 1.5 allowance 67.5,
        /// which banker's rounding turns into 68.
        /// </summary>
        public decimal GetGroupCost(IGrouping<RateAllowance, HistoryValueItem> items)
        {
            var result = decimal.Round(items.Sum(item => item.Value), 0) * Cost;
            if(items.Key != null)
            {
                result *= items.Key.Cost;
            }

            return decimal.Round(result, 0);
        }
        
        private decimal GetValueByHistoryItems(HistoryValueItem[] items)
        {
            return decimal.Round(items.Sum(item => item.Value), 0);
        }

        private string GetParameterMeasureText()
        {
            var result = string.Empty;
            switch (ParameterMeasure)
            {
                case ParameterMeasure.Km:
                    result = "Руб/Км";
                    break;
                case ParameterMeasure.Minutes:
                    result = "Руб/Мин";
                    break;
                case ParameterMeasure.None:
                    result = "Руб";
                    break;
                case ParameterMeasure.Hour:
                    result = "Руб/Час";
                    break;
            }
            return result;
        }

        /// <summary>
        /// A flat rate with measure None gets no unit text.
        /// </summary>
        private string GetParameterUnitText()
        {
            var result = string.Empty;
            switch (ParameterMeasure)
            {
                case ParameterMeasure.Km:
                    result = "Км";
                    break;
                case ParameterMeasure.Minutes:
                    result = "Мин";
                    break;
                case ParameterMeasure.Hour:
                    result = "Час";
                    break;
            }
            return result;
        }
    }
}
