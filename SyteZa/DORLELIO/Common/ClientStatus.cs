namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// State of a driver's device: the connection states first, then the driver's work states.
    /// Values run from 0 without gaps, because Statistics keeps one time slot per value and
    /// indexes it by the value. On the old wire protocol it travels as a byte or an Int32, over
    /// RemoteCommand as its name.
    /// </summary>
    public enum ClientStatus : int
    {
        Unknown = 0,
        Offline,
        Connecting,
        Authentification,
        Authentificated,
        CammandOwner,
        UserApproval,
        FileReadOnly,
        New,
        Free,
        Busy,
        Busy_driverAlarm,
        Busy_driverBreak,
        FreeExecutingOrder,
        InCustomerWay,
        InWork1,
        InWork2,
        InWork3,
        StopPlace,
        InCustomerPlace,
        Unavailable,
        Alarm,
        DriverBrokeDown,
        InWayToClient,
        InWayToPoint,
        FreeButGetOrder,
        WaitingClient,
        DriverPrepareNotToGo,
        DriverPrepareToGo,
        OrderProcessingGGAD,
        ReferenceRequest,
        RunningScript,
        OrderServicePreparation,
        OrderConfirmed,
        CustomerOnBoard,
        Assigned,
        WaitingForCustomer,
        Pause
    }
}
