using System;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// Looks for the port and speed of a GPS receiver: first the saved settings, then the system's
    /// GPS settings, then COM1 to COM9 at each usual NMEA speed. A port that cannot be opened is
    /// left after its first speed. The search ends with OnDiscoverFound, or with OnDiscoverFinish
    /// when nothing answers (also after an error); StopDiscover ends it without either.
    /// </summary>
    public abstract class SerialPortDiscoverCommon
    {
        private const int PortCount = 9;
        private static readonly int[] BaudRates = { 4800, 9600, 19200, 38400, 57600, 115200 };

        public event Action OnDiscoverStart;
        public event Action<string, int> OnDiscoverFound;
        public event Action OnDiscoverFinish;
        public event Action<Exception> OnDiscoverError;
        public event Action<string> OnDiscoverPort;
        public event Action<string, int, uint> OnDiscoverPortBaudrate;
        public event Action<string, int> OnDiscoverSavedSettings;
        public event Action<string, int> OnDiscoverSystemSettings;

        private string m_savedPort;
        private int m_savedBaudRate;
        private volatile bool m_stopped;

        protected bool Stopped { get { return m_stopped; } }

        public void InitDiscover(string port, int baudRate)
        {
            m_savedPort = port;
            m_savedBaudRate = baudRate;
        }

        public void StopDiscover()
        {
            m_stopped = true;
        }

        public void Discover(object state)
        {
            bool found = false;
            try
            {
                if (OnDiscoverStart != null)
                    OnDiscoverStart();
                string port;
                int baudRate;
                uint lastError;
                if (!string.IsNullOrEmpty(m_savedPort) && m_savedBaudRate >= 110)
                {
                    if (OnDiscoverSavedSettings != null)
                        OnDiscoverSavedSettings(m_savedPort, m_savedBaudRate);
                    found = TryPort(m_savedPort, m_savedBaudRate, out lastError);
                }
                if (!found && !m_stopped && GetSystemSettings(out port, out baudRate))
                {
                    if (OnDiscoverSystemSettings != null)
                        OnDiscoverSystemSettings(port, baudRate);
                    found = TryPort(port, baudRate, out lastError);
                }
                for (int i = 1; i <= PortCount && !found && !m_stopped; i++)
                {
                    port = "COM" + i;
                    if (OnDiscoverPort != null)
                        OnDiscoverPort(port);
                    for (int j = 0; j < BaudRates.Length && !found && !m_stopped; j++)
                    {
                        found = TryPort(port, BaudRates[j], out lastError);
                        if (lastError != 0)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (OnDiscoverError != null)
                    OnDiscoverError(ex);
            }
            finally
            {
                if (!found && !m_stopped && OnDiscoverFinish != null)
                    OnDiscoverFinish();
            }
        }

        private bool TryPort(string port, int baudRate, out uint lastError)
        {
            bool found = ReadsNmea(port, baudRate, out lastError);
            if (OnDiscoverPortBaudrate != null)
                OnDiscoverPortBaudrate(port, baudRate, lastError);
            if (found && !m_stopped && OnDiscoverFound != null)
                OnDiscoverFound(port, baudRate);
            return found;
        }

        /// <summary>
        /// True when NMEA sentences come from port at baudRate. lastError is the system error when
        /// the port could not be opened or set up, else 0.
        /// </summary>
        protected abstract bool ReadsNmea(string port, int baudRate, out uint lastError);

        /// <summary>
        /// The port and speed the system's GPS settings name, if any.
        /// </summary>
        protected abstract bool GetSystemSettings(out string port, out int baudRate);
    }
}
