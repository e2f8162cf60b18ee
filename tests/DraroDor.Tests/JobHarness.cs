using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;

namespace DraroDor.Tests
{
    /// <summary>The stand-in dispatch server (stubs/DispatchServer) on a free loopback port, with its console.</summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process m_process;
        private readonly List<string> m_lines = new List<string>();
        public readonly int Port;

        /// <summary>Starts the server on a free port, or on the given one (such as the port of a server stopped before).</summary>
        public StandInServer(int port = 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string exe = Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "DispatchServer.exe");
            m_process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_lines) m_lines.Add(e.Data); };
            m_process.BeginOutputReadLine();
            WaitFor("Dispatch server on");
        }

        public string[] Lines { get { lock (m_lines) return m_lines.ToArray(); } }

        /// <summary>Types an operator's command into the server's console.</summary>
        public void Send(string line) { m_process.StandardInput.WriteLine(line); m_process.StandardInput.Flush(); }

        /// <summary>Waits until the server prints a line holding every fragment; returns it.</summary>
        public string WaitFor(params string[] fragments)
        {
            string line = null;
            Harness.Until(() => (line = Lines.LastOrDefault(l => fragments.All(l.Contains))) != null, "server: " + string.Join(" ", fragments));
            return line;
        }

        public void Dispose() { try { m_process.Kill(); } catch (InvalidOperationException) { } m_process.Dispose(); }
    }

    /// <summary>
    /// Runs the program as App.Main starts it, on this thread, with a settings file of its own (and an empty Data
    /// folder), while the script drives it from another thread; then exits it and closes its single-instance mutex.
    /// </summary>
    public static class Harness
    {
        public const int Timeout = 20000;

        [DllImport("coredll.dll")]
        private static extern int CloseHandle(IntPtr handle);

        public static string DataPath { get { return Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "Data"); } }

        private static bool s_keepData;
        private static readonly HashSet<Form> s_answered = new HashSet<Form>();

        /// <summary>Runs the program again as Run does, keeping the files the last run left in its Data folder (such as the saved login).</summary>
        public static void RunAgain(StandInServer server, Action script, params string[] settings)
        {
            s_keepData = true;
            try { Run(server, script, settings); }
            finally { s_keepData = false; }
        }

        /// <summary>Runs the program against the server (null: not connected) with these settings (key, value, ...).</summary>
        public static void Run(StandInServer server, Action script, params string[] settings)
        {
            if (Directory.Exists(DataPath) && !s_keepData)
                Directory.Delete(DataPath, true);
            Directory.CreateDirectory(DataPath);
            var values = new Dictionary<string, string> { { "ServerAutoConnect", server != null ? "True" : "False" },
                { "GPSAutoConnect", "False" }, { "ActionConfirmation", "False" }, { "ServerIpAddress", IPAddress.Loopback.ToString() },
                { "ServerPortNumber", server != null ? server.Port.ToString() : "1" } };
            for (int i = 0; i + 1 < settings.Length; i += 2)
                values[settings[i]] = settings[i + 1];
            File.WriteAllText(Path.Combine(DataPath, "Settings.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                string.Concat(values.Select(v => "<add key=\"" + v.Key + "\" value=\"" + v.Value + "\" />")) + "</appSettings></configuration>");
            Exception failure = null;
            Control quitter = null;
            bool ended = false;
            var thread = new Thread(() =>
            {
                try
                {
                    Until(() => App.Instance != null && App.Instance.OrdersForm != null && App.Instance.OrdersForm.IsHandleCreated, "start");
                    quitter = Ui(() => { var c = new Control(); IntPtr h = c.Handle; return c; });
                    script();
                }
                catch (Exception ex) { failure = ex; }
                finally
                {
                    // Until the program's loop has ended (also after its own Exit): open dialogs are closed first, for an
                    // exit inside a modal loop (such as a message box not shown yet) would end only that loop; then the
                    // program is exited and its loop ended, again while a loop still runs.
                    Control ui = quitter ?? (App.Instance != null ? App.Instance.OrdersForm : null);
                    for (int i = 0; i < 50 && !ended && ui != null; i++)
                    {
                        var modals = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                        foreach (Form modal in modals)
                            try { modal.BeginInvoke((Action)modal.Close); } catch (InvalidOperationException) { }
                        if (modals.Count == 0)
                            try { ui.BeginInvoke((Action)(() => { StopTaximeter(); App.Instance.Exit(true); QuitLoop(ui); })); } catch (InvalidOperationException) { }
                        Thread.Sleep(200);
                    }
                }
            }) { IsBackground = true };
            thread.Start();
            try
            {
                typeof(App).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                ended = true;
                // Quit messages still on their way to it are dropped with its window.
                if (quitter != null)
                    quitter.Dispose();
                FieldInfo mutex = typeof(App).GetField("AppMutex", BindingFlags.NonPublic | BindingFlags.Static);
                CloseHandle((IntPtr)mutex.GetValue(null));
                mutex.SetValue(null, IntPtr.Zero);
            }
            // A script still running here never saw the program (e.g. another instance held the single-instance lock).
            if (!thread.Join(Timeout))
                throw new TimeoutException("the script did not end with the program");
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// A taximeter left running would tick on into the next run (a program alone ends with its process). It is stopped
        /// while the program's loop still runs: its refresh waits for the orders form's thread.
        /// </summary>
        private static void StopTaximeter()
        {
            if (!App.Instance.OrdersForm.IsDisposed)
                try { App.Instance.OrdersForm.ViewTaximetr.StopTaximeter(false); } catch (Exception) { }
        }

        /// <summary>
        /// Ends the innermost message loop of the window's thread. Mono's Application.Exit posts its quit message to the
        /// window of the first thread that made a form in this process, which is not this run's thread when xunit runs
        /// it elsewhere. The window must outlive the message: Mono drops a message whose window is gone.
        /// </summary>
        private static void QuitLoop(Control window)
        {
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            xplat.GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { window.Handle, Enum.ToObject(msg, 0x12), IntPtr.Zero, IntPtr.Zero });
        }

        /// <summary>Waits until the condition holds (checked on the program's UI thread).</summary>
        public static void Until(Func<bool> condition, string what, int timeout = Timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!(App.Instance != null && App.Instance.OrdersForm != null && App.Instance.OrdersForm.IsHandleCreated ? Ui(condition) : condition()))
            {
                if (watch.ElapsedMilliseconds > timeout)
                    throw new TimeoutException("waited in vain for " + what);
                Thread.Sleep(100);
            }
        }

        public static T Ui<T>(Func<T> f) { return (T)App.Instance.OrdersForm.Invoke(f); }
        public static void Ui(Action a) { App.Instance.OrdersForm.Invoke(a); }

        /// <summary>Waits until the form stack's active form is a T and returns it.</summary>
        public static T Active<T>() where T : Form
        {
            T form = null;
            Until(() => (form = App.Instance.FormStack.ActiveForm as T) != null && form.Visible, "active " + typeof(T).Name);
            return form;
        }

        /// <summary>Logs in on the login screen as a driver does: taps a driver of the list (the first one), then his first car.</summary>
        public static void LogIn(int driver = 0)
        {
            var form = Active<frmUserSelection>();
            TapLoginRow(form, 1, driver);
            TapLoginRow(form, 2, 0);
            Until(() => App.Instance.IsUserAuthenticated && App.Instance.FormStack.ActiveForm is frmOrders, "logged in");
        }

        /// <summary>Taps a row of the login screen's list once it shows data (row -1: the last one, "another ...").</summary>
        public static void TapLoginRow(frmUserSelection form, int step, int row)
        {
            var list = Internals.Field<SyteZa.Windows.Forms.CustomListBox>(form, "listBoxSelect");
            Until(() => form.Step == step && list.Items.Count > 1, "login step " + step);
            Ui(() => list.SelectedIndex = row < 0 ? list.Items.Count - 1 : row);
            Internals.Call(form, "listBoxSelect_MouseDown", list, null);
        }

        /// <summary>Waits for an open form of type T (such as a dialog) and returns it.</summary>
        public static T Open<T>() where T : Form
        {
            T form = null;
            Until(() => (form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible)) != null, "open " + typeof(T).Name);
            return form;
        }

        /// <summary>Waits for a message box, returns its caption and text, and answers it with the given result.</summary>
        public static string MessageBox(DialogResult answer = DialogResult.OK)
        {
            Form box = null;
            // A box already answered may still be open for a moment: it is not taken again.
            Until(() => (box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible && !s_answered.Contains(f))) != null, "message box");
            s_answered.Add(box);
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            string shown = Ui(() => box.Text + ": " + (text != null ? text.GetValue(box) : ""));
            Ui(() => { box.DialogResult = answer; box.Close(); });
            return shown;
        }
    }

    /// <summary>The program's own members as the tests reach them: fields and properties, and handlers run on its thread.</summary>
    public static class Internals
    {
        public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>A field or property of the object's type or of its base types.</summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, Any);
                if (p != null) return (T)p.GetValue(o, null);
            }
            throw new MissingMemberException(name);
        }

        /// <summary>Calls a method of the object's type or of its base types on the program's thread; an event handler called with no arguments gets (the object, EventArgs.Empty).</summary>
        public static object Call(object o, string method, params object[] args)
        {
            return Harness.Ui(() => Invoke(o, method, args));
        }

        /// <summary>Runs a method later on the program's thread: for those that end in a modal message box or form.</summary>
        public static void Post(object o, string method, params object[] args)
        {
            App.Instance.OrdersForm.BeginInvoke((Action)(() => Invoke(o, method, args)));
        }

        /// <summary>Taps the control at (x, y) as a finger does: button down and up, each through its window procedure.</summary>
        public static void Tap(Control c, int x, int y)
        {
            foreach (int msg in new[] { 0x0201, 0x0202 })   // WM_LBUTTONDOWN, WM_LBUTTONUP
                Call(c, "WndProc", Message.Create(c.Handle, msg, (IntPtr)(msg == 0x0201 ? 1 : 0), (IntPtr)((y << 16) | x)));
        }

        /// <summary>Types the text key by key (WM_CHAR), each key to the form's control that has the focus then.</summary>
        public static void TypeKeys(ContainerControl form, string text)
        {
            foreach (char key in text)
                Call(form.ActiveControl, "WndProc", Message.Create(form.ActiveControl.Handle, 0x0102, (IntPtr)key, IntPtr.Zero));
        }

        private static object Invoke(object o, string method, object[] args)
        {
            MethodInfo m;
            for (Type t = o.GetType(); (m = t.GetMethod(method, Any)) == null; t = t.BaseType) { }
            return m.Invoke(o, args.Length == 0 && m.GetParameters().Length == 2 ? new[] { o, EventArgs.Empty } : args);
        }
    }
}
