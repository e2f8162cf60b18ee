namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Holds the built-in defaults applied when no saved value exists for a setting; the class
    /// stores nothing else.
    /// </summary>
    public class SettingDefaults
    {
        /// <summary>
        /// Each row is a {key, value} pair: column 0 is the setting name, column 1 its default as a
        /// string. Every value is text, so booleans use bool.TrueString/FalseString and enum
        /// defaults use ToString(), and the reader must parse them back. Two rows take their key
        /// from SettingKeys constants, so renaming those constants changes the stored key. The
        /// array is public, static and writable, so any code can replace an entry at runtime and
        /// change the defaults seen afterwards.
        /// </summary>
        public static string[,] Values = new string[,]
        {
            {"UILanguage", "ru"},
            {"ColorTheme", "DarkBlueTheme"},
            {"KBLayout", "0"},
            {"KBLanguage", "ru"},
            {"DataBase", "Kassel"},
            
            {"PlaySounds", bool.TrueString},
            {"ShowNotifications", bool.TrueString},
            {"SaveCorrespondence", bool.FalseString},
            {"ActionConfirmation", bool.TrueString},
            {"WriteToCalendar", bool.FalseString},
            {"BackLightOn", bool.FalseString},
            {"FullScreenMode", bool.FalseString},
            {"SpeakersVolume", "80"},
            {"MicrophoneVolume", "50"},
            
            {"HardwareKeyNone", "0"},
            {"HardwareKey1", "0"},
            {"HardwareKey2", "0"},
            {"HardwareKey3", "0"},
            {"HardwareKey4", "0"},
            {"HardwareKey5", "0"},
            {"HardwareKey6", "0"},
            
            {"GPSComPort", ""},
            {"GPSBaudRate", "0"},
            {"GPSSendInterval", "10"},
            {"GPSReconnectInterval", "20"},
            {"GPSAutoConnect", bool.TrueString},
            {"GPSSynchTime", bool.FalseString},
            {"GPSSuccessProvider", "0"},
            {"LastLatitude", "0.0"},
            {"LastLongitude", "0.0"},
            
            {"PrinterPort", "COM8"},
            {"PrinterBaudRate", "4800"},
            {"PrinterAutoConnect", bool.FalseString},

            {"ServerIpAddress", "server.taxidispatch.example"},
            {"ServerPortNumber", "4020"},
            {"ServerAutoConnect", bool.TrueString},
            {"ServerReconnectInterval", "10"},

            {"ConnectionDestination", "None"},
            {"KeyboardType", ((int)KeyboardType.Standard).ToString()},
            {"MessageFontSize", FontSize.Medium.ToString()},
            {"DeviceUniqueID", string.Empty},

            {"locCountry", "Russia"},
            {"locCity", ""},
            {SettingKeys.LOCCurrentCity, "0"},
            {SettingKeys.LOCCurrentCountry, "0"},
            {"locType", "Address"},
            {"LOCParkingName", ""},

            {"FilterBourseOrdersByWorkingTime", bool.TrueString},
            {"ShowNotifyIconOnnewBourseOrders", bool.TrueString},
            {"UseGeoDataForOrders", bool.FalseString},
            {"MaxCountBourseOrders", "10"},
            {"GeoDataRadius", "10"},

            {"AutoCheckUpdates", bool.TrueString},
            {"UpdateFilePath", string.Empty},
            {"AppVersion", "2.0.2.09"},
            {"UseBackupFile", bool.TrueString},
            {"AutoAuth", bool.TrueString},
        };
    }
}
