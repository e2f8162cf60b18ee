/*
 * Declares the numeric codes for commands, answers, order outcomes, GPS state, registration and
 * message state, split across two namespaces. Every member has an explicit value, so the numbers
 * stay fixed when members are added or reordered. Several enums define aliases that share a value
 * with an earlier member, and for those, converting a value to text is not guaranteed to give a
 * particular name. MessageStatus names feed MessageStatusExtension.MapMessageStatusToString, which
 * builds its text from the member name.
 */
using SyteZa.MiteVo.Accounts.Enums;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.Enums
{    
    ///<summary>
    /// It gives us some enumerations that we use in a DORLELIO soft.
    ///</summary>

    #region Common types

    public enum DorlelioCommand : int 
    {
        /// <summary>
        /// Values run from 0 to 200 with no gap or repeat, so the next new command would take 201.
        /// Unknown (0) is also what an unset field holds.
        /// </summary>
        Unknown = 0,
        LoginAnswer = 1,
        Login = 2,
        LoginRegistration = 3,
        DriverRegistration = 4,
        CarRegistration = 5,
        GetRegistration = 6,
        GetDistricts = 7,
        GetDrivers = 8,
        GetActiveDrivers = 9,
        GetDriverInfo = 10,
        GetCars = 11,
        GetFile = 12,
        GetAppVersion = 13,
        GetAppFilesUpdate = 14,
        AnswerRegistration = 15,
        AnswerGetDistricts = 16,
        AnswerDrivers = 17,
        AnswerActiveDrivers = 18,
        AnswerDriverInfo = 19,
        AnswerCars = 20,
        AnswerAppVersion = 21,
        AnswerAppFileUpdates = 22,
        TextVoiceMessage = 23,
        MessageStatus = 24,
        TextOrder = 25,
        VoiceOrder = 26,
        File = 27,
        Warning = 28,
        Parameter = 29,
        RegisterAddress = 30,
        GPSData = 31,
        GPSStatus = 32,
        GPSLocation = 33,
        Status = 34,
        ReceiveMessage = 35,
        ReceiveVoiceMessage = 36,
        ReceiveOrder = 37,
        ReceiveVoiceOrder = 38,
        ReceiveFile = 39,
        ReceiveID = 40,
        OrderConfirmation = 41,
        OrderCancelConfirmation = 42,
        OrderResult = 43,
        OrderDestination = 44,
        OrderCancellation = 45,
        CommandConfirmation = 46,
        GetPersonalInfo = 47,
        AnswerGetPersonalInfo = 48,
        SetPersonalInfo = 49,
        AnswerSetPersonalInfo = 50,
        RegisterDriver = 51,
        AnswerRegisterDriver = 52,
        ChangePassword = 53,
        AnswerChangePassword = 54,
        GetPropertySets = 55,
        AnswerGetPropertySets = 56,
        GetDriversCarProperties = 57,
        AnswerGetDriversCarProperties = 58,
        SetDriversCarProperties = 59,
        AnswerSetDriversCarProperties = 60,
        GetAuthentication = 61,
        AnswerGetAuthentication = 62,
        ResendOrder = 63,
        OrderStatusChange = 64,
        AddDriverToDevice = 65,
        AnswerAddDriverToDevice = 66,
        AddCarToDriver = 67,
        AnswerAddCarToDriver = 68,
        GetTariffSettings = 69,
        AnswerGetTariffSettings = 70,
        SetTariffSettings = 71,
        AnswerSetTariffSettings = 72,
        SendOrderCost = 73,        
        SendGeneralCommand = 74,
        /// <summary>
        /// SendGeneralCommand (74) and SendGeneralCommandNew (75) are separate codes, so a check
        /// written for one will not match the other.
        /// </summary>
        SendGeneralCommandNew = 75,
        SetLocationByAddressInfo = 76,
        FoundAddress = 77,
        ReadGroupInfo = 78,
        PingWithAnswer = 79,
        DeleteDriverCar = 80,
        SimpleGetCars = 81,
        SimpleAnswerGetCars = 82,
        GetBalanceCredit = 83,
        GetBalanceCreditAnswer = 84,
        ReadCities = 85,
        ReadCountries = 86,
        GetBourseOrders = 87,
        TakeBourseOrder = 88,
        AddBourseOrder = 89,
        RemoveBourseOrder = 90,
        RemoveOrder = 91,
        AutoClientAuthorization = 92,           
        RemoveDriverFromDevice = 93,
        GetActiveDispatchers = 94,
        OnOrderLocation = 95,
        GetDriverParkings = 96,
        RecoverDriverPassword = 97,
        GetTaximeterInfo = 98,
        SendOrderTaximeterInfo = 99,
        GetTaximeterEnabled = 100,
        SendOrderReminder = 101,
        SendGeoLocation = 102,
        //Функции для работы с офлайнским таксометром
        GetTaximeterTariff = 103,            
        GetDistrictsForTaximeter = 104,        
        GetGeoMarksForTaximeter = 105,        
        GetTransferPointForTaximeter = 106,    
        IssueQiwiBill = 107,
        GetBourseAuctions = 108,
        GetAllBourseOrders = 109,
        AuctionStarted = 110,
        MakeAuctionOffer = 111,
        GetTaximeterSpecialServices = 112,
        GetTaximeterSpecialTravel = 113,
        // Names the client's queue, senders and parsers use; each has its own value.
        ActiveDispatchers = 114,
        ActiveDrivers = 115,
        AnswerAppFilesUpdate = 116,
        AnswerAuthentication = 117,
        AnswerGetGeoMarksForTaximeter = 118,
        AnswerGetUseTaximeterParams = 119,
        AnswerLogin = 120,
        AnswerReadGroupInfo = 121,
        AnswerRemoveBourceOrder = 122,
        AnswerSetOrderTaximeterInfo = 123,
        AnswerSimpleGetCars = 124,
        AppFilesUpdate = 125,
        Authentication = 126,
        AutoAuthorizationClient = 127,
        BalanceCreditAnswer = 128,
        BalanceCreditRequest = 129,
        BalanceInfo = 130,
        CarLocation = 131,
        CarLocationOnOrder = 132,
        Cars = 133,
        CommandReceived = 134,
        DelDriverCar = 135,
        DelDriverFromDevice = 136,
        Districts = 137,
        DriverInfo = 138,
        DriverParkings = 139,
        Drivers = 140,
        FileDelivered = 141,
        FinalPriceResult = 142,
        GeneralExtraCommand = 143,
        GeoSelect = 144,
        GetAllBourceOrders = 145,
        GetAppRequest = 146,
        GetAppUpdateFile = 147,
        GetBourceOrders = 148,
        GetGroupInfo = 149,
        GetMakeAuctionOffer = 150,
        GetOrderLocation = 151,
        GetPersonalStats = 152,
        GetTakeBourceOrder = 153,
        GetUseTaximeterParams = 154,
        IDStringDelivered = 155,
        InputAddressInfo = 156,
        MessageDelivered = 157,
        MessageResult = 158,
        /// <summary>
        /// Nothing (159) is a real command code and differs from Unknown (0), so a check for
        /// Unknown does not catch it.
        /// </summary>
        Nothing = 159,
        OrderAbortConfirmation = 160,
        PersonalInfo = 161,
        Ping = 162,
        PostlinkLatestVersion = 163,
        PrintTaxPurchase = 164,
        RecoveryPassword = 165,
        Registration = 166,
        ResetPersonalStats = 167,
        SendAddressesList = 168,
        SendDelDriverCar = 169,
        SendFile = 170,
        SendGeoMarksIdsForTaximeter = 171,
        SendGetDistrictsForTaximeter = 172,
        SendGetTaximeterInfo = 173,
        SendGetTaximeterSpecialServices = 174,
        SendGetTaximeterSpecialTravel = 175,
        SendGetTaximeterTariff = 176,
        SendIssueQiwiBill = 177,
        SendMessage = 178,
        SendMessageStatus = 179,
        SendOldCarLocation = 180,
        SendOnOrderReminderAnswer = 181,
        SendOrderReminderAnswer = 182,
        SendOrderStatusChange = 183,
        SendRecoveryDriverPassword = 184,
        SendRemoveDriverFromDevice = 185,
        SendRemoveOrder = 186,
        SendTaximeterDistricts = 187,
        SendTaximeterGeoMarksIds = 188,
        SetGPSStatus = 189,
        SetGeoLocationData = 190,
        SetLocation2 = 191,
        SetOrderDestination = 192,
        SetStatus = 193,
        TaskClientAbort = 194,
        TaskClientAccept = 195,
        TaskClientCancel = 196,
        TaskClientDestinationSet = 197,
        TaskClientInPlace = 198,
        TaskResult = 199,
        UpdateLocation2 = 200
    }

    public enum DorlelioAnswer : int 
    {
        /// <summary>
        /// Fail (2) and Failure (3) are different values, so a check for one does not match the
        /// other.
        /// </summary>
        Unknown = 0,
        Ok = 1,
        Fail = 2,
        Failure = 3
    }

    #endregion    

    /// <summary>
    /// Fail is 1 and Done is 2, while in DorlelioAnswer Ok is 1, so numbers cannot be carried between
    /// the two enums.
    /// </summary>
    public enum OrderResult : int
    {
        /// <summary>
        /// Unknown is also the value of an unset OrderResult field.
        /// </summary>
        Unknown = 0,
        Fail = 1,
        Done = 2,
        Cancel = 3
    }
}

