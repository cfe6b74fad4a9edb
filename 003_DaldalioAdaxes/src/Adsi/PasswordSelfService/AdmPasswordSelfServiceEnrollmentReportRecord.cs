/*
 * Adds two optional parts to a password self-service report record: the outcome of sending an
 * enrollment invitation and the user's effective policy. The base record keeps the event date,
 * user and enrollment policy. Each getter returns its values through out parameters and falls back
 * to defaults when its part was not supplied.
 */
using System;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	/// <exclude />
	[Serializable]
	public class AdmPasswordSelfServiceEnrollmentReportRecord : AdmPasswordSelfServiceReportRecord, IAdmPasswordSelfServiceEnrollmentReportRecord
	{
		private PssReportSendEnrollmentInvitationInfo sendInvitationInfo;
		private PssReportPolicyInfo effectivePolicyInfo;

		internal AdmPasswordSelfServiceEnrollmentReportRecord(
			DateTime? eventDate,
			PssReportUserInfo userInfo,
			PssReportPolicyInfo enrollmentPolicyInfo,
			PssReportSendEnrollmentInvitationInfo sendInvitationInfo,
			PssReportPolicyInfo effectivePolicyInfo)
			: base(eventDate, userInfo, enrollmentPolicyInfo)
		{
			this.sendInvitationInfo = sendInvitationInfo;
			this.effectivePolicyInfo = effectivePolicyInfo;
		}

		/// <exclude />
		public void GetSendInvitationInfo(out DateTime successSendDateArg, out string errorMessageArg)
		{
			// When no invitation info was recorded, the date is still passed through
			// ConvertToDateTime, with null, so both branches produce the date the same way.
			if (this.sendInvitationInfo != null)
			{
				successSendDateArg = ConvertToDateTime(sendInvitationInfo.SuccessSendDate);
				errorMessageArg = sendInvitationInfo.ErrorMessage;
			}
			else
			{
				successSendDateArg = ConvertToDateTime(null);
				errorMessageArg = null;
			}
		}

		/// <exclude />
		public void GetEffectivePolicyInfo(out string policyPathArg, out string policyNameArg)
		{
			// Path and name are both returned from the same policy info, or both as null when no
			// effective policy was recorded.
			if (this.effectivePolicyInfo != null)
			{
				policyPathArg = this.effectivePolicyInfo.Path;
				policyNameArg = this.effectivePolicyInfo.Name;
			}
			else
			{
				policyPathArg = null;
				policyNameArg = null;
			}
		}
	}
}
