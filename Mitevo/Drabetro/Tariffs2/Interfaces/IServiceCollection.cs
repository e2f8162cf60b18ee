using System.Collections;
using System.Collections.Generic;
using Mitevo.Drabetro.Tariffs2.ServiceCollections;
using System;
using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Non-generic list of cost entries, plus the type of entry held and the group they belong to.
    /// </summary>
    public interface IServiceCollection : IList
    {
        Type ServiceType { get; }
        GroupServiceType GroupService { get; }
        ParameterMeasure ParameterMeasure { get; }
        /// <summary>
        /// The same items typed as ICostService.
        /// </summary>
        IEnumerable<ICostService> Services { get; }
    }
}
