namespace SyteZa.WindowsMobile.GPS
{
    using System;

    public class GPSDeviceInfo
    {
        private const uint GPSDevice_Size = 0xd8;
        private byte[] m_data = null;

        public GPSDeviceInfo()
        {
            // The buffer is 0xd8 (216) bytes, the same as the layout size that is also written at
            // offset 4.
            this.m_data = new byte[GPSDevice_Size];
            // The layout starts with Version = 1 at offset 0 and Size = 216 at offset 4; the rest
            // stays zero until the buffer is filled through the implicit byte[] conversion.
            byte[] version = BitConverter.GetBytes(1);
            version.CopyTo(this.m_data, 0);
            byte[] size = BitConverter.GetBytes((int) GPSDevice_Size);
            size.CopyTo(this.m_data, 4);
        }

        /// <summary>
        /// This returns the live buffer and not a copy, so whatever is written into the returned
        /// array shows up in every property getter.
        /// </summary>
        public static implicit operator byte[] (GPSDeviceInfo gpsDevice)
        {
            return gpsDevice.m_data;
        }

        public GPSServiceStatus DeviceState
        {
            get
            {
                return (GPSServiceStatus) BitConverter.ToInt32(this.m_data, 12);
            }
        }

        public string FriendlyName
        {
            get
            {
                // This reads 64 characters (128 bytes) starting at byte 0x58, so it ends at 0xd8,
                // the end of the buffer.
                return this.BitsToString((int) GPSMax.FriendlyName, 0x58);
            }
        }

        public string GPSDriverPrefix
        {
            get
            {
                // This reads 16 characters (32 bytes) at bytes 0x18 to 0x37, which ends exactly
                // where GPSMultiplexPrefix begins.
                return this.BitsToString((int) GPSMax.PrefixName, 0x18);
            }
        }

        public string GPSMultiplexPrefix
        {
            get
            {
                // This reads 16 characters (32 bytes) at bytes 0x38 to 0x57, which ends exactly
                // where FriendlyName begins.
                return this.BitsToString((int) GPSMax.PrefixName, 0x38);
            }
        }

        public DateTime LastDataReceived
        {
            get
            {
                // The low half is cast to uint before the OR. Without that cast, a negative low
                // int would sign-extend and wipe out the high 32 bits.
                int low = BitConverter.ToInt32(this.m_data, 0x10);
                int high = BitConverter.ToInt32(this.m_data, 20);
                // The two halves form a 64-bit FILETIME; for example, high = 1 and low = 0 gives
                // 2^32 ticks of 100 ns each.
                return DateTime.FromFileTimeUtc((((long) high) << 0x20) | (uint) low);
            }
        }

        public GPSServiceStatus ServiceState
        {
            get
            {
                return (GPSServiceStatus) BitConverter.ToInt32(this.m_data, 8);
            }
        }

        public int Size
        {
            get
            {
                return BitConverter.ToInt32(this.m_data, 4);
            }
        }

        public int Version
        {
            get
            {
                return BitConverter.ToInt32(this.m_data, 0);
            }
        }

        /// <summary>
        /// The first argument is a character count and the second is a byte offset, which is the
        /// reverse of the usual (offset, length) order.
        /// </summary>
        private string BitsToString(int count, int offset)
        {
            char[] chars = new char[count];
            for (int i = 0; i < count; i++)
            {
                // Each character is read as two little-endian bytes (UTF-16), so a field of count
                // characters takes count * 2 bytes from offset. A terminating NUL is not cut off,
                // so the string keeps its trailing '\0' characters.
                chars[i] = (char) BitConverter.ToUInt16(this.m_data, offset + (i * 2));
            }
            return new string(chars);
        }
    }
}

namespace DORLELIO.WindowsMobile.GPS
{
    using SyteZa.WindowsMobile.GPS;
    using System;
    using System.Text;

