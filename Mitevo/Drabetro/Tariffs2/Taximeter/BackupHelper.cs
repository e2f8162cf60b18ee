using System;
using System.IO;
using System.Reflection;
using SyteZa.ClientServer.Formatting;
using SyteZa.DORLELIO;
using SyteZa.DORLELIO.Common;
using Mitevo.Common.Diagnostics;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    public static class BackupHelper
    {
        /// <summary>
        /// Format arguments are the data folder and the order id, for example order 42 gives
        /// "&lt;DataPath&gt;\Taximeter\42.tmr".
        /// </summary>
        public const string BackupPath = @"{0}\Taximeter\{1}.tmr";

        private static readonly string DataPath;

        static BackupHelper()
        {
            // Determine the directory of the executing assembly

            DataPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + @"\Data";
        }

        /// <summary>
        /// Any failure is logged and swallowed, so the caller is never told that the backup was not
        /// written.
        /// </summary>
        public static void Save(int orderId, BackupTaximeter backupTaximeter)
        {
            try
            {
                var fileName = string.Format(BackupPath, DataPath, orderId);
                Directory.CreateDirectory(DataPath + @"\Taximeter");
                using (var fileStream = File.Create(fileName))
                {
                    var settings = ObjectFormatter.Default.Format(backupTaximeter, true);
                    // With this encoding setting, GetBytes does not emit the byte order mark; only
                    // GetPreamble returns it.
                    var utf8 = new System.Text.UTF8Encoding(true);
                    byte[] info = utf8.GetBytes(settings);
                    fileStream.Write(info, 0, info.Length);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// An order id of -1 means there is nothing to restore. A missing file or any error leaves
        /// the model unchanged.
        /// </summary>
        internal static void Load(ref TaximeterModel model)
        {
            if (model.OrderId == -1)
                return;

            try
            {
                var fileName = string.Format(BackupPath, DataPath, model.OrderId);
                if (!File.Exists(fileName))
                    return;

                string settings;
                using (var fileStream = File.OpenRead(fileName))
                {
                    var d = new byte[fileStream.Length];
                    var uniEncoding = new System.Text.UTF8Encoding(true);
                    // A single Read call is assumed to fill the whole buffer.
                    fileStream.Read(d, 0, d.Length);
                    settings = uniEncoding.GetString(d, 0, d.Length);
                }

                if (!string.IsNullOrEmpty(settings))
                {
                    FillModel(ObjectFormatter.Default.Unformat<BackupTaximeter>(settings), ref model);
                }

            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private static void FillModel(BackupTaximeter backup, ref TaximeterModel model)
        {
            model.TotalCost = backup.TotalCost;
            model.TaximeterStatus = backup.TaximeterStatus;
            model.LastPosition = backup.LastPosition;
            model.MinutesWaiting = backup.MinutesWaiting;
            model.MinutesInWay = backup.MinutesInWay;
            model.DistanceTraveled = backup.DistanceTraveled;

            // Services absent from the backup keep whatever value the model already held.
            if (backup.MinimalCostTravel != null)
            {
                model.MinimalCostTravel = new MinimalCostTravel(backup.MinimalCostTravel);
            }

            if (backup.CostWaiting != null)
            {
                model.CostWaiting = new MinuteWaiting(backup.CostWaiting);
            }
        }
    }
}
