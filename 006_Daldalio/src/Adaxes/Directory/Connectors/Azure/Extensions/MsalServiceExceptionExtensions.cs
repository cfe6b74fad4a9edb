using Microsoft.Identity.Client;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;

/// <summary>
/// Maps sign-in failures to directory errors carrying Win32-style result codes so callers see
/// familiar logon failures.
/// </summary>
internal static class MsalServiceExceptionExtensions
{
    public static DirectoryComException ToComException(this MsalServiceException exception)
    {
        // Checked before the numeric codes because this case arrives as a string error code rather
        // than in the response body.
        if (exception.ErrorCode == "unknown_user_type")
        {
            return new DirectoryComException(Microsoft365Strings.ErrorUsernameOrPwdIncorrect, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));
        }

        // Codes are tried in response order and the first recognised one wins; an empty array
        // falls through to the generic message.
        int[] errorCodes = exception.GetErrorCodes();
        foreach (int errorCode in errorCodes)
        {
            switch (errorCode)
            {
                // AADSTS50034: The user account {username} does not exist on tenant {tenant} (Azure AD) or AADSTS50126: Invalid username or password (Microsoft 365)
                case 50034:
                case 50126:
                    return new DirectoryComException(Microsoft365Strings.ErrorUsernameOrPwdIncorrect, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));

                // AADSTS50053: The account is locked because the user tried to sign in too many times with an incorrect user ID or password
                case 50053:                    
                    return new DirectoryComException(Microsoft365Strings.ErrorAccountIsLocked, ComHresult.FromWin32(Win32Error.ERROR_ACCOUNT_LOCKED_OUT));

                // AADSTS50055: The password is expired 
                case 50055:
                    return new DirectoryComException(Microsoft365Strings.ErrorPwdExpired, ComHresult.FromWin32(Win32Error.ERROR_PASSWORD_EXPIRED));

                // AADSTS50057: User account {identifier} is disabled. The account has been disabled by an administrator.
                case 50057:
                    return new DirectoryComException(Microsoft365Strings.ErrorAccountIsDisabled, ComHresult.FromWin32(Win32Error.ERROR_ACCOUNT_DISABLED));

                // AADSTS50076: MFA with Conditional Access policy is required to access the application
                case 50076:
                    // Unlike the other cases this throws instead of returning, so the caller's own
                    // throw of the result is never reached here.
                    throw new ComExceptionBuilder(ComHresult.FromWin32(Win32Error.ERROR_DS_STRONG_AUTH_REQUIRED), null).CreateException();
                
                // AADSTS700016: Application with identifier {appIdUri} was not found in the directory {directoryName}. This can happen if the application has not been installed by the administrator of the tenant or consented to by any user in the tenant. You may have sent your authentication request to the wrong tenant.
                case 700016:
                    return new DirectoryComException(Microsoft365Strings.ErrorAppNotFound, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));

                // AADSTS7000215: Invalid client secret is provided.
                case 7000215:
                    return new DirectoryComException(Microsoft365Strings.ErrorAppSecretInvalid, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));

                // AADSTS7000222 – The provided client secret keys are expired.
                case 7000222:
                    return new DirectoryComException(Microsoft365Strings.ErrorAppSecretExpired, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));

                // AADSTS90002: Tenant '{tenant}' not found. This may happen if there are no active subscriptions for the tenant. Check to make sure you have the correct tenant ID or domain.
                case 90002:
                    return new DirectoryComException(Microsoft365Strings.ErrorTenantNotFound, ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE));
            }
        }

        // No recognised code: keep the service message so the failure is still explained.
        return new DirectoryComException(exception.Message);
    }

    /// <summary>
    /// Reads "error_codes" from the raw response body; a missing, empty or malformed body yields an
    /// empty array rather than an exception.
    /// </summary>
    private static int[] GetErrorCodes(this MsalServiceException exception)
    {
        if (!string.IsNullOrEmpty(exception.ResponseBody))
        {
            try
            {
                // A JSON "null" body deserializes to null and a body without "error_codes" leaves
                // the array null; both end as an empty array.
                ErrorResponse? errorResponse = JsonSerializer.Deserialize<ErrorResponse>(exception.ResponseBody);
                return errorResponse?.ErrorCodes ?? [];
            }
            catch (JsonException)
            {
            }
        }

        return [];
    }

    private class ErrorResponse
    {
        [JsonPropertyName("error_codes")]
        public int[] ErrorCodes { get; set; }
    }
}
