/*
 * Wraps a GPS source behind one set of events and a cached last fix, and falls back to serial-port
 * discovery when a connection fails. Connect builds either a log-file reader or a serial device
 * from the stored port and baud rate, attaches handlers in SetupGpsDevice and opens it. Fixes then
 * flow through OnLocationChanged into Position, LastSpeed, GpsTime and IsPositionValid. A failed
 * intermediate-driver source is retried on the saved serial settings or handed to
 * StartAutoDiscover, which runs the discoverer on a queued work item and reconnects from
 * OnDiscoverFound. AutoDiscover, AutoDiscoverApplied and IsConnecting keep these paths from
 * overlapping, and Disconnect resets them all.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using DORLELIO.WindowsMobile.GPS.Positions;
using SyteZa.DORLELIO.Common;
using Mitevo.Common.Threading;

namespace DORLELIO.WindowsMobile.GPS
{
    public class GPSDevice : IDisposable
    {
        public event Action<GpsDeviceState> OnDeviceStateChanged;
        public event Action<GpsPositionCommon> OnPositionChanged;
        public event Action OnGpsStarted;
        public event Action OnGpsStopped;
        public event Action<Exception> OnError;
        public event Action OnGPSNotFound;
        /// <summary>
        /// Raised with the port and baud rate that discovery found, before a device on them is
        /// opened.
        /// </summary>
        public event Action<string, int> OnDeviceConnectionPortChanged;
        public event Action<string, int, uint> OnDiscoverBaudrate;
        public event Action OnDiscoverStarted;
        public event Action OnDiscoverSuccess;
        public event Action<string, int> OnDiscoverSavedSettings;
        public event Action<string, int> OnDiscoverSystemSettings;
        public event Action OnAutoDiscoverChanged;
        public event Action<Exception> OnDiscoveringError;

        /// <summary>
        /// Current source; replaced on every connect or fallback and set to null by Disconnect.
        /// </summary>
        private GpsCommon Gps { get; set; }
        /// <summary>
        /// Serial settings used by Connect and by the fallback after an intermediate-driver
        /// failure; an empty port or a rate below 110 counts as unset and sends the fallback to
        /// discovery instead.
        /// </summary>
        private string PortName { get; set; }
        private int BaudRate { get; set; }
        /// <summary>
        /// When set, Connect reads fixes from LogFile instead of opening a serial port.
        /// </summary>
        public bool ReadLog { get; set; }
        /// <summary>
        /// When set, each new source is handed LogFile through SetFile in SetupGpsDevice.
        /// </summary>
        public bool WriteLog { get; set; }
        public string LogFile { get; set; }
        /// <summary>
        /// True only when the last fix had valid latitude, longitude and speed; GpsStatus is
        /// derived from it.
        /// </summary>
        public bool IsPositionValid { get; private set; }
        /// <summary>
        /// Created once in the constructor and never replaced; its coordinates are overwritten in
        /// place, so a caller holding this reference sees later updates.
        /// </summary>
        public LatLong Position { get; private set; }
        public float LastSpeed { get; private set; }
        public DateTime GpsTime { get; private set; }
        public GpsDeviceState DeviceState { get; private set; }
        public GPSStatus GpsStatus { get { return IsPositionValid ? GPSStatus.GPS_READY : GPSStatus.GPS_PROBLEM; } }
        /// <summary>
        /// False whenever there is no source, otherwise the source's own Opened flag.
        /// </summary>
        public bool IsConnected { get { return Gps != null ? Gps.Opened : false; } }
        private SerialPortDiscoverCommon Discoverer { get; set; }
        /// <summary>
        /// True while a discovery run is in progress; Connect does nothing while it is set.
        /// </summary>
        public bool AutoDiscover
        {
            get { return isAutoDiscover; }
            private set
            {
                // The change event fires before the new value is stored, so a handler reading the
                // property still sees the old value.
                if (isAutoDiscover != value)
                    if (OnAutoDiscoverChanged != null)
                        OnAutoDiscoverChanged();

                isAutoDiscover = value;
            }
        }
        /// <summary>
        /// Guards Connect against re-entry while a source is being built and opened; changes to it
        /// also raise OnAutoDiscoverChanged.
        /// </summary>
        public bool IsConnecting
        {
            get { return isConnecting; }
            private set
            {
                if (isConnecting != value)
                    if (OnAutoDiscoverChanged != null)
                        OnAutoDiscoverChanged();

                isConnecting = value;
            }
        }
        /// <summary>
        /// Set once discovery has produced a result, so a later serial failure reports GPS not
        /// found instead of discovering again; Connect and Disconnect clear it.
        /// </summary>
        private bool AutoDiscoverApplied { get; set; }
        public bool TurnedOffManually { get; set; }

        private bool isAutoDiscover = false;
        private bool isConnecting = false;

        public GPSDevice()
        {
            PortName = String.Empty;
            BaudRate = 0;

            AutoDiscover = false;
            AutoDiscoverApplied = false;
            IsConnecting = false;

            Discoverer = null;

            IsPositionValid = false;
            GpsTime = DateTime.MinValue;
            LastSpeed = 0;
            Position = new LatLong();

            TurnedOffManually = false;
        }

        private void OnLocationChanged(GpsPositionCommon position)
        {
            try
            {
                // A null fix marks the position invalid but keeps the old coordinates and raises
                // no event.
                if (position == null)
                    IsPositionValid = false;
                else
                {
                    // Coordinates, speed and time are copied even when a field is flagged invalid,
                    // so Position is meaningful only while IsPositionValid is true.
                    this.IsPositionValid = position.LatitudeValid && position.LongitudeValid && position.SpeedValid;
                    this.Position.Longitude = position.Longitude;
                    this.Position.Latitude = position.Latitude;
                    this.LastSpeed = position.Speed;
                    this.GpsTime = position.Time;

                    this.InvokeOnPositionChanged(position);
                }
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
        }
        private void OnDeviceStateChange(GpsDeviceState deviceState)
        {
            try
            {
                // Null states are ignored, so DeviceState keeps the last non-null state.
                if (deviceState != null)
                {
                    this.DeviceState = deviceState;
                    this.InvokeOnDeviceStateChanged(deviceState);
                }
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
        }

        public void Initialize(string port, int baudRate)
        {
            PortName = port;
            BaudRate = baudRate;
        }


        public void Connect()
        {
            // Does nothing while discovery runs, a source is open or another connect is in
            // progress.
            if (AutoDiscover)
                return;

            if (IsConnected)
                return;

            if (IsConnecting)
                return;


            try
            {
                IsConnecting = true;
                // Cleared so that if this new serial connection fails, one discovery run is
                // allowed again.
                AutoDiscoverApplied = false;
                if (ReadLog)
                    Gps = new FileGpsDevice(LogFile);
                else
                    Gps = new SerialGpsDeviceCe(PortName, BaudRate);

                // Handlers are attached before Open so the opening source has its listeners in
                // place from the start.
                SetupGpsDevice();
                Gps.Open();
            }
            catch (Exception ex)
            {
                // A failure while building or opening is reported as an error followed by a stop
                // event.
                InvokeOnError(ex);
                InvokeOnGpsStopped();
            }
            finally
            {
                // IsConnecting covers only the synchronous build and Open, not the later life of
                // the connection.
                IsConnecting = false;
            }
        }

        private void SetupGpsDevice()
        {
            // Called on each new Gps instance before Open; every source gets the same handlers.
            if (Gps == null) return;
            Gps.OnDeviceStateChanged += OnDeviceStateChange;
            Gps.OnLocationChanged += OnLocationChanged;
            Gps.OnGpsError += InvokeOnError;
            Gps.OnGpsStarted += InvokeOnGpsStarted;
            Gps.OnGpsStopped += InvokeOnGpsStopped;

            Gps.OnUsingGpsFailed += OnUsingGpsFailed;

            if (WriteLog)
            {
                Gps.SetFile(LogFile);
            }
        }

        private void OnUsingGpsFailed(GpsConnectionType type)
        {
            try
            {
                // The cached fix is cleared first and an empty position is broadcast to listeners.
                IsPositionValid = false;
                LastSpeed = 0;
                Position.Latitude = 0;
                Position.Longitude = 0;
                this.InvokeOnPositionChanged(new GpsPositionCommon());

                // An intermediate-driver failure falls back to the stored serial settings, or to
                // discovery when they are unset, for example an empty port or BaudRate 0.
                if (type == GpsConnectionType.GpsIntermediateDriver)
                {
                    if (string.IsNullOrEmpty(PortName) || BaudRate < 110)
                        StartAutoDiscover();
                    else
                    {
                        IsConnecting = true;
                        // Unlike Connect, an exception here reaches the outer catch and is
                        // reported only through OnError, without OnGpsStopped.
                        try
                        {
                            Gps = new SerialGpsDeviceCe(PortName, BaudRate);
                            SetupGpsDevice();
                            Gps.Open();
                        }
                        finally
                        {
                            IsConnecting = false;
                        }
                    }
                }
                else 
                if (type == GpsConnectionType.GpsSerial)
                {
                    // A serial failure after discovery has already produced a result ends with
                    // stop and not-found events; otherwise discovery gets one attempt. Other
                    // connection types only clear the fix.
                    if (AutoDiscoverApplied)
                    {
                        InvokeOnGpsStopped();
                        InvokeOnGPSNotFound();
                    }
                    else
                    {
                        StartAutoDiscover();
                    }
                }
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
        }

        private void StartAutoDiscover()
        {
            try
            {
                AutoDiscover = true;

                // A new discoverer is created on each call, seeded with the current port and baud
                // rate.
                Discoverer = new SerialPortDiscoverCe();
                Discoverer.InitDiscover(PortName, BaudRate);
                Discoverer.OnDiscoverStart += OnDiscoverStart;
                Discoverer.OnDiscoverFound += OnDiscoverFound;
                Discoverer.OnDiscoverFinish += OnDiscoverFinish;
                Discoverer.OnDiscoverError += OnDiscoverError;
                Discoverer.OnDiscoverPort += OnDiscoverPort;
                Discoverer.OnDiscoverPortBaudrate += OnDiscoverPortBaudrate;
                Discoverer.OnDiscoverSavedSettings += OnDiscoveringSavedSettings;
                Discoverer.OnDiscoverSystemSettings += OnDiscoveringSystemSettings;
                // Discovery is queued only after every handler is attached; the handlers it raises
                // can therefore run on that worker rather than the caller's thread.
                MonitoredThread.QueueUserWorkItem(new WaitCallback(Discoverer.Discover), null);
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
        }

        private void OnDiscoveringSystemSettings(string port, int baudRate)
        {
            if (OnDiscoverSystemSettings != null)
                OnDiscoverSystemSettings(port, baudRate);
        }

        private void OnDiscoveringSavedSettings(string port, int baudRate)
        {
            if (OnDiscoverSavedSettings != null)
                OnDiscoverSavedSettings(port, baudRate);
        }

        private void OnDiscoverFound(string port, int baudRate)
        {
            // A result with no port or a rate below 110 is treated as not found and nothing is
            // opened.
            if (string.IsNullOrEmpty(port) || baudRate < 110)
            {
                InvokeOnGPSNotFound();
                return;
            }
            
            try
            {
                PortName = port;
                BaudRate = baudRate;

                InvokeOnDeviceConnectionPortChanged();

                // AutoDiscover is cleared and AutoDiscoverApplied set before Open, so a failure of
                // this serial source leads to not-found instead of another discovery run.
                IsConnecting = true;
                AutoDiscover = false;
                AutoDiscoverApplied = true;

                Gps = new SerialGpsDeviceCe(PortName, BaudRate);

                SetupGpsDevice();
                Gps.Open();

                // Success is raised only when Open returned without throwing.
                if (OnDiscoverSuccess != null)
                    OnDiscoverSuccess();
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
                InvokeOnGpsStopped();
            }
            finally
            {
                IsConnecting = false;
            }
        }

        private void OnDiscoverPortBaudrate(string port, int baudRate, uint lastError)
        {
            // Pairs with an empty port or a non-positive rate are not forwarded.
            if (string.IsNullOrEmpty(port) || baudRate <= 0)
                return;

            try
            {
                if (OnDiscoverBaudrate != null)
                    OnDiscoverBaudrate(port, baudRate, lastError);
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }

        }

        private void OnDiscoverPort(string obj)
        {
        }

        private void OnDiscoverError(Exception ex)
        {
            try
            {
                if (OnDiscoveringError != null)
                    OnDiscoveringError(ex);
            }
            catch (Exception ex2)
            {
                InvokeOnError(ex2);
            }
        }

        private void OnDiscoverFinish()
        {
            // Ends discovery with stop and not-found events and marks it applied, so the next
            // serial failure does not restart it.
            AutoDiscover = false;
            AutoDiscoverApplied = true;

            InvokeOnGpsStopped();
            InvokeOnGPSNotFound();
        }

        private void OnDiscoverStart()
        {
            try
            {
                if (OnDiscoverStarted != null)
                    OnDiscoverStarted();
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
        }

        /// <summary>
        /// Same as Disconnect; since all flags are reset, the object can be connected again
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        public void Disconnect()
        {
            try
            {
                // Discovery is stopped only while it is running, and the source closed only while
                // it is open.
                if (Discoverer != null)
                {
                    if (AutoDiscover)
                        Discoverer.StopDiscover();
                }

                if (Gps != null)
                {
                    if (IsConnected)
                        Gps.Close();
                }
            }
            catch (Exception ex)
            {
                InvokeOnError(ex);
            }
            finally
            {
                // State is reset even if stopping or closing threw, and OnGpsStopped is raised on
                // every call, including when nothing was connected.
                Gps = null;
                IsPositionValid = false;
                AutoDiscover = false;
                AutoDiscoverApplied = false;
                IsConnecting = false;
                InvokeOnGpsStopped();
            }
        }

        private void InvokeOnPositionChanged(GpsPositionCommon pos)
        {
            if (OnPositionChanged != null)
                OnPositionChanged(pos);
        }

        private void InvokeOnDeviceStateChanged(GpsDeviceState state)
        {
            if (state == null) return;
            if (OnDeviceStateChanged != null)
                OnDeviceStateChanged(state);
        }

        private void InvokeOnGpsStarted()
        {
            if (OnGpsStarted != null)
                OnGpsStarted();
        }

        private void InvokeOnGpsStopped()
        {
            if (OnGpsStopped != null)
                OnGpsStopped();
        }

        private void InvokeOnGPSNotFound()
        {
            if (OnGPSNotFound != null)
                OnGPSNotFound();
        }

        private void InvokeOnError(Exception ex)
        {
            if (OnError != null)
                OnError(ex);
        }

        private void InvokeOnDeviceConnectionPortChanged()
        {
            if (OnDeviceConnectionPortChanged != null)
                OnDeviceConnectionPortChanged(this.PortName, this.BaudRate);
        }
    }
}
