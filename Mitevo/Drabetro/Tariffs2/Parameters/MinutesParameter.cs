/*
 * Reads an optional whole-number minutes value from a raw tariff parameter's dictionary, then
 * compares it with other parameters or describes it; a parameter built without that key stays
 * disabled, so conflict checks and details treat it as absent.
 */
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    public class MinutesParameter : IDigitParameter
    {
        public const string ParameterName = "Minutes";

        public int Value { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsCondition { get; set; }


        private MinutesParameter()
        { }

        

        private MinutesParameter(int minutes)
        {
            Value = minutes;
            IsEnabled = true;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// A missing key gives a disabled parameter with Value 0, while a present key goes through
        /// int.Parse, so non-numeric text throws rather than disabling.
        /// </summary>
        public static MinutesParameter Parse(RawTariffParameter parameters)
        {
            if(!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                return new MinutesParameter();  
            }
            var v = parameters.DictionaryParameters[ParameterName];
            var value = int.Parse(v);
            return new MinutesParameter(value);
            
        }


        #region IParameter Members

        public bool FindConflict(IParameter parameter)
        {
            if(!this.IsEnabled)
                return false;
            // Only the caller's enabled state is checked, not the other parameter's.
            return parameter is MinutesParameter && ((MinutesParameter)parameter).Value == Value;
        }

        public string GetDetails()
        {
            if(!IsEnabled)
                return string.Empty;
            // For example, Value 30 gives "30Мин; ".
            return string.Format("{0}Мин; ", this.Value);
        }

        #endregion

    }
}
