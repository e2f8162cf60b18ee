using System.Collections.Generic;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using System;
using System.Linq;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Utils;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    /// <summary>
    /// Minimal fare entries, chosen by time, position and transfer point.
    /// </summary>
    public class MinimalCostTravelCollection : ServiceCollectionBase<MinimalCostTravel>
    {
        public override GroupServiceType GroupService
        {
            get
            {
                return GroupServiceType.MinimalCostTravel;
            }
        }

        public override ParameterMeasure ParameterMeasure
        {
            get
            {
                return ParameterMeasure.Number;
            }
        }

        public MinimalCostTravelCollection()
        {
        }

        public MinimalCostTravelCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
                throw new System.ArgumentNullException("parameters");

            foreach (var parameter in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.MinimalCostTravel))
                Add(new MinimalCostTravel(parameter));
        }

        /// <summary>
        /// Same filtering by transfer point as the distance collection, but speed and client
        /// presence are not taken into account.
        /// </summary>
        public MinimalCostTravel GetSuitableInstance(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
        {
            var items = (transferGeoPoint == null) ? this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList() : this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

            // Cache first; filtering and sorting below read CacheCountMatches.
            items.ForEach(item => item.UpdateCacheCountMatches(currentTime, driverPosition, funcMatch, transferGeoPoint));

            // The highest match count wins and DistrictSort breaks ties; null when none matches.
            var suitable = items.Where(item => item.CacheCountMatches != 0).OrderByDescending(item => item.CacheCountMatches).ThenByDescending(item => DistrictHelper.DistrictSort(item)).FirstOrDefault();

            return suitable;
        }
    }
}
