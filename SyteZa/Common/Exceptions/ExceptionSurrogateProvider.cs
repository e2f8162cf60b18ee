using System;
using Mitevo.Common.Serialization;
using Mitevo.Common.Exceptions;

namespace SyteZa.Common.Exceptions
{
	/// <summary>
	/// Converts exceptions to ExceptionInfo for transport and rebuilds them as RemoteException,
	/// since the original exception type may not exist on the receiving side.
	/// </summary>
	public class ExceptionSurrogateProvider : ILateSurrogateProvider
	{
		#region ISurrogateProvider Members

		public Type GetSurrogateType()
		{
			return typeof(ExceptionInfo);
		}

		static ExceptionInfo GetSurrogate(Exception exception)
		{
			if (exception == null)
			{
				return null;
			}
			// The inner exception chain is converted recursively; the null check ends the
			// recursion.
			return new ExceptionInfo(exception.GetType().FullName, exception.Message, exception.StackTrace, GetSurrogate(exception.InnerException));
		}

		public object GetSurrogate(object realObject)
		{
			Exception exception = (realObject as Exception);
			if (exception == null)
			{
				throw new ArgumentException("realObject must be an exception object");
			}

			return GetSurrogate(exception);
		}

		public Exception GetException(ExceptionInfo surrogate)
		{
			if (surrogate == null)
			{
				return null;
			}

			// The original type name and stack trace are kept as strings on the RemoteException
			// instead of re-creating the original type.
			return new RemoteException(surrogate.Message, GetException(surrogate.InnerException))
					   {
						   RemoteStackTrace = surrogate.StackTrace,
						   RemoteTypeName = surrogate.ExceptionType,
					   };
		}

		public object CreateRealObject(object surrogateObject)
		{
			ExceptionInfo exceptionInfo = (surrogateObject as ExceptionInfo);
			if (exceptionInfo == null)
			{
				throw new ArgumentException("surrogateObject must be an ExceptionInfo object");
			}

			return GetException(exceptionInfo);
		}

		#endregion
	}
}
