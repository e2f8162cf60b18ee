namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// This class contains methods that adds functionality to the existence classes.
    /// Any application code could use method from this class.
    /// </summary>
    public static class MessageStatusExtension
    {
        /// <summary>
        /// It returns a some message text or constant that correspond to a MessageStatus value.  
        /// </summary>
        public static string MapMessageStatusToString(this MessageStatus status)
        {
            // The key comes from the member name, e.g. MessageStatus.Read gives
            // "MessageStatusRead" and an undefined value 9 gives "MessageStatus9". Renaming a
            // member changes its key.
            return string.Format("MessageStatus{0}", status);
        }
    }
}
