namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Kind of an offered order in the orders list.
    /// </summary>
    public enum ContainerOrderType
    {
        BourseOrder = 0,
        GeneralOrder,
        AuctionOrder,
        ExternalOrder
    }
}
