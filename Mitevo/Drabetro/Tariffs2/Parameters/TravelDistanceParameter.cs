using Mitevo.Drabetro.Tariffs2.Interfaces;


namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    /// <summary>
    /// Параметр "Расстояние поездки"
    /// </summary>
    public class TravelDistanceParameter : IDigitParameter, IParameter
    {
        #region Публичные константы

        /// <summary>
        /// Название параметра "Расстояние поездки"
        /// </summary>
        public const string ParameterName = "TravelDistance";

        #endregion

        #region Публичные свойства

        /// <summary>
        /// Расстояние поездки
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Состояние парамера.
        /// Если true - параметр доступен для использования поиске тарифа.
        /// Если false - параметр не будет доступен для использования поиске тарифа.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Указывает на то, что данный параметр является условием
        /// </summary>
        public bool IsCondition { get; set; }

        #endregion

        #region Конструктор 

        /// <summary>
        /// Used only when the key is missing. Value is 0 and IsEnabled is false, so no conflict is
        /// reported until IsEnabled is set.
        /// </summary>
        private TravelDistanceParameter()
        {
        }
        /// <summary>
        /// Единственный конструктор класса <see cref="TravelDistanceParameter"/>
        /// </summary>
        /// <param name="travelDistance">Расстояние поездки</param>
        private TravelDistanceParameter(int travelDistance)
        {
            // IsCondition is not set here and stays false unless assigned.
            Value = travelDistance;
            IsEnabled = true;
        }

        #endregion

        #region Публичные методы

        /// <summary>
        /// Возвращает строковое представление параметра "Расстояние поездки"
        /// </summary>
        /// <returns>Строковое представление параметра</returns>
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Парсит и возвращает параметр "Расстояние поездки" из необработанных параметров тарифа <var>RawTariffParameter</var>
        /// </summary>
        /// <param name="parameters">Параметры тарифа</param>
        /// <returns>Параметр "Расстояние поездки"</returns>
        public static TravelDistanceParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                return new TravelDistanceParameter();
            }
            var strTravelDistance = parameters.DictionaryParameters[ParameterName];
            // The whole string must be an integer. Text such as "2.5" or a value out of int range
            // throws, while zero and negative values are accepted.
            var travelDistance = int.Parse(strTravelDistance);
            return new TravelDistanceParameter(travelDistance);
        }

        /// <summary>
        /// Определяет конфликт, между текущим эземпляром класса и внешним параметром
        /// </summary>
        /// <param name="parameter">Внешний параметр</param>
        /// <returns>True - конфликт обнаружен. False - конфликт не обнаружен.</returns>
        public bool FindConflict(IParameter parameter)
        {
            // Only exactly equal distances clash, so 5 and 6 do not. The other parameter's
            // IsEnabled is not checked.
            return IsEnabled &&
                   parameter is TravelDistanceParameter &&
                   ((TravelDistanceParameter)parameter).Value == Value;
        }

        #endregion
    }
}
