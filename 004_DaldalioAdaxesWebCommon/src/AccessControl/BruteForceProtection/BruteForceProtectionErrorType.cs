/*
 * Kinds of brute-force protection error: captcha, security question answer, or custom.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public enum BruteForceProtectionErrorType
    {
        Captcha = 0,
        SecurityQuestionAnswer = 1,
        Custom = 2
    }
}
