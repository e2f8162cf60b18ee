/*
 * Shared constants for the driver client: timer intervals in milliseconds, limits for message
 * lists, queues and logs, font sizes, and format strings for backup and district file paths.
 */
namespace MiteVo.DRABETRO.DriverClient
{
    public class Consts
    {
        /// <summary>
        /// Intervals are given in seconds times 1000 and cast to int, so 0.4 * 1000 gives 400 ms
        /// here, 2000 ms below and 60000 ms for notifications.
        /// </summary>
        public const int MESSAGEINCOME_TIMER_INTERVAL = (int)(0.4 * 1000);
        public const int MESSAGEDIALOG_TIMER_INTERVAL = (int)(2  * 1000);
        public const int NOTIFICATION_TIMER_INTERVAL = (int)(60 * 1000);
        public const int NOTIFICATION_INITIALDURATION = 10;
        public const int NOTIFICATION_SHOWTIMES = 1;
        public const int TEXTMESSAGES_MAX_COUNT = 30;
        public const int VOICEMESSAGES_MAX_COUNT = 6;
        public const int VOICERECORD_MAX_SECONDS = 15;
        public const float POSITION_DISPLACEMENT = 20; //20m
        public const int QUEUEMESSAGES_MAX_COUNT = 14;
        public const int RESENDMESSAGE_TIMEOUT = 30; //sec
        public const int AUTOSEND_THRESHOLD = 70; //%
        public const int ERRORSLOG_MAX_SIZE = 200000;
        public const int PROGRESSBARSHOW_THRESHOLD = 32767;

        public const float LargeFontSize = 14;
        public const float MediumFontSize = 10;
        public const float SmallFontSize = 8;

        /// <summary>
        /// {0} takes a root folder and {1} a file name, giving for example root\Taximeter\name.tmr.
        /// </summary>
        public const string BackupPath = @"{0}\Taximeter\{1}.tmr";
        public const string DistrictPath = @"{0}\District\{1}.dist";
        public const string DistrictFolderPath = @"{0}\District\";
    }
}