    public class SerialGpsDeviceCe : GpsCommon
    {
        public SerialGpsDeviceCe(string port, int baudRate)
        {
            this.GpsHandle = IntPtr.Zero;
            this.PortName = port;
            // Device names on this platform end with a colon, as in "COM4:", so the colon is added
            // when the caller leaves it out.
            if (!this.PortName.EndsWith(":"))
            {
                this.PortName += ":";
            }
            this.BaudRate = baudRate;
            this.GpsParser = new GpsDataParser();
            this.GpsParser.LocationChanged += new Action<DORLELIO.WindowsMobile.GPS.Positions.GpsPositionCommon>(this.InvokeOnLocationChanged);
        }

        public override void Open()
        {
            try
            {
                this.StartTimer();
                // 0xc0000000 asks for read and write access, and creation disposition 3 opens only
                // an existing port. The timer runs only for the length of the blocking open.
                this.GpsHandle = GpsApiCe.CreateFile(this.PortName, 0xc0000000, 0, IntPtr.Zero, 3, 0, IntPtr.Zero);
                // A failed CreateFile returns -1 (INVALID_HANDLE_VALUE), not zero. A failed open
                // is reported as a failure rather than thrown.
                if (this.GpsHandle != (IntPtr) (-1))
                {
                    base.Open();
                    this.StartGpsEventThread();
                }
                else
                {
                    // Closed first, as a failed read does, so the log file SetFile opened is free for the next device.
                    this.Close();
                    base.InvokeOnUsingGpsFailed(GpsConnectionType.GpsSerial);
                }
            }
            catch (Exception exception)
            {
                this.Close();
                base.InvokeOnUsingGpsFailed(GpsConnectionType.GpsSerial);
                base.InvokeOnGpsError(exception);
            }
            finally
            {
                this.StopTimer();
            }
        }

        public override void Close()
        {
            try
            {
                base.Close();
                // A handle of -1 is not passed to CloseHandle. A handle of zero still goes through
                // to CloseHandle.
                if (this.GpsHandle != (IntPtr) (-1))
                {
                    GpsApiCe.CloseHandle(this.GpsHandle);
                    this.GpsHandle = IntPtr.Zero;
                }
            }
            catch (Exception exception)
            {
                base.InvokeOnGpsError(exception);
            }
        }

        /// <summary>
        /// This runs on the GPS thread. It polls the stop event every 200 ms: a result of 0 means
        /// stop was signalled, -1 means the wait itself failed, and anything else means a read is
        /// attempted.
        /// </summary>
        protected override void WaitForGpsEvents()
        {
            bool failed = false;
            try
            {
                base.InvokeOnGpsStarted();
                try
                {
                    int emptyReads = 0;
                    byte[] lpInBuffer = new byte[0x400];
                    int waitResult = 0;
                    while (true)
                    {
                        // The wait also acts as the pause between reads, which paces the loop at
                        // about one read every 200 ms or less.
                        waitResult = GpsUtils.WaitForSingleObject(this.StopHandle, 200);
                        if (waitResult == -1)
                        {
                            failed = true;
                            return;
                        }
                        if (waitResult == 0)
                        {
                            break;
                        }
                        string data = string.Empty;
                        try
                        {
                            int bytesRead = 0;
                            this.StartTimer();
                            // A read counts only when ReadFile returns nonzero and also returns at
                            // least one byte. Any exception from the read is turned into an empty
                            // read.
                            if ((GpsApiCe.ReadFile(this.GpsHandle, lpInBuffer, 0x400, ref bytesRead, IntPtr.Zero) > 0) && (bytesRead > 0))
                            {
                                // The receiver output is treated as 7-bit ASCII, and bytes above
                                // 0x7F are not decoded as such.
                                data = Encoding.ASCII.GetString(lpInBuffer, 0, bytesRead);
                            }
                        }
                        catch (Exception)
                        {
                            data = string.Empty;
                        }
                        finally
                        {
                            this.StopTimer();
                        }
                        if (string.IsNullOrEmpty(data))
                        {
                            // Up to 50 empty or failed reads in a row are tolerated; the 51st ends
                            // the loop as a failure. Any non-empty read resets the count.
                            emptyReads++;
                            if (emptyReads > 50)
                            {
                                failed = true;
                                break;
                            }
                            continue;
                        }
                        // The raw text is logged before it is truncated and before CR/LF is
                        // removed.
                        this.WriteGpsLog(data);
                        // Each chunk is limited to 1500 (0x5dc) characters before it goes to the
                        // parser. A 1024-byte read never reaches that limit, so this matters only
                        // if the buffer size is raised.
                        if (data.Length > 0x5dc)
                        {
                            data = data.Substring(0, 0x5dc);
                        }
                        emptyReads = 0;
                        // Line breaks are removed, so the parser sees sentences joined together,
                        // and a CR/LF pair split across two reads is left in place.
                        data = data.Replace("\r\n", "");
                        try
                        {
                            // A parser exception is reported, but it does not stop the loop or
                            // count as a failed read.
                            this.GpsParser.Parse(data);
                        }
                        catch (Exception exception)
                        {
                            base.InvokeOnGpsError(exception);
                        }
                    }
                }
                catch (Exception exception)
                {
                    failed = true;
                    base.InvokeOnGpsError(exception);
                }
            }
            catch (Exception exception)
            {
                failed = true;
                base.InvokeOnGpsError(exception);
            }
            finally
            {
                // GpsThread is cleared before Close, and the failure is raised only after the port
                // is closed. This holds on every exit path, including a normal stop.
                base.GpsThread = null;
                this.Close();
                if (failed)
                {
                    base.InvokeOnUsingGpsFailed(GpsConnectionType.GpsSerial);
                }
            }
        }

