/*
 * Password self-service operations for one user: reading enrollment status, sending verification
 * codes by SMS or email, and enrolling or disenrolling security questions and answers.
 * IsSendVerificationCodeSupported reports whether the send-code operations are available.
 */
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Threading.Tasks;



namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public interface IPasswordSelfServiceOps
    {
        bool IsSendVerificationCodeSupported { get; }

        PssUserStatus GetPssStatus();

        string SendVerificationCodeViaSms(string mobileNumber);

        string SendVerificationCodeViaEmail(string email);

        Task<OperationResult> EnrollQuestionsAndAnswers(Guid policyId, PssQuestionWithAnswer[] questionsWithAnswers);

        Task<OperationResult> DisenrollQuestionsAndAnswers();
    }
}
