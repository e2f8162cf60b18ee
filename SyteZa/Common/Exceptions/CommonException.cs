using System;

namespace SyteZa.Common.Exceptions
{

    /// <summary>
    /// Base exception
    /// </summary>
    [Serializable]
    public class CommonException : ApplicationException
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public CommonException() : base()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public CommonException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner exception</param>
        public CommonException(string message, Exception innerException) : base(message, innerException)
        { }
        #endregion


        #region Stack Trace

        /// <summary>
        /// Get stack trace
        /// </summary>
        public override string StackTrace
        {
            // A trace recorded on a remote machine takes precedence over the local one; an empty
            // string counts as set and is returned unchanged.
            get
            {
                if (RemoteStackTrace != null)
                {
                    return RemoteStackTrace;
                }
                else
                {
                    // Without a remote trace, the local trace is reported, which stays null until
                    // the exception is thrown.
                    return base.StackTrace;
                }
            }
        }

        /// <summary>
        /// Get or set remote stack trace
        /// </summary>
        public string RemoteStackTrace { get; set; }
        #endregion
    }
}
