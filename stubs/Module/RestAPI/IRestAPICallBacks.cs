// Stands in for the maker's meeting SDK.
using System.Collections.Generic;

namespace NemoFramework.Module.RestAPI
{
    public interface IRestAPICallBacks
    {
        void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg);
        void onRestReportConnectionTestResponse(RestAPIResults result);
        void onRestShareConferenceInfo(ShareConferenceInfoResponse result);
        void onRestAiUserInfo(AiUserInfoResponse aiUserInfo, RestAPIResults result);
        void onRestGetSoftSign(SignResponse rlt, RestAPIResults result);
        void onRestScheduledEventsResponse(ScheduledEvent[] scheduledEvent, RestAPIResults result);
        void onRestResponseWith401Error();
        void onRestVoteShortUrlResponse(VoteShortUrlResponse resp, RestAPIResults result);
        void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestGaosiAnswerUrlResponse(GaosiAnswerUrlResponse resp, RestAPIResults result);
        void onRestNemoRoomResetResponse(RestAPIResults result);
        void onRestGetMeetingNum(object resp, RestAPIResults result);
        void onRestGetDefaultSite(object resp, RestAPIResults result);
        void onRestLoginResult(object resp, RestAPIResults result);
        void onRestLogoutResult(RestAPIResults result);
        void onRestLicenseActiveResult(object resp, RestAPIResults result);
        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestNemoNumberChanged(string number, RestAPIResults result);
        void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);
        void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);
        void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result);
        void onRestHtml5UrlChanged(Html5Urls h5Urls);
        void onRestServerConfigChanged(ServerConfigResponse serverConfig);
        void onRestGetRouteOptions(RouteOptionsResponse _routeOptions);
        void onRestSetRouteSelectedOption(string _sitePathId);
        void onRestGetNetTestServer(NetToolServerResponse netTestServerResp);
        void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);
        void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice, string secureKey);
        void onRestValidatePasswordResult(RestAPIResults result);
        void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);
        void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);
        void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);
        void onRestCustomizedFeaturesResponse(CustomedFeatures features, RestAPIResults result);
        void onRestFeatureProvisionResponse(FeatureProvision provision, RestAPIResults result);
        void onRestPortExpireResponse(PortExpire expire, RestAPIResults result);
        void onRestLocalTimeError(RestAPIResults result);
        void onRestChangedPasswordResult(string newPass, RestAPIResults result);
        void onRestVerifyVerficationCodeResult(RestAPIResults result);
        void onRestGetVerficationCodeResult(RestAPIResults result);
        void onRestRegisterResult(RestAPIResults result);
        void onRestBindEmailResult(RestAPIResults result);
        void onRestCheckRegisterFormatResult(RestAPIResults result);
        void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err);
        void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err);
        void onRestDeviceConfigResponse(DeviceConfigs devConfig);
        void onRestCustomConfigResponse(CustomConfigs customCfg);
    }
}
