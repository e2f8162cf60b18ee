namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Place of a command in the QueueSender: High goes ahead of Middle, Low goes to the end.
    /// </summary>
    public enum CommandPriority : int
    {
        High = 0,
        Middle,
        Low
    }
}
