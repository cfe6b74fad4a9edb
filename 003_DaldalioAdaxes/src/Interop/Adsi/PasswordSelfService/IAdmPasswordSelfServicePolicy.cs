/*
 * Declares the COM-visible password self-service policy object, which also exposes IAdmTop and
 * IADs. Its read-write properties cover security questions and answer rules, SMS verification,
 * blocking and auto-unblocking after invalid attempts, enrollment invitations, reset
 * notifications, captcha and re-enrollment, and the policy's priority and enabled state.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("1CCF2948-583F-4A29-B812-20749E8CFB7D")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServicePolicy : IAdmTop, IADs
  {
    bool QuestionsAndAnswersEnabled { get; set; }
    int NumberQuestionsToAnswer { get; set; }
    IAdmPasswordSelfServiceQuestionCollection Questions { get; set; }
    int NumberUserQuestions { get; set; }
    int UserQuestionMinLength { get; set; }
    bool AnswerMinLengthEnabled { get; set; }
    int AnswerMinLength { get; set; }
    bool IdenticalAnswersAllowed { get; set; }
    bool AnswersAreCaseSensitive { get; set; }
    bool AnswerCannotBePartOfQuestion { get; set; }
    bool SmsVerificationEnabled { get; set; }
    string SmsVerificationMessage { get; set; }
    bool SmsVerificationNoMobileNumberBypassed { get; set; }
    bool BlockAccountInvalidAttemptsEnabled { get; set; }
    int BlockAccountInvalidAttemptsNumber { get; set; }
    bool ResetFailedAttemptsEnabled { get; set; }
    int ResetFailedAttemptsTimespan { get; set; }
    bool AutoUnblockAccountEnabled { get; set; }
    int AutoUnblockAccountTimespan { get; set; }
    bool UnlockAccountEnabled { get; set; }
    bool EnrollmentInvitationEnabled { get; set; }
    string EnrollmentInvitationSubject { get; set; }
    string EnrollmentInvitationText { get; set; }
    /// <summary>
    /// The invitation frequency is chosen from an enum, not given as a free number.
    /// </summary>
    ADM_ENROLLINVITATIONFREQUENCY_ENUM EnrollmentInvitationFrequency { get; set; }
    bool PasswordResetNotificationEnabled { get; set; }
    string PasswordResetNotificationSubject { get; set; }
    string PasswordResetNotificationText { get; set; }
    bool CaptchaEnabled { get; set; }
    bool AutoReenrollmentEnabled { get; set; }
    /// <summary>
    /// The property has only a getter, so the collection reference cannot be replaced through this
    /// interface.
    /// </summary>
    IAdmCollection ActivityScopeItems { get; }
    int Priority { get; set; }
    bool Enabled { get; set; }

    /// <summary>
    /// The result is marshalled as a bare IUnknown pointer, so managed callers receive an untyped
    /// object and must cast it to the interface they need.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object FindAffectedUsers();
    void SendEnrollmentNotification();
  }
}
