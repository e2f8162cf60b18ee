using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SyteZa.ClientServer.Formatting;
using SyteZa.DORLELIO.Common;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Extensions;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    /// <summary>
    /// Process-wide district store: an in-memory map loaded from disk when the type is first used,
    /// plus a small cache of recent geozone checks.
    /// </summary>
    public static class DistrictHelper
    {
        public const string DistrictPath = @"{0}\District\{1}.dist";
        public const string DistrictFolderPath = @"{0}\District\";

        private static Dictionary<int, District> Districts { get; set; }

        static DistrictHelper()
        {
            // Data files live in a Data folder next to the executing assembly, not in the working
            // directory.
            DataPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + @"\Data";

            Districts = new Dictionary<int, District>();
            foreach (var district in Load())
            {
                // Add throws on a duplicate Id, and then the type initializer fails, so two files
                // holding the same district make the whole class unusable.
                Districts.Add(district.Id, district);
            }
        }

        private static District GetDistrictById(int id)
        {
            if (!Districts.ContainsKey(id))
            {
                return null;
            }

            return Districts[id];
        }

        /// <summary>
        /// Запрос контрольной суммы районов
        /// </summary>
        public static event Action<Dictionary<int, string>> GetDistrictsForTaximeter;

        /// <summary>
        /// Sends the subscriber each requested id with the checksum held locally; an empty checksum
        /// marks a district that is not known yet.
        /// </summary>
        public static void UpdateDistricts(IEnumerable<int> districtsIds)
        {
            var districts = new Dictionary<int, string>();

            foreach (var id in districtsIds.Distinct())
            {
                districts.Add(id, Districts.ContainsKey(id) ? Districts[id].ControlSum : string.Empty);
            }

            // No event is raised when the input is empty.
            if (districts.Count <= 0)
            {
                return;
            }

            try
            {
                if (GetDistrictsForTaximeter != null)
                {
                    // Exceptions from subscribers are logged and swallowed, so one failing handler
                    // never reaches the caller.
                    GetDistrictsForTaximeter(districts);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private static void Save(District district)
        {
            var path = string.Format(DistrictPath, DataPath, district.Id);
            var folderPath = string.Format(DistrictFolderPath, DataPath);

            try
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // File.Create overwrites any existing file for this id.
                using (var stream = File.Create(path))
                {
                    // Written as UTF-8 with a byte-order mark; Load reads it back with the same
                    // encoding.
                    var data = new UTF8Encoding(true).GetBytes(ObjectFormatter.Default.Format(district));
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private static District[] Load()
        {
            var folderPath = string.Format(DistrictFolderPath, DataPath);

            if (!Directory.Exists(folderPath))
            {
                return new District[] { };
            }

            var districtsList = new List<District>();

            try
            {
                // A single bad file is caught outside the loop, so it stops the load and every
                // file after it is skipped; the districts read before it are kept.
                var files = Directory.GetFiles(folderPath);

                foreach (var filePath in files)
                {
                    string district;
                    using (var stream = File.OpenRead(filePath))
                    {
                        var data = new byte[stream.Length];
                        var to = new UTF8Encoding(true);
                        stream.Read(data, 0, data.Length);

                        district = to.GetString(data, 0, data.Length);
                    }

                    if (!string.IsNullOrEmpty(district))
                    {
                        districtsList.Add(ObjectFormatter.Default.Unformat<District>(district));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }

            return districtsList.ToArray();
        }

        /// <summary>
        /// Inserts or replaces in memory first, then saves to disk; a failed save is only logged,
        /// so memory and disk can differ until the next start.
        /// </summary>
        public static void UpdateDistricts(Dictionary<int, District> districts)
        {
            foreach (var district in districts)
            {
                if (Districts.ContainsKey(district.Key))
                {
                    Districts[district.Key] = district.Value;
                }
                else
                {
                    Districts.Add(district.Key, district.Value);
                }
                Save(district.Value);
            }
        }

        private class DistrictCache
        {
            public int DistrictId { get; private set; }

            public ConditionsUseGeozone ConditionsUseGeozone { get; private set; }

            public LatLong DriverPosition { get; private set; }

            public bool IsConditionSatisfied { get; private set; }

            public DistrictCache(
                int districtId,
                ConditionsUseGeozone conditionsUseGeozone,
                LatLong driverPosition,
                bool isConditionSatisfied)
            {
                DistrictId = districtId;
                ConditionsUseGeozone = conditionsUseGeozone;
                DriverPosition = driverPosition;
                IsConditionSatisfied = isConditionSatisfied;
            }
        }

        /// <summary>
        /// Ring buffer of 20 entries; the oldest entry is overwritten first.
        /// </summary>
        private const int CacheSize = 20;

        private static readonly string DataPath;

        private static int m_cacheIndex;

        private static readonly DistrictCache[] DistrictCaches = new DistrictCache[CacheSize];

        /// <summary>
        /// A cache hit needs the same district, mode and exact position, so any change in driver
        /// position means a recompute.
        /// </summary>
        public static bool IsConditionSatisfied(int districtId, ConditionsUseGeozone conditionsUseGeozone, LatLong driverPosition)
        {
            var cache = (from item in DistrictCaches
                         where item != null
                         where item.ConditionsUseGeozone == conditionsUseGeozone
                         && item.DistrictId == districtId
                         && item.DriverPosition.Equals(driverPosition)
                         select item).FirstOrDefault();

            if (cache != null)
            {
                return cache.IsConditionSatisfied;
            }

            var district = GetDistrictById(districtId);
            
            if (district == null)
            {
                // An unknown district never satisfies a condition, and the result is not cached,
                // so a district added later is picked up.
                return false;
            }

            switch (conditionsUseGeozone)
            {
                case ConditionsUseGeozone.Contains:
                    var containsSatisfied = district.PointInObject(driverPosition);
                    AddCache(new DistrictCache(districtId, conditionsUseGeozone, driverPosition, containsSatisfied));
                    return containsSatisfied;
                case ConditionsUseGeozone.NotContains:
                    var notContainsSatisfied = !district.PointInObject(driverPosition);
                    AddCache(new DistrictCache(districtId, conditionsUseGeozone, driverPosition, notContainsSatisfied));
                    return notContainsSatisfied;
                case ConditionsUseGeozone.CloseToBorderBy200:
                    // The distance threshold is 200, in the unit GetDistanceToPoint returns; the
                    // check is strict less-than.
                    var closetToBorderSatisfied = district.GetDistanceToPoint(driverPosition) < 200;
                    AddCache(new DistrictCache(districtId, conditionsUseGeozone, driverPosition, closetToBorderSatisfied));
                    return closetToBorderSatisfied;
            }
            // Any other mode is false and is not cached.
            return false;
        }

        private static void AddCache(DistrictCache districtCache)
        {
            // Reads and writes here are not synchronised; the index only grows and is wrapped by
            // the modulo.
            DistrictCaches[m_cacheIndex++ % CacheSize] = districtCache;
        }

        public static string GetDistrictNameById(int idDistrict)
        {
            var district = GetDistrictById(idDistrict);
            return district != null ? district.Name : string.Empty;
        }

        /// <summary>
        /// True only for an enabled geozone on a known district that is either "contains" on a
        /// child district or "not contains" on a top-level district.
        /// </summary>
        public static bool DistrictSort(this IServiceConditions serviceConditions)
        {

            var hasGeozone = serviceConditions.MutexGeoParameter.With(i => i.GeozoneParameter)
                .Return(i => i.IsEnabled, false);

            if (!hasGeozone) return false;

            var district = GetDistrictById(serviceConditions.MutexGeoParameter.GeozoneParameter.GeozoneId);

            if (district == null)
            {
                return false;
            }

            if (serviceConditions.MutexGeoParameter.GeozoneParameter.ConditionsUse == ConditionsUseGeozone.Contains)
            {
                return district.Parent != null;
            }

            return serviceConditions.MutexGeoParameter.GeozoneParameter.ConditionsUse == ConditionsUseGeozone.NotContains && district.Parent == null;
        }
    }
}
