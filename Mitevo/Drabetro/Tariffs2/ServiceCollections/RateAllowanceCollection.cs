using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    public class RateAllowanceCollection : ServiceCollectionBase<RateAllowance>
    {
        public override GroupServiceType GroupService => GroupServiceType.RateAllowance;

        public override ParameterMeasure ParameterMeasure => ParameterMeasure.Allowance;

        public RateAllowanceCollection() { }

        public RateAllowanceCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
                throw new NullReferenceException("parameters");
            foreach (var parameter in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.RateAllowance))
            {
                Add(new RateAllowance(parameter));
            }
        }
        /// <summary>
        /// Picks the allowance whose conditions match most narrowly; null if none match.
        /// </summary>
        public RateAllowance GetSuitableInstance(DateTime currentDate, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            // With no pickup point, rules bound to a point are dropped; with one, only rules whose
            // point matches are kept.
            var listMatches = transferGeoPoint == null ? this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList() : this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();
            listMatches.ForEach(item => item.UpdateCacheCountMatches(currentDate, driverPosition, funcMatch, transferGeoPoint));
            // Zero means a failed condition and is excluded, but -1 (no conditions) is kept as a
            // fallback and sorts below any real match. Ties go to the earlier item, since the sort
            // is stable.
            var findingMaximum = listMatches.Where(item => item.CacheCountMatches != 0).OrderByDescending(item => item.CacheCountMatches).FirstOrDefault();
            return findingMaximum;

        }
    }
}
