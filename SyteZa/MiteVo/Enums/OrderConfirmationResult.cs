namespace SyteZa.MiteVo.Enums
{
    /// <summary>
    /// The server's answer to a driver confirming an order.
    /// </summary>
    public enum OrderConfirmationResult : int
    {
        Unknown = 0,
        Ok,
        Fail
    }
}
