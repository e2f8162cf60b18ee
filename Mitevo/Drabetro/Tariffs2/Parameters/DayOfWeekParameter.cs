using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Condition that limits a tariff entry to one day of the week; disabled when the raw parameter
    /// has no "DayOfWeek" key.
    /// </summary>
    public class DayOfWeekParameter : IParameter
    {
        public const string ParameterName = "DayOfWeek";

        #region Parameters

        public DayOfWeek DayOfWeek { get; set; }

        public bool IsEnabled { get; set; }

        #endregion

        public bool IsCondition { get { return true; } }

        #region .ctor

        private DayOfWeekParameter()
        {
        }

        private DayOfWeekParameter(DayOfWeek dayOfWeek)
        {
            DayOfWeek = dayOfWeek;
            IsEnabled = true;
        }

        #endregion

        public override string ToString()
        {
            return DayOfWeek.ToString();
        }

        #region Functions

        /// <summary>
        /// A missing key yields a disabled parameter; a present but unknown day name makes
        /// Enum.Parse throw. Matching ignores case, so "monday" parses.
        /// </summary>
        public static DayOfWeekParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
                return new DayOfWeekParameter();

            string date = parameters.DictionaryParameters[ParameterName];
            DayOfWeek dow = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), date, true);

            return new DayOfWeekParameter(dow);
        }

        /// <summary>
        /// Does not look at IsEnabled, so the caller has to check it before relying on the result.
        /// </summary>
        public bool IsMatch(DateTime currentDate)
        {
            return currentDate.DayOfWeek == DayOfWeek;
        }

        /// <summary>
        /// Only an enabled parameter reports a conflict, and only against another day parameter
        /// with the same day.
        /// </summary>
        public bool FindConflict(IParameter parameter)
        {
            if (IsEnabled && parameter is DayOfWeekParameter && ((DayOfWeekParameter)parameter).DayOfWeek == this.DayOfWeek)
                return true;
            return false;
        }

        /// <summary>
        /// Returns an empty string when disabled so the details of several parameters can be
        /// concatenated; each piece ends with "; ".
        /// </summary>
        public string GetDetails()
        {
            if (!IsEnabled)
                return string.Empty;
            string day = string.Empty;

            switch (DayOfWeek)
            {
                case DayOfWeek.Monday:
                    day = "Понедельник";
                    break;
                case DayOfWeek.Tuesday:
                    day = "Вторник";
                    break;
                case DayOfWeek.Wednesday:
                    day = "Среда";
                    break;
                case DayOfWeek.Thursday:
                    day = "Четверг";
                    break;
                case DayOfWeek.Friday:
                    day = "Пятница";
                    break;
                case DayOfWeek.Saturday:
                    day = "Суббота";
                    break;
                case DayOfWeek.Sunday:
                    day = "Воскресенье";
                    break;
            }

            return string.Format("День недели {0}; ", day);
        }

        #endregion
    }
}
