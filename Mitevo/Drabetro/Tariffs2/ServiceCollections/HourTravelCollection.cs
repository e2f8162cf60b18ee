/*
 * Holds a tariff's hour-measured travel charges, built from raw parameters of type HourTravel, and
 * picks the one that applies at a moment of the trip. GetSuitableInstance filters the charges by
 * transfer point and has each candidate recompute and store its match count. It then returns the
 * candidate with the highest nonzero count, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using Mitevo.Drabetro.Tariffs2.Taximeter;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
	public class HourTravelCollection : ServiceCollectionBase<HourTravel>
	{
		public override GroupServiceType GroupService
		{
			get { return GroupServiceType.Travel; }
		}

		public override ParameterMeasure ParameterMeasure
		{
			get { return ParameterMeasure.Hours; }
		}

		public HourTravelCollection()
		{
		}

		public HourTravelCollection(IEnumerable<RawTariffParameter> parameters)
		{
			if (parameters == null)
			{
				// A null sequence is rejected at once, while an empty one just leaves the
				// collection empty.
				throw new NullReferenceException("parameters");
			}

			// Other service types are skipped. Matching items are added in input order, and that
			// order decides ties in GetSuitableInstance.
			IEnumerable<RawTariffParameter> hourTravelParameters = parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.HourTravel);
			foreach (RawTariffParameter hourTravelParameter in hourTravelParameters)
			{
				Add(new HourTravel(hourTravelParameter));
			}
		}

		public HourTravel GetSuitableInstance(DateTime currentTime, int currentSpeed, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, bool clientInCar, GeoPointParameter transferGeoPoint, decimal offsetDistance)
		{
			// Candidates are narrowed by transfer point the same way as for minute travel charges.
			List<HourTravel> t = transferGeoPoint == null ?
				this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList():
				this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

			t.ForEach(delegate(HourTravel item)
			{
				// The count is stored on the item, not returned, so this pass must finish before
				// the ordering reads CacheCountMatches.
				item.UpdateCacheCountMatches(currentTime, currentSpeed, driverPosition, funcMatch, clientInCar, transferGeoPoint, offsetDistance);
			});

			// No district tie-break here, so between equal counts the one added to the collection
			// first wins.
			HourTravel result = t.
				Where(item => item.CacheCountMatches != 0).
				OrderByDescending(item => item.CacheCountMatches).
				FirstOrDefault();

			// Null when the filter kept nothing or every count was 0.
			return result;
		}
	}
}
