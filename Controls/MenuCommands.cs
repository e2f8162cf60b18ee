/*
 * Names every action a menu or menu button can request, so a handler can branch on one value
 * instead of on which control was pressed.
 */
namespace MiteVo.DRABETRO.DriverClient.Controls
{
    /// <summary>
    /// Commands of the menus and menu buttons. None (the default) means no command.
    /// </summary>
    public enum MenuCommands
    {
        /// <summary>
        /// Members take implicit integer values from zero in declaration order, so inserting one
        /// before the end renumbers every member after it.
        /// </summary>
        None,
        ShowInfo,
        PlayMessage,
        AnswerMessage,
        ResendMessage,
        RemoveMessage,
        ClearList,
        CallToCustomer,
        SendAddressToShturman,
        AcceptOrder,
        CancelOrder,
        GoToSettings,
        GoToOrders,
        GoToBourse,
        GoToMessages,
        GoToRegistration,
        ConnectToServer,
        CancelAlarm,
        ReadyToWork,
        StopInWay,
        StartInWay,
        SetStatus,
        GoToSetLocation,
        GoToLogin,
        GoToQiwiBill,
        ShowSpecialServices,
        ShowTravelInfo,
        ChangeUser,
        GoBack,
        Ok,
        Cancel,
        TakeBourseOrder,
        MinimizeApp,
        GoToTaximeter,
        UpdateOrders,
        SendMessageToCustomer,
        RemoveDriverFromDevice,
        ShowOrderMessage,
        ShowCurrentOrder,
        RefuseOrder,
        TurnOnGps,
        GoToCarList,
        GoToUserList,
        Refresh
    }
}
