using System.Collections.Generic;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    /// <summary>
    /// Rounding entries taken from the raw tariff parameters of type RoundCost.
    /// </summary>
    public class RoundCostCollection : ServiceCollectionBase<RoundCost>
    {
        public override GroupServiceType GroupService
        {
            get
            {
                return GroupServiceType.RoundCost;
            }
        }

        public override ParameterMeasure ParameterMeasure
        {
            get
            {
                return ParameterMeasure.Number;
            }
        }

        public RoundCostCollection()
        {
        }

        /// <summary>
        /// A null list throws NullReferenceException with the name "parameters", not
        /// ArgumentNullException.
        /// </summary>
        public RoundCostCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
                throw new System.NullReferenceException("parameters");

            foreach (var parameter in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.RoundCost))
                Add(new RoundCost(parameter));
        }

        /// <summary>
        /// CheckMatches gives -1 for an entry without a range, 0 when out of range and 1 when in
        /// range. Zero is filtered out, so a ranged entry that fits (1) wins over an unranged one
        /// (-1). Returns null when nothing fits.
        /// </summary>
        public RoundCost GetSuitableInstance(int currentCost)
        {
            var suitable = this.Where(item => item.CheckMatches(currentCost) != 0).OrderByDescending(item => item.CheckMatches(currentCost)).FirstOrDefault();
            return suitable;
        }
    }
}
