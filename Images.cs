#region

using System.Drawing;
using System.Reflection;
using System.Resources;

#endregion

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Static accessors over the embedded resource set. Every getter builds a fresh lookup through
    /// Get, so no image is cached here and callers own what they receive.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// Base name handed to the ResourceManager. It has to match the embedded resources name
        /// exactly, or every lookup fails and returns null.
        /// </summary>
        private const string AssemblyPath = "MiteVo.DRABETRO.DriverClient.Properties.Resources";

        /// <summary>
        /// Returns the named image, or null when the name is missing, the object is not an Image,
        /// or the lookup throws. Callers must be ready for null.
        /// </summary>
        public static Image Get(string name)
        {
            try
            {
                // The cast throws when the resource exists but holds another type. The catch below
                // turns that into null as well.
                return (Image)ImageResources.GetObject(name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same contract as Get, but for icons. An image resource asked for through here comes back
        /// as null.
        /// </summary>
        public static Icon GetIcon(string name)
        {
            try
            {
                return (Icon)ImageResources.GetObject(name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lets the resource manager drop its cached resource sets. Lookups made after this reload
        /// the resources on demand.
        /// </summary>
        public static void Dispose()
        {
            ImageResources.ReleaseAllResources();
        }

        #region Ресурсы

        /// <summary>
        /// Each property below looks its resource up again on every read. Keep a returned value in
        /// a variable instead of reading the property in a loop.
        /// </summary>
        public static Image InMessage
        {
            get { return Get("InMessage"); }
        }

        public static Image OutMessage
        {
            get { return Get("OutMessage"); }
        }

        public static Image Acoustic
        {
            get { return Get("Acoustic"); }
        }

        public static Image StatusUnknown
        {
            get { return Get("StatusUnknown"); }
        }

        public static Image StatusFree
        {
            get { return Get("StatusFree"); }
        }

        public static Image StatusBusy
        {
            get { return Get("StatusBusy"); }
        }

        public static Image StatusWork
        {
            get { return Get("StatusWork"); }
        }

        public static Image StatusWarning
        {
            get { return Get("StatusWarning"); }
        }

        public static Image DispatcherIncomingCall
        {
            get { return Get("DispatcherIncomingCall"); }
        }

        public static Image DispatcherNotWork
        {
            get { return Get("DispatcherNotWork"); }
        }

        public static Image DispatcherOutgoingCall
        {
            get { return Get("DispatcherOutgoingCall"); }
        }

        public static Image DispatcherPause
        {
            get { return Get("DispatcherPause"); }
        }

        public static Image DispatcherWork
        {
            get { return Get("DispatcherWork"); }
        }


        public static Image Orders
        {
            get { return Get("Orders"); }
        }

        public static Image Messages
        {
            get { return Get("Messages"); }
        }

        public static Image District
        {
            get { return Get("District"); }
        }

        public static Image Bourse
        {
            get { return Get("Bourse"); }
        }

        public static Image Information
        {
            get { return Get("Information"); }
        }

        public static Image SetLocation
        {
            get { return Get("SetLocation"); }
        }

        public static Image Options
        {
            get { return Get("Options"); }
        }

        public static Image TakeOrders
        {
            get { return Get("TakeOrders"); }
        }

        public static Image ChangeUser
        {
            get { return Get("ChangeUser"); }
        }

        public static Image IncomingMessage
        {
            get { return Get("IncomingMessage"); }
        }

        public static Image UserRegistration
        {
            get { return Get("UserRegistration"); }
        }

        public static Image ConnectToServer
        {
            get { return Get("ConnectToServer"); }
        }

        public static Image GoLeft
        {
            get { return Get("GoLeft"); }
        }

        public static Image GoRight
        {
            get { return Get("GoRight"); }
        }

        public static Image UserHelp
        {
            get { return Get("UserHelp"); }
        }

        public static Image Refresh
        {
            get { return Get("Refresh"); }
        }

        public static Image GpsSettings
        {
            get { return Get("GpsSettings"); }
        }

        public static Image DriverStatusAlarm
        {
            get { return Get("DriverStatusAlarm"); }
        }

        public static Image DriverStatusBreak
        {
            get { return Get("DriverStatusBreak"); }
        }

        public static Image DriverStatusBusy
        {
            get { return Get("DriverStatusBusy"); }
        }

        public static Image DriverStatusFree
        {
            get { return Get("DriverStatusFree"); }
        }

        public static Image DriverStatusUnknown
        {
            get { return Get("DriverStatusUnknown"); }
        }

        public static Image DriverStatusWaiting
        {
            get { return Get("DriverStatusWaiting"); }
        }

        public static Image DriverStatusWorking
        {
            get { return Get("DriverStatusWorking"); }
        }

        public static Image LocationAddress
        {
            get { return Get("LocationAddress"); }
        }

        public static Image LocationObject
        {
            get { return Get("LocationObject"); }
        }

        public static Image LocationPostcode
        {
            get { return Get("LocationPostcode"); }
        }

        public static Image LocationTaxiParking
        {
            get { return Get("LocationTaxiParking"); }
        }

        public static Image Send
        {
            get { return Get("Send"); }
        }

        public static Image Close
        {
            get { return Get("Close"); }
        }

        public static Image About
        {
            get { return Get("About"); }
        }

        public static Image Statistic
        {
            get { return Get("Statistic"); }
        }

        public static Image UpdateSettings
        {
            get { return Get("UpdateSettings"); }
        }

        public static Image NetworkSettings
        {
            get { return Get("NetworkSettings"); }
        }

        public static Image AudioSettings
        {
            get { return Get("AudioSettings"); }
        }

        public static Image KeyboardSettings
        {
            get { return Get("KeyboardSettings"); }
        }

        public static Image HardwareSettings
        {
            get { return Get("HardwareSettings"); }
        }

        public static Image PrinterSettings
        {
            get { return Get("PrinterSettings"); }
        }

        public static Image PrivateSettings
        {
            get { return Get("PrivateSettings"); }
        }

        public static Image GeneralPref
        {
            get { return Get("GeneralPref"); }
        }

        public static Image address_book
        {
            get { return Get("address_book"); }
        }

        public static Image CarsList
        {
            get { return Get("CarsList"); }
        }

        public static Image UsersList
        {
            get { return Get("UsersList"); }
        }

        public static Image Checked
        {
            get { return Get("Checked"); }
        }

        public static Image Unchecked
        {
            get { return Get("Unchecked"); }
        }

        public static Image CallToCustomer
        {
            get { return Get("CallToCustomer"); }
        }

        public static Image TextMessage
        {
            get { return Get("TextMessage"); }
        }

        public static Image VoiceMessage
        {
            get { return Get("VoiceMessage"); }
        }

        public static Image Cancel
        {
            get { return Get("Cancel"); }
        }

        public static Image ArrowBack
        {
            get { return Get("ArrowBack"); }
        }

        public static Image Back
        {
            get { return Get("Back"); }
        }

        public static Image Logo
        {
            get { return Get("Logo"); }
        }

        public static Image HelpContents
        {
            get { return Get("HelpContents"); }
        }

        public static Image NavLeft
        {
            get { return Get("NavLeft"); }
        }

        public static Image NavRight
        {
            get { return Get("NavRight"); }
        }

        /// <summary>
        /// The resource name carries an underscore that the property name drops. Renaming the
        /// resource means editing this string too.
        /// </summary>
        public static Image NavLeftDisabled
        {
            get { return Get("NavLeft_Disabled"); }
        }

        public static Image NavRightDisabled
        {
            get { return Get("NavRight_Disabled"); }
        }

        public static Image Splash
        {
            get { return Get("Splash"); }
        }

        public static Image StartInWay
        {
            get { return Get("StartInWay"); }
        }

        public static Image StopInWay
        {
            get { return Get("StopInWay"); }
        }

        public static Image Dispatcher
        {
            get { return Get("Dispatcher"); }
        }

        public static Image ToAllUsers
        {
            get { return Get("ToAllUsers"); }
        }

        public static Image LogIn
        {
            get { return Get("LogIn"); }
        }

        public static Image MediaRecord
        {
            get { return Get("MediaRecord"); }
        }

        public static Image TakeOrdersDisabled
        {
            get { return Get("TakeOrdersDisabled"); }
        }

        public static Image MediaPlay
        {
            get { return Get("MediaPlay"); }
        }

        public static Image MediaStop
        {
            get { return Get("MediaStop"); }
        }

        public static Image MediaDelete
        {
            get { return Get("MediaDelete"); }
        }

        /// <summary>
        /// Disabled media images use underscore resource names, unlike TakeOrdersDisabled, which
        /// matches its property name.
        /// </summary>
        public static Image MediaRecordDisabled
        {
            get { return Get("MediaRecord_Disabled"); }
        }

        public static Image MediaPlayDisabled
        {
            get { return Get("MediaPlay_Disabled"); }
        }

        public static Image MediaStopDisabled
        {
            get { return Get("MediaStop_Disabled"); }
        }

        public static Image MediaDeleteDisabled
        {
            get { return Get("MediaDelete_Disabled"); }
        }

        public static Image Minimize
        {
            get { return Get("Minimize"); }
        }

        public static Image Info
        {
            get { return Get("Info"); }
        }

        public static Image Taximeter
        {
            get { return Get("Taximeter"); }
        }

        public static Image Stop
        {
            get { return Get("Stop"); }
        }

        public static Image TaxiPassanger
        {
            get { return Get("TaxiPassanger"); }
        }

        public static Image ChatRoom
        {
            get { return Get("ChatRoom"); }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Static readonly, so it is built before the first Get or GetIcon runs. The assembly it
        /// reads is the one holding this class.
        /// </summary>
        private static readonly ResourceManager ImageResources =
            new ResourceManager(AssemblyPath, Assembly.GetExecutingAssembly());

        #endregion
    }
}