namespace SyteZa.DORLELIO.Common
{
    #region Orders infos

    public enum OrderType : int 
    {
        /// <summary>
        /// Rush, Preliminary and CarWash are 1 to 3, and an unset field reads as Unknown.
        /// </summary>
        Unknown = 0,
        Rush = 1,
        Preliminary = 2,
        CarWash = 3,
        /// <summary>
        /// Preorder is another name for 2, so Preorder == Preliminary is true, and converting 2 to
        /// text may give either name.
        /// </summary>
        Preorder = Preliminary
    }

    public enum OrderChoice : int 
    {
        /// <summary>
        /// Unknown (0) is the default, and IWillIgnoreThis (5) is the highest value.
        /// </summary>
        Unknown = 0,
        Accept = 1,
        Refuse = 2,
        Repeat = 3,
        Confirmed = 4,
        IWillIgnoreThis = 5
    }

    #endregion

    #region GPS Information


    /// <summary>
    /// Состояние приемника GPS
    /// </summary>
    public enum GPSStatus : byte
    {
        /// <summary>
        /// The underlying type is byte, so values must fit 0 to 255. GPS_READY and GPS_PROBLEM
        /// below repeat 2 and 1 rather than adding new states.
        /// </summary>
        Unknown = 0,
        Warning = 1,
        OK = 2,
        BadFix = 3,
        /// <summary>
        /// GPS_READY equals OK and GPS_PROBLEM equals Warning, so a switch cannot list both names
        /// of a pair as separate cases.
        /// </summary>
        GPS_READY = OK,
        GPS_PROBLEM = Warning
    }

