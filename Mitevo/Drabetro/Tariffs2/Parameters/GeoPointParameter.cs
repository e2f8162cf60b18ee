using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Параметр "Геолокация"
    /// </summary>
    public class GeoPointParameter : IParameter
    {
        #region Public constants

        /// <summary>
        /// Название параметра "Геолокация"
        /// </summary>
        public const string ParameterName = "GeoPoint";

        #endregion

        #region Public properties

        /// <summary>
        /// Состояние парамера.
        /// Если true - параметр доступен для использования поиске тарифа.
        /// Если false - параметр не будет доступен для использования поиске тарифа.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Идентификатор гео точки "Геолокация"
        /// </summary>
        public int GeoPointId { get; set; }

        /// <summary>
        /// Условия использования
        /// </summary>
        public ConditionsUseGeoPoint ConditionsUse { get; set; }

        /// <summary>
        /// Указывает, является ли параметр дополнительным условием.
        /// </summary>
        public bool IsCondition { get { return true; } }

        /// <summary>
        /// Текст параметра "Геолокация"
        /// </summary>
        public String Text { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used only when the settings have no "GeoPoint" key. GeoPointId stays 0 and IsEnabled
        /// stays false, so FindConflict reports nothing until IsEnabled is set.
        /// </summary>
        private GeoPointParameter()
        {
        }

        /// <summary>
        /// Основной конструктор класса <see cref="GeoPointParameter"/>
        /// </summary>
        /// <param name="geoPointId">Идентификатор гео точки</param>
        /// <param name="conditionsUse">Условия использования</param>
        private GeoPointParameter(int geoPointId, ConditionsUseGeoPoint conditionsUse)
        {
            GeoPointId = geoPointId;
            ConditionsUse = conditionsUse;
            // A parsed parameter takes part in conflict checks straight away.
            IsEnabled = true;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Парсит и возвращает параметр "Геолокация" из необработанных параметров тарифа <var>RawTariffParameter</var>
        /// </summary>
        /// <param name="parameters">Параметры тарифа</param>
        /// <returns>Параметр "Геолокация"</returns>
        public static GeoPointParameter Parse(RawTariffParameter parameters)
        {
            // A missing key is not an error. The tariff simply has no geolocation condition and
            // gets a disabled parameter.
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                return new GeoPointParameter();
            }
            var strGeoPoint = parameters.DictionaryParameters[ParameterName];
            // The expected form is "<id>-<condition>", so "12-In" gives GeoPointId 12 and
            // ConditionsUse In. Because the split is on '-', a negative id such as "-5-In" gives
            // three parts and is rejected.
            var tableStrGeoPoint = strGeoPoint.Split('-');
            if (tableStrGeoPoint.Length != 2)
            {
                throw new Exception(string.Format("Incorrect values {0}", ParameterName));
            }
            // int.Parse throws on a non-numeric or out-of-range id. Enum.Parse ignores case, so
            // "12-in" works. It throws on an unknown name or an empty part, as in "12-", and it
            // also accepts numeric text.
            var geoPointId = int.Parse(tableStrGeoPoint[0]);
            var conditionsUse = (ConditionsUseGeoPoint)Enum.Parse(typeof(ConditionsUseGeoPoint), tableStrGeoPoint[1], true);
            return new GeoPointParameter(geoPointId, conditionsUse);
        }

        /// <summary>
        /// Определяет конфликт, между текущим эземпляром класса и внешним параметром
        /// </summary>
        /// <param name="parameter">Внешний параметр</param>
        /// <returns>True - конфликт обнаружен. False - конфликт не обнаружен.</returns>
        public bool FindConflict(IParameter parameter)
        {
            // Only this instance's IsEnabled is checked, not the other parameter's. A clash needs
            // the same geo point and the same direction, so the same point with In and with Out
            // does not clash.
            return IsEnabled &&
                   parameter is GeoPointParameter &&
                   ((GeoPointParameter)parameter).ConditionsUse == ConditionsUse &&
                   ((GeoPointParameter)parameter).GeoPointId == GeoPointId;
        }

        /// <summary>
        /// Сранивает гео-точки текущего параметра с переданным аргументом
        /// </summary>
        /// <param name="geoPointParameter">Переданный аргумент</param>
        /// <returns>True - условия совпдают. False - условия не совпадают</returns>
        public bool IsMatch(GeoPointParameter geoPointParameter)
        {
            // Matching uses the conflict rule, so a disabled instance never matches.
            return FindConflict(geoPointParameter);
        }

        /// <summary>
        /// Возвращает строкове описание экземпляра класса <see cref="GeoPointParameter"/>
        /// </summary>
        /// <returns>строковое описание</returns>
        public override string ToString()
        {
            // Gives the same "<id>-<condition>" form that Parse reads, for example "12-In".
            return string.Format("{0}-{1}", GeoPointId, ConditionsUse);
        }

        #region Comparison

        /// <summary>
        /// Проверяет на равенство текущий экземпляр класса <see cref="GeoPointParameter"/> с переданным аргументом
        /// </summary>
        /// <param name="other">Экземпляр для сравнения</param>
        /// <returns>True - экземпляры равны. False - экземпляры не равны</returns>
        public bool Equals(GeoPointParameter other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // IsEnabled is part of equality, so an enabled and a disabled parameter with the same
            // id and direction are not equal.
            return other.IsEnabled.Equals(IsEnabled) &&
                   other.GeoPointId == GeoPointId &&
                   Equals(other.ConditionsUse, ConditionsUse);
        }

        /// <summary>
        /// Проверяет на равенство текущий экземпляр класса <see cref="GeoPointParameter"/> с переданным аргументом
        /// </summary>
        /// <param name="obj">Экземпляр для сравнения</param>
        /// <returns>True - экземпляры равны. False - экземпляры не равны</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type is compared, so an instance of a derived type never equals this one.
            if (obj.GetType() != typeof(GeoPointParameter))
            {
                return false;
            }
            return Equals((GeoPointParameter)obj);
        }

        /// <summary>
        /// Возвращает хэш-код текущего объекта <see cref="GeoPointParameter"/>
        /// </summary>
        /// <returns>хэш-код</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap instead of throwing. The hash uses the same
            // three properties as Equals. They are mutable, so changing one after the object is
            // put in a hash set or dictionary breaks lookup.
            unchecked
            {
                var result = IsEnabled.GetHashCode();
                result = (result * 397) ^ GeoPointId;
                result = (result * 397) ^ ConditionsUse.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Проверяет на равенство текущий экземпляр класса <see cref="GeoPointParameter"/> с переданным аргументом
        /// </summary>
        /// <param name="left">Операнд слева</param>
        /// <param name="right">Операнд справа</param>
        /// <returns>True - экземпляры равны. False - экземпляры не равны</returns>
        public static bool operator ==(GeoPointParameter left, GeoPointParameter right)
        {
            // This calls the static object.Equals, which handles null on either side before
            // calling the override, so == never recurses.
            return Equals(left, right);
        }

        /// <summary>
        /// Проверяет на неравенство текущий экземпляр класса <see cref="GeoPointParameter"/> с переданным аргументом
        /// </summary>
        /// <param name="left">Операнд слева</param>
        /// <param name="right">Операнд справа</param>
        /// <returns>True - экземпляры не равны. False - экземпляры равны</returns>
        public static bool operator !=(GeoPointParameter left, GeoPointParameter right)
        {
            return !Equals(left, right);
        }
        #endregion

        /// <summary>
        /// Возвращает строкове представление экземпляра класса <see cref="GeoPointParameter"/>
        /// </summary>
        /// <returns>Строковое представление параметра</returns>
        public string GetDetails()
        {
            var condition = string.Empty;
            // Any other ConditionsUse value leaves condition empty.
            switch (ConditionsUse)
            {
                case ConditionsUseGeoPoint.In:
                    condition = "В";
                    break;
                case ConditionsUseGeoPoint.Out:
                    condition = "Из";
                    break;
            }

            var geoPath = string.Empty;
            if (string.IsNullOrEmpty(geoPath))
            {
                return string.Empty;
            }
            return string.Format("{0} {1}; ", condition, geoPath);
        }

        #endregion
    }
}
