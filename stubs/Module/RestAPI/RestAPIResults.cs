// Stands in for the maker's meeting SDK.
namespace NemoFramework.Module.RestAPI
{
    /// <summary>
    /// Result of a server request. Success has several names, all 0.
    /// </summary>
    public enum RestAPIResults
    {
        OK = 0, SUCCESS = OK, RestAPIResults_OK = OK, HTTP_OK = OK,
        PwdError, PwdExpired, AuthCodeVldFail, VersionTooLow, ERROR_EMAIL_EXIST, EntRecordOffline, NoRemainingSpace,
        NEMO_RESULT_LOGIN_FAILURE_BY_UNKNOW, NEMO_RESULT_LOGIN_FAILURE_BY_SYSTEMID, NEMO_RESULT_LOGIN_FAILURE_BY_MODULE, NEMO_RESULT_LOGIN_FAILURE_BY_USERNAME
    }

    /// <summary>
    /// Which request a call-URL answer belongs to.
    /// </summary>
    public enum CallInfoType { NORMAL_CALL, INCOMING_CALL, ANONYMOUS_CALL, Conference }
}
