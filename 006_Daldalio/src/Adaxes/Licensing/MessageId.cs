using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Licensing;

/// <summary>
/// The system log message IDs that the license checks log under, named as the license checks use
/// them. Each is the ID that <see cref="LogMessagesService"/> registers (the 2800 block).
/// </summary>
internal static class MessageId
{
	/// <summary>
	/// The user limit is exceeded and the grace period is over.
	/// </summary>
	public const int ErrorLicenseViolation = LogMessagesService.WarningLicenseViolated;

	/// <summary>
	/// The user limit is exceeded; the argument is the time left of the grace period.
	/// </summary>
	public const int WarningLicenseViolation = LogMessagesService.WarningLicenseViolatedWithinSpan;

	public const int LicenseFileNotFound = LogMessagesService.LicenseIsAbsent;

	public const int ErrorVersionNotCompatible = LogMessagesService.ErrorVersionNotCompatible;

	public const int ErrorInvalidLicenseKey = LogMessagesService.ErrorInvalidLicenseKey;

	public const int ErrorInvalidLicenseXml = LogMessagesService.ErrorInvalidLicenseXml;

	public const int ErrorLicenseNotVerified = LogMessagesService.ErrorLicenseNotVerified;

	public const int LicenseSoonExpiring = LogMessagesService.LicenseSoonExpire;

	public const int LicenseExpired = LogMessagesService.LicenseKeyExpired;

	public const int LicenseError = LogMessagesService.ErrorLoadLicense;

	public const int LicenseViolationEmailFailed = LogMessagesService.ErrorFailedToSendMailNotificationTo;

	public const int EvaluationSoonExpiring = LogMessagesService.LicenseEvaluationSoonExpire;

	public const int EvaluationExpired = LogMessagesService.LicenseEvaluationExpired;
}
