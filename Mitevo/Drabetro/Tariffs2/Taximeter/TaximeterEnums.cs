namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    /// <summary>
    /// How the taximeter was started.
    /// </summary>
    public enum WorkMode
    {
        ExecutionOrder = 0,
        ManualStarting = 1,
        Unknown = 2,
        Waiting,
        Modeling,
        Normal,
        Stop,
        Move,
        Manual
    }

    /// <summary>
    /// Taximeter trip state.
    /// </summary>
    public enum TaximeterStatus
    {
        Free = 0,
        WaitingForCustomer = 1,
        Work = 2,
        Finish = 3
    }
}
