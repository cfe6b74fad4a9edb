using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
	/// <summary>
	/// Contains settings describing the PSS enrollment process.
	/// </summary>
	public class PssEnrollParameters
	{
		/// <summary>
		/// Gets or sets the distinguished name of the password policy that
		/// applies to that (de)serves PSS request.
		/// </summary>
		public string EffectivePolicyDN
		{
			// This starts as null until it is assigned, and no format is enforced.
			get;
			set;
		}

		#region Question settings



		/// <summary>
		/// Gets or sets a value indicating whether security questions and answers
		/// based verification is enabled on not.
		/// </summary>
		public bool QuestionsAndAnswersEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the number of questions to answer.
		/// </summary>
		public int NumberQuestionsToAnswer
		{
			// Nothing here limits this count to the range from 0 to the size of Questions. The
			// default is 0.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets security questions that user must answer.
		/// </summary>
		public IList<PssQuestion> Questions
		{
			// No setter check ties this list to NumberQuestionsToAnswer. It starts as null, not
			// empty, so readers must handle null before taking Count.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the number of additional user's own questions.
		/// </summary>
		public int NumberUserQuestions
		{
			// The default of 0 holds whenever the value is not set, and no lower or upper bound is
			// applied here.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the minimal length of user defined question.
		/// </summary>
		public int UserQuestionMinLength
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the minimal length of answer
		/// is enabled or not.
		/// </summary>
		public bool AnswerMinLengthEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the minimal length of the answer.
		/// </summary>
		public int AnswerMinLength
		{
			// This value is stored even while AnswerMinLengthEnabled is false, so readers should
			// check the flag first. The default is 0.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether identical answers are allowed.
		/// </summary>
		public bool IdenticalAnswersAllowed
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether answers are case sensitive.
		/// </summary>
		public bool AnswersAreCaseSensitive
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the answer may contain parts
		/// of question or not.
		/// </summary>
		public bool AnswerCannotBePartOfQuestion
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier of question/answer set.
		/// </summary>
		public string PolicyGuid
		{
			get;
			set;
		}

		#endregion Question settings

		#region SMS settings



		/// <summary>
		/// Gets or sets a value indicating whether SMS verification enabled or not.
		/// </summary>
		public bool SmsVerificationEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the PSS operation should be
		/// bypassed if mobile number is empty.
		/// </summary>
		public bool SmsVerificationNoMobileNumberBypassed
		{
			// This flag is independent of SmsVerificationEnabled. Both default to false, and this
			// class never cross-checks them.
			get;
			set;
		}

		#endregion SMS settings

		#region e-mail settings



		/// <summary>
		/// Gets or sets a value indicating whether email verification enabled or not.
		/// </summary>
		public bool EmailVerificationEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of email property.
		/// </summary>
		public string EmailPropertyName
		{
			// This starts as null and is not tied to EmailVerificationEnabled, so it may be null
			// while email checks are on.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether PSS operation should be bypassed
		/// if email address is empty.
		/// </summary>
		public bool EmailVerificationEmptyAddressBypassed
		{
			// This flag is independent of EmailVerificationEnabled, and both default to false.
			get;
			set;
		}

		#endregion e-mail settings



		/// <summary>
		/// Gets or sets the value indicating whether Lorverio allows to unlock account
		/// using PSS or not.
		/// </summary>
		public bool UnlockAccountEnabled
		{
			// This defaults to false, so unlocking stays off unless it is set.
			get;
			set;
		}



	}
}
