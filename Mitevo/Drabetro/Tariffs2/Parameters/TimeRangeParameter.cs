using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Time-of-day window. Only the TimeOfDay part of each DateTime is used.
    /// </summary>
    public class TimeRangeParameter : IParameter
    {
        public const string ParameterName = "TimeRange";

        public DateTime FromTime { get; set; }

        public DateTime ToTime { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsCondition { get { return true; } }

        private TimeRangeParameter()
        {
        }

        private TimeRangeParameter(DateTime fromTime, DateTime toTime)
        {
            FromTime = fromTime;
            ToTime = toTime;  
            IsEnabled = true;
        }

        public static TimeRangeParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                // With no TimeRange key the result is disabled and both bounds are default.
                return new TimeRangeParameter();
            }

            string parameterStr = parameters.DictionaryParameters[ParameterName];
            var splitFormat = parameterStr.Split(new[] { '-' });

            // The text must be exactly "from-to", for example "22:00-06:00"; anything else throws.
            if (splitFormat.Length != 2)
            {
                throw new Exception(string.Format("Incorrect values {0}", ParameterName));
            }

            DateTime from = DateTime.Parse(splitFormat[0]);
            DateTime to = DateTime.Parse(splitFormat[1]);

            return new TimeRangeParameter(from, to);
        }

        public bool IsInRange(DateTime currentTime)
        {
            var fromTime = FromTime;
            // Start inclusive, end exclusive. When the start is later than the end the window
            // wraps past midnight: 22:00-06:00 matches 23:00 and 05:59 but not 06:00. Equal bounds
            // give the wrap branch, so 00:00-00:00 matches the whole day.
            if (fromTime.TimeOfDay < ToTime.TimeOfDay)
            {
                return currentTime.TimeOfDay >= FromTime.TimeOfDay && currentTime.TimeOfDay < ToTime.TimeOfDay;
            }

            return currentTime.TimeOfDay >= FromTime.TimeOfDay || currentTime.TimeOfDay < ToTime.TimeOfDay;
        }

        /// <summary>
        /// Проверка попадания в интервал для условий конфликтов 
        /// (границы FromTime и ToTime не должны попадать в интервалы HolidayParameter и DayOfWeekParameter)
        /// </summary>
        /// <param name="currentTime">Время</param>
        private bool IsInRangeForConflict(DateTime currentTime)
        {
            var fromTime = FromTime;
            if (fromTime.TimeOfDay <= ToTime.TimeOfDay)
            {
                // Strict on both ends, so ranges that only touch, such as 00:00-08:00 and
                // 08:00-12:00, do not count as overlapping.
                return currentTime.TimeOfDay > FromTime.TimeOfDay && currentTime.TimeOfDay < ToTime.TimeOfDay;
            }

            return currentTime.TimeOfDay > FromTime.TimeOfDay || currentTime.TimeOfDay < ToTime.TimeOfDay;
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}", FromTime.ToString("HH:mm"), ToTime.ToString("HH:mm"));
        }

        public bool FindConflict(IParameter parameter)
        {
            // Only this side's IsEnabled is checked; the other range's flag is not.
            if (!IsEnabled || !(parameter is TimeRangeParameter))
            {
                return false;
            }

            var timeRangeParameter = (TimeRangeParameter)parameter;

            /*
            Любопытные условия могут задать следующие интервалы будні 00:00-00:00, будні 00:00-08:00 и будні 08:00-00:00
            В этом случае проверка на TimeRange с диапозоном времени на стыку дней не нужна
            */
            if (FromTime != ToTime && // TimeRange с диапозоном 00:00-00:00
                FromTime == timeRangeParameter.ToTime && ToTime == timeRangeParameter.FromTime)
                //Диапозоны 00:00-08:00 и 08:00-00:00
            {
                return false;
            }
            
            // Identical bounds always conflict, including 00:00-00:00 against itself.
            if (FromTime == timeRangeParameter.FromTime && ToTime == timeRangeParameter.ToTime)
            {
                return true;
            }

            /*
            Для условий конфликтов границы FromTime и ToTime не должны попадать в интервалы HolidayParameter и DayOfWeekParameter
            */
            return IsInRangeForConflict(timeRangeParameter.FromTime) ||
                   IsInRangeForConflict(timeRangeParameter.ToTime) ||
                   timeRangeParameter.IsInRangeForConflict(FromTime) ||
                   timeRangeParameter.IsInRangeForConflict(ToTime);
        }

        public string GetDetails()
        {
            if (!IsEnabled)
            {
                return string.Empty;
            }

            return string.Format("Интервал времени: {0}; ", this);
        }
    }
}
