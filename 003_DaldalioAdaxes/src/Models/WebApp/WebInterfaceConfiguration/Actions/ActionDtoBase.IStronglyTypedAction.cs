using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

public abstract partial class ActionDtoBase
{
	/// <summary>
	/// The polymorphic contract of <see cref="ActionDtoBase"/>: each derived type with its <see cref="ActionType"/>
	/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
	/// </summary>
	[JsonPolymorphic]
	[JsonDerivedType(typeof(AddGroupMemberActionDto), (int)ActionType.AddGroupMember)]
	[JsonDerivedType(typeof(ChangePasswordActionDto), (int)ActionType.ChangePassword)]
	[JsonDerivedType(typeof(ConvertMailboxActionDto), (int)ActionType.ConvertMailbox)]
	[JsonDerivedType(typeof(CopyObjectActionDto), (int)ActionType.Copy)]
	[JsonDerivedType(typeof(CreateExchangeMailboxActionDto), (int)ActionType.CreateExchangeMailbox)]
	[JsonDerivedType(typeof(CreateObjectActionDto), (int)ActionType.Create)]
	[JsonDerivedType(typeof(CustomCommandActionDto), (int)ActionType.CustomCommand)]
	[JsonDerivedType(typeof(DeleteObjectActionDto), (int)ActionType.Delete)]
	[JsonDerivedType(typeof(DisableAccountActionDto), (int)ActionType.DisableAccount)]
	[JsonDerivedType(typeof(EnableAccountActionDto), (int)ActionType.EnableAccount)]
	[JsonDerivedType(typeof(ManageGroupMembersActionDto), (int)ActionType.ManageGroupMembers)]
	[JsonDerivedType(typeof(ModifyExchangePropertiesActionDto), (int)ActionType.EditExchangeProperties)]
	[JsonDerivedType(typeof(ModifyM365PropertiesActionDto), (int)ActionType.EditMicrosoft365Properties)]
	[JsonDerivedType(typeof(ModifyObjectActionDto), (int)ActionType.Modify)]
	[JsonDerivedType(typeof(MoveExchangeMailboxActionDto), (int)ActionType.MoveExchangeMailbox)]
	[JsonDerivedType(typeof(MoveObjectActionDto), (int)ActionType.Move)]
	[JsonDerivedType(typeof(RemoveGroupMemberActionDto), (int)ActionType.RemoveGroupMember)]
	[JsonDerivedType(typeof(ResetMfaActionDto), (int)ActionType.ResetMfa)]
	[JsonDerivedType(typeof(ResetPasswordActionDto), (int)ActionType.ResetPassword)]
	[JsonDerivedType(typeof(RestoreDeletedObjectActionDto), (int)ActionType.RestoreDeletedObject)]
	[JsonDerivedType(typeof(SendSmsActionDto), (int)ActionType.SendSms)]
	[JsonDerivedType(typeof(UnknownActionDto), (int)ActionType.Unknown)]
	[JsonDerivedType(typeof(UnlockAccountActionDto), (int)ActionType.UnlockAccount)]
	[JsonDerivedType(typeof(UrlActionDto), (int)ActionType.Url)]
	[JsonDerivedType(typeof(ViewObjectActionDto), (int)ActionType.View)]
	[JsonUnknownDerivedType(typeof(UnknownActionDto))]
	public interface IStronglyTypedAction
	{
		/// <summary>
		/// Gets the type that tells the derived types apart.
		/// </summary>
		ActionType Type { get; }
	}
}
