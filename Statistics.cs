using System;
using System.Windows.Forms;

using SyteZa;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Tracks traffic counters and how long the client spent in each status, and raises InfoChanged
    /// whenever any of them changes.
    /// </summary>
    public class Statistics
    {
        private long m_bytesReceived;
        private long m_bytesSent;
        private ClientStatus m_clientStatus;
        private DateTime m_lastStatusTime;
        private TimeSpan[] m_clientStatusTime;
        private Timer m_timerAuxiliary;

        public event EventHandler InfoChanged;

        public Statistics()
        {
            m_bytesReceived = 0;
            m_bytesSent = 0;
            m_clientStatus = default(ClientStatus);
            // One slot more than the number of enum values; indexing by the status cast to int
            // assumes the values run from zero without large gaps, otherwise the index goes out of
            // range.
            m_clientStatusTime = new TimeSpan[ EnumEx.GetValues(typeof(ClientStatus)).Length + 1 ];
            m_lastStatusTime = DateTime.Now;

            // A Windows Forms timer raises Tick on the thread that owns the message loop, so this
            // class must be created and used on the UI thread.
            m_timerAuxiliary = new Timer();
            m_timerAuxiliary.Tick += new EventHandler(timerAuxiliary_Tick);
            // Every 5000 ms the time spent so far in the current status is added, so readers see
            // the running status time grow without a status change.
            m_timerAuxiliary.Interval = 5000;
            m_timerAuxiliary.Enabled = true;
        }

        public long BytesReceived
        {
            get { return m_bytesReceived; }
            set {
                m_bytesReceived = value;
                // Raised with null event arguments; handlers must not read them.
                if (InfoChanged != null)
                    InfoChanged(this, null);
            }
        }

        public long BytesSent
        {
            get { return m_bytesSent; }
            set {
                m_bytesSent = value;
                if (InfoChanged != null)
                    InfoChanged(this, null);
            }
        }

        public ClientStatus ClientStatus
        {
            get { return m_clientStatus; }
            set {
                // Setting the same status again does nothing and raises no event, so the running
                // interval is not split.
                if (m_clientStatus != value)
                {
                    // Time is charged to the status being left, before the field changes;
                    // reversing these lines would credit the interval to the new status.
                    m_clientStatusTime[(int)m_clientStatus] += DateTime.Now - m_lastStatusTime;                    
                    m_clientStatus = value;
                    // Restarting the interval here keeps each span counted once; the timer tick
                    // relies on the same rule.
                    m_lastStatusTime = DateTime.Now;
                    if (InfoChanged != null)
                        InfoChanged(this, null);
                }                
            }
        }

        /// <summary>
        /// Returns only time already booked; up to 5000 ms in the current status may not be
        /// included yet.
        /// </summary>
        public TimeSpan ClientStatusTime(ClientStatus clientStatus)
        {
            return m_clientStatusTime[(int)clientStatus];
        }

        private void timerAuxiliary_Tick(object sender, EventArgs e)
        {
            // Adds the elapsed slice and restarts the interval, so 12 s in one status appears as
            // roughly 5 + 5 + 2 s across ticks and the status change.
            m_clientStatusTime[(int)m_clientStatus] += DateTime.Now - m_lastStatusTime;
            m_lastStatusTime = DateTime.Now;
            if (InfoChanged != null)
                InfoChanged(this, null);
        }
    }
}