    #endregion

    #region Registration Information

    /// <summary>
    /// Values are powers of two so several reasons combine, e.g. NameIsEmpty | PhoneIsEmpty is 5.
    /// None (0) means no reason.
    /// </summary>
    [System.Flags]
    public enum AuthenticationForbiddenReason : int
    {
        /// <summary>
        /// Test one reason with a mask. For DeniedByAdmin | RoleFailure the value is 48: 48 &amp;
        /// 16 is 16, so DeniedByAdmin is set, while 48 &amp; 1 is 0, so NameIsEmpty is not. A new
        /// reason would need the next free bit, 64.
        /// </summary>
        None = 0,
        NameIsEmpty = 1,
        NickIsEmpty = 2,
        PhoneIsEmpty = 4,
        CarPropertiesNotSpecified = 8,
        DeniedByAdmin = 16,
        /// <summary>
        /// True if driver has not Driver role
        /// </summary>
        RoleFailure = 32,
    }

    /// <summary>
    /// Результат попытки отправки регистрационных данных
    /// </summary>
    public enum RegistrationResult : int
    {
        /// <summary>
        /// Регистрация удалась
        /// </summary>
        RegistrationOk = 0,

        /// <summary>
        /// Пользователем введены неверные регистрационные данные
        /// </summary>
        RegistrationDriver = 1,
        RegistrationCar = 2,

        /// <summary>
        /// Ошибка регистрации не связанная с неправильными входными данными
        /// </summary>
        RegistrationFail = 3,

        /// <summary>
        /// Запрошенная регистрация не разрешена
        /// </summary>
        AuthenticationDenied = 4,
        /// <summary>
        /// Failed (5) is a separate value from RegistrationFail (3), so code checking for one will
        /// not catch the other. Because RegistrationOk is 0, an unset RegistrationResult reads as
        /// success.
        /// </summary>
        Failed = 5
    }

    #endregion

    public enum MessageStatus : int
    {
        /// <summary>
        /// MapMessageStatusToString puts a prefix before the member name, so Read gives
        /// "MessageStatusRead" and an undefined value such as 9 gives "MessageStatus9". Renaming a
        /// member changes that text.
        /// </summary>
        Unknown = 0,
        New = 1,
        Received = 2,
        Read = 3,
        NoRead = 4,
        Error = 5,
        Delegate = 6
    }
}
