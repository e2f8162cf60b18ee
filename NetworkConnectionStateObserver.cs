using System;
using Mitevo.Common.Threading;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.ExecuteResult;
using System.Threading;
using System.Windows.Forms;


namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// A single shared instance watches server traffic. Callers report traffic through
    /// NetworkEventHappen.
    /// </summary>
    public class NetworkConnectionStateObserver
    {
        public event Action OnNetworkEventTimeout;
        public event Action OnDisconnect;

        DateTime m_lastNetworkEventTime;
        object m_LockObj = new object( );
        SafeTimer m_internalTimer;
        TimeSpan m_period;
        static NetworkConnectionStateObserver m_instance;
        bool m_TimeoutDetected = false;

        #region Constructor
        private NetworkConnectionStateObserver( )
        {
        }
        #endregion

        public static NetworkConnectionStateObserver Instance
        {
            get
            {
                // Locking on the type keeps two threads from each creating an instance on first
                // use.
                lock(typeof(NetworkConnectionStateObserver))
                {
                    if (m_instance == null)
                        m_instance = new NetworkConnectionStateObserver();
                    return m_instance;
                }
            }
        }

        /// <summary>
        /// Starts timer for observing. Period of inactivity must be set
        /// </summary>
        /// <param name="period">Period of inactivity</param>
        public void Start(TimeSpan period)
        {
            lock (m_LockObj)
            {
                m_period = period;
                // Resetting the clock here means a Start after a long pause does not report a
                // timeout at once.
                m_lastNetworkEventTime = DateTime.Now;
                // The timer ticks every 10000 ms, so detection lags the real silence by up to 10
                // seconds. Calling Start again disposes the old timer before replacing it.
                if (m_internalTimer != null)
                    m_internalTimer.Dispose();
                m_internalTimer = new SafeTimer(new Action(TimerCallback), 10000);
            }
        }

        public void Stop()
        {
            lock (m_LockObj)
            {
                if (m_internalTimer == null)
                    return;
                m_internalTimer.Dispose();
                m_internalTimer = null;
            }
        }

        /// <summary>
        /// Invoked by timer. When there is no connection or no activity in network,
        /// calls event OnNetworkEventTimeout() first and OnDisconnect() afterwards
        /// </summary>
        private void TimerCallback()
        {
            try
            {
                // Either a lost server link or a silence longer than m_period counts. The first
                // tick that sees it raises OnNetworkEventTimeout, and the next tick that still
                // sees it raises OnDisconnect. So a disconnect follows a timeout by at least one
                // timer tick.
                if (!App.Instance.IsServerConnected || DateTime.Now - m_lastNetworkEventTime > m_period)
                {
                    if (m_TimeoutDetected)
                        invokeOnDisconnect();
                    else
                    {
                        m_TimeoutDetected = true;
                        invokeOnNetworkEventTimeout();
                    }
                }
            }
            catch (Exception e)
            {
                // Handler exceptions are logged and dropped so a faulty subscriber cannot stop the
                // observer. m_TimeoutDetected is already set when that happens.
                ApplicationLog.LogException(e);
            }
        }
        
        public void NetworkEventHappen()
        {
            // This is not taken under m_LockObj, and the timer callback reads both fields without
            // it. Only a later tick sees the reset.
            m_lastNetworkEventTime = DateTime.Now;
            m_TimeoutDetected = false;
        }

        #region EventInvokors
        private void invokeOnDisconnect()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null call.
            Action handler = OnDisconnect;
            if (handler != null)
                handler();
        }

        private void invokeOnNetworkEventTimeout()
        {
            Action handler = OnNetworkEventTimeout;
            if (handler != null)
                handler();
        }
        #endregion
    }
}
