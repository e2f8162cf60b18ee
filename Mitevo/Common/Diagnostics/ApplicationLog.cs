using System;
using System.Collections.Generic;

namespace Mitevo.Common.Diagnostics
{
	/// <summary>
	/// Fans each message out to every registered sink; the sink list is guarded by locking on
	/// itself.
	/// </summary>
	public static class ApplicationLog
	{
		private readonly static List<ILog> m_logs = new List<ILog>();

		public const int HighPriority = 0;
		public const int NormalPriority = 1;
		public const int DebugPriority = 2;

		public static void AppendLog(LogMessageType type, int priority, string message, object[] parameters, string details)
		{
			// Formatting happens only when parameters are given, so a message containing braces
			// but no parameters is passed through unchanged.
			string logMessage = (parameters != null && parameters.Length > 0 ? string.Format(message, parameters) : message);
			// Sinks are called while the lock is held, so a sink that registers or unregisters a
			// log from inside AppendLog will modify the list during enumeration.
			lock (m_logs)
			{
				foreach (ILog log in m_logs)
				{
					log.AppendLog(type, priority, logMessage, details);
				}
			}
		}

		public static void AppendLog(LogMessageType type, int priority, string message, string details)
		{
			AppendLog(type, priority, message, null, details);
		}

		public static void AppendLog(LogMessageType type, int priority, string format, object[] parameters)
		{
			AppendLog(type, priority, format, parameters, null);
		}

		/// <summary>
		/// Messages logged with an explicit type default to high priority (0); lower numbers mean
		/// higher priority.
		/// </summary>
		public static void AppendLog(LogMessageType type, string format, params object[] parameters)
		{
			AppendLog(type, HighPriority, format, parameters, null);
		}

		public static void AppendLog(int priority, string format, params object[] parameters)
		{
			AppendLog(LogMessageType.Information, priority, format, parameters, null);
		}

		public static void AppendLog(string format, params object[] parameters)
		{
			AppendLog(LogMessageType.Information, NormalPriority, format, parameters, null);
		}

		public static void LogException(Exception exception)
		{
			LogException(NormalPriority, exception);
		}

		static void LogException(int priority, Exception exception)
		{
			lock (m_logs)
			{
				foreach (ILog log in m_logs)
				{
					LogHelper.LogException(log, priority, exception);
				}
			}
		}

		public static void LogUserInformation(string format, params object[] parameters)
		{
			AppendLog(LogMessageType.Information, NormalPriority, format, parameters, null);
		}

		public static void LogUserError(string format, params object[] parameters)
		{
			AppendLog(LogMessageType.Error, NormalPriority, format, parameters, null);
		}

		public static void LogDebugInformation(string format, params object[] parameters)
		{
			// Debug output uses priority 2, the least urgent level.
			AppendLog(DebugPriority, format, parameters);
		}

		public static void LogSystemException(Exception exception)
		{
			// System exceptions go out at debug priority, unlike LogException, which uses normal
			// priority.
			LogException(DebugPriority, exception);
		}

		public static void RegisterLog(ILog log)
		{
			lock (m_logs)
			{
				m_logs.Add(log);
			}
		}

		public static void UnregisterLog(ILog log)
		{
			lock (m_logs)
			{
				m_logs.Remove(log);
			}
		}
	}
}
