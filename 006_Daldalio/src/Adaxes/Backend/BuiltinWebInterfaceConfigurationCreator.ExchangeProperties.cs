/*
 * Builds the default web interface settings for the backend: which Exchange property fields each
 * kind of recipient shows, and the list of operations. Each Exchange method assembles one nested
 * DTO tree with object initializers, turning on individual field flags and sharing sections
 * through helpers such as CreateExchangeEmailAddresses. CreateOperations walks the OperationType
 * enum, takes each default from OperationsSettings, converts it to a DTO, clears its
 * customizations and passes it through InitOperation. InitOperation sets the Enabled flag and then
 * calls a per-type initializer. Finally one custom command and the display data are attached.
 * Every builder is virtual, so a derived creator can change any section without rewriting the
 * rest.
 */
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Backend;

internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
{
	#region Exchange properties

	/// <summary>
	/// Shared by users and contacts: type is only forwarded to CreateExchangeEmailAddresses, so the
	/// two differ only in their email address section. Delivery restrictions sit inside MailFlow
	/// here, whereas the group settings put them at the top level of the DTO.
	/// </summary>
	protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForUserAndContact(
		ExchangePropertiesRecipientType type)
	{
		return new ExchangePropertiesSettingsDto
		{
			General = new ExchangeGeneralPropertiesSettingsDto
			{
				AliasEnabled = true,
				HideFromExAddressListEnabled = true,
				MapiRichTextFormatEnabled = true,
				CustomAttributesEnabled = true,
			},
			EmailAddresses = CreateExchangeEmailAddresses(type),
			MailFlow = new ExchangeMailFlowSettingsDto
			{
				MessageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettingsDto
				{
					MaxReceivingMessageSizeEnabled = true,
					MaxSendingMessageSizeEnabled = true
				},
				MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettingsDto
				{
					AcceptMessagesFromEnabled = true,
					RejectMessagesFromEnabled = true
				}
			},
			MailTip = new ExchangeMailTipSettingsDto
			{
				Enabled = true
			},
		};
	}

	/// <summary>
	/// Groups add delegation and message approval, and leave out mailbox usage and features.
	/// SimpleDisplayNameEnabled is set to false explicitly, and delivery restrictions are a
	/// top-level section rather than part of MailFlow.
	/// </summary>
	protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForGroup()
	{
		return new ExchangePropertiesSettingsDto
		{
			General = new ExchangeGeneralPropertiesSettingsDto
			{
				AliasEnabled = true,
				SimpleDisplayNameEnabled = false,
				HideFromExAddressListEnabled = true,
				CustomAttributesEnabled = true,
				ExpansionServerEnabled = true,
				SendOofMsgToOriginatorEnabled = true,
				SendDeliveryReportsEnabled = true,
			},
			EmailAddresses = CreateExchangeEmailAddresses(ExchangePropertiesRecipientType.MailEnabledGroup),
			MailFlow = new ExchangeMailFlowSettingsDto
			{
				MessageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettingsDto
				{
					MaxReceivingMessageSizeEnabled = true,
					MaxSendingMessageSizeEnabled = true
				},
			},
			MailTip = new ExchangeMailTipSettingsDto
			{
				Enabled = true
			},
			Delegation = new ExchangeDelegationSettingsDto
			{
				SendAsEnabled = true,
				SendOnBehalfOfEnabled = true,
			},
			MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettingsDto
			{
				AcceptMessagesFromEnabled = true,
				RejectMessagesFromEnabled = true
			},
			MessageApproval = new ExchangeMessageApprovalSettingsDto
			{
				ModerationSwitchEnabled = true,
				ModeratorsEnabled = true,
				DoNotRequireMsgApprovalEnabled = true,
				NotificationsEnabled = true,
			},
		};
	}

	/// <summary>
	/// General comes from CreateExchangeGeneral rather than an inline initializer, and the feature
	/// flags are listed inline instead of coming from CreateExchangeFeatures as for linked
	/// mailboxes. Of the builders in this class, only this one adds a Members section.
	/// </summary>
	protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForSharedMailbox()
	{
		return new ExchangePropertiesSettingsDto
		{
			General = CreateExchangeGeneral(ExchangePropertiesRecipientType.SharedMailbox),
			EmailAddresses = CreateExchangeEmailAddresses(ExchangePropertiesRecipientType.SharedMailbox),
			MailboxUsage = CreateExchangeMailboxUsage(),
			MailTip = new ExchangeMailTipSettingsDto
			{
				Enabled = true
			},
			Delegation = new ExchangeDelegationSettingsDto
			{
				SendAsEnabled = true,
				FullAccessEnabled = true,
				FullAccessSettings = new ExchangeFullAccessSettingsDto
				{
					AllowControlAutoMappingFeatureEnabled = true,
					DoNotShowDefaultDelegatesEnabled = false
				}
			},
			AutomaticReplies = CreateExchangeAutomaticReplies(),
			MailboxFeatures = new ExchangeMailboxFeaturesSettingsDto
			{
				Features = new ExchangeFeaturesSettingsDto
				{
					OutlookWebAppEnabled = true,
					MapiEnabled = true,
					Pop3Enabled = true,
					ImapEnabled = true,
					ArchivingEnabled = true,
					RetentionHoldEnabled = true,
					LitigationHoldEnabled = true,
				},
				Policies = CreateExchangePolicies(),
				MailFlowSettings = CreateExchangeMailFlow(),
			},
			CalendarPermissions = new ExchangeCalendarPermissionsSettingsDto
			{
				Enabled = true,
			},
			Members = new ExchangeMembersSettingsDto
			{
				Enabled = true,
			}
		};
	}

	/// <summary>
	/// Reuses the shared helpers for delegation, automatic replies, policies, features and mail
	/// flow. Its General section adds ArchiveDatabaseEnabled and LinkedMasterAccountEnabled and
	/// turns off SimpleDisplayNameEnabled.
	/// </summary>
	protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForLinkedMailbox()
	{
		return new ExchangePropertiesSettingsDto
		{
			General = new ExchangeGeneralPropertiesSettingsDto
			{
				AliasEnabled = true,
				SimpleDisplayNameEnabled = false,
				HideFromExAddressListEnabled = true,
				MailboxDatabaseEnabled = true,
				ArchiveDatabaseEnabled = true,
				CustomAttributesEnabled = true,
				LinkedMasterAccountEnabled = true
			},
			EmailAddresses = CreateExchangeEmailAddresses(ExchangePropertiesRecipientType.LinkedMailbox),
			MailboxUsage = CreateExchangeMailboxUsage(),
			MailTip = new ExchangeMailTipSettingsDto
			{
				Enabled = true
			},
			Delegation = CreateExchangeDelegation(),
			AutomaticReplies = CreateExchangeAutomaticReplies(),
			MailboxFeatures = new ExchangeMailboxFeaturesSettingsDto
			{
				Policies = CreateExchangePolicies(),
				Features = CreateExchangeFeatures(),
				MailFlowSettings = CreateExchangeMailFlow(),
			},
			CalendarPermissions = new ExchangeCalendarPermissionsSettingsDto
			{
				Enabled = true,
			}
		};
	}

	/// <summary>
	/// Serves more than one resource kind: type only selects the email address section. There is no
	/// MailboxUsage or MailboxFeatures section; instead calendar, booking delegate and booking
	/// policy settings are added.
	/// </summary>
	protected virtual ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForResourceMailbox(
		ExchangePropertiesRecipientType type)
	{
		return new ExchangePropertiesSettingsDto
		{
			General = new ExchangeGeneralPropertiesSettingsDto
			{
				AliasEnabled = true,
				HideFromExAddressListEnabled = true,
				MailboxDatabaseEnabled = true,
				CustomAttributesEnabled = true,
				AddressBookPolicyEnabled = true,
				CapacityEnabled = true,
			},
			EmailAddresses = CreateExchangeEmailAddresses(type),
			MailTip = new ExchangeMailTipSettingsDto
			{
				Enabled = true
			},
			Calendar = new ExchangeCalendarSettingsDto
			{
				Enabled = true,
			},
			Delegation = new ExchangeDelegationSettingsDto
			{
				SendAsEnabled = true,
				FullAccessEnabled = true,
				FullAccessSettings = new ExchangeFullAccessSettingsDto
				{
					AllowControlAutoMappingFeatureEnabled = true,
					DoNotShowDefaultDelegatesEnabled = false
				}
			},
			BookingDelegates = new ExchangeBookingDelegatesSettingsDto
			{
				DelegatesEnabled = true,
				BookingRequestsEnabled = true,
				OutOfPolicyRequestsEnabled = true,
			},
			BookingPolicies = new ExchangeBookingPoliciesSettingsDto
			{
				Enabled = true,
			}
		};
	}

	/// <summary>
	/// The base version returns true for every recipient type; a derived creator overrides it to
	/// report a type as disabled.
	/// </summary>
	protected virtual bool IsExchangePropertiesSettingsEnabled(ExchangePropertiesRecipientType recipientType)
	{
		return true;
	}

	#endregion


	#region Operations

	protected virtual OperationsSettingsDto CreateOperations()
	{
		var operations = new List<OperationDtoBase>();
		var defaultOperations = new OperationsSettings();
		// Enum.GetValues returns the values sorted by their underlying numbers, so that is the
		// order the operations take in the resulting list.
		foreach (OperationType opType in System.Enum.GetValues(typeof(OperationType)))
		{
			// SetProperties is excluded, so the built list never contains an entry for it.
			if (opType == OperationType.SetProperties)
				continue;

			// The null-conditional call lets a type with no default operation yield null; such
			// types are simply left out of the list.
			OperationDtoBase? operation = defaultOperations.GetOperation(opType)?.ToDto(WebInterfaceConvertToDtoOptions.None);
			if (operation is not null)
			{
				// Both customization collections are reset to empty before InitOperation runs, so
				// the type-specific initializers start from no customizations.
				operation.ObjectTypeCustomizations = [];
				operation.GridViewCustomizations = [];
				InitOperation(operation);
				operations.Add(operation);
			}
		}

		var result = new OperationsSettingsDto();
		// The collection expression copies the accumulated list into whatever collection type
		// Operations declares.
		result.Operations = [.. operations];

		// Exactly one custom command is added, identified by the deprovision command id. Its
		// Enabled comes from IsDeprovisionCommandEnabled, while DefaultEnabledState is false.
		result.CustomCommands = new CustomCommandsSettingsDto
		{
			Items =
			[
				new CustomCommandOperationDto
				{
					// Parameters, customizations and texts are all empty, and both the custom
					// result view and the reason prompt are turned off.
					CustomCommandId = BuiltinConfigObjectCreator.DeprovisionCustomCommandId,
					Enabled = IsDeprovisionCommandEnabled(),
					Settings = new CustomCommandSettingsDto
					{
						Parameters = [],
					},
					ObjectTypeCustomizations = [],
					GridViewCustomizations = [],
					Result = new OperationResultViewSettingsDto
					{
						Custom = false,
						SuccessText = new ConfigurableTextDto(),
						ApprovalRequiredText = new ConfigurableTextDto()
					},
					Reason = new OperationReasonViewSettingsDto
					{
						Enabled = false,
						IntroText = new ConfigurableTextDto()
					},
				},
			],
			DefaultEnabledState = false,
		};

		// Display data is attached last, after both the operations and the custom commands are in
		// place.
		result.DisplayData = CreateOperationsDisplayData();

		return result;
	}

	protected virtual void InitOperation(OperationDtoBase operation)
	{
		// Enabled is set before the dispatch, so the per-type initializers can read or overwrite
		// it.
		operation.Enabled = IsOperationEnabled(operation);

		// Types without a case keep only the Enabled value set above. Each cast assumes ToDto
		// produced the matching DTO class; any other class throws InvalidCastException. Edit and
		// Rename are passed as the base type.
		switch (operation.Type)
		{
			case OperationType.AddMembers:
				InitAddMembersOperation((AddMembersOperationDto)operation);
				break;

			case OperationType.AddToGroup:
				InitAddToGroupOperation((AddToGroupOperationDto)operation);
				break;

			case OperationType.ChangePassword:
				InitChangePasswordOperation((ChangePasswordOperationDto)operation);
				break;

			case OperationType.Edit:
				InitEditOperation(operation);
				break;

			case OperationType.Rename:
				InitRenameOperation(operation);
				break;

			case OperationType.Copy:
				InitCopyOperation((CopyOperationDto)operation);
				break;

			case OperationType.Create:
				InitCreateOperation((CreateOperationDto)operation);
				break;

			case OperationType.AdvancedParameters:
				InitAdvancedParametersOperation((EditUserAdvancedParametersOperationDto)operation);
				break;

			case OperationType.ResetPassword:
				InitResetPasswordOperation((ResetPasswordOperationDto)operation);
				break;

			case OperationType.RestoreDeletedObject:
				InitRestoreObjectOperation((RestoreObjectOperationDto)operation);
				break;

			case OperationType.CreateMailbox:
				InitCreateMailboxOperation((CreateMailboxOperationDto)operation);
				break;

			case OperationType.MoveMailbox:
				InitMoveMailboxOperation((MoveMailboxOperationDto)operation);
				break;

			case OperationType.EditExchangeProperties:
				InitEditExchangePropertiesOperation((EditExchangePropertiesOperationDto)operation);
				break;

			case OperationType.ResetMfa:
				InitResetMfaOperationOperation((ResetMfaOperationDto)operation);
				break;

			case OperationType.ConvertMailbox:
				InitConvertMailboxOperation((ConvertMailboxOperationDto)operation);
				break;

			case OperationType.RemoveMembers:
				InitRemoveMembersOperation((RemoveMembersOperationDto)operation);
				break;

			case OperationType.RemoveFromGroup:
				InitRemoveFromGroupOperation((RemoveFromGroupOperationDto)operation);
				break;
		}
	}

	#endregion
}
