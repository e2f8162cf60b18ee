using System;

namespace SyteZa.Common.Exceptions
{

    /// <summary>
    /// Remote exception
    /// </summary>
    public class RemoteException : CommonException
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public RemoteException() : base()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public RemoteException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner exception</param>
        public RemoteException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Get inner exception of the given type
        /// </summary>
        /// <param name="exception">Exception</param>
        /// <param name="exceptionType">Exception type</param>
        public static Exception GetInnerException(Exception exception, Type exceptionType)
        {
            return Mitevo.Common.Exceptions.ExceptionHelper.GetInnerException(exception, exceptionType);
        }
        #endregion


        #region Public properties

        /// <summary>
        /// Get or set remote type name
        /// </summary>
        public string RemoteTypeName { get; set; }

        /// <summary>
        /// Get type name
        /// </summary>
        internal string TypeName
        {
            get
            {
                // Falls back to the local runtime type when no remote name was recorded.
                return (RemoteTypeName ?? GetType().FullName);
            }
        }
        #endregion


        #region Public methods

        /// <summary>
        /// Get string representation
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            string toReturn = Message;
            // A null or empty message prints the type name alone, otherwise "TypeName: message".
            toReturn = string.IsNullOrEmpty(toReturn) ? TypeName : TypeName + ": " + toReturn;
            if (InnerException != null)
            {
                // The inner exception prints through its own ToString, so a nested remote
                // exception also shows its remote type and trace.
                toReturn = toReturn + " ---> " + InnerException + Environment.NewLine + "   --- End of inner exception stack trace ---";
            }
            // This uses the overridden property, so a remote trace is printed when set.
            if (StackTrace != null)
            {
                toReturn = toReturn + Environment.NewLine + StackTrace;
            }
            return toReturn;
        }
        #endregion
    }
}
