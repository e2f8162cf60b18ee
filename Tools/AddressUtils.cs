using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.Configuration;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Addresses;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// Stores the driver's last location in app settings and reads it back. The location kinds are
    /// address, object name, postcode and taxi stand. "*" marks a street or house number left
    /// unspecified.
    /// </summary>
    public static class AddressUtils
    {
        public const string AnyCode = "*";

        /// <summary>
        /// Checks whether the stored fields are enough for the stored locType. Parse or settings
        /// errors are logged and give false.
        /// </summary>
        public static bool HasSavedLocation()
        {
            try
            {
                var settings = App.Instance.Settings;

                string locCity = settings.GetString(SettingKeys.LOCCurrentCity);

                string street = settings.GetString("locStreet");
                string houseNumber = settings.GetString("locHouseNumber");
                string objectName = settings.GetString("locObjectName");
                string postalCode = settings.GetString("locPostcode");
                string parkingName = settings.GetString("LOCParkingName");

                Double lastLatitude = settings.GetDouble("LastLatitude");
                Double lastLongitude = settings.GetDouble("LastLongitude");

                var locationType
                    = (LocationType)Enum.Parse(typeof(LocationType), settings.GetString("locType"), true);

                switch (locationType)
                {
                    case LocationType.Address:
                        // An address needs a real street and house number, not "*", plus a city.
                        return (!string.IsNullOrEmpty(street) && !street.Equals(AnyCode))
                            && (!string.IsNullOrEmpty(houseNumber) && !houseNumber.Equals(AnyCode)) 
                            && !string.IsNullOrEmpty(locCity);

                    case LocationType.ObjectName:
                        // For an object name or a postcode, a city alone is enough.
                        return !string.IsNullOrEmpty(objectName) || !string.IsNullOrEmpty(locCity);

                    case LocationType.PostCode:
                        return !string.IsNullOrEmpty(postalCode) || !string.IsNullOrEmpty(locCity);

                    case LocationType.TaxiParking:
                        // A taxi stand also needs valid stored coordinates, since SendLastLocation
                        // sends it by coordinates only.
                        return !string.IsNullOrEmpty(parkingName) && new LatLong(lastLatitude, lastLongitude).IsValid;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Splits a comma-separated setting and drops empty entries, so "a,,b," gives [a, b].
        /// </summary>
        public static List<string> GetSettingsValuesList(string key)
        {
            var settingsValue = App.Instance.Settings.GetString(key);
            var values = settingsValue.Split(',');
            return values.Where(val => !string.IsNullOrEmpty(val)).ToList();
        }

        /// <summary>
        /// Sends the stored location to the dispatcher. Coordinates take priority, and address
        /// fields are only used when there are none.
        /// </summary>
        public static void SendLastLocation()
        {
            try
            {
                var settings = App.Instance.Settings;

                var locType = (LocationType)Enum.Parse(typeof(LocationType), settings.GetString("locType"), true);

                Double lastLatitude = settings.GetDouble("LastLatitude");
                Double lastLongitude = settings.GetDouble("LastLongitude");

                // Either coordinate being exactly 0 counts as "not stored", even if the pair would
                // be valid.
                if (lastLatitude != 0 && lastLongitude != 0 && new LatLong(lastLatitude, lastLongitude).IsValid)
                {
                    App.Instance.SendSelectedAddress(new LatLong(lastLatitude, lastLongitude));
                    return;
                }

                // A taxi stand with no usable coordinates has nothing else to send.
                if (locType == LocationType.TaxiParking) return;

                string country = settings.GetString(SettingKeys.LOCCurrentCountry);
                string city = settings.GetString(SettingKeys.LOCCurrentCity);
                var address = new AddressInfo
                {
                    CountryName = country,
                    CityName = city,
                    StreetName = locType == LocationType.Address ? settings.GetString("locStreet") : AnyCode,
                    HouseNumber = locType == LocationType.Address ? settings.GetString("locHouseNumber") : AnyCode,
                    ObjectName = locType == LocationType.ObjectName ? settings.GetString("locObjectName") : string.Empty,
                    PostalCode = locType == LocationType.PostCode ? settings.GetString("locPostcode") : string.Empty,
                };

                App.Instance.SendAddressLocation(address);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Only non-empty, non-"*" fields overwrite stored ones. Fields from an earlier location
        /// may therefore remain.
        /// </summary>
        public static void SaveSelectedAddress(AddressInfo address)
        {
            if (address == null) return;

            try
            {
                var settings = App.Instance.Settings;
                settings.SetValue("locType", App.Instance.LastLocationType.ToString());

                var citiesList = GetSettingsValuesList("locCity");

                // locCity keeps every city ever chosen, with no duplicates ignoring case. The
                // first entry is added without a leading comma.
                if (!citiesList.Any(city => city.Equals(address.CityName, StringComparison.OrdinalIgnoreCase)))
                {
                    var oldValue = settings.GetString("locCity");
                    var newValue = oldValue + (string.IsNullOrEmpty(oldValue) ? "" : ",") + address.CityName;
                    settings.SetValue("locCity", newValue);
                }

                if (!string.IsNullOrEmpty(address.CountryName))
                    settings.SetValue(SettingKeys.LOCCurrentCountry, address.CountryName);

                if (!string.IsNullOrEmpty(address.CityName))
                    settings.SetValue(SettingKeys.LOCCurrentCity, address.CityName);

                if (!AnyCode.Equals(address.StreetName))
                    settings.SetValue("locStreet", address.StreetName);

                if (!AnyCode.Equals(address.HouseNumber))
                    settings.SetValue("locHouseNumber", address.HouseNumber);

                if (!string.IsNullOrEmpty(address.ObjectName))
                    settings.SetValue("locObjectName", address.ObjectName);

                if (!string.IsNullOrEmpty(address.PostalCode))
                    settings.SetValue("locPostcode", address.PostalCode);

                settings.SetValue("LastLatitude", address.GeoPoint.Latitude);
                settings.SetValue("LastLongitude", address.GeoPoint.Longitude);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Keeps the earlier coordinates if the stand has no points. Only the first point is
        /// stored.
        /// </summary>
        public static void SaveSelectedGeoMark(GeoMark parking)
        {
            if (parking == null) return;

            try
            {
                var settings = App.Instance.Settings;
                settings.SetValue("locType", App.Instance.LastLocationType.ToString());
                
                settings.SetValue("LOCParkingName", parking.Name);

                if (parking.Points != null && parking.Points.Length > 0)
                {
                    settings.SetValue("LastLatitude", parking.Points[0].Latitude);
                    settings.SetValue("LastLongitude", parking.Points[0].Longitude);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Builds display text for the stored location, or StrUndefined if it is incomplete or
        /// unreadable.
        /// </summary>
        public static string GetStoredAddressString()
        {
            if (!HasSavedLocation()) return Strings.StrUndefined;

            try
            {
                var settings = App.Instance.Settings;

                var city = settings.GetString(SettingKeys.LOCCurrentCity);

                var locationType
                    = (LocationType)Enum.Parse(typeof(LocationType), settings.GetString("locType"), true);

                switch (locationType)
                {
                    case LocationType.Address:
                        var street = settings.GetString("locStreet");
                        var houseNumber = settings.GetString("locHouseNumber");
                        // The address text leaves the city out, unlike the object and postcode
                        // forms.
                        return string.Format("{0} {1}", street, houseNumber);

                    case LocationType.ObjectName:
                        var objectName = settings.GetString("locObjectName");
                        return string.Format("{0}, {1}", objectName, city);

                    case LocationType.PostCode:
                        var postCode = settings.GetString("locPostcode");
                        return string.Format("{0}, {1}", postCode, city);

                    case LocationType.TaxiParking:
                        var parkingName = settings.GetString("LOCParkingName");
                        return parkingName;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);

            }

            return Strings.StrUndefined;
        }
        
        /// <summary>
        /// A stored value counts if it is an in-range index into list or matches an item, ignoring
        /// case. An empty value or empty list gives false.
        /// </summary>
        public static bool HasSavedValue(string key, List<string> list)
        {
            if (string.IsNullOrEmpty(key) || list == null || list.Count == 0) return false;
            try
            {
                var value = App.Instance.Settings.GetString(key);
                int index;
                try
                {
                    // Numeric values are only treated as indexes. A number never falls back to
                    // matching by name.
                    index = int.Parse(value);
                    if (index < 0 || index >= list.Count) return false;
                }
                catch
                {
                    if (string.IsNullOrEmpty(value)) return false;

                    if (!list.Any(item => !string.IsNullOrEmpty(item) && value.Equals(item, StringComparison.OrdinalIgnoreCase)))
                        return false;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
                return false;
            }
            return true;
        }
    }
}
