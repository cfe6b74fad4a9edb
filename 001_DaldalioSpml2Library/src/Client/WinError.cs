/*
 * Names the Win32, RPC and directory-service error numbers that Spml2ResponseException passes to
 * ComHresult helpers when mapping SPML error codes to HRESULTs.
 */
namespace Daldalio.Spml2Library.Client
{
    /// <summary>
    /// Internal, so these constants are visible only within this library's assembly.
    /// </summary>
    internal static class WinError
    {
        public const int ERROR_INVALID_DATA = 13;
        public const int ERROR_NOT_SUPPORTED = 50;
        public const int ERROR_BAD_NET_RESP = 58;
        public const int ERROR_DIR_NOT_EMPTY = 145;
        public const int ERROR_SERVICE_SPECIFIC_ERROR = 1066;
        public const int ERROR_PROFILE_NOT_FOUND = 2016;
        public const int ERROR_OBJECT_NOT_FOUND = 4312;
        public const int ERROR_OBJECT_ALREADY_EXISTS = 5010;
        public const int RPC_S_INVALID_STRING_UUID = 1705;
        public const int RPC_S_UNSUPPORTED_TYPE = 1732;
        public const int ERROR_DS_NO_SUCH_OBJECT = 8240;
        public const int ERROR_DS_OBJECT_RESULTS_TOO_LARGE = 8248;
        public const int ERROR_DS_FILTER_UNKNOWN = 8254;
    }
}
