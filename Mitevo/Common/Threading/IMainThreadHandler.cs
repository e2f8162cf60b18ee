/*
 * Runs an action on the application's main thread.
 */
using System;

namespace Mitevo.Common.Threading
{
	public interface IMainThreadHandler
	{
		void InvokeInMainThread(Action action);
	}
}
