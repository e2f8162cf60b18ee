using Mitevo.Drabetro.Tariffs2.Parameters;
using System;
using System.Linq;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.GeoUtils;
using Mitevo.Common.Diagnostics;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
	/// <summary>
	/// Вспомогательный класс для геоточки
	/// </summary>
	public static class GeoPointHelper
	{
		#region Events

		/// <summary>
		/// Событие запроса всех геоточек для клиента
		/// </summary>
		public static event Action<int[]> GetTransfrPointsForTaximeter;

		/// <summary>
		/// События обновления геоточек на сервере
		/// </summary>
		public static event Action GetPointUpdated;

		#endregion

		#region Members

		/// <summary>
		/// Массив геоточек
		/// </summary>
		private static TransferPoint[] m_transferPoints;

		#endregion

		#region Propertyes

		/// <summary>
		/// Holds the parameters from the most recent update; an empty update leaves an empty
		/// array in place.
		/// </summary>
		private static GeoPointParameter[] GeoPointParameters { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Обновить используемые геоточки в доступном тарифе
		/// </summary>
		/// <param name="parameters">Параметры</param>
		public static void UpdateGeoPoint(GeoPointParameter[] parameters)
		{
			// The known points are cleared first, so lookups find nothing until the client answers
			// with fresh points.
			m_transferPoints = new TransferPoint[0];
			GeoPointParameters = parameters ?? new GeoPointParameter[0];

			if (parameters == null || parameters.Length == 0)
				return;

			// Duplicate point ids are removed before the request so each point is asked for once.
			int[] intIds = parameters.Select(item => item.GeoPointId).Distinct().ToArray();
			try
			{
				if (GetTransfrPointsForTaximeter != null)
					GetTransfrPointsForTaximeter(intIds);
			}
			catch (Exception ex)
			{
				// A handler failure is logged rather than thrown, so a tariff update is never
				// aborted by the request.
				ApplicationLog.LogException(ex);
			}
		}

		/// <summary>
		/// Обновить геоточки на клиенте
		/// </summary>
		/// <param name="transferPoints">Геоточки</param>
		public static void UpdateGeoPoint(TransferPoint[] transferPoints)
		{
			// Replacing the array before raising the event lets subscribers read the new points.
			m_transferPoints = transferPoints;
			if (GetPointUpdated != null)
				GetPointUpdated();
		}

		/// <summary>
		/// Получить геоточку по id геоточки
		/// </summary>
		/// <param name="transferPointId">Id геоточки</param>
		/// <returns></returns>
		public static TransferPoint GetGeoMarkById(int transferPointId)
		{
			if (m_transferPoints == null)
				return null;

			return m_transferPoints.FirstOrDefault(item => item.Id == transferPointId);
		}

		/// <summary>
		/// Получить параметр геоточки по заданным входным условиям
		/// </summary>
		/// <param name="conditionsUse">Тип геоточки</param>
		/// <param name="driverPosition">Позиция водителя</param>
		/// <returns></returns>
		public static GeoPointParameter GetTransferGeoPoint(ConditionsUseGeoPoint conditionsUse, LatLong driverPosition)
		{
			// Returns the first parameter of the given kind whose point contains the driver;
			// parameters whose point is not loaded are dropped by the join.
			if (GeoPointParameters == null || m_transferPoints == null)
				return null;

			GeoPointParameter geoPointParam = GeoPointParameters
				.Join(m_transferPoints, geoPointParameter => geoPointParameter.GeoPointId, transferPoint => transferPoint.Id, (geoPointParameter, transferPoint) => new { geoPointParameter, transferPoint })
				.Where(i => i.geoPointParameter.ConditionsUse == conditionsUse && i.transferPoint.IsDriverInPoint(driverPosition))
				.Select(i => i.geoPointParameter)
				.FirstOrDefault();

			return geoPointParam;
		}

		/// <summary>
		/// Проверка условия попадания в геоточку
		/// </summary>
		private static bool IsHasInConditionUse
		{
			get
			{
				if (GeoPointParameters != null)
					return GeoPointParameters.Any(item => item.ConditionsUse == ConditionsUseGeoPoint.In);

				return false;
			}
		}

		/// <summary>
		/// Получить геоточку для условия попадания
		/// </summary>
		/// <returns></returns>
		public static GeoPointParameter GetInConditionUsePoint()
		{
			// The selector is consulted only when at least one "In" condition exists.
			if (!IsHasInConditionUse)
				return null;

			if (SelectTransferGeoPoint == null)
				return null;

			return SelectTransferGeoPoint();
		}

		public static Func<GeoPointParameter> SelectTransferGeoPoint;

		public static System.Collections.Generic.IEnumerable<GeoPointParameter> GetTransferGeoPoints(ConditionsUseGeoPoint conditionsUse)
		{
			if (GeoPointParameters == null || m_transferPoints == null)
				return null;

			// The captions of the returned parameters are overwritten in place with point names,
			// so the shared parameter objects change too.
			GeoPointParameter[] geoPointParams = GeoPointParameters.Where(item => item.ConditionsUse == conditionsUse).Distinct().ToArray();

			foreach (GeoPointParameter geoPointParam in geoPointParams)
			{
				TransferPoint point = GetGeoMarkById(geoPointParam.GeoPointId);
				if (point != null)
					geoPointParam.Text = point.Name;
			}

			return geoPointParams;
		}

		/// <summary>
		/// Получить позиция геоточки
		/// </summary>
		/// <param name="geoPointId">Id геоточки</param>
		/// <returns></returns>
		public static LatLong GetTransferPointPosition(int geoPointId)
		{
			// Yields the default LatLong when the id has no loaded point; both arrays must already
			// be set or the join throws.
			LatLong position = GeoPointParameters
				.Join(m_transferPoints, geoPointParameter => geoPointParameter.GeoPointId, transferPoint => transferPoint.Id, (geoPointParameter, transferPoint) => new { geoPointParameter, transferPoint })
				.Where(i => i.geoPointParameter.GeoPointId == geoPointId)
				.Select(i => i.transferPoint.Position)
				.FirstOrDefault();

			return position;
		}

		#endregion
	}
}
