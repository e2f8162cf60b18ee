/*
 * Declares enums in three namespaces covering time units, account kinds, external systems,
 * auctions, services, districts, dispatcher state, permissions and cost changes. Several members
 * take implicit values counted up from the previous member, so inserting one in the middle
 * renumbers everything after it.
 */
using SyteZa.MiteVo.Accounts.Enums;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.Tariffs
{
    public enum TimeMeasureUnit
    {
        Hour,
        Day
    }
}

namespace SyteZa.MiteVo.Accounts.Enums
{
    public enum AccountType
    {
        Unknown = 0,
        Exchange = 10,
        Server = 11,
        EmployeeGroup = 12,
        Employee = 13,
        Customer = 14,
        CustomerCompany = 15
    }
}

namespace SyteZa.MiteVo.Enums
{
    public enum ExternalSystem
    {
        /// <summary>
        /// Qiwi through GetTaxi follow as 2 to 10. No member has 0, which is the default value of
        /// the type.
        /// </summary>
        WebMoney = 1,
        Qiwi,
        RBT,
        NowTaxi,
        InTaxi,
        CityMobil,
        Intertos,
        Autopilot,
        WalletOne,
        GetTaxi
    }

    public enum AuctionType
    {
        BiddingUp = 0,
        BiddingDown
    }

    public enum EmployeeServiceType
    {
        OfflineMode = 0,
        OrdersFromDispatcher = 1,
        OrdersFromWebSite = 2,
        /// <summary>
        /// XmlIgnore is an XmlSerializer attribute, and it marks these members to be left out of
        /// the enum's XML mapping.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        VirtualDispatcherCallService = 3,
        [System.Xml.Serialization.XmlIgnore]
        CallbackService = 4,
        [System.Xml.Serialization.XmlIgnore]
        VirtualDispatcherOutgoingCallService = 5,
    }

    public enum EmployeeServiceSubType
    {
        DriverService = 0,
        GroupService = 1,
    }

    public enum DistrictType
    {
        Interest = 1,
        Timezone,
        GeoZone,
        ParentDistrict
    }

    public enum DispatcherStatus
    {
        NotWork = 0,
        Work,
        IncomingCall,
        OutgoingCall,
        Pause,
        /// <summary>
        /// Each alias equals an earlier member, so InWork == Work is true.
        /// </summary>
        InWork = Work,
        InProcess = IncomingCall,
        Outgoing = OutgoingCall,
        Onpause = Pause
    }

    /// <summary>
    /// Values are powers of two, but there is no Flags attribute, so a combination such as Admin |
    /// Driver (3) formats as "3" rather than by names.
    /// </summary>
    public enum ClientPermissions
    {
        None = 0,
        Admin = 1,
        Driver = 2,
        Dispatcher = 4,
        Manager = 8,
        NoGrants = None
    }

    public enum AuctionUnit
    {
        Undefined = 0,
        FixedSum,
        [System.Xml.Serialization.XmlIgnore]
        Percents,
        Minutes,
        Kilometers
    }

    public enum AuctionOfferResult
    {
        Accepted,
        AcceptedAsTheBest,
        Error,
        DuplicateOffer
    }

    public enum ReasonChangeCost
    {
        None,
        Driver,
        Taximeter,
        OfflineTaximeter,
        OfflineTaximeterV2,
        DriverCorrect = Driver
    }
}
