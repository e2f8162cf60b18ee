using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
	/// <summary>
	/// One-time charges are filtered to a single best-matching instance rather than summed.
	/// </summary>
	public class OneTimeCostCollection : ServiceCollectionBase<OneTimeCost>
	{
		#region Propertyes

		public override GroupServiceType GroupService { get { return GroupServiceType.Filter; } }
		public override ParameterMeasure ParameterMeasure { get { return ParameterMeasure.None; } }

		#endregion

		#region Constructor

		public OneTimeCostCollection() { }
		public OneTimeCostCollection(IEnumerable<RawTariffParameter> parameters)
		{
			// A null parameter list is rejected at once; only entries of type OneTimeCost are
			// added.
			if (parameters == null)
				throw new NullReferenceException("parameters");

			foreach (RawTariffParameter parameter in parameters
				.Where(parameter => parameter.ServiceType == Tariffs2.ServiceType.OneTimeCost))
				Add(new OneTimeCost(parameter));
		}

		#endregion

		#region Methods

		/// <summary>
		/// Получить наиболее подходящий экземпляр
		/// </summary>
		/// <param name="currentTime">Текущее время</param>
		/// <param name="currentSpeed">Текущая скорость</param>
		/// <param name="driverPosition">Позиция водителя</param>
		/// <param name="funcMatch">Функция проверки принадлежности геозоны</param>
		/// <param name="clientInCar">Флаг клиента в машине</param>
		/// <param name="transferGeoPoint">Точка трансфера</param>
		/// <param name="offsetDistance">Смещение от точки трансфера</param>
		/// <returns></returns>
		public OneTimeCost GetSuitableInstance(DateTime currentTime, int currentSpeed, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, bool clientInCar, GeoPointParameter transferGeoPoint, decimal offsetDistance)
		{
			// Without a transfer point only charges with no geopoint restriction are candidates;
			// with one, only charges whose geopoint matches it.
			List<OneTimeCost> allowCostServices = transferGeoPoint == null
				? this.Where(item => !item.MutexGeoParameter.GeoPointParameter.IsEnabled).ToList()
				: this.Where(item => item.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint)).ToList();

			// Обновить результаты совместимости
			allowCostServices.ForEach(item => item.UpdateCacheCountMatches(currentTime, currentSpeed, driverPosition, funcMatch, clientInCar, transferGeoPoint, offsetDistance));

			// Найти наиболее подходящий элемент
			OneTimeCost oneTimeCost = allowCostServices
				.Where(item => !item.IsUsed && item.CacheCountMatches != 0)
				.OrderByDescending(item => item.CacheCountMatches)
				.ThenByDescending(item => Taximeter.DistrictHelper.DistrictSort(item)).FirstOrDefault();

			return oneTimeCost;
		}

		#endregion
	}
}