        private void WriteGpsLog(string data)
        {
            // Logging is skipped when there is no writer, and a write error is reported without
            // interrupting reading.
            if ((this.Writer != null) && !string.IsNullOrEmpty(data))
            {
                try
                {
                    this.Writer.Write(data);
                }
                catch (Exception exception)
                {
                    base.InvokeOnGpsError(exception);
                }
            }
        }

        public override bool Opened
        {
            get
            {
                // Both zero (not opened or already closed) and -1 (open failed) count as not
                // opened.
                return ((this.GpsHandle != IntPtr.Zero) && (this.GpsHandle != (IntPtr) (-1)));
            }
        }

        public string PortName { get; private set; }

        public int BaudRate { get; private set; }

        private IntPtr GpsHandle { get; set; }

        private GpsDataParser GpsParser { get; set; }
    }
}


namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// These values match the bits of GPSValidFields and are meant to be tested with a bitwise AND
    /// against a valid-fields mask.
    /// </summary>
    internal class GpsValidationConsts
    {
        internal static int GpsValidAltitudeWrtEllipsoid = 0x80;
        internal static int GpsValidAltitudeWrtSeaLevel = 0x40;
        internal static int GpsValidHeading = 0x10;
        internal static int GpsValidHorizontalDilutionOfPrecision = 0x200;
        internal static int GpsValidLatitude = 2;
        internal static int GpsValidLongitude = 4;
        internal static int GpsValidMagneticVariation = 0x20;
        internal static int GpsValidPositionDilutionOfPrecision = 0x100;
        internal static int GpsValidSatelliteCount = 0x800;
        internal static int GpsValidSatellitesInView = 0x2000;
        internal static int GpsValidSatellitesInViewAzimuth = 0x10000;
        internal static int GpsValidSatellitesInViewElevation = 0x8000;
        internal static int GpsValidSatellitesInViewPrns = 0x4000;
        internal static int GpsValidSatellitesInViewSignalToNoiseRatio = 0x20000;
        internal static int GpsValidSatellitesUsedPrns = 0x1000;
        internal static int GpsValidSpeed = 8;
        internal static int GpsValidUtcTime = 1;
        internal static int GpsValidVerticalDilutionOfPrecision = 0x400;
    }
}

internal enum FixQuality
{
    Unknown = 0,
    Gps = 1,
    DGps = 2
}

internal enum FixSelection
{
    Unknown = 0,
    Auto = 1,
    Manual = 2
}

