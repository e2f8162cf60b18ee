using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using System;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
	/// <summary>
	/// Класс для хранения пареметра Геозона
	/// </summary>
	public class GeozoneParameter : Interfaces.IParameter
	{
		#region Const

		/// <summary>
		/// Наименование параметра
		/// </summary>
		public const string ParameterName = "Geozone";

		#endregion

		#region Propertyes

		/// <summary>
		/// Включено использование параметра
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Id Геозоны 
		/// </summary>
		public int GeozoneId { get; set; }

		/// <summary>
		/// Условия использования пареметра
		/// </summary>
		public ConditionsUseGeozone ConditionsUse { get; set; }

		/// <summary>
		/// Признак что данныей пареметр является условием приминения услуги
		/// </summary>
		public bool IsCondition { get { return true; } }

		#endregion

		#region Constructor

		/// <summary>
		/// The parameterless constructor leaves IsEnabled false, so a tariff without a Geozone
		/// entry yields a disabled parameter that never conflicts.
		/// </summary>
		private GeozoneParameter() { }
		private GeozoneParameter(int idGeozone, ConditionsUseGeozone conditionsUse)
		{
			GeozoneId = idGeozone;
			ConditionsUse = conditionsUse;
			IsEnabled = true;
		}

		/// <summary>
		/// Создать обьект на оснавании парамера тарифа
		/// </summary>
		/// <param name="parameters">Параметр тарифа</param>
		/// <returns></returns>
		public static GeozoneParameter Parse(RawTariffParameter parameters)
		{
			// A missing key is not an error; it produces a disabled parameter instead of throwing.
			if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
				return new GeozoneParameter();

			string valueParameter = parameters.DictionaryParameters[ParameterName];

			// The stored value has the form "id-condition", so "12-In" gives GeozoneId 12 and
			// ConditionsUse In; any other number of dash-separated parts throws.
			string[] values = valueParameter.Split('-');
			if (values.Length != 2)
				throw new Exception(string.Format("Incorrect values {0}", ParameterName));

			int idGeozone = int.Parse(values[0]);
			// Enum names are matched case-insensitively, so "out" and "Out" both parse; an unknown
			// name throws.
			ConditionsUseGeozone conditionsUse = (ConditionsUseGeozone)Enum.Parse(typeof(ConditionsUseGeozone), values[1], true);
			return new GeozoneParameter(idGeozone, conditionsUse);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Поиск конфликта параметров
		/// </summary>
		/// <param name="parameter">Параметр для поиска соответствия</param>
		/// <returns>В случаи конфликта вернет </returns>
		public bool FindConflict(Interfaces.IParameter parameter)
		{
			// Only an enabled parameter reports a conflict, and only against another geozone
			// parameter with the same zone id and the same condition.
			return IsEnabled && parameter is GeozoneParameter && ((GeozoneParameter)parameter).ConditionsUse == ConditionsUse && ((GeozoneParameter)parameter).GeozoneId == GeozoneId;
		}

		/// <summary>
		/// Соответствие услуге для заданного входного параметра
		/// </summary>
		/// <param name="driverPosition">Позиция водителя</param>
		/// <param name="funcMatch">Функция проверки принадлжености геозоне</param>
		/// <returns></returns>
		public bool IsMatch(LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch)
		{
			// Membership is decided entirely by the supplied function; this method only passes the
			// zone id, condition and position through.
			return funcMatch(GeozoneId, ConditionsUse, driverPosition);
		}

		/// <summary>
		/// Переопределение вывода наименование параметра
		/// </summary>
		/// <returns>Наименование параметра</returns>
		public override string ToString()
		{
			// The output mirrors the "id-condition" form that Parse reads.
			return string.Format("{0}-{1}", GeozoneId, ConditionsUse);
		}

		/// <summary>
		/// Получить описание значения параметра
		/// </summary>
		/// <returns></returns>
		public string GetDetails()
		{
			string conditions = string.Empty;

			switch (ConditionsUse)
			{
				case ConditionsUseGeozone.In:
					conditions = "В";
					break;
				case ConditionsUseGeozone.OnBorder:
					conditions = "По границе";
					break;
				case ConditionsUseGeozone.Out:
					conditions = "За";
					break;
			}

			// When the zone id has no known district name, the whole description is empty, even if
			// the condition is set.
			string district = DistrictHelper.GetDistrictNameById(GeozoneId);
			if (string.IsNullOrEmpty(district))
				return string.Empty;

			return string.Format("{0} {1}; ", conditions, district);
		}


		#endregion
	}
}
