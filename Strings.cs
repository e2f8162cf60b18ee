using SyteZa.Configuration;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
    using System;
    using System.Windows.Forms;
    using System.Reflection;
    using System.Globalization;

    public static class Strings
    {
        /// <summary>
        /// One shared manager serves the whole client; it starts in the culture the process had
        /// when this class was first touched, so later changes to CultureInfo.CurrentCulture are
        /// not picked up unless CultureName is set.
        /// </summary>
        private static readonly MultiLanguageManager Manager =
            new MultiLanguageManager("MiteVo.DRABETRO.DriverClient.Properties.ResourcesTxt",
                                     CultureInfo.CurrentCulture.Name, Assembly.GetExecutingAssembly());
        /// <summary>
        /// Setting this switches the language for every later lookup through Get and every accessor
        /// below; texts already placed on controls keep their old language until translated again.
        /// </summary>
        public static String CultureName
        {
            get { return Manager.CultureName; }
            set { Manager.CultureName = value; }
        }

        /// <summary>
        /// Translation errors are logged and swallowed, so a form whose controls cannot be
        /// translated still opens with its designer texts.
        /// </summary>
        public static void Translate(Control control, String controlName)
        {
            try
            {
                // Set on every call because the manager is shared; any other caller that turns
                // control tags off would otherwise change how this method translates.
                Manager.UseControlTags = true;
                Manager.TranslateControl(control, controlName);                
            }
            catch (Exception ex)
            {
                //обработка ошибок
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Each call looks the text up again in the current culture, so callers should not cache
        /// results across a language switch.
        /// </summary>
        public static String Get(String resourceName)
        {
            return Manager.GetString(resourceName);
        }

        /// <summary>
        /// Every accessor below is a fixed key passed to Get; the key must match the resource name
        /// exactly, including case, or the lookup fails.
        /// </summary>
        public static String StrInformation { get { return Get("strInformation"); } }
        public static String StrServerWaitingTimeout { get { return Get("strServerWaitingTimeout"); } }
        public static String StrAuthentication { get { return Get("strAuthentication"); } }
        public static String MsgSpecifyLoginAndPassword { get { return Get("msgSpecifyLoginAndPassword"); } }
        public static String StrAuthenticationFailed { get { return Get("strAuthenticationFailed"); } }
        public static String StrOrders { get { return Get("strOrders"); } }
        public static String StrMessages { get { return Get("strMessages"); } }
        public static String StrOrdersBourse { get { return Get("strOrdersBourse"); } }
        public static String StrDistricts { get { return Get("strDistricts"); } }
        public static String StrExit { get { return Get("strExit"); } }
        public static String StrMenu { get { return Get("strMenu"); } }
        public static String StrInfo { get { return Get("strInfo"); } }
        public static String StrStatus { get { return Get("strStatus"); } }
        public static String StrStatusFree { get { return Get("strStatusFree"); } }
        public static String StrStatusWaitingCustomer { get { return Get("strStatusWaitingCustomer"); } }
        public static String StrStatusBoarding { get { return Get("strStatusBoarding"); } }
        public static String StrStatusFailure { get { return Get("strStatusFailure"); } }
        public static String StrStatusBusy { get { return Get("strStatusBusy"); } }
        public static String StrStatusBreak { get { return Get("strStatusBreak"); } }
        public static String StrStatusAlarm { get { return Get("strStatusAlarm"); } }
        public static String StrCancel { get { return Get("strCancel"); } }
        public static String TxtCloseOrderQuery { get { return Get("txtCloseOrderQuery"); } }
        public static String TxtClientOnBoardQuery { get { return Get("txtClientOnBoardQuery"); } }
        public static String TxtClientNotComeQuery { get { return Get("txtClientNotComeQuery"); } }
        public static String MsgConfirmBreakDown { get { return Get("msgConfirmBreakDown"); } }
        public static String StrStatusInWay { get { return Get("strStatusInWay"); } }
        public static String StrStatusWorking { get { return Get("strStatusWorking"); } }
        public static String StrStatusNearCustomer { get { return Get("strStatusNearCustomer"); } }
        public static String StrStatusUnknown { get { return Get("strStatusUnknown"); } }
        public static String StrTakeOrders { get { return Get("strTakeOrders"); } }
        public static String StrSettingsInfo { get { return Get("strSettingsInfo"); } }
        public static String StrSetLocation { get { return Get("strSetLocation"); } }
        public static String StrChangeUser { get { return Get("strChangeUser"); } }
        public static String StrRegistration { get { return Get("strRegistration"); } }
        public static String AppName { get { return Get("AppName"); } }
        public static String StrConnect { get { return Get("strConnect"); } }
        public static String StrStatusUpdate { get { return Get("strStatusUpdate"); } }
        public static String StrServerConnecting { get { return Get("strServerConnecting"); } }
        public static String StrUserRegistration { get { return Get("strUserRegistration"); } }
        public static String StrDeviceRegistration { get { return Get("strDeviceRegistration"); } }
        public static String StrConnectionFailed { get { return Get("strConnectionFailed"); } }
        public static String StrLoadingDriversList { get { return Get("strLoadingDriversList"); } }
        public static String StrLoadingCarsList { get { return Get("strLoadingCarsList"); } }
        public static String StrUserAuthorization { get { return Get("strUserAuthorization"); } }
        public static String StrAuthorizationFailed { get { return Get("strAuthorizationFailed"); } }
        public static String StrAuthorizationForbidden { get { return Get("strAuthorizationForbidden"); } }
        public static String StrAuthorizationOk { get { return Get("strAuthorizationOk"); } }
        public static String StrOrder { get { return Get("strOrder"); } }
        public static String StrUndefined { get { return Get("strUndefined"); } }
        public static String StrPositionByGps { get { return Get("strPositionByGps"); } }
        public static String StrTurnOnGPS { get { return Get("strTurnOnGPS"); } }
        public static String StrBack { get { return Get("strBack"); } }
        public static String StrAlertControlEmpry { get { return Get("strAlertControlEmpry"); } }
        public static String StrOrderAddress { get { return Get("strOrderAddress"); } }
        public static String StrOrderStartDate { get { return Get("strOrderStartDate"); } }
        public static String StrSetLocationByAddress { get { return Get("strSetLocationByAddress"); } }
        public static String StrSetLocationByObject { get { return Get("strSetLocationByObject"); } }
        public static String StrSetLocationByPostcode { get { return Get("strSetLocationByPostcode"); } }
        public static String StrSetLocationByTaxiParking { get { return Get("strSetLocationByTaxiParking"); } }
        public static String StrAcceptParking { get { return Get("strAcceptParking"); } }
        public static String MsgSetLocationViaPostcode { get { return Get("msgSetLocationViaPostcode"); } }
        public static String StrStreetDistrict { get { return Get("strStreetDistrict"); } }
        public static String FrmAcceptAddress { get { return Get("frmAcceptAddress"); } }
        public static String StrNoParkingsFound { get { return Get("strNoParkingsFound"); } }
        public static String StrCity { get { return Get("strCity"); } }
        public static String StrCountry { get { return Get("strCountry"); } }
        public static String StrHouse { get { return Get("strHouse"); } }
        public static String StrPostcode { get { return Get("strPostcode"); } }
        public static String StrStreet { get { return Get("strStreet"); } }
        public static String StrObject { get { return Get("strObject"); } }
        public static String StrLoading { get { return Get("strLoading"); } }
        public static String StrCars { get { return Get("strCars"); } }
        public static String StrDrivers { get { return Get("strDrivers"); } }
        public static String StrRefresh { get { return Get("strRefresh"); } }
        public static String StrCreateMessage { get { return Get("strCreateMessage"); } }
        public static String StrTakeOrder { get { return Get("strTakeOrder"); } }
        public static String StrCancelOrder { get { return Get("strCancelOrder"); } }
        public static String StrStatusSuccessExecution { get { return Get("strStatusSuccessExecution"); } }
        public static String StrReadyByCompletition { get { return Get("strReadyByCompletition"); } }
        public static String StrPremilinaryOrderStarts { get { return Get("strPremilinaryOrderStarts"); } }
        public static String StrOrderIsYours { get { return Get("strOrderIsYours"); } }
        public static String StrYouExecuteAnOrder { get { return Get("strYouExecuteAnOrder"); } }
        public static String StrCallToCustomer { get { return Get("strCallToCustomer"); } }
        public static String StrSelectDestinationDistrict { get { return Get("strSelectDestinationDistrict"); } }
        public static String StrCustomerWaitingTime { get { return Get("strCustomerWaitingTime"); } }
        public static String StrOrderDurationTime { get { return Get("strOrderDurationTime"); } }
        public static String StrOrderLength { get { return Get("strOrderLength"); } }
        public static String StrHoursMinutesFormat { get { return Get("strHoursMinutesFormat"); } }
        public static String StrMinutesFormat { get { return Get("strMinutesFormat"); } }
        public static String StrMinimalOrderCost { get { return Get("strMinimalOrderCost"); } }
        public static String StrPayByTaximeter { get { return Get("strPayByTaximeter"); } }
        public static String LabelTaximeterCaption { get { return Get("labelTaximeterCaption"); } }
        public static String StrPlayMessage { get { return Get("strPlayMessage"); } }
        public static String StrShowMessage { get { return Get("strShowMessage"); } }
        public static String StrRemoveAllMessages { get { return Get("strRemoveAllMessages"); } }
        public static String StrResend { get { return Get("strResend"); } }
        public static String StrAnswer { get { return Get("strAnswer"); } }
        public static String StrRemoveMessage { get { return Get("strRemoveMessage"); } }
        public static String StrSendToAll { get { return Get("strSendToAll"); } }
        public static String StrSendToDispatchers { get { return Get("strSendToDispatchers"); } }
        public static String StrAcceptOrder { get { return Get("strAcceptOrder"); } }
        public static String StrError { get { return Get("strError"); } }
        public static String MsgInputDataInvalid { get { return Get("msgInputDataInvalid"); } }
        public static String StrMaxOrderCount { get { return Get("strMaxOrderCount"); } }
        public static String StrGeoDataRadiusIncorrect { get { return Get("strGeoDataRadiusIncorrect"); } }
        public static String StrSave { get { return Get("strSave"); } }
        public static String MsgSoundRecordError { get { return Get("msgSoundRecordError"); } }
        public static String StrOk { get { return Get("strOk"); } }
        public static String StrPreferencesPage { get { return Get("strPreferencesPage"); } }
        /// <summary>
        /// The key uses upper case language codes while the property name does not; keep the key as
        /// it is when renaming.
        /// </summary>
        public static String StrLangEn { get { return Get("strLangEN"); } }
        public static String StrLangDe { get { return Get("strLangDE"); } }
        public static String StrLangRu { get { return Get("strLangRU"); } }
        public static String StrFontSizeLarge { get { return Get("strFontSizeLarge"); } }
        public static String StrFontSizeMedium { get { return Get("strFontSizeMedium"); } }
        public static String StrFontSizeSmall { get { return Get("strFontSizeSmall"); } }
        public static String StrNone { get { return Get("strNone"); } }
        public static String StrStop { get { return Get("strStop"); } }
        public static String StrStart { get { return Get("strStart"); } }
        public static String MsgSpecifyLogin { get { return Get("msgSpecifyLogin"); } }
        public static String StrLatitude { get { return Get("strLatitude"); } }
        public static String StrLongitude { get { return Get("strLongitude"); } }
        public static String StrSpeed { get { return Get("strSpeed"); } }
        public static String StrDeviceName { get { return Get("strDeviceName"); } }
        public static String StrSatellites { get { return Get("strSatellites"); } }
        public static String StrDate { get { return Get("strDate"); } }
        public static String StrTime { get { return Get("strTime"); } }
        public static String StrSeaLevel { get { return Get("strSeaLevel"); } }
        public static String StrActive { get { return Get("strActive"); } }
        public static String StrVisible { get { return Get("strVisible"); } }
        public static String StrMeters { get { return Get("strMeters"); } }
        /// <summary>
        /// The key contains a slash and differs from the property name, so it must be kept
        /// verbatim.
        /// </summary>
        public static String StrKmPh { get { return Get("strKm/ph"); } }
        public static String StrKeyboardStandard { get { return Get("strKeyboardStandard"); } }
        public static String StrKeyboardCustom { get { return Get("strKeyboardCustom"); } }
        public static String TxtStatisticFormat { get { return Get("txtStatisticFormat"); } }
        /// <summary>
        /// Key spelling is GPS in upper case, unlike the property name.
        /// </summary>
        public static String MsgGpsSignalInvalid { get { return Get("msgGPSSignalInvalid"); } }
        public static String StrDataReceiving { get { return Get("strDataReceiving"); } }        
        public static String StrUpdateNotAvailable { get { return Get("strUpdateNotAvailable"); } }        
        public static String StrMr { get { return Get("strMr"); } }        
        public static String StrMrs { get { return Get("strMrs"); } }        
        public static String StrNoValue { get { return Get("strNoValue"); } }        
        public static String StrSelectCarInList { get { return Get("strSelectCarInList"); } }        
        public static String StrAreYouSureWantDeleteThisCarFromYoursCars { get { return Get("strAreYouSureWantDeleteThisCarFromYoursCars"); } }        
        public static String StrTariffsNotReceived { get { return Get("strTariffsNotReceived"); } }        
        public static String StrHour { get { return Get("strHour"); } }
        public static String StrDay { get { return Get("strDay"); } }
        public static String StrTariffParameterWrongValue { get { return Get("strTariffParameterWrongValue"); } }
        public static String StrTariffSettingsSavedOk { get { return Get("strTariffSettingsSavedOk"); } }        
        public static String StrTariffSettingsSavedFail { get { return Get("strTariffSettingsSavedFail"); } }        
        public static String StrCarProperties { get { return Get("strCarProperties"); } }        
        public static String StrHelpFileNotFound { get { return Get("strHelpFileNotFound"); } }        
        public static String StrVisitHomePage { get { return Get("strVisitHomePage"); } }        
        public static String StrUserNames { get { return Get("strUserNames"); } }        
        public static String StrCarNumbers { get { return Get("strCarNumbers"); } }        
        public static String StrAnotherUser { get { return Get("strAnotherUser"); } }
        public static String StrAnotherAuto { get { return Get("strAnotherAuto"); } }
        public static String MsgChangeUserQuery { get { return Get("msgChangeUserQuery"); } }        
        public static String StrWrongAddressInformation { get { return Get("strWrongAddressInformation"); } }        
        public static String MsgServerNotResponding { get { return Get("msgServerNotResponding"); } }        
        public static String MsgSendMessageLater { get { return Get("msgSendMessageLater"); } }
        public static String StrInitializeResources { get { return Get("strInitializeResources"); } }        
        public static String StrCreateForms { get { return Get("strCreateForms"); } }        
        public static String StrLoadSettings { get { return Get("strLoadSettings"); } }        
        
        public static String MsgAppLoadError { get { return Get("msgAppLoadError"); } }        
        public static String StrOrderRush { get { return Get("strOrderRush"); } }        
        public static String StrOrderPreliminary { get { return Get("strOrderPreliminary"); } }        
        public static String MsgLicenseInvalid { get { return Get("msgLicenseInvalid"); } }        
        public static String MsgExecuteOrderState { get { return Get("msgExecuteOrderState"); } }        
        public static String MsgQueueNotEmpty { get { return Get("msgQueueNotEmpty"); } }        
        public static String MsgAppQuit { get { return Get("msgAppQuit"); } }        
        public static String StrRushOrder { get { return Get("strRushOrder"); } }        
        public static String StrPreliminaryOrder { get { return Get("strPreliminaryOrder"); } }        
        public static String ButtonAcceptOrder { get { return Get("buttonAcceptOrder"); } }        
        public static String ButtonRefuseOrder { get { return Get("buttonRefuseOrder"); } }        
        public static String StrOrderOffer { get { return Get("strOrderOffer"); } }        
        public static String StrYes { get { return Get("strYes"); } }        
        public static String StrNo { get { return Get("strNo"); } }        
        public static String StrRetry { get { return Get("strRetry"); } }        
        public static String StrAbort { get { return Get("strAbort"); } }        
        public static String StrIgnore { get { return Get("strIgnore"); } }        
        public static String MsgTrialVersion { get { return Get("msgTrialVersion"); } }        
        public static String MsgSpecifyStatus { get { return Get("msgSpecifyStatus"); } }        
        public static String MsgServerDisconnected { get { return Get("msgServerDisconnected"); } }        
        /// <summary>
        /// Key spelling is GPS in upper case, unlike the property name.
        /// </summary>
        public static String MsgGpsNotFound { get { return Get("msgGPSNotFound"); } }        
        public static String MsgIpAddressNotFound { get { return Get("msgIpAddressNotFound"); } }        
        public static String StrVoiceMessage { get { return Get("strVoiceMessage"); } }        
        public static String StrFileUpload { get { return Get("strFileUpload"); } }        
        public static String MenuRefresh { get { return Get("menuRefresh"); } }        
        public static String MsgAppUpdateAvailable { get { return Get("msgAppUpdateAvailable"); } }        
        public static String StrChangeYourStatus { get { return Get("strChangeYourStatus"); } }        
        public static String StrAttention { get { return Get("strAttention"); } }        
        /// <summary>
        /// Key spelling is DB in upper case, unlike the property name.
        /// </summary>
        public static String MsgDbCarNotFound { get { return Get("msgDBCarNotFound"); } }        
        public static String MsgServerCantCompleteOrder { get { return Get("msgServerCantCompleteOrder"); } }        
        public static String MsgStatusNotSet { get { return Get("msgStatusNotSet"); } }        
        public static String MsgSendQueueOverrange { get { return Get("msgSendQueueOverrange"); } }        
        public static String StrWarning { get { return Get("strWarning"); } }        
        public static String LabelUpdateWarning { get { return Get("labelUpdateWarning"); } }        
        public static String StrUpdateFailedEx { get { return Get("strUpdateFailedEx"); } }        
        public static String StrUpdaterNotFoundMsg { get { return Get("strUpdaterNotFoundMsg"); } }        
        public static String StrUpdateFailed { get { return Get("strUpdateFailed"); } }        
        public static String StrContinue { get { return Get("strContinue"); } }        
        public static String MsgRegistrationFail { get { return Get("msgRegistrationFail"); } }        
        public static String MsgRoleFailure { get { return Get("msgRoleFailure"); } }        
        public static String MsgDeniedByAdmin { get { return Get("msgDeniedByAdmin"); } }        
        public static String MsgYouAuthorizedAs { get { return Get("msgYouAuthorizedAs"); } }        
        public static String StrPartOfYourDataNotSpecified { get { return Get("strPartOfYourDataNotSpecified"); } }        
        public static String StrFirstName { get { return Get("strFirstName"); } }        
        public static String StrNickName { get { return Get("strNickName"); } }        
        public static String StrWorkMobilePhone { get { return Get("strWorkMobilePhone"); } }        
        public static String StrCarProperties1 { get { return Get("strCarProperties1"); } }        
        public static String StrItsRecommendedToSpecifyYourInfo { get { return Get("strItsRecommendedToSpecifyYourInfo"); } }        
        /// <summary>
        /// Key spelling is DB in upper case, unlike the property name.
        /// </summary>
        public static String MsgDbUserNotFound { get { return Get("msgDBUserNotFound"); } }        
        public static String MsgDeviceRegNotSuccess { get { return Get("msgDeviceRegNotSuccess"); } }        
        public static String MsgDeviceRegSuccess { get { return Get("msgDeviceRegSuccess"); } }        
        public static String StrRegistrationOk { get { return Get("strRegistrationOk"); } }        
        public static String StrRegistrationFail { get { return Get("strRegistrationFail"); } }        
        public static String StrPersonalInfo { get { return Get("strPersonalInfo"); } }        
        public static String StrPersonalInfoSavedFail { get { return Get("strPersonalInfoSavedFail"); } }        
        public static String StrYouNeedCloseApplication { get { return Get("strYouNeedCloseApplication"); } }        
        public static String StrPersonalSettingsSavedOk { get { return Get("strPersonalSettingsSavedOk"); } }        
        public static String StrPasswordChange { get { return Get("strPasswordChange"); } }        
        public static String StrPasswordChangedOk { get { return Get("strPasswordChangedOk"); } }        
        public static String StrPasswordChangedFail { get { return Get("strPasswordChangedFail"); } }        
        public static String StrCarPropertiesSavedFail { get { return Get("strCarPropertiesSavedFail"); } }        
        public static String StrGpsLogFileFilter { get { return Get("strGpsLogFileFilter"); } }        
        public static String StrMessage { get { return Get("strMessage"); } }        
        public static String StrPasswordChangeError { get { return Get("strPasswordChangeError"); } }        
        public static String StrInputNewPassword { get { return Get("strInputNewPassword"); } }        
        public static String StrInputCurrentPassword { get { return Get("strInputCurrentPassword"); } }        
        public static String StrPasswordsAreNotEquals { get { return Get("strPasswordsAreNotEquals"); } }        
        public static String MsgIncorrectOrderCost { get { return Get("msgIncorrectOrderCost"); } }        
        public static String StrCarNumber { get { return Get("strCarNumber"); } }        
        public static String MsgSpecifyCarNumber { get { return Get("msgSpecifyCarNumber"); } }        
        public static String StrButton { get { return Get("strButton"); } }        
        public static String StrOrderInfoSubmitFailed { get { return Get("strOrderInfoSubmitFailed"); } }
        public static String StrOrderCost { get { return Get("strOrderCost"); } }
        public static String StrOrderRoute { get { return Get("strOrderRoute"); } }
        public static String StrStartInWay { get { return Get("strStartInWay"); } }
        public static String StrStopInWay { get { return Get("strStopInWay"); } }
        public static String StrStopsInWay { get { return Get("strStopsInWay"); } }
        public static String StrOrderCostRounding { get { return Get("strOrderCostRounding"); } }
        public static String StrLogIn { get { return Get("strLogIn"); } }
        public static String StrBourseOrderIsNotYours { get { return Get("strBourseOrderIsNotYours"); } }
        public static String StrMinimizeApp { get { return Get("strMinimizeApp"); } }
        public static String StrPhoneNumberIsEmpty { get { return Get("strPhoneNumberIsEmpty"); } }
        public static String StrTapiError { get { return Get("strTapiError"); } }
        public static String StrOutOfCity { get { return Get("strOutOfCity"); } }
        public static String StrTaximeterParams { get { return Get("strTaximeterParams"); } }
        public static String StrTaximeterParamsFormat { get { return Get("strTaximeterParamsFormat"); } }
        public static String StrPremilinaryOrderReminder { get { return Get("strPremilinaryOrderReminder"); } }
        public static String StrAddress { get { return Get("strAddress"); } }
        public static String StrGps { get { return Get("strGps"); } }
        public static String StrParking { get { return Get("strParking"); } }
        /// <summary>
        /// This property reads a button key rather than a str key; both names must stay as they
        /// are.
        /// </summary>
        public static String StrSend { get { return Get("btnSend"); } }
        public static String StrFor { get { return Get("strFor");} }
        public static String StrRefuseOrderWarning { get { return Get("strRefuseOrderWarning"); } }
        public static String StrDiscoverStarted { get { return Get("strDiscoverStarted"); } }        
        public static String StrDiscoverPortBaudrate { get { return Get("strDiscoverPortBaudrate"); } }
        public static String StrDiscoverSystemSettings { get { return Get("strDiscoverSystemSettings"); } }
        public static String StrDiscoverSavedSettings { get { return Get("strDiscoverSavedSettings"); } }        
        public static String StrDiscoverGpsFound { get { return Get("strDiscoverGpsFound"); } }
        public static String StrDiscoverGpsNotFound { get { return Get("strDiscoverGpsNotFound"); } }
        public static String StrDiscoverError { get { return Get("strDiscoverError"); } }
        public static String StrTaximeter { get { return Get("strTaximeter"); } }
        /// <summary>
        /// This property reads a txt key rather than a str key; both names must stay as they are.
        /// </summary>
        public static String StrUpdateOrders { get { return Get("txtUpdateOrders"); } }
        public static String StrAuction { get { return Get("strAuction"); } }

        public static String MsgIncorrectBillAmount { get { return Get("msgIncorrectBillAmount"); } }
        public static String MsgIncorrectBillPhone { get { return Get("msgIncorrectBillPhone"); } }
        /// <summary>
        /// These four accessors start with a lower case letter, unlike the rest; callers refer to
        /// them by these exact names.
        /// </summary>
        public static String strQiwiBill { get { return Get("strQiwiBill"); } }
        public static String strQiwiBillSuccessful { get { return Get("strQiwiBillSuccessful"); } }
        public static String strQiwiBillWrongNumberFormat { get { return Get("strQiwiBillWrongNumberFormat"); } }
        public static String strQiwiBillFailed { get { return Get("strQiwiBillFailed"); } }

    }
}
