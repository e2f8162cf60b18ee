/*
 * Runs the program's real start through App.Main, reached by reflection, inside its own message
 * loop. A Settings.xml written first turns off the server, GPS and exit confirmation. An
 * Application.Idle handler does the checks from within that loop: the main window shown and
 * active, the status bar docked at the bottom at StatusBarHeight, a second copy ending with code
 * 0, and a tap on the Exit soft key closing the window so Main returns. Results stay in locals and
 * are asserted only after Main returns, with the gathered log as the failure text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using Mitevo.Common.Diagnostics;
using Xunit;

namespace DraroDor.Tests
{
    public class ClientAppTests
    {
        /// <summary>
        /// Gathers every log line of the run so a failed assertion can show them; the lock covers
        /// writers on other threads.
        /// </summary>
        private class ListLog : ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void AppendLog(LogMessageType type, int priority, string message, string details)
            {
                lock (Lines) Lines.Add(type + ": " + message + " " + details);
            }
        }

        [DllImport("coredll.dll")]
        private static extern int CloseHandle(IntPtr handle);

        [Fact]
        public void StartShowsOrdersWindowInMessageLoopSecondStartEndsAndExitStops()
        {
            string dir = Path.GetDirectoryName(typeof(AppInstance).Assembly.Location);
            string settings = Path.Combine(Path.Combine(dir, "Data"), "Settings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            // No server and no GPS receiver here: the start does not try them; Exit asks nothing.
            File.WriteAllText(settings, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                              "<add key=\"ServerAutoConnect\" value=\"False\" /><add key=\"GPSAutoConnect\" value=\"False\" />" +
                              "<add key=\"ActionConfirmation\" value=\"False\" />" +
                              "</appSettings></configuration>");
            var log = new ListLog();
            ApplicationLog.RegisterLog(log);
            bool shownInLoop = false, statusBar = false, exitedByTap = false;
            int secondStart = -1;
            EventHandler idle = null;
            // Idle is raised more than once and can come before Main's loop has started. The
            // handler therefore waits for the orders form and for Application.Run on the call
            // stack, then unhooks itself so the checks run a single time.
            idle = (s, e) =>
            {
                if (App.Instance == null || App.Instance.OrdersForm == null || !new StackTrace().ToString().Contains("Application.Run"))
                    return;
                Application.Idle -= idle;
                frmOrders orders = App.Instance.OrdersForm;
                shownInLoop = orders.Visible && App.Instance.FormStack.ActiveForm == orders;
                Control bar = orders.Controls.Cast<Control>().Single(c => c.GetType().Name == "StatusBar");
                statusBar = bar.Dock == DockStyle.Bottom && bar.Height == App.Instance.StatusBarHeight;
                // A second copy of the program finds the first one's mutex and ends at once.
                var second = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "DraroDor.exe") + "\"") { UseShellExecute = false });
                // A second copy that does not end within 60 seconds is recorded as -2, which fails
                // the exit code check.
                secondStart = second.WaitForExit(60000) ? second.ExitCode : -2;
                // The right soft key of the status bar (Exit).
                Internals.Tap(bar, bar.Width * 3 / 4, bar.Height / 2);
                exitedByTap = orders.IsDisposed;
                // If the tap did not close the window, Exit(true) still ends the loop, so Main
                // returns and the assertion reports the failed tap.
                if (!exitedByTap)
                    App.Instance.Exit(true);
            };
            Application.Idle += idle;
            try
            {
                typeof(App).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Application.Idle -= idle;
                File.Delete(settings);
                // The program leaves its mutex handle to the end of the process; this one goes on.
                FieldInfo mutex = typeof(App).GetField("AppMutex", BindingFlags.NonPublic | BindingFlags.Static);
                // The field holds the handle as an IntPtr. It is closed here and set to zero so
                // that a later start in this test process finds no handle.
                CloseHandle((IntPtr)mutex.GetValue(null));
                mutex.SetValue(null, IntPtr.Zero);
            }
            string logText = string.Join("\n", log.Lines);
            Assert.True(shownInLoop, logText);
            Assert.True(statusBar, logText);
            Assert.Equal(0, secondStart);
            Assert.True(exitedByTap);
        }
    }
}
