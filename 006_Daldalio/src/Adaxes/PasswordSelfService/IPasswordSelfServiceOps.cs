/*
 * Password self-service state and actions for one user: enrollment and re-enrollment under a
 * policy, reset attempt history and blocking, invitation send results, and resetting the user's
 * own password. It adds these to two interop interfaces.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PasswordSelfService;

internal interface IPasswordSelfServiceOps : IAdmPasswordSelfServiceOps2, IAdmPasswordSelfServiceOps
{
	DateTime? InvitationLastSendTime { get; }

	string InvitationLastSendError { get; }
	EnrollmentInfo EnrollmentInfo { get; }
	bool IsBlocked { get; }

	void AddSelfPasswordResetAttempt(bool successful, PasswordSelfServicePolicy policy, string clientContextHost, string uiHost);
	void DisenrollUserSafe();
	void ReenrollUser(PasswordSelfServicePolicy enrollmentPolicy);
	/// <summary>
	/// The bool result pairs with the out policy in the Try pattern.
	/// </summary>
	bool TryReenrollForEffectivePolicy(out PasswordSelfServicePolicy newEnrollmentPolicy);
	PasswordSelfServicePolicy GetEnrollmentPolicySafe();
	SelfPasswordResetAttemptCollection GetSelfPasswordResetAttempts();
	SelfPasswordResetAttempt GetBlockedSelfPasswordResetAttempt();
	void SaveInvitationLastSendSuccessResult();
	void SaveInvitationLastSendErrorResult(string errorMessage);
	void SelfResetPassword(string newPassword);
}
