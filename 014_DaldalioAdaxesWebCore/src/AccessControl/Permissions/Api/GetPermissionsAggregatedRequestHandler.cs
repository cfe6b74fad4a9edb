/*
 * Builds the list of operations the web host app offers. Each operation is included only when its
 * host-app setting is enabled and the aggregated rights from the backend root DSE permit it.
 * Handle fetches those rights once, for the object types the settings mark readable, then runs a
 * fixed sequence of checks that append plain or specialised OperationPermissionDto entries. The
 * output keeps that sequence's order. CanPropertyBeModified turns a property check into an
 * any-of-types test, and AddApprovalRequestOperations appends approval entries when approvals are
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<OperationPermissionDto[]>, OperationPermissionDto[]>))]
	public class GetPermissionsAggregatedRequestHandler : IRequestHandler<GetEmptyRequest<OperationPermissionDto[]>, OperationPermissionDto[]>
	{
		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IHostAppOperationsSettings hostAppSettings;
		private readonly IAdaxesConfigurationQueries configurationQueries;

		public GetPermissionsAggregatedRequestHandler(IDirectoryObjectProvider objectProvider,
			IHostAppOperationsSettings hostAppSettings,
			IAdaxesConfigurationQueries configurationQueries)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(configurationQueries, nameof(configurationQueries));

			this.objectProvider = objectProvider;
			this.hostAppSettings = hostAppSettings;
			this.configurationQueries = configurationQueries;
		}

		public async Task<OperationPermissionDto[]> Handle(GetEmptyRequest<OperationPermissionDto[]> request, CancellationToken cancellationToken)
		{
			// All later checks read this one snapshot of aggregated rights; no further directory
			// calls are made per operation.
			var aggregateDirectoryService = (await objectProvider.GetWellKnownObjectAsync(Models.WellKnownDirectoryObject.BackendRootDse)).As<IAggregateAllowedOperationsProvider>();
			var allowedOperations = aggregateDirectoryService.GetAggregateAllowedOperations(this.hostAppSettings.GetReadableObjectTypes());

			var result = new List<OperationPermissionDto>();

			if (hostAppSettings.CreateMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.CreateMailbox));
			}

			if (hostAppSettings.MoveMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.MoveMailbox));
			}

			if (hostAppSettings.DeleteEmailAddress.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteEmailAddress));
			}

			if (hostAppSettings.DeleteMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteMailbox));
			}

			if (hostAppSettings.EnableEmailAddress.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.EnableEmailAddress));
			}

			if (hostAppSettings.ExchangeProperties.IsAllowed && allowedOperations.CanAnyExchangePropertyBeModified())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyExchangeProperties));
			}

			if (hostAppSettings.ConvertMailbox.IsAllowed)
			{
				var allowedConvertTypesPolicy = hostAppSettings.ConvertMailbox.GetAllowedTypes();
				// Only mailbox types both allowed by the settings and convertible under the rights
				// are kept; if none remain, no convert entry is written at all.
				var allowedConvertTypes = allowedConvertTypesPolicy.Where(mailboxType => allowedOperations.CanConvertMailbox(mailboxType)).ToArray();

				if (allowedConvertTypes.Length > 0)
				{
					result.Add(new OperationPermissionConvertMailboxDto(allowedConvertTypes));
				}
			}

			// Either member setting is enough. A single rights check on the group member property
			// then adds both the members entry and the membership entry together.
			if (hostAppSettings.AddMember.IsAllowed || hostAppSettings.RemoveMember.IsAllowed)
			{
				if (allowedOperations.CanPropertyOfObjectTypeBeModified("group", "member"))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyMembers));
					result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyMembership));
				}
			}

			if (this.hostAppSettings.DisableAccount.IsAllowed || this.hostAppSettings.EnableAccount.IsAllowed)
			{
				var typesWhereUserAccountControlIsEditable = new string[]
				{
					"user", "inetOrgPerson", "computer",
					"adm-LinkedMailbox", "adm-EquipmentMailbox", "adm-RoomMailbox"
				};
				// True as soon as any listed type allows userAccountControl changes, so one
				// editable type is enough.
				if (CanPropertyBeModified("userAccountControl", typesWhereUserAccountControlIsEditable, allowedOperations))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyAccountStatus));
				}
			}

			if (this.hostAppSettings.ResetPassword.IsAllowed)
			{
				// The reset-password entry needs the force-change-password right. Its three flags
				// then report, each on its own, whether any user-like type allows editing the
				// matching property.
				if (allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.UserForceChangePassword))
				{
					var userObjectTypes = new string[] {
						"user",
						"inetOrgPerson",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
						"adm-LinkedMailbox"};
					var canNotChangePasswordModifiable = CanPropertyBeModified("adm-CanNotChangePassword", userObjectTypes, allowedOperations);
					var canPasswordNeverExpire = CanPropertyBeModified("userAccountControl", userObjectTypes, allowedOperations);
					var canUnlockAccount = CanPropertyBeModified("lockoutTime", userObjectTypes, allowedOperations);

					result.Add(new OperationPermissionResetPasswordDto
					{
						CannotChangePasswordAllowed = canNotChangePasswordModifiable,
						PasswordNeverExpiresAllowed = canPasswordNeverExpire,
						UnlockAccountAllowed = canUnlockAccount
					});
				}
			}

			if (this.hostAppSettings.ChangePassword.IsAllowed)
			{
				if (allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.UserChangePassword))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.ChangePassword));
				}
			}

			if (this.hostAppSettings.UnlockAccount.IsAllowed)
			{
				var objectTypes = new string[] { "user", "inetOrgPerson" };
				if (CanPropertyBeModified("lockoutTime", objectTypes, allowedOperations))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.UnlockAccount));
				}
			}

			// Reset account is gated by the same force-change-password right as reset password,
			// but only by the ResetAccount setting.
			if (this.hostAppSettings.ResetAccount.IsAllowed)
			{
				if (allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.UserForceChangePassword))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.ResetAccount));
				}
			}

			if (this.hostAppSettings.ResetMfa.IsAllowed)
			{
				if (allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.ResetMultifactorAuthentication))
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.ResetMultifactorAuthentication));
				}
			}

			if (hostAppSettings.Move.IsAllowed && allowedOperations.CanAnyObjectBeMoved())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.Move));
			}

			if (hostAppSettings.SendSms.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.SendSms))
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.SendSms));
			}

			// Copy and create both depend on the same any-object-can-be-created check and differ
			// only in the setting that enables them.
			if (hostAppSettings.Copy.IsAllowed && allowedOperations.CanAnyObjectBeCreated())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.CopyObject));
			}

			if (hostAppSettings.Create.IsAllowed && allowedOperations.CanAnyObjectBeCreated())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.CreateObject));
			}

			if (hostAppSettings.Delete.IsAllowed && allowedOperations.CanAnyObjectBeDeleted())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteObject));
			}

			if (hostAppSettings.RestoreDeletedObjects.IsAllowed && allowedOperations.CanAnyObjectBeRestored())
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.RestoreDeletedObject));
			}

			if (hostAppSettings.Modify.IsAllowed)
			{
				if (allowedOperations.CanAnyObjectBeModified())
				{
					// The modify entry carries an empty property list and four flags. UserPhoto
					// checks whichever property the settings name as the user image.
					result.Add(new OperationPermissionModifyPropertiesDto(Array.Empty<string>())
					{
						UserPhoto = CanPropertyBeModified(hostAppSettings.UserImageProperty, ["user", "inetOrgPerson", "contact"], allowedOperations),
						AccountEnableDisable = CanPropertyBeModified("userAccountControl", ["user", "inetOrgPerson", "computer"], allowedOperations),
						AccountUnlock = CanPropertyBeModified("lockoutTime", ["user", "inetOrgPerson"], allowedOperations),
						GroupRunRuleBasedUpdate = allowedOperations.CanPropertyOfObjectTypeBeModified("group", "adm-GroupMembershipUpdateNow")
					});
				}

				// Rename needs the Modify setting but is checked separately, so it can appear
				// without the modify entry and the other way round.
				if (allowedOperations.CanAnyObjectBeRenamed())
				{
					result.Add(new OperationPermissionDto(OperationPermissionDto.Rename));
				}
			}

			if (hostAppSettings.ExecuteCustomCommand.IsAllowed)
			{
				// When the settings give no explicit list, every custom command id from the
				// configuration query is considered.
				var customCommandIds = hostAppSettings.ExecuteCustomCommand.GetAllowedCustomCommands()
					?? configurationQueries.GetCustomCommandsInfo(true).Select(c => c.Id).ToArray();

				var commandIdSet = new HashSet<Guid>();
				foreach (var c in customCommandIds)
				{
					// The all-commands right admits every id; otherwise each id needs its own
					// right. Example: ids A and B with a right only for B give the set {B}. The
					// HashSet drops repeated ids.
					if (allowedOperations.CanExtendedRightOperationBeExecuted(ExtendedRights.ExecuteAllCustomCommands)
						|| allowedOperations.CanExtendedRightOperationBeExecuted(c))
					{
						commandIdSet.Add(c);
					}
				}

				// With no permitted command, no custom-command entry is added.
				if (commandIdSet.Count > 0)
				{
					result.Add(new OperationPermissionCustomCommandDto(commandIdSet.ToArray()));
				}
			}

			// Except for managing approvers, approval entries depend only on the ApprovalsEnabled
			// setting, with no rights check.
			if (this.hostAppSettings.ApprovalsEnabled)
			{
				this.AddApprovalRequestOperations(result, allowedOperations);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns true at the first object type that allows changing the property, and false if
		/// none does or the array is empty. Example: for userAccountControl over user,
		/// inetOrgPerson and computer with only computer allowed, it checks user, then
		/// inetOrgPerson, then returns true at computer.
		/// </summary>
		private static bool CanPropertyBeModified(string propertyName, string[] objectTypes, IAggregateAllowedOperations allowedOperations)
		{
			foreach (var objectType in objectTypes)
			{
				if (allowedOperations.CanPropertyOfObjectTypeBeModified(objectType, propertyName))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends approve, deny, cancel and resend-notification entries unconditionally. The
		/// manage-approvers entry is added only if any of the approver attributes can be modified
		/// on approval request objects.
		/// </summary>
		private void AddApprovalRequestOperations(List<OperationPermissionDto> result, IAggregateAllowedOperations allowedOps)
		{
			result.Add(new OperationPermissionDto(OperationPermissionDto.ApprovalApprove));
			result.Add(new OperationPermissionDto(OperationPermissionDto.ApprovalDeny));
			result.Add(new OperationPermissionDto(OperationPermissionDto.ApprovalCancel));
			result.Add(new OperationPermissionDto(OperationPermissionDto.ApprovalResendNotifications));

			var rightActiveApproverAttributes = new[]
			{
				"adm-TrusteeApproversGuid",
				"adm-GroupApproversGuid",
				"adm-ManagerOfTrusteeIsApprover",
				"adm-OwnerOfRequestorOUIsApprover",
				"adm-ManagerOfTargetObjectIsApprover",
				"adm-OwnerOfTargetObjectOUIsApprover",
			};

			var objectTypes = new[] { "adm-ApprovalRequest" };
			var hasActiveApprover = rightActiveApproverAttributes.Any(p => CanPropertyBeModified(p, objectTypes, allowedOps));
			if (hasActiveApprover)
			{
				result.Add(new OperationPermissionDto(OperationPermissionDto.ApprovalManageApprovers));
			}
		}
	}
}
