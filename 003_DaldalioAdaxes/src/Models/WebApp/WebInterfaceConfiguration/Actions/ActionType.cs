/*
 * Web interface action kinds, implicitly numbered from Unknown at 0 to MultifactorAuthentication
 * at 24.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public enum ActionType { // WI_ACTIONTYPE
		Unknown = 0,
		Create,
		Modify,
		Copy,
		View,
		ResetPassword,
		ChangePassword,
		EnableAccount,
		DisableAccount,
		UnlockAccount,
		Move,
		AddGroupMember,
		RemoveGroupMember,
		ManageGroupMembers,
		Delete,
		CreateExchangeMailbox,
		EditExchangeProperties,
		MoveExchangeMailbox,
		EditMicrosoft365Properties,
		SendSms,
		CustomCommand,
		Url,
		RestoreDeletedObject,
		ConvertMailbox,
		[Obsolete("Use ResetMfa")]
		MultifactorAuthentication,
		/// <summary>
		/// Shares value 24 with the obsolete member, so comparisons and switch cases treat the two
		/// names as one value.
		/// </summary>
		ResetMfa = MultifactorAuthentication
	}
}
