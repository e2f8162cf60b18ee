using System;

namespace Mitevo.Common.Exceptions
{
	public static class ExceptionHelper
	{
		/// <summary>
		/// The exception itself or the first of its inner exceptions of the given type, else null.
		/// </summary>
		public static Exception GetInnerException(Exception exception, Type exceptionType)
		{
			for (var current = exception; current != null; current = current.InnerException)
			{
				if (exceptionType.IsInstanceOfType(current)) return current;
			}
			return null;
		}
	}
}
