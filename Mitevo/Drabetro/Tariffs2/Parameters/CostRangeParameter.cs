using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Cost range condition with From inclusive and To exclusive.
    /// </summary>
    public class CostRangeParameter : IDigitRangeParameter, IParameter
    {
        public const string ParameterName = "CostRange";

        #region Parameters

        public int From { get; set; }

        public int To { get; set; }

        public bool IsEnabled { get; set; }

        #endregion

        public bool IsCondition { get { return true; } }

        #region .ctor

        private CostRangeParameter()
        {
        }

        private CostRangeParameter(int fromCost, int toCost)
        {
            From = fromCost;
            To = toCost;
            IsEnabled = true;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}-{1}", From, To);
        }

        #region Functions

        /// <summary>
        /// Expects "from-to", for example "100-300"; any other number of '-' separated parts
        /// throws. A negative bound also splits into extra parts and throws.
        /// </summary>
        public static CostRangeParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
                return new CostRangeParameter();

            string[] costs = parameters.DictionaryParameters[ParameterName].Split('-');

            if (costs.Length != 2)
                throw new Exception(string.Format("Incorrect values {0}", ParameterName));

            int fromCost = int.Parse(costs[0]);
            int toCost = int.Parse(costs[1]);

            return new CostRangeParameter(fromCost, toCost);
        }

        /// <summary>
        /// For 100-300, 100 is inside and 300 is not.
        /// </summary>
        public bool IsInRange(int currentCost)
        {
            return From <= currentCost && To > currentCost;
        }

        /// <summary>
        /// Ranges that only touch, such as 100-200 and 200-300, do not conflict unless this range
        /// is empty (From equals To).
        /// </summary>
        public bool FindConflict(IParameter parameter)
        {
            if (IsEnabled && parameter is CostRangeParameter)
            {
                CostRangeParameter costParameter = (CostRangeParameter)parameter;

                if (From != To && (To == costParameter.From || costParameter.To == this.From))
                    return false;

                // Both ranges are tested against each other's ends so that containment in either
                // direction counts as overlap.
                if (IsInRange(costParameter.From) ||
                    IsInRange(costParameter.To) ||
                    costParameter.IsInRange(this.From) ||
                    costParameter.IsInRange(this.To))
                    return true;
            }

            return false;
        }
        #endregion
    }
}
