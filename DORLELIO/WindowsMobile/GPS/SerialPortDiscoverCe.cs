/*
 * Probes a port by opening it exclusively and setting it to 8 data bits, no parity and one stop
 * bit at the given speed. Each read of up to 1 KB is fed to a parser, and the parser reporting a
 * location counts as success. Any Win32 failure returns false with the error code. The system
 * settings come from the registry entry named by CurrentDriver.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using SyteZa.WindowsMobile.GPS;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// Discovery through the Windows CE serial ports ("COMn:"). A port answers when a sentence with
    /// a good checksum arrives within ReadCount reads of ReadTimeout ms each. The system settings
    /// are the serial port and speed of the GPS Intermediate Driver's current driver.
    /// </summary>
    public class SerialPortDiscoverCe : SerialPortDiscoverCommon
    {
        private const int ReadCount = 10;
        private const uint ReadTimeout = 300;
        private const string DriversKey = @"System\CurrentControlSet\GPS Intermediate Driver\Drivers";

        protected override bool ReadsNmea(string port, int baudRate, out uint lastError)
        {
            lastError = 0;
            // 0xc0000000 asks for read and write access and 3 means OPEN_EXISTING; share mode 0
            // means exclusive. "COM3" becomes "COM3:", the device name form CE needs.
            IntPtr handle = GpsApiCe.CreateFile(port.EndsWith(":") ? port : port + ":", 0xc0000000, 0, IntPtr.Zero, 3, 0, IntPtr.Zero);
            if (handle == (IntPtr)(-1))
            {
                lastError = (uint)Marshal.GetLastWin32Error();
                return false;
            }
            try
            {
                // DCBlength has to be set before GetCommState fills in the rest.
                var dcb = new DCB { DCBlength = Marshal.SizeOf(typeof(DCB)) };
                // Each ReadFile gives up after 300 ms, so one probe lasts at most about 10 × 300 =
                // 3000 ms.
                var timeouts = new CommTimeouts { ReadTotalTimeoutConstant = ReadTimeout };
                if (GpsApiCe.GetCommState(handle, ref dcb) == 0)
                    return Failed(out lastError);
                dcb.BaudRate = baudRate;
                dcb.ByteSize = 8;
                dcb.Parity = 0;
                dcb.StopBits = 0;
                if (GpsApiCe.SetCommState(handle, ref dcb) == 0 || GpsApiCe.SetCommTimeouts(handle, ref timeouts) == 0)
                    return Failed(out lastError);

                bool found = false;
                var parser = new GpsDataParser();
                // The lambda captures found, so the loop sees it turn true on the read that
                // completed a fix.
                parser.LocationChanged += position => found = true;
                byte[] buffer = new byte[0x400];
                // Stops after ten reads, on the first fix, or when discovery is stopped.
                for (int i = 0; i < ReadCount && !found && !Stopped; i++)
                {
                    int read = 0;
                    if (GpsApiCe.ReadFile(handle, buffer, buffer.Length, ref read, IntPtr.Zero) == 0)
                        return Failed(out lastError);
                    // Only the bytes actually read are decoded; a timed-out read passes an empty
                    // string.
                    parser.Parse(Encoding.ASCII.GetString(buffer, 0, read));
                }
                return found;
            }
            finally
            {
                // Runs on every path after a successful open, including the early Failed returns.
                GpsApiCe.CloseHandle(handle);
            }
        }

        private static bool Failed(out uint lastError)
        {
            // Read right after the failing call, before another call can overwrite the last error.
            lastError = (uint)Marshal.GetLastWin32Error();
            return false;
        }

        protected override bool GetSystemSettings(out string port, out int baudRate)
        {
            port = null;
            baudRate = 0;
            try
            {
                using (RegistryKey drivers = Registry.LocalMachine.OpenSubKey(DriversKey))
                {
                    // A missing key or value leaves current null, which leads to driver being null
                    // and a false result.
                    string current = drivers == null ? null : drivers.GetValue("CurrentDriver") as string;
                    using (RegistryKey driver = string.IsNullOrEmpty(current) ? null : drivers.OpenSubKey(current))
                    {
                        if (driver == null)
                            return false;
                        port = driver.GetValue("CommPort") as string;
                        // A missing BaudRate reads as 0, which the check below rejects.
                        baudRate = Convert.ToInt32(driver.GetValue("BaudRate", 0));
                    }
                }
            }
            catch (Exception)
            {
                // Any registry failure means there are no usable settings.
                return false;
            }
            // Example: "COM4:" with 4800 gives true; an empty port or a speed below 110 gives
            // false, whatever the out values hold.
            return !string.IsNullOrEmpty(port) && baudRate >= 110;
        }
    }
}
