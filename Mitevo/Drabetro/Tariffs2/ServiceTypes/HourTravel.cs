using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Класс параметров одного сервиса времени в пути
    /// </summary>
    public class HourTravel : MainCostBase
    {
        #region App

        public override ParameterMeasure ParameterMeasure => ParameterMeasure.Time;
        /// <summary>
        /// Время пути в минутах для текущего сервиса
        /// </summary>
        public decimal TravelMinutesOfThisInstance { get; set; }

        /// <summary>
        /// Использовался ли текущий сервис в таксовке
        /// </summary>
        public bool IsUsedCost { get; set; }

        private HourTravel()
        {
        }

        /// <summary>
        /// All condition parsing is done by the base constructor.
        /// </summary>
        public HourTravel(RawTariffParameter parameter)
            : base(parameter)
        {
        }

        #endregion App
    }
}
