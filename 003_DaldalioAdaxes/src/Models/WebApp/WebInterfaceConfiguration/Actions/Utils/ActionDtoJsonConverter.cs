/*
 * Maps an action's "Type" discriminator to its concrete action DTO, so the base converter can bind
 * the JSON object to that class.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;

/// <summary>
/// Converts JSON that represents action object to the appropriate instances.
/// </summary>
public class ActionDtoJsonConverter : AbstractClassConverter<ActionDtoBase, ActionType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type? TryDetermineType(ActionType typeId)
    {
        // Every case returns a type, including the default, so despite the nullable signature
        // DetermineType never reports an invalid value here. An ActionType member added without a
        // case is read as UnknownActionDto.
        switch (typeId)
        {
            // Unknown is mapped explicitly as well as through the default, so an explicit Unknown
            // and any unlisted value land on the same type.
            case ActionType.Unknown: return typeof(UnknownActionDto);
            case ActionType.Create: return typeof(CreateObjectActionDto);
            case ActionType.Modify: return typeof(ModifyObjectActionDto);
            case ActionType.Copy: return typeof(CopyObjectActionDto);
            case ActionType.View: return typeof(ViewObjectActionDto);
            case ActionType.ResetPassword: return typeof(ResetPasswordActionDto);
            case ActionType.ChangePassword: return typeof(ChangePasswordActionDto);
            case ActionType.EnableAccount: return typeof(EnableAccountActionDto);
            case ActionType.DisableAccount: return typeof(DisableAccountActionDto);
            case ActionType.UnlockAccount: return typeof(UnlockAccountActionDto);
            case ActionType.Move: return typeof(MoveObjectActionDto);
            case ActionType.AddGroupMember: return typeof(AddGroupMemberActionDto);
            case ActionType.RemoveGroupMember: return typeof(RemoveGroupMemberActionDto);
            case ActionType.ManageGroupMembers: return typeof(ManageGroupMembersActionDto);
            case ActionType.Delete: return typeof(DeleteObjectActionDto);
            case ActionType.CreateExchangeMailbox: return typeof(CreateExchangeMailboxActionDto);
            // Some DTO names differ from their enum members: EditExchangeProperties reads as
            // ModifyExchangePropertiesActionDto, and EditMicrosoft365Properties reads as
            // ModifyM365PropertiesActionDto.
            case ActionType.EditExchangeProperties: return typeof(ModifyExchangePropertiesActionDto);
            case ActionType.MoveExchangeMailbox: return typeof(MoveExchangeMailboxActionDto);
            case ActionType.EditMicrosoft365Properties: return typeof(ModifyM365PropertiesActionDto);
            case ActionType.SendSms: return typeof(SendSmsActionDto);
            case ActionType.CustomCommand: return typeof(CustomCommandActionDto);
            case ActionType.Url: return typeof(UrlActionDto);
            case ActionType.RestoreDeletedObject: return typeof(RestoreDeletedObjectActionDto);
            case ActionType.ConvertMailbox: return typeof(ConvertMailboxActionDto);
            // ResetMultiFactorAuthenticationActionDto reports ActionType.MultifactorAuthentication
            // from its own Type property, so reading and the DTO agree. Keep each DTO's Type
            // override in step with its case here.
            case ActionType.MultifactorAuthentication: return typeof(ResetMultiFactorAuthenticationActionDto);
            default: return typeof(UnknownActionDto);
        }
    }
}
