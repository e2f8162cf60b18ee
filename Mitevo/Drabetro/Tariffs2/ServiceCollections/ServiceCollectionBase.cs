using System;
using System.Collections.Generic;
using System.Linq;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.ServiceCollections
{
    /// <summary>
    /// Base for the typed tariff service lists; it exposes the element type and a non-generic view
    /// so callers can handle every collection alike.
    /// </summary>
    public abstract class ServiceCollectionBase<TICostService> : List<TICostService>, Interfaces.IServiceCollection
        where TICostService : ICostService
    {
        public abstract GroupServiceType GroupService { get; }
        public abstract ParameterMeasure ParameterMeasure { get; }

        public Type ServiceType
        {
            get { return typeof (TICostService); }
        }

        public IEnumerable<ICostService> Services
        {
            // Cast is lazy, so the sequence reflects the list's contents at the time it is
            // enumerated.
            get { return this.Cast<ICostService>(); }
        }
    }
}
