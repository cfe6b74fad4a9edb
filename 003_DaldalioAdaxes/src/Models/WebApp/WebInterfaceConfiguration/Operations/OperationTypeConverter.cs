/*
 * Maps each operation kind to the settings class that represents it. Kinds with extra settings get
 * their own subclass; the remaining kinds, and any value not listed, map to SimpleOperationDto.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public static class OperationTypeConverter
{
	/// <summary>
	/// Returns a Type, not an instance. SimpleOperationDto has only a constructor that takes an
	/// OperationType, so creating one needs the kind passed in.
	/// </summary>
	public static Type Convert(OperationType operationType)
	{
		// Example: ResetPassword gives ResetPasswordOperationDto and Delete gives
		// SimpleOperationDto. An undefined number cast to OperationType falls to the discard arm
		// and also gives SimpleOperationDto. Because many kinds share that class, the class alone
		// cannot tell which kind was meant; SimpleOperationDto stores the kind in its Type
		// property instead.
		return operationType switch
		{
			OperationType.View => typeof(SimpleOperationDto),
			OperationType.AddMembers => typeof(AddMembersOperationDto),
			OperationType.AddToGroup => typeof(AddToGroupOperationDto),
			OperationType.ChangePassword => typeof(ChangePasswordOperationDto),
			OperationType.Copy => typeof(CopyOperationDto),
			OperationType.Create => typeof(CreateOperationDto),
			OperationType.CustomCommand => typeof(CustomCommandOperationDto),
			OperationType.Delete => typeof(SimpleOperationDto),
			OperationType.DisableAccount => typeof(SimpleOperationDto),
			OperationType.Edit => typeof(SimpleOperationDto),
			OperationType.AdvancedParameters => typeof(EditUserAdvancedParametersOperationDto),
			OperationType.EnableAccount => typeof(SimpleOperationDto),
			OperationType.ExchangeTasks => typeof(SimpleOperationDto),
			OperationType.Export => typeof(SimpleOperationDto),
			OperationType.Move => typeof(SimpleOperationDto),
			OperationType.Rename => typeof(SimpleOperationDto),
			OperationType.ResetAccount => typeof(SimpleOperationDto),
			OperationType.ResetPassword => typeof(ResetPasswordOperationDto),
			OperationType.SendEmail => typeof(SimpleOperationDto),
			OperationType.SendSms => typeof(SimpleOperationDto),
			OperationType.UnlockAccount => typeof(SimpleOperationDto),
			OperationType.RestoreDeletedObject => typeof(RestoreObjectOperationDto),
			OperationType.AddToBasket => typeof(SimpleOperationDto),
			OperationType.ExportVCard => typeof(SimpleOperationDto),
			OperationType.ResetMfa => typeof(ResetMfaOperationDto),
			OperationType.RemoveMembers => typeof(RemoveMembersOperationDto),
			OperationType.RemoveFromGroup => typeof(RemoveFromGroupOperationDto),
			OperationType.CreateMailbox => typeof(CreateMailboxOperationDto),
			OperationType.MoveMailbox => typeof(MoveMailboxOperationDto),
			OperationType.EditExchangeProperties => typeof(EditExchangePropertiesOperationDto),
			OperationType.DeleteMailbox => typeof(SimpleOperationDto),
			OperationType.EstablishEmailAddress => typeof(SimpleOperationDto),
			OperationType.EstablishEmailAddressOnGroup => typeof(SimpleOperationDto),
			OperationType.DeleteEmailAddress => typeof(SimpleOperationDto),
			OperationType.ConvertMailbox => typeof(ConvertMailboxOperationDto),
			OperationType.ConvertToSharedMailbox => typeof(SimpleOperationDto),
			OperationType.ConvertToRegularMailbox => typeof(SimpleOperationDto),
			_ => typeof(SimpleOperationDto),
		};
	}
}
