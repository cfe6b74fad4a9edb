namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Win32 error codes (winerror.h) that the logon and directory calls check for.
    /// </summary>
    public enum ErrorCode
    {
        ERROR_LOGON_FAILURE = 1326,
        ERROR_INVALID_LOGON_HOURS = 1328,
        ERROR_PASSWORD_EXPIRED = 1330,
        ERROR_ACCOUNT_DISABLED = 1331,
        ERROR_ACCOUNT_EXPIRED = 1793,
        ERROR_PASSWORD_MUST_CHANGE = 1907,
        ERROR_ACCOUNT_LOCKED_OUT = 1909,
        ERROR_DS_UNAVAILABLE = 8207,
        ERROR_DS_NO_SUCH_OBJECT = 8240,
        ERROR_OBJECT_ALREADY_EXISTS = 5010,
    }
}
