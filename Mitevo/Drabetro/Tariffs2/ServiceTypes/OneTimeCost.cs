using Mitevo.Drabetro.Tariffs2.Interfaces;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// One-time charge measured as cost; parsing is left to the base class.
    /// </summary>
    public class OneTimeCost : MainCostBase
    {
        #region .ctor

        public OneTimeCost(RawTariffParameter parameter) : base(parameter) { }

        private OneTimeCost() { }

        #endregion

        public override ParameterMeasure ParameterMeasure
        {
            get { return ParameterMeasure.Cost; }
        }

        /// <summary>
        /// Settable flag, left false by both constructors.
        /// </summary>
        public bool IsUsed { get; set; }
    }
}
