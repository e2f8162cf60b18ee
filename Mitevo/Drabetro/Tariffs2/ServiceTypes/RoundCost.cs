using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Utils;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Rounding rule: Cost is the step to round to, applied only within the optional cost range.
    /// </summary>
    public class RoundCost : ICostService
    {
        #region .ctor

        public RoundCost(RawTariffParameter parameter)
        {
            Cost = parameter.Cost;
            this.CostRange = CostRangeParameter.Parse(parameter);
        }

        private RoundCost() { }

        #endregion

        [PropertyEditor(PropertyEditor.Properties.CostRange)]
        public CostRangeParameter CostRange { get; private set; }

        [PropertyEditor(PropertyEditor.Properties.Value)]
        public decimal Cost { get; set; }
        /// <summary>
        /// Always zero, so Cost is shown and entered as a whole number.
        /// </summary>
        public int CostDecimalCount { get { return 0; } }

        public GroupServiceType GroupServiceType
        {
            get { return GroupServiceType.RoundCost; }
        }

        public ParameterMeasure ParameterMeasure
        {
            get { return ParameterMeasure.Number; }
        }

        public string ParameterConditions
        {
            get
            {
                var tmp = new List<string>();
                if (this.CostRange.IsEnabled)
                    tmp.Add(this.CostRange.ToString());

                return string.Join(";", tmp.ToArray());
            }
        }

        public string ConditionsMeasure
        {
            get
            {
                var tmp = new List<string>();
                if (this.CostRange.IsEnabled)
                    tmp.Add("CostRange");

                return string.Join(";", tmp.ToArray());
            }
        }

        /// <summary>
        /// Number of enabled conditions; a match needs every one of them to conflict.
        /// </summary>
        private int CountEnabledParameters
        {
            get
            {
                int count = 0;
                if (this.CostRange.IsEnabled)
                    count++;

                return count;
            }
        }

        public IServiceCollection ParentCollection { get; set; }
        public object UiEditor { get; set; }

        /// <summary>
        /// Compares only against other rounding entries whose range is enabled or disabled in the
        /// same way as this one. Two entries with no conditions always conflict.
        /// </summary>
        public bool FindConflict(IEnumerable<ICostService> services)
        {
            var conflictServices = services.Where(service => service is RoundCost && service != this &&
                                                             ((RoundCost)service).CostRange.IsEnabled ==
                                                             CostRange.IsEnabled);

            foreach (RoundCost conflictService in conflictServices)
            {
                if (conflictService.CountEnabledParameters == 0 && this.CountEnabledParameters == 0)
                    return true;

                int count = 0;

                if (CostRange.FindConflict(conflictService.CostRange))
                    count++;

                // With one condition this means the range overlaps; the count grows if conditions
                // are added.
                if (count == this.CountEnabledParameters)
                    return true;
            }

            return false;
        }

        public int CheckMatches(int currentCost)
        {
            if (!CostRange.IsEnabled)
                return -1;
            if (!CostRange.IsInRange(currentCost))
                return 0;
            return 1;
        }

        public string GetDetails()
        {
            // "f0" shows the step with no decimals.
            return string.Format("Округление до {0}", Cost.ToString("f0"));
        }
    }
}
