/*
 * Integer constants for MSAL error codes, grouped into user sign-in failures, app ID and secret
 * failures, and an invalid tenant name; the digit separators only aid reading.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;

internal static class MsalErrorCodes
{
	public const int UserNotExist = 50_034;
	public const int AccountIsLocked = 50_053;
	public const int PwdIsExpired = 50_055;
	public const int AccountIsDisabled = 50_057;

	public const int StrongAuthRequired = 50_076;

	public const int InvalidUserNameOrPwd = 50_126;

	public const int InvalidAppId = 700_016;
	public const int InvalidSecret = 7_000_215;
	public const int SecretExpired = 7_000_222;

	public const int InvalidTenantName = 90_002;
}
