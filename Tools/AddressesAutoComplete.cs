/*
 * Keeps a file-backed set of previously used addresses for autocompletion. Each address is
 * flattened into one key of eight fields joined by "$#$": country, city, street, house number,
 * postcode, object name, latitude and longitude. Add inserts a key and calls Save, which snapshots
 * the keys and appends the ones not yet in the file on a background thread. Load also reads the
 * file on a background thread, so lookups right after construction may miss stored entries. The
 * GetSimilarBy methods filter keys under LockObj and parse the matches back into AddressInfo
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;
using SyteZa.MiteVo.Addresses;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    public class AddressesAutoComplete
    {
        /// <summary>
        /// Field separator inside a key; Split and GetAt only find the right fields if no field
        /// text contains this sequence.
        /// </summary>
        private const string Separator = "$#$";

        /// <summary>
        /// Used only as a set of keys, with every value null. Each access goes through LockObj
        /// because the loading and saving callbacks run on other threads.
        /// </summary>
        private readonly Dictionary<string, string> SavedAddresses;
        private string _path;
        private readonly object LockObj = new object();

        private string Path { get => _path; set => _path = value; }

        public AddressesAutoComplete(bool load)
        {
            this.SavedAddresses = new Dictionary<string, string>();
            this.Path = App.Instance.DataPath + @"\Temp\addresses.txt";
            if (load) Load();
        }

        public void Add(AddressInfo address)
        {
            // Latitude and longitude are formatted with the current culture, so they may carry a
            // decimal comma, e.g. 52,5; ConvertToAddressInfos undoes this when parsing.
            var key = string.Format("{0}{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}{1}{7}{1}{8}",
            address.CountryName,
            Separator,
            address.CityName,
            address.StreetName,
            address.HouseNumber,
            address.PostalCode,
            address.ObjectName,
            address.GeoPoint.Latitude,
            address.GeoPoint.Longitude);

            lock (this.LockObj)
            {
                if (!this.SavedAddresses.ContainsKey(key))
                    this.SavedAddresses.Add(key, null);
                // Save takes LockObj again from inside this lock, which works because C# locks are
                // re-entrant on the same thread. Save runs on every Add, even when the key already
                // existed.
                this.Save();
            }
        }

        /// <summary>
        /// A null or empty street returns every saved address; otherwise a key matches when its
        /// street field contains the text ignoring case, e.g. "main" matches "Main St". Any
        /// exception, including one from a malformed stored line during conversion, is logged and
        /// the whole result becomes an empty array.
        /// </summary>
        public AddressInfo[] GetSimilarByStreet(string street)
        {
            try
            {
                List<string> lsNotIgnoreAddresses = new List<string>();
                lock (this.LockObj)
                {
                    foreach (var key in this.SavedAddresses.Keys)
                    {
                        var st = AddressesAutoComplete.GetStreet(key);
                        if (string.IsNullOrEmpty(street))
                        {
                            lsNotIgnoreAddresses.Add(key);
                        }
                        else
                        {
                            if (st.IndexOf(street, StringComparison.OrdinalIgnoreCase) >= 0)
                                lsNotIgnoreAddresses.Add(key);
                        }
                    }
                }
                return AddressesAutoComplete.ConvertToAddressInfos(lsNotIgnoreAddresses);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            return new AddressInfo[0];
        }

        /// <summary>
        /// Same matching as GetSimilarByStreet, applied to the postcode field at index 4.
        /// </summary>
        public AddressInfo[] GetSimilarByPostcode(string postcode)
        {
            try
            {
                List<string> lsNotIgnoreAddresses = new List<string>();
                lock (this.LockObj)
                {
                    foreach (var key in this.SavedAddresses.Keys)
                    {
                        var pc = AddressesAutoComplete.GetPostcode(key);
                        if (string.IsNullOrEmpty(postcode))
                        {
                            lsNotIgnoreAddresses.Add(key);
                        }
                        else
                        {
                            if (pc.IndexOf(postcode, StringComparison.OrdinalIgnoreCase) >= 0)
                                lsNotIgnoreAddresses.Add(key);
                        }
                    }
                }
                return AddressesAutoComplete.ConvertToAddressInfos(lsNotIgnoreAddresses);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            return new AddressInfo[0];
        }

        /// <summary>
        /// Same matching as GetSimilarByStreet, applied to the object name field at index 5.
        /// </summary>
        public AddressInfo[] GetSimilarByObject(string objectName)
        {
            try
            {
                List<string> lsNotIgnoreAddresses = new List<string>();
                lock (this.LockObj)
                {
                    foreach (var key in this.SavedAddresses.Keys)
                    {
                        var ob = AddressesAutoComplete.GetObject(key);
                        if (string.IsNullOrEmpty(objectName))
                        {
                            lsNotIgnoreAddresses.Add(key);
                        }
                        else
                        {
                            if (ob.IndexOf(objectName, StringComparison.OrdinalIgnoreCase) >= 0)
                                lsNotIgnoreAddresses.Add(key);
                        }
                    }
                }
                return AddressesAutoComplete.ConvertToAddressInfos(lsNotIgnoreAddresses);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            return new AddressInfo[0];
        }

        /// <summary>
        /// Returns at once; entries appear in SavedAddresses as the background read proceeds.
        /// </summary>
        public void Load()
        {
            MonitoredThread.QueueUserWorkItem(this.LoadingCallback);
        }

        public void LoadingCallback(object state)
        {
            StreamReader sr = null;
            try
            {
                // Without a file nothing was saved yet, and the set stays as it is.
                if (!File.Exists(this.Path)) return;
                sr = new StreamReader(this.Path);
                while (!sr.EndOfStream)
                {
                    string key = sr.ReadLine();
                    lock (this.LockObj)
                    {
                        // Keys already added in memory are skipped, so loading after an Add does
                        // not fail on a duplicate key.
                        if (!this.SavedAddresses.ContainsKey(key))
                            this.SavedAddresses.Add(key, null);
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                if (sr != null) sr.Close();
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// The snapshot is taken under the lock so the background writer never iterates the live
        /// dictionary. With no keys nothing is queued.
        /// </summary>
        public void Save()
        {
            string[] keys;
            lock (this.LockObj)
            {
                keys = this.SavedAddresses.Keys.ToArray();
            }
            if (keys.Length > 0) MonitoredThread.QueueUserWorkItem(this.SavingCallback, keys);
        }

        /// <summary>
        /// Appends rather than rewrites: the file is read first, and only snapshot keys not found
        /// in it are written, so repeated saves do not duplicate lines.
        /// </summary>
        private void SavingCallback(object state)
        {
            StreamWriter sw = null;
            try
            {
                // After this read inFile holds exactly what is already in the file; those lines
                // are also merged into the set.
                var inFile = new HashSet<string>();
                if (File.Exists(this.Path))
                {
                    var sr = new StreamReader(this.Path);
                    while (!sr.EndOfStream)
                    {
                        var key = sr.ReadLine();
                        inFile.Add(key);
                        lock (this.LockObj)
                        {
                            if (!this.SavedAddresses.ContainsKey(key))
                                this.SavedAddresses.Add(key, null);
                        }
                    }
                    sr.Close();
                }

                var keys = (string[])state;
                // Creates the Temp folder under DataPath if it is absent, since the StreamWriter
                // below does not create directories.
                Directory.CreateDirectory(App.Instance.DataPath + @"\Temp");
                sw = new StreamWriter(this.Path, true);
                foreach (var key in keys.Where(key => !inFile.Contains(key)))
                {
                    sw.WriteLine(key);
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                if (sw != null) sw.Close();
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Expects at least eight fields per key; fewer throw IndexOutOfRangeException. Any comma
        /// in the coordinates becomes a point before parsing with invariant culture, so "52,5" and
        /// "52.5" both give 52.5.
        /// </summary>
        private static AddressInfo[] ConvertToAddressInfos(IEnumerable<string> keys)
        {
            return keys.Select(key => AddressesAutoComplete.Split(key, Separator))
                .Select(parts => new AddressInfo
                                     {
                                         CountryName = parts[0],
                                         CityName = parts[1],
                                         StreetName = parts[2],
                                         HouseNumber = parts[3],
                                         PostalCode = parts[4],
                                         ObjectName = parts[5],
                                         GeoPoint = new LatLong(double.Parse(parts[6].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture),
                                                                double.Parse(parts[7].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)),
                                     }).ToArray();
        }

        private static string GetStreet(string key)
        {
            return AddressesAutoComplete.GetAt(key, 2);
        }

        private static string GetPostcode(string key)
        {
            return AddressesAutoComplete.GetAt(key, 4);
        }

        private static string GetObject(string key)
        {
            return AddressesAutoComplete.GetAt(key, 5);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the key has too few fields, e.g. index
        /// 5 on a three-field key.
        /// </summary>
        private static string GetAt(string key, int index)
        {
            var parts = AddressesAutoComplete.Split(key, Separator);
            return (parts.Length >= (index + 1)) ? parts[index] : string.Empty;
        }

        /// <summary>
        /// Splits on every occurrence of the separator and keeps empty fields: "a$#$$#$b" gives
        /// ["a", "", "b"], "a$#$" gives ["a", ""], and an empty key gives [""].
        /// </summary>
        private static string[] Split(string key, string separator)
        {
            int at = 0;
            int pos;
            var res = new List<string>();
            do
            {
                pos = key.IndexOf(separator, at);
                if (pos >= 0)
                {
                    res.Add(key.Substring(at, pos - at));
                    at = pos + separator.Length;
                }
                else
                {
                    res.Add(key.Substring(at));
                    break;
                }
            }
            while (pos >= 0);
            return res.ToArray();
        }
    }
}
