/*
 * Wraps a password self-service COM object so that a user can be enrolled or disenrolled.
 * Enrollment reads the enrollment policy parameters and copies their policy GUID into a new
 * enrollment info. It then turns each dictionary entry into a question-and-answer pair and sends
 * them all in one call.
 */
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class PasswordSelfServiceOps
	{
		private readonly IAdmPasswordSelfServiceOps admObject;

		public PasswordSelfServiceOps(IAdmPasswordSelfServiceOps admObject)
		{
			this.admObject = admObject;
		}

		public void EnrollUser(IDictionary questionsAndAnswers)
		{
			IAdmPasswordSelfServiceEnrollmentParameters parms =
				admObject.GetEnrollmentParameters(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT);

			var enrollmentInfo = new AdmPasswordSelfServiceEnrollmentInfo();
			enrollmentInfo.PolicyGuid = parms.PolicyGuid;

			var questionsWithAnswers =
				new List<IAdmPasswordSelfServiceQuestionWithAnswer>(questionsAndAnswers.Count);

			foreach (DictionaryEntry dictEntry in questionsAndAnswers)
			{
				var questionWithAnswer =
					new AdmPasswordSelfServiceQuestionWithAnswer((string) dictEntry.Key, (string) dictEntry.Value);
				questionsWithAnswers.Add(questionWithAnswer);
			}

			// The array follows the dictionary's enumeration order, and an empty dictionary sends
			// an empty array.
			enrollmentInfo.QuestionsWithAnswers = questionsWithAnswers.ToArray();

			admObject.EnrollUser(enrollmentInfo);
		}

		public void DisenrollUser()
		{
			admObject.DisenrollUser();
		}
	}
}