internal enum FixType
{
    Unknown = 0,
    XyD = 1,
    XyzD = 2
}

namespace DORLELIO.WindowsMobile.GPS
{
    using SyteZa.WindowsMobile.GPS;
    using System;
    using System.Runtime.InteropServices;

    public enum GpsConnectionType
    {
        GpsIntermediateDriver,
        GpsSerial,
        GpsFile
    }

    public enum GpsServiceState
    {
        Off,
        On,
        StartingUp,
        ShuttingDown,
        Unloading,
        Uninitialized,
        /// <summary>
        /// Unknown is -1 so that it stays apart from the zero-based states.
        /// </summary>
        Unknown = -1
    }

    /// <summary>
    /// The sequential layout of eight 16-bit fields follows the SYSTEMTIME structure, so the field
    /// order must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GpsSystemTime
    {
        internal short year;
        internal short month;
        internal short dayOfWeek;
        internal short day;
        internal short hour;
        internal short minute;
        internal short second;
        internal short millisecond;
    }
}

namespace SyteZa.WindowsMobile.GPS
{
    using System;
    using System.Runtime.InteropServices;

    public enum BaudRates
    {
        CBR_110 = 110,
        CBR_300 = 300,
        CBR_600 = 600,
        CBR_1200 = 1200,
        CBR_2400 = 2400,
        CBR_4800 = 4800,
        CBR_9600 = 9600,
        CBR_14400 = 14400,
        CBR_19200 = 19200,
        CBR_38400 = 38400,
        CBR_56000 = 56000,
        CBR_57600 = 57600,
        CBR_115200 = 115200,
        CBR_128000 = 128000,
        CBR_230400 = 230400,
        CBR_256000 = 256000,
        CBR_460800 = 460800,
        CBR_921600 = 921600
    }

    public delegate void DataReceivedEventHandler(object sender, GpsDataParser data);

