using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations
{
	/// <summary>
	/// Values 15 to 17 are skipped, so Rename is pinned at 18; later members follow from it and
	/// keep their numbers only if nothing is inserted.
	/// </summary>
	public enum OperationType // WI_OPERATIONTYPE
	{
		View = 0,
		AddMembers,
		AddToGroup,
		ChangePassword,
		Copy,
		Create,
		CustomCommand,
		Delete,
		DisableAccount,
		Edit,
		AdvancedParameters,
		EnableAccount,
		ExchangeTasks,
		Export,
		Move,
		Rename = 18,
		ResetAccount,
		ResetPassword,
		SendEmail,
		SendSms,
		UnlockAccount,
		RestoreDeletedObject,
		AddToBasket,
		ExportVCard,
		CreateMailbox,
		MoveMailbox,
		DeleteMailbox,
		EstablishEmailAddress,
		EstablishEmailAddressOnGroup,
		DeleteEmailAddress,
		EditExchangeProperties,
		/// <summary>
		/// Obsolete members keep their slots so the values of later members do not shift.
		/// </summary>
		[Obsolete("Use ConvertMailbox operation")]
		ConvertToSharedMailbox,
		[Obsolete("Use ConvertMailbox operation")]
		ConvertToRegularMailbox,
		ResetMfa,
		ConvertMailbox,
		RemoveMembers,
		RemoveFromGroup
	}
}
