using SyteZa.DORLELIO.Utils;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    /// <summary>
    /// Distance charge entries; choosing one depends on time, speed, position, client presence and
    /// transfer point.
    /// </summary>
    public class TravelDistanceCollection : ServiceCollectionBase<TravelDistance>
    {
        public override GroupServiceType GroupService
        {
            get { return GroupServiceType.TravelDistance; }
        }

        public override ParameterMeasure ParameterMeasure
        {
            get { return ParameterMeasure.Distance; }
        }

        public TravelDistanceCollection()
        {
        }

        public TravelDistanceCollection(IEnumerable<RawTariffParameter> parameters)
        {
            if (parameters == null)
                throw new NullReferenceException("parameters");

            foreach (var parameter in parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.TravelDistance))
                Add(new TravelDistance(parameter));
        }

        /// <summary>
        /// Without a transfer point, only entries with no geo point are considered. With one, only
        /// entries whose geo point matches it are considered.
        /// </summary>
        public TravelDistance GetSuitableInstance(DateTime currentTime, int currentSpeed, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, bool clientInCar, GeoPointParameter transferGeoPoint, decimal offsetDistance)
        {
            var items = (transferGeoPoint == null) ? this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList() : this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

            // The match count is cached on each item before sorting, so the sort reads the same
            // values it filters on.
            items.ForEach(item => item.UpdateCacheCountMatches(currentTime, currentSpeed, driverPosition, funcMatch, clientInCar, transferGeoPoint, offsetDistance));

            // Zero means no match. The highest count wins, and DistrictSort breaks ties. Returns
            // null when none fits.
            var suitable =
                items.Where(item => item.CacheCountMatches != 0).OrderByDescending(item => item.CacheCountMatches).ThenByDescending(item => DistrictHelper.DistrictSort(item)).FirstOrDefault();

            return suitable;
        }
    }
}
