using System;

namespace SyteZa.DORLELIO.Server.Drivers
{
    /// <summary>
    /// A synchronous command got no reply: the server is not connected or did not answer in time.
    /// </summary>
    public class TimeoutException : Exception
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The server answered a command with an error text.
    /// </summary>
    public class RemoteClientException : Exception
    {
        public RemoteClientException(string message)
            : base(message)
        {
        }
    }
}
