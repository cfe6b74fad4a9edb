/*
 * Holds one user's password self-service enrollment data for COM callers: an array of
 * question-with-answer items and a policy identifier string. The array is shallow-copied with
 * Clone on both get and set, so a caller never holds the stored array itself, though the item
 * objects are shared. A null array is stored and returned as null.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	[Guid("C6F67232-AC1A-406E-BEBF-3D593D3477AF"), ComVisible(true), ProgId("Adaxes.AdmPasswordSelfServiceEnrollmentInfo")]
	[Serializable]
	public class AdmPasswordSelfServiceEnrollmentInfo : IAdmPasswordSelfServiceEnrollmentInfo
	{
		private IAdmPasswordSelfServiceQuestionWithAnswer[] questionsWithAnswers;
		private string policyGuid;

		public IAdmPasswordSelfServiceQuestionWithAnswer[] QuestionsWithAnswers
		{
			get
			{
				return (questionsWithAnswers != null) ? (IAdmPasswordSelfServiceQuestionWithAnswer[])questionsWithAnswers.Clone() : null;
			}

			set
			{
				if (value == null)
				{
					this.questionsWithAnswers = null;
				}
				else
				{
					// Every element is checked before anything is stored. A null entry throws and
					// leaves the previously stored array unchanged.
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] == null)
							throw new ArgumentNullException("value");
					}
					this.questionsWithAnswers = (IAdmPasswordSelfServiceQuestionWithAnswer[])value.Clone();
				}
			}	
		}

		public string PolicyGuid
		{
			get
			{
				return policyGuid;
			}

			set
			{
				policyGuid = value;
			}
		}
	}
}
