using System;
using System.Threading;
using Mitevo.Common.Diagnostics;

namespace Mitevo.Common.Threading
{
	/// <summary>
	/// Calls back every period (first after one period) on a pool thread; a tick that comes while
	/// the previous one still runs is skipped, and exceptions are logged. Stops on Dispose.
	/// </summary>
	public sealed class SafeTimer : IDisposable
	{
		private readonly Action m_callback;
		private readonly Timer m_timer;
		private int m_running;
		private volatile bool m_disposed;

		public SafeTimer(Action callback, int periodMilliseconds)
		{
			m_callback = callback;
			m_timer = new Timer(Tick, null, periodMilliseconds, periodMilliseconds);
		}

		private void Tick(object state)
		{
			if (m_disposed || Interlocked.CompareExchange(ref m_running, 1, 0) != 0) return;
			try
			{
				m_callback();
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
			finally
			{
				m_running = 0;
			}
		}

		public void Dispose()
		{
			m_disposed = true;
			m_timer.Dispose();
		}
	}
}
