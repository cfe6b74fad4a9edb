/*
 * Declares the self password reset API. It offers read-only policy flags, retrieving and answering
 * questions by index, sending and checking a verification code, generating a password, reading the
 * password policy, and resetting to a new password.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("BC80742D-5DAE-4ADF-8486-45BFD0B020EE")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmSelfPasswordResetManager
  {
    bool QuestionsAndAnswersEnabled { get; }
    int NumberQuestionsToAnswer { get; }
    bool AnswersAreCaseSensitive { get; }
    bool SmsVerificationEnabled { get; }
    string SmsVerificationMobileNumber { get; }
    bool CaptchaEnabled { get; }

    string GetQuestion(int questionIndexArg);
    void AnswerQuestion(int questionIndexArg, string answerArg);
    void SendVerificationCode();
    void CheckVerificationCode(string verificationCodeArg);
    string GeneratePassword();
    IAdmPasswordPolicyInfo GetPasswordPolicy();
    void ResetPassword(string newPasswordArg);
  }
}
