/*
 * Drives one self-service password reset session. Flags report which verification methods are
 * enabled, send methods deliver codes by SMS or email, and matching check methods take the code
 * back. Security questions are read and answered by index, and the final reset returns an
 * operation result asynchronously. Request and response keys plus a session id identify the
 * session across calls.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss
{
	public interface ISelfPasswordResetManager
	{
		bool SmsVerificationEnabled { get; }
		bool QuestionsAndAnswersEnabled { get; }
		bool CaptchaEnabled { get; }
		bool EmailVerificationEnabled { get; }
		bool TotpVerificationEnabled { get; }
		/// <summary>
		/// Nullable, so callers must handle the case where no value is present.
		/// </summary>
		ADM_TOTPENROLLMENTAPPLICATION_ENUM? TotpApplication { get; }

		/// <summary>
		/// The number and addresses that codes go to, as reported by the manager.
		/// </summary>
		string SmsVerificationMobileNumber { get; }
		string[] EmailVerificationAddresses { get; }
		int NumberQuestionsToAnswer { get; }

		bool CanAccountBeUnlocked { get; }
		bool PasswordAutoGenerationEnabled { get; }

		string GetQuestion(int questionIndex);

		/// <summary>
		/// Sending is asynchronous, but checking the returned code is synchronous.
		/// </summary>
		System.Threading.Tasks.Task SendSmsVerificationCodeAsync();
		void CheckSmsVerificationCode(string verificationCode);

		System.Threading.Tasks.Task SendEmailVerificationCodeAsync();
		void CheckEmailVerificationCode(string verificationCode);

		void CheckTotpVerificationCode(string verificationCode);

		void AnswerQuestion(int questionIndex, string answer);

		/// <summary>
		/// Returns a Task despite having no Async suffix, so callers must await it before relying
		/// on the key being set.
		/// </summary>
		System.Threading.Tasks.Task SetRequestKey(string requestKey);
		string GetResponseKey();
		void ValidateRequestKey(string requestKey);

		/// <summary>
		/// Also returns a Task without an Async suffix. The OperationResult carries the outcome of
		/// the reset.
		/// </summary>
		System.Threading.Tasks.Task<OperationResult> ResetPassword(string newPassword);

		/// <summary>
		/// Produces a password string for callers to pass to ResetPassword.
		/// </summary>
		string GeneratePassword();
		String GetPasswordPolicy();

		string SessionId { get; set; }
	}
}
