/*
 * Read-only enrollment policy settings for COM callers: question counts and lengths, answer rules,
 * SMS verification flags and the policy's identifier.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [Guid("87D6D1DB-FD43-4F52-92AF-A803E66F0C8F"),
    ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceEnrollmentParameters
    {
        bool QuestionsAndAnswersEnabled { get; }
        int NumberQuestionsToAnswer { get; }
        IAdmPasswordSelfServiceQuestionCollection Questions { get; }
        int NumberUserQuestions { get; }
        int UserQuestionMinLength { get; }
        /// <summary>
        /// AnswerMinLength below has its own enabling flag here, so read the two together.
        /// </summary>
        bool AnswerMinLengthEnabled { get; }
        int AnswerMinLength { get; }
        bool IdenticalAnswersAllowed { get; }
        bool AnswersAreCaseSensitive { get; }
        bool AnswerCannotBePartOfQuestion { get; }
        /// <summary>
        /// The policy identifier is carried as a string rather than as a Guid.
        /// </summary>
        string PolicyGuid { get; }
        bool SmsVerificationEnabled { get; }
        bool SmsVerificationNoMobileNumberBypassed { get; }
    }
}
