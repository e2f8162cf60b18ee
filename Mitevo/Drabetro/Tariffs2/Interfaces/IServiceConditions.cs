using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Calendar, geo and time conditions shared by cost entries.
    /// </summary>
    public interface IServiceConditions
    {
        MutexCalendarParameter MutexCalendarParameter { get; }
        MutexGeoParameter MutexGeoParameter { get; }
        TimeRangeParameter TimeRange { get; }
    }
}
