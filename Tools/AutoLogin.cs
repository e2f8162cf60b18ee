/*
 * Keeps one remembered sign-in record in a file named AutoLogin.al inside a Data folder next to
 * the running assembly, using TinyFormatter to turn AutoLoginInfo into bytes and back. Save
 * creates the folder if needed and replaces the file, Load reads it back, and Clear deletes it.
 * None of the three methods lets an exception reach the caller. Each failure is written to
 * ApplicationLog instead, so a failed Load looks the same as having no record: it returns null.
 */
using System;
using System.IO;
using Mitevo.Common.Diagnostics;
using System.Reflection;
using Mitevo.Common.TinyBinaryFormatter;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// Driver (id and name) and car remembered for automatic sign-in. The properties are set only
    /// through the constructor.
    /// </summary>
    public class AutoLoginInfo
    {
        public int DriverId { get; private set; }

        public string CarNumber { get; private set; }

        public string UserLogin { get; private set; }

        public AutoLoginInfo()
        {
        }

        public AutoLoginInfo(int driverId, string carNumber, string userLogin)
        {
            DriverId = driverId;
            CarNumber = carNumber;
            UserLogin = userLogin;
        }
    }

    public static class AutoLoginHelper
    {
        /// <summary>
        /// The {0} placeholder takes DataPath, so the file path becomes the Data folder followed by
        /// \AutoLogin.al.
        /// </summary>
        private const string BackupPath = "{0}\\AutoLogin.al";
        /// <summary>
        /// The path is worked out once, when the type is first used. It takes the assembly's
        /// CodeBase URI, turns it into a local file path, keeps only the directory and appends
        /// \Data.
        /// </summary>
        private static readonly string DataPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\Data";

        public static void Save(AutoLoginInfo autoLoginInfo)
        {
            try
            {
                if (!Directory.Exists(DataPath)) Directory.CreateDirectory(DataPath);
                string path = string.Format(BackupPath, DataPath);
                // File.Create empties any existing file, so each save overwrites the previous
                // record instead of adding to it.
                using (FileStream fileStream = File.Create(path))
                {
                    byte[] buffer = TinyFormatter.Serialize(autoLoginInfo);
                    fileStream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
        }

        public static AutoLoginInfo Load()
        {
            try
            {
                string path = string.Format(BackupPath, DataPath);
                // If there is no file, nothing has been remembered, and Load returns null without
                // logging anything.
                if (!File.Exists(path)) return null;

                using (var fileStream = File.OpenRead(path))
                {
                    // The buffer is sized to the whole file, so the entire record is read and then
                    // deserialized in one step.
                    var buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    var info = TinyFormatter.Deserialize<AutoLoginInfo>(buffer);
                    return info;
                }
            }
            catch (Exception exception)
            {
                // After logging, control falls through to the final return null.
                ApplicationLog.LogException(exception);                
            }

            return null;
        }

        public static void Clear()
        {
            try
            {
                string path = string.Format(BackupPath, DataPath);                
                // Deleting is skipped when no file exists, so calling Clear twice does no harm.
                if (File.Exists(path)) File.Delete(path);
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
        }
    }
}
