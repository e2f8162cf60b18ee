using System;
using System.Threading;
using Mitevo.Common.Diagnostics;

namespace Mitevo.Common.Threading
{
	/// <summary>
	/// Threads and pool work items whose exceptions are logged through ApplicationLog instead of
	/// ending the process.
	/// </summary>
	public class MonitoredThread
	{
		public MonitoredThread(ThreadStart start)
		{
			Thread = new Thread(() => Run(state => start(), null));
		}

		public Thread Thread { get; private set; }

		public static bool QueueUserWorkItem(WaitCallback callback)
		{
			return QueueUserWorkItem(callback, null);
		}

		public static bool QueueUserWorkItem(WaitCallback callback, object state)
		{
			return ThreadPool.QueueUserWorkItem(s => Run(callback, s), state);
		}

		private static void Run(WaitCallback callback, object state)
		{
			try
			{
				callback(state);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}
	}
}
