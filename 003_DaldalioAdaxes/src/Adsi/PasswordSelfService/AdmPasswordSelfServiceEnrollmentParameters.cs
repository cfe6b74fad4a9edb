/*
 * Carries the enrollment settings of one password self-service policy: security questions and
 * answer rules, SMS, email and TOTP verification, and account unlock. Apart from the questions
 * collection and the policy GUID, each setting is a plain field behind a get/set property with no
 * validation. The policy GUID is fixed by the constructor and exposed only as a string. The
 * questions collection is created with the object and cannot be replaced, only edited in place.
 */
using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Utils;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	[Serializable]
	public class AdmPasswordSelfServiceEnrollmentParameters : IAdmPasswordSelfServiceEnrollmentParameters4
	{
		private bool questionsAndAnswersEnabled;
		private int numberQuestionsToAnswer;
		/// <summary>
		/// Created eagerly and never reassigned. Callers read Questions and change the collection
		/// itself, so Questions is never null.
		/// </summary>
		private AdmPasswordSelfServiceQuestionCollection questions = new AdmPasswordSelfServiceQuestionCollection();
		private int numberUserQuestions;
		private int userQuestionMinLength;
		private bool answerMinLengthEnabled;
		private int answerMinLength;
		private bool identicalAnswersAllowed;
		private bool answersAreCaseSensitive;
		private bool answerCannotBePartOfQuestion;
		/// <summary>
		/// Stored as a Guid but exposed through PolicyGuid only as a string, and it has no setter.
		/// </summary>
		private Guid policyGuid;
		private bool smsVerificationEnabled;
		private bool smsVerificationNoMobileNumberBypassed;
		private bool emailVerificationEnabled;
		private string emailVerificationAddress;
		private bool emailVerificationEmptyAddressBypassed;
		private bool unlockAccountEnabled;
		private bool totpVerificationEnabled;
		/// <summary>
		/// Backing field of TotpApplication; the property and field names differ.
		/// </summary>
		private ADM_TOTPENROLLMENTAPPLICATION_ENUM totpVerificationApp;

		/// <summary>
		/// Only the policy GUID is supplied here. Every other setting starts at its type default:
		/// false flags, zero counts and lengths, a null email address and the zero enum value.
		/// </summary>
		public AdmPasswordSelfServiceEnrollmentParameters(Guid policyGuid)
		{
			this.policyGuid = policyGuid;
		}

		public bool QuestionsAndAnswersEnabled
		{
			get
			{
				return this.questionsAndAnswersEnabled;
			}
			set
			{
				this.questionsAndAnswersEnabled = value;
			}
		}

		public int NumberQuestionsToAnswer
		{
			get
			{
				return this.numberQuestionsToAnswer;
			}
			set
			{
				this.numberQuestionsToAnswer = value;
			}
		}

		public AdmPasswordSelfServiceQuestionCollection Questions
		{
			get
			{
				return questions;
			}
		}

		/// <summary>
		/// Explicit interface implementation that returns the same collection instance as the
		/// public typed Questions property.
		/// </summary>
		IAdmPasswordSelfServiceQuestionCollection IAdmPasswordSelfServiceEnrollmentParameters.Questions
		{
			get
			{
				return this.Questions;
			}
		}

		public int NumberUserQuestions
		{
			get
			{
				return this.numberUserQuestions;
			}
			set
			{
				this.numberUserQuestions = value;
			}
		}

		public int UserQuestionMinLength
		{
			get
			{
				return this.userQuestionMinLength;
			}
			set
			{
				this.userQuestionMinLength = value;
			}
		}

		public bool AnswerMinLengthEnabled
		{
			get
			{
				return this.answerMinLengthEnabled;
			}
			set
			{
				this.answerMinLengthEnabled = value;
			}
		}

		public int AnswerMinLength
		{
			get
			{
				return this.answerMinLength;
			}
			set
			{
				this.answerMinLength = value;
			}
		}

		public bool IdenticalAnswersAllowed
		{
			get
			{
				return this.identicalAnswersAllowed;
			}
			set
			{
				this.identicalAnswersAllowed = value;
			}
		}

		public bool AnswersAreCaseSensitive
		{
			get
			{
				return this.answersAreCaseSensitive;
			}
			set
			{
				this.answersAreCaseSensitive = value;
			}
		}

		public bool AnswerCannotBePartOfQuestion
		{
			get
			{
				return this.answerCannotBePartOfQuestion;
			}
			set
			{
				this.answerCannotBePartOfQuestion = value;
			}
		}

		public string PolicyGuid
		{
			get
			{
				// An empty format string gives the same 32-hex-digit hyphenated form as "D", for
				// example "c6f67232-ac1a-406e-bebf-3d593d3477af". Lower-case is produced because
				// Guid.ToString always formats hex digits that way.
				return policyGuid.ToString("", System.Globalization.CultureInfo.InvariantCulture); // D
			}
		}

		public bool SmsVerificationEnabled
		{
			get
			{
				return this.smsVerificationEnabled;
			}
			set
			{
				this.smsVerificationEnabled = value;
			}
		}

		public bool SmsVerificationNoMobileNumberBypassed
		{
			get
			{
				return this.smsVerificationNoMobileNumberBypassed;
			}
			set
			{
				this.smsVerificationNoMobileNumberBypassed = value;
			}
		}

		public bool EmailVerificationEnabled
		{
			get
			{
				return this.emailVerificationEnabled;
			}
			set
			{
				this.emailVerificationEnabled = value;
			}
		}

		public string EmailVerificationAddress
		{
			get
			{
				return this.emailVerificationAddress;
			}
			set
			{
				this.emailVerificationAddress = value;
			}
		}

		public bool EmailVerificationEmptyAddressBypassed
		{
			get
			{
				return this.emailVerificationEmptyAddressBypassed;
			}
			set
			{
				this.emailVerificationEmptyAddressBypassed = value;
			}
		}

		public bool UnlockAccountEnabled 
		{ 
			get
			{
				return this.unlockAccountEnabled;
			}
			set 
			{
				this.unlockAccountEnabled = value;
			}
		}

		public bool TotpVerificationEnabled
		{
			get 
			{ 
				return this.totpVerificationEnabled;
			}
			set 
			{ 
				this.totpVerificationEnabled = value;
			}
		}

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication 
		{ 
			get
			{
				return this.totpVerificationApp;
			}
			set 
			{
				this.totpVerificationApp = value;
			}
		}

		/// <summary>
		/// The body is empty, so calling it has no effect on any setting.
		/// </summary>
		public void PingIAdmPasswordSelfServiceEnrollmentParameters4()
		{
		}
	}
}
