using System;
using System.Reflection;
using SyteZa.DORLELIO.Server.Drivers;
using System.IO;
using Mitevo.Common.Diagnostics;
using Mitevo.DRABETRO.Logging.Entity;

namespace MiteVo.DRABETRO.DriverClient.Service
{
    /// <summary>
    /// One recorded service failure: its kind, the remote command involved and the local time it
    /// was created.
    /// </summary>
    public class ServiceDiagnosticsItem
    {
        public DateTime ErrorTime { get; private set; }

        public ServiceErrorType ErrorType { get; private set; }

        public RemoteCommands RemoteCommand { get; private set; }

        /// <summary>
        /// The parameterless constructor leaves every property at its default value.
        /// </summary>
        public ServiceDiagnosticsItem()
        {
        }

        public ServiceDiagnosticsItem(ServiceErrorType errorType, RemoteCommands remoteCommand)
        {
            ErrorTime = DateTime.Now;
            ErrorType = errorType;
            RemoteCommand = remoteCommand;
        }
    }

    /// <summary>
    /// Store for service error records. Save does nothing and Load always returns an empty array,
    /// so only Clear touches the disk.
    /// </summary>
    public static class ServiceDiagnosticsHelper
    {
        #region Constants

        /// <summary>
        /// Format for a record file: folder, then name, with the .dg extension that Clear searches
        /// for.
        /// </summary>
        private const string BackupPath = "{0}\\{1}.dg";

        #endregion

        #region Fields

        private static readonly string DataPath;

        #endregion

        #region Constructor

        /// <summary>
        /// Records live under Data\ServiceDiagnostics next to the executing assembly.
        /// </summary>
        static ServiceDiagnosticsHelper()
        {
            //Get the path to the data location of the assembly
            DataPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\Data\\ServiceDiagnostics";
        }

        #endregion

        #region Save Data

        public static void Save(byte[] commandData, ServiceErrorType errorType)
        {
        }

        public static ServiceDiagnosticsItem[] Load()
        {
            return new ServiceDiagnosticsItem[0];
        }

        #endregion

        #region Clear

        /// <summary>
        /// Deletes the backup data.
        /// </summary>
        public static void Clear()
        {
            // Any I/O failure is logged and swallowed, so files after the failing one stay in
            // place.
            try
            {
                //Check if the path exits
                if (!Directory.Exists(DataPath)) return;

                //Get the names of all available backup files
                var fileNames = Directory.GetFiles(DataPath, "*.dg");

                foreach (var fileName in fileNames)
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        #endregion
    }
}
