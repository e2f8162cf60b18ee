using System.Collections.Generic;
using System.Linq;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    /// <summary>
    /// Rounding rules by hour of rent; the matched Cost is read as the minute threshold in the
    /// hour.
    /// </summary>
    public class RoundHoursCollection : ServiceCollectionBase<RoundHours>
    {
        public override GroupServiceType GroupService
        {
            get { return GroupServiceType.RoundingHours; }
        }

        public override ParameterMeasure ParameterMeasure
        {
            get { return ParameterMeasure.Second; }
        }

        public RoundHoursCollection()
        {
            
        }

        public RoundHoursCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
            {
                throw new System.NullReferenceException("parameters");
            }

            foreach (var parameter in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.RoundHours))
            {
                Add(new RoundHours(parameter));
            }
        }

        public RoundHours GetSuitableInstance(int currentHours)
        {
            // Picks the rule with the highest non-zero match score for the given hours; null when
            // none matches.
            var rh = this.Where(item => item.CheckMatches(currentHours) != 0).OrderByDescending(item => item.CheckMatches(currentHours)).FirstOrDefault();

            return rh;
        }
    }
}
