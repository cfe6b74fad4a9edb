/*
 * Holds the string codes that name authentication failure outcomes, from invalid credentials to an
 * ambiguous user name. Because each value is const, it is copied into calling assemblies at build
 * time, so changing one requires rebuilding those assemblies.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    public static class ApiAuthErrorCodes
    {
        public const string InvalidCredentials = "invalidCredentials";

        public const string AdditionalVerificationFailed = "additionalVerificationFailed";

        public const string AdditionalVerificationRequired = "additionalVerificationRequired";

        public const string OperationNotAllowedForWebUI = "operationNotAllowedForWebUI";

        public const string AccessDenied = "accessDenied";

        public const string AccountIsDisabled = "accountIsDisabled";

        public const string AccountLockedOut = "accountLockedOut";

        public const string AccountExpired = "accountExpired";

        public const string LogonTimeIncorrect = "logonTimeIncorrect";

        public const string UsernameIsAmbiguous = "usernameIsAmbiguous";
    }
}
