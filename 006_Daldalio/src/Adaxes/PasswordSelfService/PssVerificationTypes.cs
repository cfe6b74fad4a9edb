/*
 * Bit flags for self-service verification; for example, 3 means questions plus SMS.
 */
using System;

namespace Daldalio.Adaxes.PasswordSelfService;

[Flags]
internal enum PssVerificationTypes
{
	None = 0,
	QuestionsAndAnswers = 1,
	SmsVerification = 2,
	EmailVerification = 4,
	Totp = 8
}
