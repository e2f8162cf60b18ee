#region

using System;
using SyteZa.Win32;
using Mitevo.Common.Diagnostics;

#endregion

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Entering program point
    /// </summary>
    public static class App
    {
        #region Variables

        private static AppInstance m_Instance;
        private static IntPtr AppMutex = IntPtr.Zero;
        private const string AppMutexName = "DraroDor_{BAA5339E-A97A-493d-9BAC-DC76CED9F95B}";

        private const int ErrorAlreadyExists = 183;
        private const uint SwpNoSize = 1;
        private const uint SwpNoMove = 2;
        private const uint SwpShowWindow = 64;

        #endregion

        #region Properties

        public static AppInstance Instance
        {
            get { return m_Instance; }
            private set { m_Instance = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Runs the action through Invoke and logs any exception rather than passing it on. Returns
        /// false only when it throws, and returns true even when Invoke skipped the action.
        /// </summary>
        public static bool SafeInvoke(Action action)
        {
            try
            {
                Invoke(action);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Отображает сообщение на основном окне приложения.
        /// </summary>
        public static void ShowMessageBox(string text, string caption)
        {
            // Does nothing, without error, before Instance or its OrdersForm exists, because
            // Invoke returns early in that case.
            SafeInvoke(() => Instance.ShowMessageBox(text, caption));
        }

        /// <summary>
        /// Performs method invoking from UI thread
        /// </summary>
        public static void Invoke(Action action)
        {
            // With no live OrdersForm the action is dropped silently, so calls made before startup
            // or after the form is disposed have no effect.
            if ((Instance == null) || 
                Instance.OrdersForm == null || 
                Instance.OrdersForm.IsDisposed)
                return;

            if (Instance.OrdersForm.InvokeRequired)
            {
                // Control.Invoke is synchronous. The calling thread blocks until the UI thread has
                // run the action.
                Instance.OrdersForm.Invoke(action);
            }
            else
                action();
        }

        private static void Main()
        {
            try
            {
                // The log is registered first so that failures in the single instance check are
                // recorded too.
                ApplicationLog.RegisterLog(new FileLog(@"\ResidentFlash\MitevoAppLogs"));
                // Returns before the handler is attached and before any instance is created, so a
                // second copy exits without touching shared state.
                if (CheckAlreadyRunning())
                    return;

                // The handler only logs. It does not stop the process from terminating.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

				Instance = new AppInstance();
				Instance.Initialization();
				// Run blocks until the application ends, and the finally block releases the mutex
				// afterwards.
				Instance.Run();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            finally
            {
                try
                {
                    // AppMutex is nonzero whenever CreateMutex returned a handle, including in a
                    // copy that found it already existing.
                    if (AppMutex != IntPtr.Zero)
                        WinAPI.ReleaseMutex(AppMutex);
                }
                catch (Exception ex)
                {
                    ApplicationLog.LogException(ex);
                }
            }
        }

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ApplicationLog.LogUserError(e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Проверяет, не запущена ли уже копия приложения. Если запущена,
        /// окно этой копии выводится поверх остальных окон.
        /// </summary>
        /// <returns>true если приложение уже запущено, false в противном случае</returns>
        private static bool CheckAlreadyRunning()
        {
            // Asks for initial ownership of a named mutex. If the name already exists, the handle
            // opens the existing mutex and the last error is set to 183.
            AppMutex = WinAPI.CreateMutex(IntPtr.Zero, true, AppMutexName);
            // Has to be read straight after CreateMutex, before another native call can overwrite
            // the error code.
            int lastErrorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            if (lastErrorCode == ErrorAlreadyExists)
            {
                uint processId = ProcessEnumerator.GetProcessIdByName(@"DraroDor.exe");
                // When no process with that name is found, this still reports the application as
                // running, so this copy quits without raising a window.
                if (processId == 0)
		        {
                    return true;
                }
                
                IntPtr hWnd = ProcessEnumerator.GetWindowByProcessId(processId);
                if (hWnd != IntPtr.Zero)
                {
                    // A handle value of -1 with SetWindowPos means topmost. The flags keep size
                    // and position and only show the window.
                    IntPtr hWndInsertAfter = new IntPtr(-1);
                    uint wFlags = SwpNoSize | SwpNoMove | SwpShowWindow;
                    WinAPI.SetWindowPos(hWnd, hWndInsertAfter, 0, 0, 0, 0, wFlags);
                }
                return true;
            }

            return false;
        }

        #endregion
    }
}
