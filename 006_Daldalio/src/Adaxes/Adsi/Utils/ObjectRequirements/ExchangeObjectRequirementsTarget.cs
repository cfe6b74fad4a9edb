using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	/// <summary>
	/// The Exchange view of a <see cref="DirectoryObjectRequirementsTarget"/>: the requirements are
	/// created for a target cast to this type, so the members that stand for an interop target
	/// take its value. The members with no interop counterpart take values after the interop range.
	/// </summary>
	internal enum ExchangeObjectRequirementsTarget
	{
		Default = (int)DirectoryObjectRequirementsTarget.Unknown,
		DeliveryRestrictionsSenderOrApprover = (int)DirectoryObjectRequirementsTarget.ExchangeDeliveryRestrictionsSender,
		TrusteeSendAs = (int)DirectoryObjectRequirementsTarget.ExchangeDelegationSendAs,
		DelegationSendOnBehalf = (int)DirectoryObjectRequirementsTarget.ExchangeDelegationSendOnBehalf,
		TrusteeFullMailboxAccess = (int)DirectoryObjectRequirementsTarget.ExchangeDelegationMailboxRights,
		MessageApprovalModerator = (int)DirectoryObjectRequirementsTarget.ExchangeMessageApprovalModerator,
		RecipientType = 14,
		Photo = 15,
		TrusteeSendOnBehalf = 16,
		TrusteeSecondaryFullMailboxAccess = 17
	}
}
