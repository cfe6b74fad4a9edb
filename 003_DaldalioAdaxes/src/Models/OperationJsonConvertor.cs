/*
 * Chooses the concrete operation DTO from a numeric "type" property. The shared discriminator scan
 * and deserialization come from PolymorphicEmulatorJsonConvertor, and this class only maps each
 * OperationType value to its DTO class.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Models;

public class OperationJsonConvertor
	: PolymorphicEmulatorJsonConvertor<OperationDtoBase>
{
	/// <summary>
	/// The base class compares this name case-insensitively, so "Type" and "TYPE" are accepted too.
	/// </summary>
	protected override string DiscriminatorPropName => "type";

	/// <summary>
	/// The discriminator must be a JSON number. A string value leaves ValueInt null, and the cast
	/// to OperationType then fails.
	/// </summary>
	protected override Type GetValueType(TypeDiscriminatorValue discriminatorType)
	{
		switch ((OperationType)discriminatorType.ValueInt!)
		{
			case OperationType.AddMembers:					return typeof(AddMembersOperationDto);
			case OperationType.AddToGroup:					return typeof(AddToGroupOperationDto);
			case OperationType.ChangePassword:				return typeof(ChangePasswordOperationDto);
			case OperationType.Copy:						return typeof(CopyOperationDto);
			case OperationType.Create:						return typeof(CreateOperationDto);
			case OperationType.CustomCommand:				return typeof(CustomCommandOperationDto);
			case OperationType.AdvancedParameters:			return typeof(EditUserAdvancedParametersOperationDto);
			case OperationType.ResetPassword:				return typeof(ResetPasswordOperationDto);
			case OperationType.RestoreDeletedObject:		return typeof(RestoreObjectOperationDto);
			case OperationType.RemoveMembers:				return typeof(RemoveMembersOperationDto);
			case OperationType.RemoveFromGroup:				return typeof(RemoveFromGroupOperationDto);
			case OperationType.CreateMailbox:				return typeof(CreateMailboxOperationDto);
			case OperationType.MoveMailbox:					return typeof(MoveMailboxOperationDto);
			case OperationType.EditExchangeProperties:		return typeof(EditExchangePropertiesOperationDto);
			case OperationType.ResetMfa:					return typeof(ResetMfaOperationDto);
			case OperationType.ConvertMailbox:				return typeof(ConvertMailboxOperationDto);
			// Any other number, including values not defined in OperationType such as 999, is
			// deserialized as SimpleOperationDto.
			default:										return typeof(SimpleOperationDto);
		}
	}
}
