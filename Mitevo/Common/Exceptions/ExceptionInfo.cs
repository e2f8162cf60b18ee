using System;

namespace Mitevo.Common.Exceptions
{
	/// <summary>
	/// What of an exception travels to the other side: its type name, message, stack trace and
	/// inner exception.
	/// </summary>
	[Serializable]
	public class ExceptionInfo
	{
		private ExceptionInfo()
		{
		}

		public ExceptionInfo(string exceptionType, string message, string stackTrace, ExceptionInfo innerException)
		{
			ExceptionType = exceptionType;
			Message = message;
			StackTrace = stackTrace;
			InnerException = innerException;
		}

		public string ExceptionType { get; private set; }

		public string Message { get; private set; }

		public string StackTrace { get; private set; }

		public ExceptionInfo InnerException { get; private set; }
	}
}
