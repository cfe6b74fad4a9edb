/*
 * Defines the panel contract for guarding a login against repeated attempts with three independent
 * measures: a delayed response, a captcha and a security question. Each measure has its own
 * enabled flag and attempt-count threshold. Configure reads settings from a configuration element,
 * and Validate receives the credentials together with a separate validator object.
 */
using System.Web.UI;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.BruteForceProtection;

namespace Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection
{
	#region IBruteForceProtectionControl

	public interface IBruteForceProtectionControl : IPanel
	{
		bool DelayResponseEnabled { get; set; }
		int AttemptCountForDelayResponse { get; set; }

		bool CaptchaEnabled { get; set; }
		int AttemptCountForCaptcha { get; set; }

		bool SecurityQuestionEnabled { get; set; }
		int AttemptCountForSecurityQuestion { get; set; }
		string Question { get; set; }
		string SecurityAnswerTemplate { get; set; }

		void Configure(BruteForceProtectionElement configElement);
		/// <summary>
		/// The client is the IBruteForceProtectionValidator declared below, whose Validate takes
		/// the same credentials plus SecurityQuestionOptions and an IHttpContext.
		/// </summary>
		void Validate(string username, string password,
			IBruteForceProtectionValidator client);
	}

	#endregion

	#region IBruteForceProtectionValidator

	public interface IBruteForceProtectionValidator
	{
		void Validate(string username, string password, 
            SecurityQuestionOptions securityQuestionOptions,
			IHttpContext context);
	}

	#endregion
}
