/*
 * Contract for one self-service password reset session. Flags show which verification methods are
 * on, alongside the data they need: mobile number, email addresses and how many questions must be
 * answered. Methods send and check SMS, email and TOTP codes, answer questions, set and read
 * request and response keys, and finally reset, generate or describe the password.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	public interface IAdmSelfPasswordResetManagerWrapper
	{
		bool SmsVerificationEnabled { get; }
		bool QuestionsAndAnswersEnabled { get; }
		bool CaptchaEnabled { get; }
		bool EmailVerificationEnabled { get; }
		bool TotpVerificationEnabled { get; }
		ADM_TOTPENROLLMENTAPPLICATION_ENUM? TotpApplication { get; }

		string SmsVerificationMobileNumber { get; }
		string[] EmailVerificationAddresses { get; }
		int NumberQuestionsToAnswer { get; }
		bool CanAccountBeUnlocked { get; }
		bool PasswordAutoGenerationEnabled { get; }

		string GetQuestion( int questionIndex );

		Task SendSmsVerificationCodeAsync();
		void CheckSmsVerificationCode( string verificationCode );

		Task SendEmailVerificationCodeAsync();
		void CheckEmailVerificationCode( string verificationCode );

		void CheckTotpVerificationCode( string verificationCode );
		void AnswerQuestion( int questionIndex, string answer );
		
		/// <summary>
		/// SetRequestKey is asynchronous, while ValidateRequestKey and GetResponseKey are
		/// synchronous.
		/// </summary>
		Task SetRequestKey( string requestKey );
		string GetResponseKey();

		void ValidateRequestKey( string requestKey );
		
		Task<OperationResult> ResetPassword( string newPassword );
		string GeneratePassword();
		string GetPasswordPolicy();

		/// <summary>
		/// SessionId is the only member that callers can set.
		/// </summary>
		string SessionId { get; set; }
	}
}
