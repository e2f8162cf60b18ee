namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// Stage of an order the driver reports; a byte on the old wire protocol, its name over
    /// RemoteCommand.
    /// </summary>
    public enum OrderStatus : int
    {
        Closed = 0,
        Completing,
        WaitingTender,
        ClientOnBoard,
        MobileFailure
    }
}
