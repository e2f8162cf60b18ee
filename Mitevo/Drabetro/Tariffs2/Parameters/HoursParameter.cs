/*
 * Turns an optional "Hours" entry of a raw tariff parameter set into a number and reports a
 * conflict with another hours parameter holding the same value.
 */
using SyteZa.MiteVo.Tariffs.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    public class HoursParameter : IDigitParameter
    {
        public const string ParameterName = "Hours";

        public int Value { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsCondition { get; set; }

        /// <summary>
        /// Leaves Value at 0 and IsEnabled false; Parse uses it when the key is absent.
        /// </summary>
        private HoursParameter()
        {
        }

        private HoursParameter(int hours)
        {
            Value = hours;
            IsEnabled = true;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public static HoursParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                return new HoursParameter();
            }

            var s = parameters.DictionaryParameters[ParameterName];
            // Text such as "8" gives 8, while non-numeric or out-of-range text makes int.Parse
            // throw.
            int v = int.Parse(s);

            return new HoursParameter(v);
        }

        public bool FindConflict(IParameter parameter)
        {
            // The other parameter's IsEnabled is not checked, so an enabled 8 conflicts even with
            // a disabled 8.
            return (IsEnabled && parameter is HoursParameter && ((HoursParameter)parameter).Value == Value);
        }
    }
}
