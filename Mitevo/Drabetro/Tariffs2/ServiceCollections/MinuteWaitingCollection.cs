/*
 * Holds per-minute waiting charges, built from raw parameters of type MinuteWaiting, and picks the
 * one that applies at a given time and driver position. GetSuitableInstance mirrors the travel
 * collections. Its match update takes no speed, client-in-car flag or offset distance, since only
 * time, position, the geozone matcher and the transfer point feed it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
	public class MinuteWaitingCollection : ServiceCollectionBase<MinuteWaiting>
	{
		public override GroupServiceType GroupService
		{
			get { return GroupServiceType.Waiting; }
		}

		public override ParameterMeasure ParameterMeasure
		{
			get { return ParameterMeasure.Minutes; }
		}

		public MinuteWaitingCollection()
		{
		}

		public MinuteWaitingCollection(IEnumerable<RawTariffParameter> parameters)
		{
			if (parameters == null)
			{
				// A null sequence is rejected at once, while an empty one just leaves the
				// collection empty.
				throw new NullReferenceException("parameters");
			}

			// Other service types are skipped. Each match becomes its own item in input order,
			// which settles ties later.
			IEnumerable<RawTariffParameter> minuteWaitingParameters = parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.MinuteWaiting);
			foreach (RawTariffParameter minuteWaitingParameter in minuteWaitingParameters)
			{
				Add(new MinuteWaiting(minuteWaitingParameter));
			}
		}

		public MinuteWaiting GetSuitableInstance(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
		{
			// Same transfer-point filtering as for travel charges.
			List<MinuteWaiting> t = transferGeoPoint == null ?
				this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList():
				this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();
			t.ForEach(delegate(MinuteWaiting item)
			{
				// Stores the count on the item for the ordering below to read.
				item.UpdateCacheCountMatches(currentTime, driverPosition, funcMatch, transferGeoPoint);
			});

			// Items with count 0 are dropped; the highest count wins and ties keep collection
			// order.
			MinuteWaiting result = t.
				Where(item => item.CacheCountMatches != 0).
				OrderByDescending(item => item.CacheCountMatches).
				FirstOrDefault();
			// Null when nothing passed the filter or every count was 0.
			return result;
		}
	}
}
