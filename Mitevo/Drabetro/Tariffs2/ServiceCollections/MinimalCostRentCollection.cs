using System;
using System.Collections.Generic;
using System.Linq;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    public class MinimalCostRentCollection : ServiceCollectionBase<MinimalCostRent>
    {
        public override GroupServiceType GroupService { get { return GroupServiceType.MinimalCostRent; } }
        public override ParameterMeasure ParameterMeasure { get { return ParameterMeasure.Undefined; } }

        public MinimalCostRentCollection()
        {
        }

        public MinimalCostRentCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            foreach (var item in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.MinimalCostRent))
            {
                Add(new MinimalCostRent(item));
            }
        }

        /// <summary>
        /// Returns null when no candidate matches, or when the list is empty.
        /// </summary>
        public MinimalCostRent GetSuitableInstance(DateTime currentTime, LatLong driverPosition,
                                                   Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch,
                                                   GeoPointParameter transferGeoPoint)
        {
            // Without a transfer point only rules with no point condition qualify; with one, only
            // rules whose point matches it.
            var listWithTransferGeoPoint =
                transferGeoPoint == null
                    ? this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsEnabled == false).ToList()
                    : this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

            // The match count must be refreshed before filtering, because the Where below reads
            // the cached value.
            listWithTransferGeoPoint.ForEach(item => item.UpdateCacheCountMatches(currentTime, driverPosition, funcMatch, transferGeoPoint));
            // A zero count is dropped, but a negative count passes the filter. On a tie,
            // OrderByDescending keeps list order, so the earlier rule wins.
            var selected =
                listWithTransferGeoPoint.Where(item => item.CacheCountMatches != 0).OrderByDescending(item => item.CacheCountMatches)
                                        .FirstOrDefault();
            return selected;
        }
    }
}
