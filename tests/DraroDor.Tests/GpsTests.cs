/*
 * Tests the GPS layer at three levels: the sentence parser fed split NMEA text, a GPSDevice
 * reading the receiver process on COM4, and a GPSDevice replaying a recorded log. Device tests
 * hand the first matching event value to a TaskSlot, and the test thread blocks on it for up to 15
 * seconds. Receiver starts gps-receiver, clears COM1 to COM9 and publishes the process's first
 * output line as COM4. Disposing it removes COM4 and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DORLELIO.WindowsMobile.GPS;
using DORLELIO.WindowsMobile.GPS.Positions;
using SyteZa.WindowsMobile.GPS;
using Xunit;

namespace DraroDor.Tests
{
    public class GpsTests
    {
        private const string Rmc = "$GPRMC,123519.00,A,4807.0380,N,01131.0000,E,022.4,084.4,141226,003.1,W*49";

        [Fact]
        public void ParserReadsRmcAndGgaAndRefusesBadChecksum()
        {
            var parser = new GpsDataParser();
            // Events arrive in parse order, so got[0] comes from the RMC sentence and got[1] from
            // the GGA one.
            var got = new List<GpsPositionCommon>();
            parser.LocationChanged += got.Add;

            // Pieces of the stream with the line breaks taken out, as SerialGpsDeviceCe passes them.
            parser.Parse("xx" + Rmc.Substring(0, 30));
            // The first piece has junk before its $ and ends mid-sentence, so nothing is raised
            // yet.
            Assert.Empty(got);
            parser.Parse(Rmc.Substring(30) + "$GPGGA,123519.00,4807.0380,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*69");
            Assert.Equal(2, got.Count);
            var rmc = got[0];
            Assert.True(rmc.LatitudeValid && rmc.LongitudeValid && rmc.SpeedValid && rmc.TimeValid);
            // Coordinates are ddmm.mmmm: 4807.0380 gives 48 + 7.038 / 60 = 48.1173, and 01131.0000
            // gives 11 + 31 / 60 ≈ 11.516667.
            Assert.Equal(48.1173, rmc.Latitude, 6);
            Assert.Equal(11.516667, rmc.Longitude, 6);
            // RMC speed is in knots and comes out in km/h: 22.4 × 1.852 ≈ 41.485.
            Assert.Equal(22.4 * 1.852, rmc.Speed, 3);
            Assert.Equal(new DateTime(2026, 12, 14, 12, 35, 19, DateTimeKind.Utc), rmc.Time);
            var gga = got[1];
            Assert.True(gga.SeaLevelValid && gga.SatellitesInSolutionValid && gga.LatitudeValid);
            Assert.Equal(545.4, gga.SeaLevel, 3);
            Assert.Equal(8, gga.SatellitesInSolution);

            // The altered payload no longer matches its checksum, so the sentence is dropped and
            // the count stays at two.
            parser.Parse(Rmc.Replace("4807", "4808"));
            Assert.Equal(2, got.Count);
            // Status V is a void fix: an event is still raised, but position and speed are flagged
            // invalid.
            parser.Parse("$GPRMC,123520.00,V,4807.0380,N,01131.0000,E,,,141226,,*23");
            Assert.False(got[2].LatitudeValid || got[2].LongitudeValid || got[2].SpeedValid);

            // A GLL sentence of the older form ends with its status, before the checksum.
            var gll = new GPGLL();
            // No mode field follows the A status, and ParseGLL must still take the sentence as
            // valid.
            new NmeaParser().ParseGLL("$GPGLL,4916.45,N,12311.12,W,225444,A*1D", ref gll);
            Assert.True(gll.DataValid);
        }

        [Fact]
        public void DeviceOnCom4ReportsTheRoutesFirstPointAndRecordsTheLog()
        {
            string log = Path.GetTempFileName();
            using (var receiver = new Receiver())
            {
                var gps = new GPSDevice();
                var first = new TaskSlot<GpsPositionCommon>();
                // Early sentences may carry no fix, so only the first one with a valid latitude is
                // kept.
                gps.OnPositionChanged += p => { if (p.LatitudeValid) first.Set(p); };
                gps.Initialize("COM4", 4800);
                gps.WriteLog = true;
                gps.LogFile = log;
                gps.Connect();

                var position = first.Wait();
                // The fix must match the route file's first point to four places, with index 0 as
                // latitude and index 1 as longitude.
                Assert.Equal(receiver.FirstPoint[0], position.Latitude, 4);
                Assert.Equal(receiver.FirstPoint[1], position.Longitude, 4);
                Assert.True(gps.IsConnected && gps.IsPositionValid);
                gps.Disconnect();
                Assert.False(gps.IsConnected);
            }
            Assert.Contains("$GPRMC,", File.ReadAllText(log));
            File.Delete(log);
        }

        [Fact]
        public void RecordedLogReplaysAFixASecondAndStops()
        {
            string log = Path.GetTempFileName();
            // Two fixes one second apart, each sent as RMC then GGA; 5545.0000 gives 55.75 and
            // 5545.0600 gives 55 + 45.06 / 60 = 55.751.
            File.WriteAllText(log, "$GPRMC,101500.00,A,5545.0000,N,03737.0000,E,10.0,90.0,141226,,,A*50\r\n"
                + "$GPGGA,101500.00,5545.0000,N,03737.0000,E,1,07,1.0,140.0,M,14.0,M,,*6E\r\n"
                + "$GPRMC,101501.00,A,5545.0600,N,03737.0000,E,10.0,0.0,141226,,,A*6E\r\n"
                + "$GPGGA,101501.00,5545.0600,N,03737.0000,E,1,07,1.0,141.0,M,14.0,M,,*68\r\n");
            var gps = new GPSDevice { ReadLog = true, LogFile = log };
            var latitudes = new List<double>();
            var stopped = new TaskSlot<bool>();
            gps.OnPositionChanged += p => latitudes.Add(Math.Round(p.Latitude, 3));
            gps.OnGpsStopped += () => stopped.Set(true);
            var clock = Stopwatch.StartNew();
            gps.Connect();

            stopped.Wait();
            // There is one event per sentence, so each fix appears twice.
            Assert.Equal(new[] { 55.75, 55.75, 55.751, 55.751 }, latitudes);
            // The second fix is timed a second after the first, so at least 900 ms shows that the
            // replay is paced, with slack below the full second.
            Assert.True(clock.ElapsedMilliseconds >= 900);
            Assert.False(gps.IsConnected);
            File.Delete(log);
        }

        [Fact]
        public void PortThatDoesNotOpenIsFoundAgainByDiscovery()
        {
            using (var receiver = new Receiver())
            {
                var gps = new GPSDevice();
                var errors = new Dictionary<string, uint>();
                var changed = new TaskSlot<string>();
                var position = new TaskSlot<GpsPositionCommon>();
                gps.OnDiscoverBaudrate += (port, baudRate, lastError) => errors[port] = lastError;
                gps.OnDeviceConnectionPortChanged += (port, baudRate) => changed.Set(port + " " + baudRate);
                gps.OnPositionChanged += p => { if (p.LatitudeValid) position.Set(p); };
                // COM7 has no variable after Receiver cleared COM1 to COM9, so opening it fails
                // with error 2 and discovery goes on to COM4.
                gps.Initialize("COM7", 4800);
                gps.Connect();

                Assert.Equal("COM4 4800", changed.Wait());
                position.Wait();
                Assert.Equal(2u, errors["COM7"]); // ERROR_FILE_NOT_FOUND
                Assert.Equal(0u, errors["COM4"]);
                Assert.True(gps.IsConnected);
                gps.Disconnect();
            }
        }

        private class TaskSlot<T>
        {
            private readonly ManualResetEvent m_set = new ManualResetEvent(false);
            private T m_value;

            public void Set(T value)
            {
                // Once the event is signalled, later Sets return early, so Wait gives the first
                // value that was set.
                if (m_set.WaitOne(0)) return;
                m_value = value;
                m_set.Set();
            }

            public T Wait()
            {
                Assert.True(m_set.WaitOne(15000), "timed out");
                return m_value;
            }
        }

        /// <summary>
        /// The GPS receiver stand-in (stubs/gps) on COM4, with no other COMn set.
        /// </summary>
        private class Receiver : IDisposable
        {
            private readonly Process m_process;

            public Receiver()
            {
                string dir = Environment.GetEnvironmentVariable("GPS_STUBS");
                // Without GPS_STUBS, the loop walks up from the test binaries' folder to the first
                // parent holding stubs/gps/gps-receiver. If it gets past the root, the assert
                // below fails the run.
                for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir == null && d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "stubs/gps/gps-receiver")))
                        dir = Path.Combine(d.FullName, "stubs/gps");
                Assert.True(dir != null, "stubs/gps/gps-receiver is not built");
                string route = Path.Combine(dir, "route.txt");
                // The first line not starting with # gives two space-separated numbers, parsed
                // with the invariant culture so a dot is the decimal point.
                FirstPoint = File.ReadLines(route).First(l => !l.StartsWith("#")).Split(' ').Take(2)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                m_process = Process.Start(new ProcessStartInfo(Path.Combine(dir, "gps-receiver"), route)
                    { UseShellExecute = false, RedirectStandardOutput = true });
                for (int i = 1; i <= 9; i++)
                    Environment.SetEnvironmentVariable("COM" + i, null);
                // Reading this first line also blocks until the receiver has printed it.
                Environment.SetEnvironmentVariable("COM4", m_process.StandardOutput.ReadLine());
            }

            public double[] FirstPoint { get; private set; }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("COM4", null);
                m_process.Kill();
                m_process.WaitForExit();
            }
        }
    }
}
