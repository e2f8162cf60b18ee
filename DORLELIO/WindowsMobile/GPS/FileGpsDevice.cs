/*
 * Opens the log file, then runs the replay on the GPS event thread; the replay reads it line by
 * line and hands every line to the parser. Each fix the parser produces is forwarded as the host's
 * location event. The time field of RMC and GGA sentences sets the pacing. The replay closes
 * itself and reports stopped only when the file ends or a read fails.
 */
using System;
using System.IO;
using System.Text;
using DORLELIO.WindowsMobile.GPS.Positions;
using SyteZa.WindowsMobile.GPS;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// Replays an NMEA log recorded by SerialGpsDeviceCe, one fix a second: the replay pauses
    /// whenever the UTC time of a $GPRMC or $GPGGA sentence moves on. At the end of the log the
    /// source closes and reports stopped.
    /// </summary>
    public class FileGpsDevice : GpsCommon
    {
        /// <summary>
        /// Milliseconds waited on StopHandle each time the fix time changes.
        /// </summary>
        private const int FixInterval = 1000;

        public FileGpsDevice(string file)
        {
            FileName = file;
            GpsParser = new GpsDataParser();
            GpsParser.LocationChanged += InvokeOnLocationChanged;
        }

        public string FileName { get; private set; }

        /// <summary>
        /// Open means a reader exists, and Close is what sets it back to null.
        /// </summary>
        public override bool Opened { get { return Reader != null; } }

        private StreamReader Reader { get; set; }

        private GpsDataParser GpsParser { get; set; }

        public override void Open()
        {
            try
            {
                Reader = new StreamReader(FileName, Encoding.ASCII);
                base.Open();
                InvokeOnDeviceStateChanged(new GpsDeviceState(Path.GetFileName(FileName)));
                // The reader must exist before the thread starts, because WaitForGpsEvents reads
                // from it immediately.
                StartGpsEventThread();
            }
            catch (Exception ex)
            {
                // Undoes a partial open; Reader may already be set when base.Open or the thread
                // start throws.
                Close();
                InvokeOnUsingGpsFailed(GpsConnectionType.GpsFile);
                InvokeOnGpsError(ex);
            }
        }

        public override void Close()
        {
            base.Close();
            // The null check lets Close run twice, once from Open's failure path and once from the
            // end of the replay.
            if (Reader != null)
            {
                Reader.Close();
                Reader = null;
            }
        }

        protected override void WaitForGpsEvents()
        {
            bool ended = false;
            try
            {
                InvokeOnGpsStarted();
                string line, fixTime = null;
                while ((line = Reader.ReadLine()) != null)
                {
                    string time = FixTimeOf(line);
                    // Example: times 120000, 120000, 120001 give one wait, just before the third
                    // line. If the wait ends any way other than timing out, the method returns
                    // without closing or reporting stopped.
                    if (time != null && fixTime != null && time != fixTime
                        && GpsUtils.WaitForSingleObject(StopHandle, FixInterval) != GpsUtils.WAIT_TIMEOUT)
                        return;
                    if (time != null)
                        fixTime = time;
                    GpsParser.Parse(line);
                }
                ended = true;
            }
            catch (Exception ex)
            {
                ended = true;
                InvokeOnGpsError(ex);
            }
            finally
            {
                // Cleared on every exit, including a return during the wait.
                GpsThread = null;
                if (ended)
                {
                    Close();
                    InvokeOnGpsStopped();
                }
            }
        }

        private static string FixTimeOf(string line)
        {
            string[] terms = line.Split(',');
            // "$GPRMC,123519,A,..." gives "123519". Other sentences and lines without a comma give
            // null, so they never cause a pause.
            return terms.Length > 1 && (terms[0].EndsWith("RMC") || terms[0].EndsWith("GGA")) ? terms[1] : null;
        }
    }
}
