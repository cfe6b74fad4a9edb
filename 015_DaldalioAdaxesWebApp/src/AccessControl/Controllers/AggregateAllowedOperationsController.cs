/*
 * Serves an authorized GET endpoint that lists the operations the current user may perform
 * somewhere in the directory. It loads the root well-known object and asks it for aggregate
 * allowed operations, limited to the object types the restrictor reports as readable. Each
 * operation then passes two gates: the web interface configuration must enable it (IsAllowed), and
 * the aggregate directory permissions must permit it. Each operation that passes adds an entry
 * with a client name; a few add subclasses that carry extra flags, types or ids. The constructor
 * fixes which photo property the Modify check tests.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AdaxesConfigurationNs = Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using DirectoryNs = Daldalio.Adaxes.Web.Core.Directory;
using DirectoryObjectOperationInfoNs = Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations.DirectoryObjectOperationInfo;

namespace Daldalio.Adaxes.Web.App.AccessControl.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/my/aggregateAllowedOperations")]
	public class AggregateAllowedOperationsController : ControllerBase
	{
		/// <summary>
		/// Supplies the root object that the permission aggregate is read from.
		/// </summary>
		private readonly IDirectoryObjectProvider admObjectProvider;

		/// <summary>
		/// Injected as the base interface, but Get casts it to IAppConfigurationRestrictor, so the
		/// instance must implement that interface too.
		/// </summary>
		private readonly IConfigurationRestrictor configurationRestrictor;

		/// <summary>
		/// Property name used for the UserPhoto flag of the modify entry.
		/// </summary>
		private readonly string userImageProperty;

		public AggregateAllowedOperationsController(IDirectoryObjectProvider admObjectProvider, IConfigurationRestrictor configurationRestrictor, AdaxesConfigurationNs.WebInterface.WebInterfaceConfigurationBase activeConfiguration)
		{
			if (admObjectProvider == null)
			{
				throw new ArgumentNullException("admObjectProvider");
			}
			if (configurationRestrictor == null)
			{
				throw new ArgumentNullException("configurationRestrictor");
			}
			this.admObjectProvider = admObjectProvider;
			this.configurationRestrictor = configurationRestrictor;
			// Defaults to thumbnailPhoto. Only a WebInterfaceConfiguration with
			// CustomPropertyEnabled true replaces it, and a null flag counts as false through
			// GetValueOrDefault. A null activeConfiguration fails the type pattern, so the default
			// stays.
			this.userImageProperty = "thumbnailPhoto";
			if (activeConfiguration is AdaxesConfigurationNs.WebInterface.WebInterfaceConfiguration webInterfaceConfiguration && webInterfaceConfiguration.UserImages.CustomPropertyEnabled.GetValueOrDefault())
			{
				userImageProperty = webInterfaceConfiguration.UserImages.CustomProperty;
			}
		}

		/// <summary>
		/// The entries come out in the order of the checks below. An operation that fails either
		/// gate is left out, not sent as disabled.
		/// </summary>
		[HttpGet]
		public async Task<DirectoryObjectOperationInfoNs[]> Get()
		{
			IDirectoryObject directoryObject = await admObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Root);
			// Every later directory check runs against this single aggregate, so the result covers
			// the whole tree at once, not one object.
			DirectoryNs.IAggregateAllowedOperations allowedOperations = directoryObject.As<DirectoryNs.IAggregateAllowedOperationsProvider>().GetAggregateAllowedOperations(configurationRestrictor.GetReadableObjectTypes());
			// A direct cast, so an instance without this interface throws InvalidCastException
			// here.
			IAppConfigurationRestrictor appRestrictor = (IAppConfigurationRestrictor)configurationRestrictor;
			List<DirectoryObjectOperationInfoNs> result = new List<DirectoryObjectOperationInfoNs>();
			// The configuration flag is tested first, and && skips the directory query when the
			// operation is disabled in configuration.
			if (appRestrictor.CreateMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.CreateMailBox))
			{
				result.Add(new DirectoryObjectOperationInfoNs("createMailbox"));
			}
			if (appRestrictor.MoveMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.MoveMailBox))
			{
				result.Add(new DirectoryObjectOperationInfoNs("moveMailbox"));
			}
			if (appRestrictor.DeleteEmailAddress.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.DeleteEmailAddress))
			{
				result.Add(new DirectoryObjectOperationInfoNs("deleteEmailAddress"));
			}
			if (appRestrictor.DeleteMailbox.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.RemoveMailBox))
			{
				result.Add(new DirectoryObjectOperationInfoNs("deleteMailbox"));
			}
			if (appRestrictor.EnableEmailAddress.IsAllowed && allowedOperations.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.EnableEmailAddress))
			{
				result.Add(new DirectoryObjectOperationInfoNs("enableEmailAddress"));
			}
			if (appRestrictor.ExchangeProperties.IsAllowed && allowedOperations.CanAnyExchangePropertyBeModified())
			{
				result.Add(new DirectoryObjectOperationInfoNs("modifyExchangeProperties"));
			}
			if (appRestrictor.ConvertMailbox.IsAllowed)
			{
				ConvertMailboxType[] allowedTypes = appRestrictor.ConvertMailbox.GetAllowedTypes();
				// Keeps only the configured target types the directory also permits. For example,
				// configured [A, B] with only B permitted yields [B].
				allowedTypes = allowedTypes.Where((ConvertMailboxType mailboxType) => allowedOperations.CanConvertMailbox(mailboxType)).ToArray();
				// If no type survives the filter, no convert entry is sent at all, not one with an
				// empty list.
				if (allowedTypes.Length != 0)
				{
					result.Add(new ConvertMailboxOperationInfo(allowedTypes));
				}
			}
			if (appRestrictor.AddMember.IsAllowed || appRestrictor.RemoveMember.IsAllowed)
			{
				// One permission check on the member property of group serves both add and remove,
				// so both entries appear together or not at all.
				if (allowedOperations.CanPropertyOfObjectTypeBeModified("group", "member"))
				{
					result.Add(new DirectoryObjectOperationInfoNs("modifyMembers"));
					result.Add(new DirectoryObjectOperationInfoNs("modifyMembership"));
				}
			}
			// Either switch is enough. The entry appears if userAccountControl is modifiable on
			// any of the six types.
			if (appRestrictor.DisableAccount.IsAllowed || appRestrictor.EnableAccount.IsAllowed)
			{
				string[] objectTypes = new string[6] { "user", "inetOrgPerson", "computer", "adm-LinkedMailbox", "adm-EquipmentMailbox", "adm-RoomMailbox" };
				if (CanPropertyBeModified("userAccountControl", objectTypes, allowedOperations))
				{
					result.Add(new DirectoryObjectOperationInfoNs("modifyAccountStatus"));
				}
			}
			// The entry is always added once the force-change-password right holds. The three
			// flags only tell the client which follow-up changes it may offer, each true if the
			// property is modifiable on any of the five types.
			if (appRestrictor.ResetPassword.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.UserForceChangePassword))
			{
				string[] objectTypes2 = new string[5] { "user", "inetOrgPerson", "adm-RoomMailbox", "adm-EquipmentMailbox", "adm-LinkedMailbox" };
				bool canModifyCanNotChangePassword = CanPropertyBeModified("adm-CanNotChangePassword", objectTypes2, allowedOperations);
				bool canModifyEnableDisableAccount = CanPropertyBeModified("userAccountControl", objectTypes2, allowedOperations);
				bool canModifyUnlockAccount = CanPropertyBeModified("lockoutTime", objectTypes2, allowedOperations);
				result.Add(new ResetPasswordOperationInfo(canModifyCanNotChangePassword, canModifyEnableDisableAccount, canModifyUnlockAccount));
			}
			// Uses a different extended right from reset password, so a user may get one without
			// the other.
			if (appRestrictor.ChangePassword.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.UserChangePassword))
			{
				result.Add(new DirectoryObjectOperationInfoNs("changePassword"));
			}
			if (appRestrictor.UnlockAccount.IsAllowed)
			{
				string[] objectTypes3 = new string[2] { "user", "inetOrgPerson" };
				if (CanPropertyBeModified("lockoutTime", objectTypes3, allowedOperations))
				{
					result.Add(new DirectoryObjectOperationInfoNs("unlockAccount"));
				}
			}
			// Gated on the same extended right as ResetPassword, but without the property flags.
			if (appRestrictor.ResetAccount.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.UserForceChangePassword))
			{
				result.Add(new DirectoryObjectOperationInfoNs("resetAccount"));
			}
			if (appRestrictor.ResetMultifactorAuthentication.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.ResetMultifactorAuthentication))
			{
				result.Add(new DirectoryObjectOperationInfoNs("resetMultifactorAuthentication"));
			}
			if (appRestrictor.Move.IsAllowed && allowedOperations.CanAnyObjectBeMoved())
			{
				result.Add(new DirectoryObjectOperationInfoNs("move"));
			}
			if (appRestrictor.SendSms.IsAllowed && allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.SendSms))
			{
				result.Add(new DirectoryObjectOperationInfoNs("sendSms"));
			}
			// Copy and Create share the same creation check and differ only in their configuration
			// switch.
			if (appRestrictor.Copy.IsAllowed && allowedOperations.CanAnyObjectBeCreated())
			{
				result.Add(new DirectoryObjectOperationInfoNs("copy"));
			}
			if (appRestrictor.Create.IsAllowed && allowedOperations.CanAnyObjectBeCreated())
			{
				result.Add(new DirectoryObjectOperationInfoNs("create"));
			}
			if (appRestrictor.Delete.IsAllowed && allowedOperations.CanAnyObjectBeDeleted())
			{
				result.Add(new DirectoryObjectOperationInfoNs("delete"));
			}
			if (appRestrictor.RestoreDeletedObjects.IsAllowed && allowedOperations.CanAnyObjectBeRestored())
			{
				result.Add(new DirectoryObjectOperationInfoNs("restoreDeletedObject"));
			}
			if (appRestrictor.Modify.IsAllowed)
			{
				if (allowedOperations.CanAnyObjectBeModified())
				{
					// Each flag is worked out separately. UserPhoto tests the property chosen in
					// the constructor, and the group update flag tests a single object type.
					DirectoryObjectOperationInfoNs item = new ModifyObjectOperationInfo
					{
						UserPhoto = CanPropertyBeModified(userImageProperty, new string[3] { "user", "inetOrgPerson", "contact" }, allowedOperations),
						AccountEnableDisable = CanPropertyBeModified("userAccountControl", new string[3] { "user", "inetOrgPerson", "computer" }, allowedOperations),
						AccountUnlock = CanPropertyBeModified("lockoutTime", new string[2] { "user", "inetOrgPerson" }, allowedOperations),
						GroupRunRuleBasedUpdate = allowedOperations.CanPropertyOfObjectTypeBeModified("group", "adm-GroupMembershipUpdateNow")
					};
					result.Add(item);
				}
				// Rename is independent of the modify entry, so it can appear even when no object
				// can be modified.
				if (allowedOperations.CanAnyObjectBeRenamed())
				{
					result.Add(new DirectoryObjectOperationInfoNs("rename"));
				}
			}
			if (appRestrictor.ExecuteCustomCommand.IsAllowed)
			{
				// The set keeps each command id once. A command counts if the execute-all right is
				// granted or the right keyed by its own id is. For example, configured {c1, c2}
				// with only c2's right gives {c2}, and with execute-all gives {c1, c2}.
				HashSet<Guid> hashSet = new HashSet<Guid>();
				foreach (Guid allowedCustomCommandsId in appRestrictor.ExecuteCustomCommand.AllowedCustomCommandsId)
				{
					if (allowedOperations.CanExtendedRightOperationBeExecuted(Daldalio.Adaxes.Ldap.ExtendedRights.ExecuteAllCustomCommands) || allowedOperations.CanExtendedRightOperationBeExecuted(allowedCustomCommandsId))
					{
						hashSet.Add(allowedCustomCommandsId);
					}
				}
				// An empty set sends no custom command entry.
				if (hashSet.Count > 0)
				{
					result.Add(new CustomCommandOperationInfo(hashSet));
				}
			}
			// Only the configuration switch gates the approval entries. No directory permission is
			// checked for the four base ones.
			if (appRestrictor.ApprovalsEnabled)
			{
				AddApprovalRequestOperations(result, allowedOperations);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Returns true at the first object type on which the property is modifiable, so later
		/// types are not queried. An empty type array returns false.
		/// </summary>
		private static bool CanPropertyBeModified(string propertyName, string[] objectTypes, IAggregateAllowedOperations allowedOperations)
		{
			foreach (string objectType in objectTypes)
			{
				if (allowedOperations.CanPropertyOfObjectTypeBeModified(objectType, propertyName))
				{
					return true;
				}
			}
			return false;
		}

		private void AddApprovalRequestOperations(List<DirectoryObjectOperationInfoNs> result, DirectoryNs.IAggregateAllowedOperations allowedOps)
		{
			// These four entries are added unconditionally whenever approvals are enabled.
			result.Add(new DirectoryObjectOperationInfoNs("approvalApprove"));
			result.Add(new DirectoryObjectOperationInfoNs("approvalDeny"));
			result.Add(new DirectoryObjectOperationInfoNs("approvalCancel"));
			result.Add(new DirectoryObjectOperationInfoNs("approvalResendNotifications"));
			IEnumerable<string> source = new string[6] { "adm-TrusteeApproversGuid", "adm-GroupApproversGuid", "adm-ManagerOfTrusteeIsApprover", "adm-OwnerOfRequestorOUIsApprover", "adm-ManagerOfTargetObjectIsApprover", "adm-OwnerOfTargetObjectOUIsApprover" };
			string[] objectTypes = new string[1] { "adm-ApprovalRequest" };
			// Any stops at the first approver property that is modifiable on the approval request
			// type, and one such property is enough for the manage entry.
			if (source.Any((string p) => CanPropertyBeModified(p, objectTypes, allowedOps)))
			{
				result.Add(new DirectoryObjectOperationInfoNs("approvalManageApprovers"));
			}
		}
	}
}
