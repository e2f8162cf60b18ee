using System;
using System.Threading;

namespace Mitevo.Common.Threading
{
    /// <summary>
    /// Runs work on a pool thread and delivers the result on the main thread through the registered
    /// handler.
    /// </summary>
    public static class AsyncAction
    {
        private static IMainThreadHandler m_mainThreadHandler;

        public static void InitHandler(IMainThreadHandler handler)
        {
            m_mainThreadHandler = handler;
        }

        private static int m_actionId = 1;
        public static void Run<T>(Func<T> func, Action<Exception, T> complete)
        {
            MonitoredThread.QueueUserWorkItem(state =>
            {
                Exception exception = null;
                T value = default(T);
                try
                {
                    value = func();
                }
                catch (Exception exc)
                {
                    exception = exc;
                }

                if (m_mainThreadHandler == null)
                {
                    // Without a handler, the callback runs on the worker thread and receives an
                    // error even if func succeeded.
                    complete(exception ?? new Exception("m_mainThreadHandler -> Invoke InitHandler"), value);
                    return;
                }

                m_mainThreadHandler.InvokeInMainThread(() =>
                {
                    complete(exception, value);
                });
            });
        }
    }
}
