using System;
using DORLELIO.WindowsMobile.GPS;
using DORLELIO.WindowsMobile.GPS.Positions;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.Enums;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// GPS part of the running client: the receiver, its reconnect, the positions sent to the
    /// server, and the location the driver sets by hand.
    /// </summary>
    public partial class AppInstance
    {
        #region Variables

        private GPSDevice m_gpsDevice;
        private SafeTimer m_gpsReconnectTimer;
        private SafeTimer m_gpsSendTimer;
        private bool m_allowGpsAutoConnect = true;
        private GPSStatus m_sentGpsStatus = GPSStatus.Unknown;

        #endregion

        #region Events

        public event Action GpsStarted;
        public event Action GpsStopped;
        public event Action<GpsPositionCommon> GpsDataReceived;

        #endregion

        #region Properties

        public GPSDevice GpsDevice { get { return m_gpsDevice; } }

        public bool IsGpsConnected
        {
            get { return m_gpsDevice != null && m_gpsDevice.IsConnected; }
        }

        /// <summary>
        /// Holds the GPS reconnect off while false (the preferences form sets it around its file
        /// dialogs); the GPSAutoConnect setting and a manual stop hold it off too.
        /// </summary>
        public bool AllowGpsAutoConnect
        {
            get { return m_allowGpsAutoConnect; }
            set { m_allowGpsAutoConnect = value; }
        }

        /// <summary>
        /// The valid GPS position, or else the last position set by hand (settings LastLatitude and
        /// LastLongitude).
        /// </summary>
        public LatLong LastPos
        {
            get
            {
                if (m_gpsDevice != null && m_gpsDevice.IsPositionValid)
                    return new LatLong(m_gpsDevice.Position);
                return new LatLong(m_settings.GetDouble("LastLatitude"), m_settings.GetDouble("LastLongitude"));
            }
        }

        public LocationType LastLocationType
        {
            get { return ParseSetting("locType", LocationType.Address); }
            set { m_settings.SetValue("locType", value.ToString()); }
        }

        #endregion

        #region GPS

        private void InitializeGpsPart()
        {
            m_gpsDevice = new GPSDevice();
            m_gpsDevice.Initialize(m_settings.GetString("GPSComPort"), m_settings.GetInt("GPSBaudRate"));
            m_gpsDevice.OnPositionChanged += position =>
            {
                if (m_gpsDevice.GpsStatus != m_sentGpsStatus)
                    SendGpsStatus();
                if (GpsDataReceived != null)
                    GpsDataReceived(position);
            };
            m_gpsDevice.OnGpsStarted += () =>
            {
                SendGpsStatus();
                if (GpsStarted != null)
                    GpsStarted();
            };
            m_gpsDevice.OnGpsStopped += () =>
            {
                SendGpsStatus();
                if (GpsStopped != null)
                    GpsStopped();
            };
            m_gpsDevice.OnDeviceConnectionPortChanged += (port, baudRate) =>
            {
                m_settings.SetValue("GPSComPort", port);
                m_settings.SetValue("GPSBaudRate", baudRate);
                m_settings.Save();
            };
            m_gpsDevice.OnError += ex => ApplicationLog.LogUserError("{0}", ex.Message);

            m_gpsReconnectTimer = new SafeTimer(GpsReconnect, Math.Max(1, m_settings.GetInt("GPSReconnectInterval")) * 1000);
            m_gpsSendTimer = new SafeTimer(SendGpsPosition, Math.Max(1, m_settings.GetInt("GPSSendInterval")) * 1000);
        }

        private void StopGpsPart()
        {
            m_gpsReconnectTimer.Dispose();
            m_gpsSendTimer.Dispose();
            m_gpsDevice.Dispose();
        }

        /// <summary>
        /// Opens the receiver off the user interface thread (opening a port blocks).
        /// </summary>
        public void StartGps()
        {
            MonitoredThread.QueueUserWorkItem(state =>
            {
                if (!m_gpsDevice.IsConnected && !m_gpsDevice.IsConnecting)
                    m_gpsDevice.Connect();
            });
        }

        public void StopGps()
        {
            m_gpsDevice.Disconnect();
        }

        private void GpsReconnect()
        {
            if (m_exiting || !m_allowGpsAutoConnect || !m_settings.GetBool("GPSAutoConnect") || m_gpsDevice.TurnedOffManually)
                return;
            if (!m_gpsDevice.IsConnected && !m_gpsDevice.IsConnecting && !m_gpsDevice.AutoDiscover)
                m_gpsDevice.Connect();
        }

        /// <summary>
        /// Every GPSSendInterval seconds the valid position goes to the server; on an order as the
        /// order's location.
        /// </summary>
        private void SendGpsPosition()
        {
            if (!m_authenticated || !IsServerConnected || !m_gpsDevice.IsPositionValid)
                return;
            LatLong position = m_gpsDevice.Position;
            DorlelioCommand command = CurrentOrderId != -1 ? DorlelioCommand.CarLocationOnOrder : DorlelioCommand.CarLocation;
            m_queueSender.Add(command, new object[] { (float)position.Latitude, (float)position.Longitude, m_gpsDevice.LastSpeed,
                                                      (byte)m_gpsDevice.GpsStatus, DateTime.UtcNow }, false);
        }

        private void SendGpsStatus()
        {
            if (!m_authenticated || !IsServerConnected)
                return;
            m_sentGpsStatus = m_gpsDevice.GpsStatus;
            m_queueSender.Add(DorlelioCommand.GPSStatus, new object[] { (byte)m_sentGpsStatus }, false);
        }

        #endregion

        #region Location set by hand

        /// <summary>
        /// Sends a position the driver chose (address, object, taxi stand) and keeps it as the last
        /// position.
        /// </summary>
        public void SendSelectedAddress(LatLong position)
        {
            m_settings.SetValue("LastLatitude", position.Latitude);
            m_settings.SetValue("LastLongitude", position.Longitude);
            m_settings.Save();
            m_queueSender.Add(DorlelioCommand.CarLocation, new object[] { (float)position.Latitude, (float)position.Longitude, 0f,
                                                                         (byte)GPSStatus.Unknown, DateTime.UtcNow }, false);
        }

        /// <summary>
        /// Asks the server to find an address; the places found come back to frmAcceptAddress.
        /// </summary>
        public void SendAddressLocation(AddressInfo address)
        {
            m_queueSender.Add(DorlelioCommand.GeoSelect, new object[] { address }, false);
        }

        /// <summary>
        /// Asks for the taxi stands around the driver; OnTaxiParkingsReceived brings them.
        /// </summary>
        public void SendGetDriverParkings()
        {
            m_queueSender.Add(DorlelioCommand.GetDriverParkings, new object[] { (decimal)m_settings.GetDouble("GeoDataRadius"),
                                                                               m_settings.GetInt("MaxCountBourseOrders") }, false);
        }

        #endregion
    }
}
