using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using DORLELIO.WindowsMobile.GPS.Positions;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// A GPS source read on its own thread. Open makes the stop event the thread waits on, Close
    /// signals it, waits for the thread and closes the event and the log writer.
    /// </summary>
    public abstract class GpsCommon
    {
        /// <summary>
        /// How long a blocking port call may take before it is reported, and how long Close waits
        /// for the reading thread.
        /// </summary>
        private const int OperationTimeout = 10000;

        public event Action<GpsDeviceState> OnDeviceStateChanged;
        public event Action<GpsPositionCommon> OnLocationChanged;
        public event Action<Exception> OnGpsError;
        public event Action OnGpsStarted;
        public event Action OnGpsStopped;
        public event Action<GpsConnectionType> OnUsingGpsFailed;

        private readonly object m_sync = new object();
        private readonly Timer m_timer;

        protected GpsCommon()
        {
            m_timer = new Timer(state => InvokeOnGpsError(new TimeoutException("The GPS port does not answer")), null, Timeout.Infinite, Timeout.Infinite);
        }

        public abstract bool Opened { get; }

        protected IntPtr StopHandle { get; private set; }

        protected Thread GpsThread { get; set; }

        /// <summary>
        /// The raw log (SetFile); null when nothing is recorded.
        /// </summary>
        protected TextWriter Writer { get; private set; }

        public virtual void Open()
        {
            StopHandle = GpsUtils.CreateEvent(IntPtr.Zero, true, false, null);
            if (StopHandle == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// Safe to call more than once and from the reading thread itself. When the thread does not
        /// end in time, the event stays open for it and the thread closes it on its way out.
        /// </summary>
        public virtual void Close()
        {
            if (StopHandle != IntPtr.Zero)
                GpsUtils.EventModify(StopHandle, GpsUtils.EVENT_SET);
            Thread thread = GpsThread;
            if (thread != null && thread != Thread.CurrentThread && !thread.Join(OperationTimeout))
                return;
            lock (m_sync)
            {
                if (StopHandle != IntPtr.Zero)
                {
                    GpsApiCe.CloseHandle(StopHandle);
                    StopHandle = IntPtr.Zero;
                }
                if (Writer != null)
                {
                    Writer.Close();
                    Writer = null;
                }
            }
        }

        /// <summary>
        /// Records everything read from the source into file, replacing what the file held.
        /// </summary>
        public void SetFile(string file)
        {
            Writer = new StreamWriter(file, false, Encoding.ASCII) { AutoFlush = true };
        }

        protected abstract void WaitForGpsEvents();

        protected void StartGpsEventThread()
        {
            GpsThread = new Thread(WaitForGpsEvents) { IsBackground = true, Name = "GPS" };
            GpsThread.Start();
        }

        protected void StartTimer()
        {
            m_timer.Change(OperationTimeout, Timeout.Infinite);
        }

        protected void StopTimer()
        {
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        protected void InvokeOnDeviceStateChanged(GpsDeviceState state)
        {
            if (OnDeviceStateChanged != null)
                OnDeviceStateChanged(state);
        }

        protected void InvokeOnLocationChanged(GpsPositionCommon position)
        {
            if (OnLocationChanged != null)
                OnLocationChanged(position);
        }

        protected void InvokeOnGpsError(Exception ex)
        {
            if (OnGpsError != null)
                OnGpsError(ex);
        }

        protected void InvokeOnGpsStarted()
        {
            if (OnGpsStarted != null)
                OnGpsStarted();
        }

        protected void InvokeOnGpsStopped()
        {
            if (OnGpsStopped != null)
                OnGpsStopped();
        }

        protected void InvokeOnUsingGpsFailed(GpsConnectionType type)
        {
            if (OnUsingGpsFailed != null)
                OnUsingGpsFailed(type);
        }
    }
}
