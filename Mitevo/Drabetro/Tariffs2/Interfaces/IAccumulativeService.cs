namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Cost entry that keeps a history of values.
    /// </summary>
    public interface IAccumulativeService : ICostService
    {
        HistoryValues HistoryValues { get; }
    }
}
