/*
 * Password self-service operations for one user: reading enrollment parameters for a policy type,
 * sending verification codes by SMS or email, and enrolling or disenrolling security questions and
 * answers.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public interface IPasswordSelfServiceOps
    {
        PssUserEnrollmentParams GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM policyType);
        bool QuestionsAndAnswersEnrolled { get; }

        /// <param name="mobileNumber">Mobile number in international format, e.g. +15555550100</param>
        string SendVerificationCodeViaSms(string mobileNumber);

        /// <summary>
        /// Email counterpart of the SMS method; both return a string.
        /// </summary>
        string SendVerificationCodeViaEmail(string email);

        /// <summary>
        /// Answers are enrolled against a specific policy id and yield an asynchronous operation
        /// result.
        /// </summary>
        Task<OperationResult> EnrollQuestionsAndAnswers(Guid policyId, PssQuestionWithAnswerDto[] questionsWithAnswers);
        Task<OperationResult> DisenrollQuestionsAndAnswers();
    }
}
