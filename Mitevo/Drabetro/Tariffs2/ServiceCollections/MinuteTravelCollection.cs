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
	public class MinuteTravelCollection : ServiceCollectionBase<MinuteTravel>
	{
		public override GroupServiceType GroupService
		{
			get { return GroupServiceType.Travel; }
		}

		public override ParameterMeasure ParameterMeasure
		{
			get { return ParameterMeasure.Minutes; }
		}

		public MinuteTravelCollection()
		{
		}

		public MinuteTravelCollection(IEnumerable<RawTariffParameter> parameters)
		{
			if (parameters == null)
			{
				throw new NullReferenceException("parameters");
			}

			IEnumerable<RawTariffParameter> minuteTravelParameters = parameters.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.MinuteTravel);
			foreach (RawTariffParameter minuteTravelParameter in minuteTravelParameters)
			{
				Add(new MinuteTravel(minuteTravelParameter));
			}
		}

		public MinuteTravel GetSuitableInstance(DateTime currentTime, int currentSpeed, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, bool clientInCar, GeoPointParameter transferGeoPoint, decimal offsetDistance)
		{
			// With no transfer point, only charges without a transfer-point condition stay in
			// play; with one, only charges whose point matches it.
			List<MinuteTravel> t = transferGeoPoint == null ?
				this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList():
				this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

			// Each candidate's match count is cached on the item itself, so the ordering below
			// reads values set by this call.
			t.ForEach(delegate(MinuteTravel item)
				{
					item.UpdateCacheCountMatches(currentTime, currentSpeed, driverPosition, funcMatch, clientInCar, transferGeoPoint, offsetDistance);
				});

			// A count of 0 means some enabled condition failed; -1 means the charge has no
			// conditions and ranks below any charge that matched one.
			MinuteTravel result = t.
				Where(item => item.CacheCountMatches != 0).
				OrderByDescending(item => item.CacheCountMatches).
				ThenByDescending(item => DistrictHelper.DistrictSort(item)).
				FirstOrDefault();

			return result;
		}
	}
}
