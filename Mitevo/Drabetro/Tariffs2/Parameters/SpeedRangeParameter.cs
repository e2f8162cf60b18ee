using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Параметры интервала скорости
    /// </summary>
    public class SpeedRangeParameter : IDigitRangeParameter, IParameter
    {
        /// <summary>
        /// Key looked up in the raw parameter dictionary; the value has the form "from-to", such as
        /// "20-60".
        /// </summary>
        public const string ParameterName = "SpeedRange";
        public int From { get; set; }
        public int To { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsCondition => true;

        /// <summary>
        /// Used when the key is absent: disabled, with a 0-0 range.
        /// </summary>
        private SpeedRangeParameter()
        {

        }

        private SpeedRangeParameter(int fromSpeed, int toSpeed)
        {
            From = fromSpeed;
            To = toSpeed;
            IsEnabled = true;
        }
        
        public override string ToString()
        {
            return string.Format("{0}-{1}", From, To);
        }

        public static SpeedRangeParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
                return new SpeedRangeParameter();
            var speedRange = parameters.DictionaryParameters[ParameterName];
            // A negative bound such as "-5-10" splits into more than two parts and is rejected.
            var splitSpeedRange = speedRange.Split('-');
            if (splitSpeedRange.Length != 2)
                throw new Exception(string.Format("Incorrect values {0}", ParameterName));
            // Non-numeric parts make int.Parse throw a FormatException.
            int speedFrom = int.Parse(splitSpeedRange[0]);
            int speedTo = int.Parse(splitSpeedRange[1]);
            return new SpeedRangeParameter(speedFrom, speedTo);
        }

        /// <summary>
        /// Находится ли текущая скорость в диапазоне
        /// </summary>
        /// <param name="currentSpeed">Текущая скорость</param>
        public bool IsInRange(int currentSpeed)
        {
            // The lower bound is included and the upper bound is not: for 20-60, 20 is in range
            // and 60 is not.
            return From <= currentSpeed && To > currentSpeed;
        }

        public bool FindConflict(IParameter parameter)
        {
            if (IsEnabled && parameter is SpeedRangeParameter)
            {
                SpeedRangeParameter service = (SpeedRangeParameter)parameter;
                // Ranges that only touch, such as 0-20 and 20-40, share no speed and do not
                // conflict. An empty range like 20-20 skips this step.
                if (From != To)
                {
                    if (To == service.From || service.To == From)
                        return false;
                }

                // Endpoints are tested both ways so that one range lying wholly inside the other
                // is still caught.
                if (IsInRange(service.From) || IsInRange(service.To) || service.IsInRange(From) || service.IsInRange(To))
                    return true;
            }
            return false;
        }

        public string GetDetails()
        {
            if (!IsEnabled) return string.Empty;
            return string.Format("Интервал скорости: {0}; ", this);
        }
    }
}
