using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.MutexParameters
{
    /// <summary>
    /// Wraps a holiday and a day-of-week condition so only one of them is active at a time; every
    /// query goes through SelectedParameter.
    /// </summary>
    public class MutexCalendarParameter : IParameter
    {
        private IParameter m_selectedParameter;

        public HolidayParameter HolidayParameter { get; private set; }

        public DayOfWeekParameter DayOfWeekParameter { get; private set; }

        public IParameter SelectedParameter
        {
            get { return m_selectedParameter; }
            set
            {
                // Any other parameter type is ignored silently, so the selection keeps its
                // previous value.
                if (value is HolidayParameter || value is DayOfWeekParameter)
                {
                    m_selectedParameter = value;
                }
            }
        }

        public bool IsEnabled
        {
            get { return SelectedParameter != null && SelectedParameter.IsEnabled; }
            set
            {
                // With nothing selected, setting IsEnabled does nothing and the getter keeps
                // returning false.
                if (SelectedParameter != null)
                {
                    SelectedParameter.IsEnabled = value;
                }
            }
        }

        public string ParameterName
        {
            get
            {
                if (SelectedParameter is HolidayParameter)
                {
                    return "Holiday";
                }
                if (SelectedParameter is DayOfWeekParameter)
                {
                    return "DayOfWeek";
                }
                return string.Empty;
            }
        }

        public bool IsCondition { get { return true; } }

        public MutexCalendarParameter(HolidayParameter holidayParameter, DayOfWeekParameter dayOfWeekParameter)
        {
            HolidayParameter = holidayParameter;
            DayOfWeekParameter = dayOfWeekParameter;

            // Day of week wins when it is enabled; otherwise holiday is selected even if it is
            // disabled too. Both arguments must be non-null, or this line or the next throws.
            SelectedParameter = dayOfWeekParameter.IsEnabled ? (IParameter)dayOfWeekParameter : holidayParameter;
            // Writes the selected flag back onto itself, so the selection stays as it was.
            IsEnabled = SelectedParameter.IsEnabled;
        }

        /// <summary>
        /// Two calendar wrappers conflict only when both select the same kind and those inner
        /// parameters conflict; a holiday and a day of week never conflict.
        /// </summary>
        public bool FindConflict(IParameter parameter)
        {
            if (parameter is MutexCalendarParameter)
            {
                var calendarParameter = (MutexCalendarParameter)parameter;
                return
                    (SelectedParameter is HolidayParameter && calendarParameter.SelectedParameter is HolidayParameter &&
                     HolidayParameter.FindConflict(calendarParameter.SelectedParameter))
                    ||
                    (SelectedParameter is DayOfWeekParameter && calendarParameter.SelectedParameter is DayOfWeekParameter &&
                     DayOfWeekParameter.FindConflict(calendarParameter.SelectedParameter));
            }
            return false;
        }

        public override string ToString()
        {
            if (SelectedParameter is HolidayParameter)
            {
                return HolidayParameter.ToString();
            }
            if (SelectedParameter is DayOfWeekParameter)
            {
                return DayOfWeekParameter.ToString();
            }
            return string.Empty;
        }

        public string GetDetails()
        {
            // Throws if nothing is selected, unlike ToString and ParameterName, which fall back to
            // an empty string.
            if (!SelectedParameter.IsEnabled)
            {
                return string.Empty;
            }
            if (SelectedParameter is HolidayParameter)
            {
                return HolidayParameter.GetDetails();
            }
            if (SelectedParameter is DayOfWeekParameter)
            {
                return DayOfWeekParameter.GetDetails();
            }
            return string.Empty;
        }
    }
}