    public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs e);

    public enum DeviceType : uint
    {
        FILE_DEVICE_8042_PORT = 0x27,
        FILE_DEVICE_ACPI = 50,
        FILE_DEVICE_BATTERY = 0x29,
        FILE_DEVICE_BEEP = 1,
        FILE_DEVICE_BUS_EXTENDER = 0x2a,
        FILE_DEVICE_CD_ROM = 2,
        FILE_DEVICE_CD_ROM_FILE_SYSTEM = 3,
        FILE_DEVICE_CHANGER = 0x30,
        FILE_DEVICE_CONSOLE = 0x102,
        FILE_DEVICE_CONTROLLER = 4,
        FILE_DEVICE_DATALINK = 5,
        FILE_DEVICE_DFS = 6,
        FILE_DEVICE_DFS_FILE_SYSTEM = 0x35,
        FILE_DEVICE_DFS_VOLUME = 0x36,
        FILE_DEVICE_DISK = 7,
        FILE_DEVICE_DISK_FILE_SYSTEM = 8,
        FILE_DEVICE_DVD = 0x33,
        FILE_DEVICE_FILE_SYSTEM = 9,
        FILE_DEVICE_FULLSCREEN_VIDEO = 0x34,
        FILE_DEVICE_HAL = 0x101,
        FILE_DEVICE_INPORT_PORT = 10,
        FILE_DEVICE_KEYBOARD = 11,
        FILE_DEVICE_KS = 0x2f,
        FILE_DEVICE_MAILSLOT = 12,
        FILE_DEVICE_MASS_STORAGE = 0x2d,
        FILE_DEVICE_MIDI_IN = 13,
        FILE_DEVICE_MIDI_OUT = 14,
        FILE_DEVICE_MODEM = 0x2b,
        FILE_DEVICE_MOUSE = 15,
        FILE_DEVICE_MULTI_UNC_PROVIDER = 0x10,
        FILE_DEVICE_NAMED_PIPE = 0x11,
        FILE_DEVICE_NETWORK = 0x12,
        FILE_DEVICE_NETWORK_BROWSER = 0x13,
        FILE_DEVICE_NETWORK_FILE_SYSTEM = 20,
        FILE_DEVICE_NETWORK_REDIRECTOR = 40,
        FILE_DEVICE_NULL = 0x15,
        FILE_DEVICE_PARALLEL_PORT = 0x16,
        FILE_DEVICE_PHYSICAL_NETCARD = 0x17,
        FILE_DEVICE_PRINTER = 0x18,
        FILE_DEVICE_PSL = 0x103,
        FILE_DEVICE_SCANNER = 0x19,
        FILE_DEVICE_SCREEN = 0x1c,
        FILE_DEVICE_SERIAL_MOUSE_PORT = 0x1a,
        FILE_DEVICE_SERIAL_PORT = 0x1b,
        FILE_DEVICE_SERVICE = 260,
        FILE_DEVICE_SMARTCARD = 0x31,
        FILE_DEVICE_SMB = 0x2e,
        FILE_DEVICE_SOUND = 0x1d,
        FILE_DEVICE_STREAMS = 30,
        FILE_DEVICE_TAPE = 0x1f,
        FILE_DEVICE_TAPE_FILE_SYSTEM = 0x20,
        FILE_DEVICE_TRANSPORT = 0x21,
        FILE_DEVICE_UNKNOWN = 0x22,
        FILE_DEVICE_VDM = 0x2c,
        FILE_DEVICE_VIDEO = 0x23,
        FILE_DEVICE_VIRTUAL_DISK = 0x24,
        FILE_DEVICE_WAVE_IN = 0x25,
        FILE_DEVICE_WAVE_OUT = 0x26
    }

    public enum DtrControlFlags
    {
        Disable,
        Enable,
        Handshake
    }

    public delegate void ErrorEventHandler(object sender, Exception exception, string message);

    public enum FileAccess : uint
    {
        FILE_ANY_ACCESS = 0,
        FILE_READ_ACCESS = 1,
        FILE_WRITE_ACCESS = 2
    }

    public struct GPGGA
    {
        public string TimeOfFix;
        public double Latitude;
        public double Longitude;
        public GPSFixQuality FixQuality;
        public int NoOfSats;
        public double Altitude;
        public char Meters;
        public double Dilution;
        public double HeightOfGeoid;
        public int DGPSUpdate;
        public string DGPSStationID;
        public string Sentence;
        public bool IsValid;
    }

    public struct GPGLL
    {
        public double Latitude;
        public double Longitude;
        public string TimeOfSolution;
        public bool DataValid;
        public string Sentence;
    }

    public struct GPGSA
    {
        public GPSFixSelection Mode;
        public GPSFixType FixMode;
        public int[] PRNInSolution;
        public double PDOP;
        public double HDOP;
        public double VDOP;
        public string Sentence;
    }

    public struct GPGSV
    {
        public int SatsInView;
        public Satellite[] Satellites;
        public string Sentence;
        public bool LastMessage;
    }

    public struct GPRMC
    {
        public SyteZa.DORLELIO.Common.GPSStatus Status;
        public double Latitude;
        public double Longitude;
        public double Speed;
        public double Course;
        public string DateOfFix;
        public double MagneticVariation;
        public string MagneticVariationDirection;
        public string TimeOfFix;
        public string Sentence;
    }

    /// <summary>
    /// Only bit 1 is defined.
    /// </summary>
    [Flags]
    public enum GPSDataFlags
    {
        HardwareOff = 1
    }

    public enum GPSDataType
    {
        Parsed,
        Raw,
        Unknown
    }

    public enum GPSEventType
    {
        GPRMC,
        GPGGA,
        GPGSV,
        GPGSA,
        GPGLL,
        PGRME,
        Unknown,
        TimeOut
    }

    public enum GPSFixQuality
    {
        Unknown = 0,
        GPS = 1,
        DGPS = 2
    }

    public enum GPSFixSelection
    {
        Unknown = 0,
        Auto = 1,
        Manual = 2
    }

    public enum GPSFixType
    {
        Unknown = 0,
        Fix_2D = 1,
        Fix_3D = 2
    }

    public delegate void GPSFoundEventHandler(bool isFound, string port, int baudRate);

    /// <summary>
    /// PrefixName and FriendlyName are character counts. They match the 16 and 64 characters that
    /// GPSDeviceInfo reads for those strings.
    /// </summary>
    public enum GPSMax
    {
        Satellites = 12,
        PrefixName = 0x10,
        FriendlyName = 0x40
    }

    public delegate void GPSSearchEventHandler(bool isBegin);

    public delegate void GPSSearchProgressChangedEventHandler(int progressValue);

    public delegate void GPSSearchStatusChangedEventHandler(SearchItems what, string value);

    public enum GPSServiceStatus
    {
        Stopped = 0,
        Started = 1,
        StartPending = 2,
        StopPending = 3,
        Unloading = 4,
        Uninitialized = 5,
        Unknown = -1
    }

    [Flags]
    public enum GPSValidFields
    {
        UtcTime = 1,
        Latitude = 2,
        Longitude = 4,
        Speed = 8,
        Heading = 0x10,
        MagneticVariation = 0x20,
        AltitudeWrtSeaLevel = 0x40,
        AltitudeWrtEllipsoid = 0x80,
        PositionDilutionOfPrecision = 0x100,
        HorizontalDilutionOfPrecision = 0x200,
        VerticalDilutionOfPrecision = 0x400,
        SatelliteCount = 0x800,
        SatellitesUsedPrns = 0x1000,
        SatellitesInView = 0x2000,
        SatellitesInViewPRNs = 0x4000,
        SatellitesInViewElevation = 0x8000,
        SatellitesInViewAzimuth = 0x10000,
        SatellitesInViewSignalToNoiseRatio = 0x20000
    }

    /// <summary>
    /// Both names share the value 1, which is the value GPSDeviceInfo writes into its Version
    /// field.
    /// </summary>
    public enum GPSVersion
    {
        Version_1 = 1,
        Version_Current = 1
    }

    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs e);

    /// <summary>
    /// The values are not in numeric order; METHOD_OUT_DIRECT is 2 and METHOD_NEITHER is 3.
    /// </summary>
    public enum MethodType : uint
    {
        METHOD_BUFFERED = 0,
        METHOD_IN_DIRECT = 1,
        METHOD_NEITHER = 3,
        METHOD_OUT_DIRECT = 2
    }

    public struct PGRME
    {
        public double EstHorisontalError;
        public double EstVerticalError;
        public double EstSphericalError;
        public string Sentence;
    }

    public enum PortStatus
    {
        Opened,
        Closed,
        OpenningFailed,
        ReadingFailed,
        NotFound,
        Busy,
        BeginReadFile,
        EndReadFile
    }

    public delegate void PortStatusEventHandler(object sender, PortStatus status);

    public enum RtsControlFlags
    {
        Disable,
        Enable,
        Handshake,
        Toggle
    }

    public enum SearchItems
    {
        Port,
        BaudRate,
        Status
    }

    public enum Units
    {
        Meters,
        Kilometers,
        Miles,
        Knots
    }

    /// <summary>
    /// Each mask selects bits of the DCB bitfield word. fDtrControlMask covers two bits (4 to 5)
    /// and fRtsControlMask covers two bits (12 to 13); their values come from DtrControlFlags and
    /// RtsControlFlags, shifted into place.
    /// </summary>
    [Flags]
    public enum ctrlBit
    {
        fAbortOnErrorMask = 0x4000,
        fBinaryMask = 1,
        fDsrSensitivityMask = 0x40,
        fDtrControlMask = 0x30,
        fErrorCharMask = 0x400,
        fInXMask = 0x200,
        fNullMask = 0x800,
        fOutxCtsFlowMask = 4,
        fOutxDsrFlowMask = 8,
        fOutXMask = 0x100,
        fParityMask = 2,
        fRtsControlMask = 0x3000,
        fTXContinueOnXoffMask = 0x80
    }
}
