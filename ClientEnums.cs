namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Pages of the main screen in swipe order; frmOrders wraps from the last to the first.
    /// </summary>
    public enum PageTypes
    {
        OrdersPage,
        MessagesPage,
        BoursePage
    }

    /// <summary>
    /// Where a message belongs: the chat between drivers and dispatchers or the messages of an
    /// order. Saved as an int with the message.
    /// </summary>
    public enum CorrespondenceType
    {
        Undefined,
        Chat,
        Messaging
    }

    /// <summary>
    /// Content of a message. Saved as an int with the message.
    /// </summary>
    public enum MessageType
    {
        Text,
        Voice,
        TextOrderRush,
        TextOrderPreliminary,
        VoiceOrderRush,
        VoiceOrderPreliminary
    }

    /// <summary>
    /// Keyboard used for text entry, in the order of the preferences combo box.
    /// </summary>
    public enum KeyboardType
    {
        Standard,
        Custom
    }

    /// <summary>
    /// Font size of the messages, in the order of the preferences combo box.
    /// </summary>
    public enum FontSize
    {
        Large,
        Medium,
        Small
    }

    /// <summary>
    /// How a form left the stack, passed to FormStack.Pop as the number of forms to pop.
    /// </summary>
    public enum FormAction
    {
        FORM_OK = 1
    }

    /// <summary>
    /// How the driver gives his location by hand, in the order frmSendPosition cycles through.
    /// Saved by name in the setting "locType".
    /// </summary>
    public enum LocationType
    {
        Address,
        PostCode,
        ObjectName,
        TaxiParking
    }

    /// <summary>
    /// Names of settings read in more than one place.
    /// </summary>
    public static class SettingKeys
    {
        public const string LOCCurrentCity = "LOCCurrentCity";
        public const string LOCCurrentCountry = "LOCCurrentCountry";
    }

    /// <summary>
    /// A screen kept in the FormStack.
    /// </summary>
    public interface IStackable
    {
        void UpdateData();
        void RealignControls();
        void CommitAction(int action);
    }
}
