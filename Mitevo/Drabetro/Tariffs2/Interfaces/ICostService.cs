using System.Collections.Generic;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Common shape of every tariff cost entry as seen by the editor and by conflict detection.
    /// </summary>
    public interface ICostService
    {
        object UiEditor { get; set; }
        int CostDecimalCount { get; }
        decimal Cost { get; set; }
        GroupServiceType GroupServiceType { get; }
        ParameterMeasure ParameterMeasure { get; }
        string ParameterConditions { get; }
        string ConditionsMeasure { get; }

        /// <summary>
        /// Проверка на совпадение с группой сущностей
        /// </summary>
        /// <param name="services">список всех сущностей</param>
        bool FindConflict(IEnumerable<ICostService> services);

        /// <summary>
        /// Collection that holds this entry.
        /// </summary>
        IServiceCollection ParentCollection { get; set; }
    }
}
