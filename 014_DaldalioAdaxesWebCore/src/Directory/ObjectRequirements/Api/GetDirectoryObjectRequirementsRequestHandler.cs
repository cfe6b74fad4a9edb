/*
 * Answers a MediatR request that describes which directory objects a picker may offer for one
 * operation, selected by request.Target. Handle switches on the target, and each branch configures
 * a nested DirectoryObjectRequirementsBuilder. The branch sets a subject, default search criteria,
 * the allowed and default domains, per-domain criteria and backend container roots. Several
 * targets ask the service's requirements factory for domains and criteria instead of building them
 * locally. After the switch, SetTopLevelNodes picks the top-level containers, either from the
 * request or from the top-level object provider, and Build turns everything into one
 * DirectoryObjectRequirementsDto. In most branches, criteria from request.CriteriaSettings are
 * combined with the built-in criteria by a logical And.
 */
using MediatR;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Collections;
using ServiceRequirementsTarget = Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements.DirectoryObjectRequirementsTarget;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;
using DirectoryObjectRequirementsDto = Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto.DirectoryObjectRequirementsDto;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;

/// <summary>
/// Registered as the MediatR handler for this request type. The context parameter goes to the base
/// class, and the remaining constructor parameters are captured as services used by the build
/// helpers below.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectRequirementsRequest, DirectoryObjectRequirementsDto>))]
public class GetDirectoryObjectRequirementsRequestHandler(
	IDirectoryObjectRequestHandlerContext context,
	IAdaxesService adaxesService,
	ICriteriaUtils criteriaUtils,
	IManagedDomainsUtils managedDomains,
	IDirectoryObjectKeyResolver objKeyResolver,
	IConfigurationUtils configUtils,
	ITopLevelDirectoryObjectProvider topLevelObjectsProvider,
	IDirectoryObjectReferenceResolver objRefsResolver) :
	DirectoryObjectRequestHandlerBase(context),
	IRequestHandler<GetDirectoryObjectRequirementsRequest, DirectoryObjectRequirementsDto>
{
	/// <summary>
	/// These two fields are declared explicitly because the nested builders reach them through
	/// their owner reference (owner.criteriaUtils, owner.managedDomains).
	/// </summary>
	private readonly ICriteriaUtils criteriaUtils = criteriaUtils;
	private readonly IManagedDomainsUtils managedDomains = managedDomains;
	/// <summary>
	/// The container object types are loaded on first use and then reused for the life of this
	/// handler instance. SetContainersCriteria and both subject-guessing helpers read them.
	/// </summary>
	private readonly Lazy<HashSet<string>> containerObjectTypes = new(configUtils.GetContainerObjectTypes);

	/// <summary>
	/// Works synchronously and returns an already completed task. The cancellation token is not
	/// observed. Any target without a branch below ends in InvalidRequestException.
	/// </summary>
	public Task<DirectoryObjectRequirementsDto> Handle(GetDirectoryObjectRequirementsRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		// The builder keeps a reference to this handler so that its nested root builders can call
		// the handler's services and helpers.
		DirectoryObjectRequirementsBuilder builder = new DirectoryObjectRequirementsBuilder(this);

		switch (request.Target)
		{
			// With no built-in criteria, only the criteria settings apply. If those are absent
			// too, the builder falls back to an empty Criteria.
			case DirectoryObjectRequirementsTarget.Unknown:
				builder.SetDefaultCriteria(null, request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.SelectContainer:
				// The subject is set after SetContainersCriteria, so the only thing the helper
				// contributes is the container-type criteria.
				SetContainersCriteria(builder, request);
				builder.SetSubject(DirectoryObjectRequirementSubject.Location);
				break;
			case DirectoryObjectRequirementsTarget.PropertyValue:
				// guessSubject is true, so the subject is derived from the criteria returned by
				// the service rather than fixed.
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.AddMembers:
				// Guessing is disabled here because the fixed GroupMember subject set on the next
				// line would replace it anyway.
				BuildRequirementsService(builder, request, guessSubject: false);
				builder.SetSubject(DirectoryObjectRequirementSubject.GroupMember);
				break;
			case DirectoryObjectRequirementsTarget.AddToGroup:
				BuildRequirementsService(builder, request, guessSubject: false);
				builder.SetSubject(DirectoryObjectRequirementSubject.Group);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeDeliveryOptionsForwardTo:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeDeliveryRestrictionsSender:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeCalendarPermissions:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeDelegationSendAs:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeDelegationSendOnBehalf:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeDelegationMailboxRights:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeMessageApprovalModerator:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeMessageApprovalSender:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeBookingDelegates:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			case DirectoryObjectRequirementsTarget.ExchangeBookingDelegatesPolicyUsers:
				BuildRequirementsService(builder, request, guessSubject: true);
				break;
			// Creating an object needs its type. Without one the request is rejected, and with
			// one, only domains whose forest schema applies to that class are offered as
			// locations.
			case DirectoryObjectRequirementsTarget.CreateObjectLocation:
				{
					string objectType = request.Payload?.ObjectType;
					if (string.IsNullOrEmpty(objectType))
						throw new InvalidRequestException();

					SetContainersCriteria(builder, request);
					builder.SetSubject(DirectoryObjectRequirementSubject.Location)
						.DirectoryRoots.SetAllowedDomainsApplicableFor(objectType);
					break;
				}
			// Modify, copy and view share one rule. Objects of the payload's type are matched, and
			// the result is And-merged with the settings and limited to the domains where that
			// class is applicable.
			case DirectoryObjectRequirementsTarget.ModifyObject:
			case DirectoryObjectRequirementsTarget.CopyObject:
			case DirectoryObjectRequirementsTarget.ViewObject:
				{
					string objectType = request.Payload?.ObjectType;
					if (string.IsNullOrEmpty(objectType))
						throw new InvalidRequestException();

					builder.SetSubject(GuessSubjectFromObjectType(objectType))
						.SetDefaultCriteria(new Criteria().AddType(objectType), request.CriteriaSettings)
						.DirectoryRoots.SetAllowedDomainsApplicableFor(objectType);
					break;
				}
			case DirectoryObjectRequirementsTarget.CopyObjectLocation:
				BuildRequirementsForCopyObjectLocation(builder, request);
				builder.SetSubject(DirectoryObjectRequirementSubject.Location);
				break;
			case DirectoryObjectRequirementsTarget.ResetPassword:
				builder.SetSubject(DirectoryObjectRequirementSubject.User)
					.SetDefaultCriteria(new Criteria().AddType("user").AddType("adm-RoomMailbox"), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.EnableAccount:
				// The boolean is the value that adm-SearchAttrAccountDisabled must equal. So
				// EnableAccount lists accounts with the value true, DisableAccount lists those
				// with false, and EnableDisableAccount applies no status filter.
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(CreateEnabledDisableAccountActionCriteria(true), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.DisableAccount:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(CreateEnabledDisableAccountActionCriteria(false), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.EnableDisableAccount:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(CreateEnabledDisableAccountActionCriteria(), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.UnlockAccount:
				// A virtual hook, so derived handlers can replace how unlock candidates are
				// chosen.
				BuildRequirementsForUnlockAccountAction(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.MoveObject:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(Criteria.Create("adm-SearchAttrDenyMove", false, "*"), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.MoveObjectLocation:
				// The move helper may narrow the allowed domains and add backend container roots.
				// The subject is forced to Location afterwards.
				BuildRequirementsForMoveObjectLocation(builder, request);
				builder.SetSubject(DirectoryObjectRequirementSubject.Location);
				break;
			case DirectoryObjectRequirementsTarget.AddToGroupMember:
			case DirectoryObjectRequirementsTarget.RemoveFromGroupMember:
				builder.SetSubject(DirectoryObjectRequirementSubject.GroupMember)
					.SetDefaultCriteria(CreateCriteriaForAddRemoveMember(), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.RemoveFromGroup:
				BuildRequirementsForRemoveFromGroupGroup(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.ManageGroupMembers:
				builder.SetSubject(DirectoryObjectRequirementSubject.Group)
					.SetDefaultCriteria(new Criteria().AddTypes("group"), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.DeleteObject:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(Criteria.Create("adm-SearchAttrDenyDelete", false, "*"), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.CreateExchangeMailbox:
				builder.SetSubject(DirectoryObjectRequirementSubject.User)
					.SetDefaultCriteria(CreateCriteriaForCreateMailbox(), request.CriteriaSettings)
					.DirectoryRoots.SetAllowedDomains(ExchangeOrgTypes.OnPremise, DirectoryTypes.All);
				break;
			case DirectoryObjectRequirementsTarget.EditExchangeProperties:
				{
					ExchangePropertiesRecipientType? recipientType = request.Payload?.RecipientType;
					if (recipientType == null)
						throw new InvalidRequestException();

					// The allowed domains must be set before SetCriteriaForDomains runs, because
					// that method builds per-domain criteria only for the domains currently
					// allowed.
					SetAllowedDomainsForEditExchangeProperties(builder, recipientType.Value);
					builder.SetSubject(GuessSubjectFromRecipientType(recipientType.Value, request.CriteriaSettings))
						.DirectoryRoots.SetCriteriaForDomains(domain =>
							CreateCriteriaForExchangeRecipient(recipientType.Value, domain), request.CriteriaSettings);
					break;
				}
			case DirectoryObjectRequirementsTarget.MoveExchangeMailbox:
				{
					MoveMailboxMode? moveMailboxMode = request.Payload?.MoveMailboxMode;
					if (moveMailboxMode == null)
						throw new InvalidRequestException();

					// The subject is only guessed from the settings when the single selected type
					// maps to one of the four mailbox-capable subjects. Otherwise it becomes
					// Object.
					builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings,
							[DirectoryObjectRequirementSubject.User,
							DirectoryObjectRequirementSubject.MailboxRoom,
							DirectoryObjectRequirementSubject.MailboxEquipment,
							DirectoryObjectRequirementSubject.MailboxLinked]))
						.DirectoryRoots.SetAllowedDomains(
							ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.External,
							DirectoryTypes.All)
						.SetCriteriaForDomains(domain =>
							CreateCriteriaForMoveMailbox(moveMailboxMode.Value, domain), request.CriteriaSettings);
					break;
				}
			case DirectoryObjectRequirementsTarget.EditMicrosoft365Properties:
				BuildRequirementsForEditMicrosoft365Properties(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.SendSms:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings, [DirectoryObjectRequirementSubject.User]))
					.SetDefaultCriteria(new Criteria().AddTypes(new[] { "user", "contact" }), request.CriteriaSettings);
				break;
			case DirectoryObjectRequirementsTarget.ExecuteCustomCommand:
				{
					// Throws InvalidRequestException when the payload carries no command id.
					ICustomCommand command = GetCustomCommand(request);
					builder.SetSubject(GuessSubjectFromObjectType(command.ObjectType))
						.SetDefaultCriteria(CreateCriteriaForCustomCommand(command), request.CriteriaSettings)
						.DirectoryRoots.SetAllowedDomainsApplicableFor(command.ObjectType);
					break;
				}
			case DirectoryObjectRequirementsTarget.RestoreDeletedObject:
				builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings))
					.SetDefaultCriteria(criteriaUtils.ToCriteria(request.CriteriaSettings));
				break;
			case DirectoryObjectRequirementsTarget.ConvertMailbox:
				{
					// A missing list of target types is treated as empty, which makes the
					// per-domain criteria accept both user and shared mailboxes. No subject is set
					// for this target, so it keeps the builder's default value.
					ConvertMailboxType[] mailboxConvertTypes = request.Payload?.MailboxConvertTypes ?? [];
					builder.DirectoryRoots.SetAllowedDomains(ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online, DirectoryTypes.All)
						.SetCriteriaForDomains(domain => CreateCriteriaConvertMailbox(mailboxConvertTypes, domain), request.CriteriaSettings);
					break;
				}
			case DirectoryObjectRequirementsTarget.ResetMfa:
				BuildRequirementsForResetMfa(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.SelectObjectParams:
				BuildRequirementsForSelectObjectParams(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.RemoveMembers:
				BuildRequirementsForRemoveMember(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.RestoreDeletedLocation:
				BuildRequirementsForRestoreDeletedLocation(builder, request);
				builder.SetSubject(DirectoryObjectRequirementSubject.Location);
				break;
			case DirectoryObjectRequirementsTarget.Approvers:
				// The approver criteria list users and groups. Request criteria settings are not
				// applied for this target.
				builder.SetDefaultCriteria(new Criteria().AddType("user").AddType("group"));
				break;
			case DirectoryObjectRequirementsTarget.Reports:
				BuildRequirementsForReports(builder);
				break;
			case DirectoryObjectRequirementsTarget.MembershipRuleSelectGroup:
				BuildRequirementsForMembershipRuleSelectGroup(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.ActivityScopeAssignee:
				// Both activity-scope targets call virtual methods whose base implementation
				// throws NotSupportedException.
				BuildRequirementsForActivityScopeAssignee(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.ActivityScopeAppliesTo:
				BuildRequirementsForActivityScopeAppliesTo(builder, request);
				break;
			case DirectoryObjectRequirementsTarget.AdaxesServiceAdmin:
				BuildRequirementsForAdaxesServiceAdmins(builder);
				break;
			case DirectoryObjectRequirementsTarget.ParentSecurityRoles:
				BuildRequirementsForParentSecurityRoles(builder, request);
				break;
			default:
				throw new InvalidRequestException();
		}

		// Runs after the switch because it reads the allowed domains and the default domain that
		// the branches have just set.
		SetTopLevelNodes(builder, request);

		return Task.FromResult(builder.Build());
	}

	/// <summary>
	/// With no MFA parameters, the result is plain user criteria. If only an Adaxes reset is
	/// possible, users are post-filtered to TOTP-enrolled ones. In every other flag combination,
	/// including both false, ResetMfaCriteriaPostFilter receives the two flags.
	/// </summary>
	private void BuildRequirementsForResetMfa(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		Criteria criteria = new Criteria().AddTypes("user");
		ResetMfaRequirementsParamsDto? @params = request.Payload?.ResetMfaParams;
		if (@params != null)
		{
			if (!@params.CanResetInM365 && @params.CanResetInAdaxes)
				criteria = criteria.SetPostFilter(new TotpEnrolledCriteriaPostFilter { Enrolled = true });
			else
			{
				criteria = criteria.SetPostFilter(new ResetMfaCriteriaPostFilter(@params.CanResetInM365, @params.CanResetInAdaxes));

				// When only a Microsoft 365 reset is possible, domains are limited to those
				// associated with the Microsoft 365 container plus the operating Entra ID (Azure
				// AD) domains. The case-insensitive set merges duplicates between the two sources.
				if (@params.CanResetInM365 && !@params.CanResetInAdaxes)
				{
					IM365Container m365Container = Context.DirectoryObjectProvider.GetWellKnownObject<IM365Container>(WellKnownDirectoryObject.CloudServicesM365);
					HashSet<string> allowedDomains = new(StringComparer.OrdinalIgnoreCase);
					allowedDomains.UnionWith(m365Container.GetAllAssociatedDomains());
					allowedDomains.UnionWith(managedDomains.GetDomains(DirectoryTypes.AzureAD, operatingOnly: true).Select(x => x.Name));
					builder.DirectoryRoots.SetAllowedDomains(allowedDomains.ToArray());
				}
			}
		}

		builder.SetSubject(DirectoryObjectRequirementSubject.User)
			.SetDefaultCriteria(criteria, request.CriteriaSettings);
	}

	/// <summary>
	/// Built on first access. Each BackendContainerInfo resolves its container DN in its
	/// constructor, so that first access queries the object provider. The order matters because
	/// GetBackendContainerFor returns the first match, and business units are checked before
	/// security roles.
	/// </summary>
	private BackendContainerInfo[]? backendContainers;
	private BackendContainerInfo[] BackendContainers
	{
		get
		{
			if (backendContainers == null)
			{
				backendContainers = [
					new(WellKnownDirectoryObject.BusinessUnitsContainer, Context.DirectoryObjectProvider, ["adm-BusinessUnit"]),
					new(WellKnownDirectoryObject.SecurityRoles, Context.DirectoryObjectProvider, ["adm-Role"])
					];
			}
			return backendContainers;
		}
	}

	/// <summary>
	/// Builds service arguments from the payload, asks the service's requirements factory for
	/// default and per-domain criteria, and then passes them through a criteria modifier built from
	/// the request's settings.
	/// </summary>
	private void BuildRequirementsService(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request, bool guessSubject)
	{
		AdmDirectoryObjectRequirementsArgs args = new AdmDirectoryObjectRequirementsArgs
		{
			Target = GetServiceRequirementsTarget(request.Target)
		};

		// A single id that IsUnboundChild recognises is sent to the service as its parent's path,
		// together with the child's object type.
		if (request.Payload?.ObjectIds != null
			&& request.Payload.ObjectIds.Length == 1
			&& DirectoryObjectRequestHandlerBase.IsUnboundChild(request.Payload.ObjectIds[0], out DirectoryObjectRequestHandlerBase.ChildDirectoryObjectInfo childInfo))
		{
			args.ObjectType = childInfo.ObjectType;
			args.ObjectPaths = [childInfo.ParentId.ToAdsPath()];
		}
		else
		{
			// Otherwise the payload's type and every id, converted to an ADS path, are passed. A
			// missing payload leaves both values null.
			args.ObjectType = request.Payload?.ObjectType;
			args.ObjectPaths = request.Payload?.ObjectIds?.Select(k => k.ToAdsPath()).ToArray();
		}

		IAdmDirectoryObjectRequirementsFactory factory = adaxesService.GetDirectoryObjectRequirementsFactory();

		CriteriaModifier criteriaModifier;

		// Only PropertyValue needs a property name, and the request is rejected without one. The
		// group type parameter is only sent when it is known.
		if (request.Target == DirectoryObjectRequirementsTarget.PropertyValue)
		{
			if (string.IsNullOrEmpty(request.Payload?.Property))
				throw new InvalidRequestException();

			args.SetParameter("propertyName", request.Payload.Property);
			if (request.Payload.EntraIdGroupType != AzureADGroupType.Unknown)
				args.SetParameter("groupType", request.Payload.EntraIdGroupType);

			Criteria criteriaFromSettings = criteriaUtils.ToCriteria(request.CriteriaSettings);

			// In Default mode, or with no settings at all, the settings are And-merged into each
			// service criteria. In Specific mode the settings' own object types largely replace
			// the service criteria, as described in SpecificCriteriaSettingsCriteriaModifier.
			if (request.CriteriaSettings == null || request.CriteriaSettings.Mode == CriteriaSettingsMode.Default)
				criteriaModifier = new DefaultCriteriaModifier(criteriaFromSettings);
			else
				criteriaModifier = new SpecificCriteriaSettingsCriteriaModifier(criteriaFromSettings);
		}
		else
		{
			criteriaModifier = new DefaultCriteriaModifier(criteriaUtils.ToCriteria(request.CriteriaSettings));
		}

		// The factory result is cast to the concrete type to reach DefaultCriteria, DomainCriteria
		// and the domain lists.
		AdmDirectoryObjectRequirements requirements = (AdmDirectoryObjectRequirements)factory.Create(args);

		BuildFromServiceRequirements(builder, requirements, criteriaModifier, guessSubject);
	}

	/// <summary>
	/// Maps UI targets onto the service's target enum. Targets that are not routed through the
	/// service fall through to Unknown.
	/// </summary>
	private static ServiceRequirementsTarget GetServiceRequirementsTarget(DirectoryObjectRequirementsTarget target)
	{
		return target switch
		{
			DirectoryObjectRequirementsTarget.PropertyValue => ServiceRequirementsTarget.PropertyValue,
			DirectoryObjectRequirementsTarget.AddMembers => ServiceRequirementsTarget.Members,
			DirectoryObjectRequirementsTarget.AddToGroup => ServiceRequirementsTarget.MemberOf,
			DirectoryObjectRequirementsTarget.ExchangeDeliveryOptionsForwardTo => ServiceRequirementsTarget.ExchangeDeliveryOptionsForwardTo,
			DirectoryObjectRequirementsTarget.ExchangeDeliveryRestrictionsSender => ServiceRequirementsTarget.ExchangeDeliveryRestrictionsSender,
			DirectoryObjectRequirementsTarget.ExchangeCalendarPermissions => ServiceRequirementsTarget.ExchangeCalendarPermissions,
			DirectoryObjectRequirementsTarget.ExchangeDelegationSendAs => ServiceRequirementsTarget.ExchangeDelegationSendAs,
			DirectoryObjectRequirementsTarget.ExchangeDelegationSendOnBehalf => ServiceRequirementsTarget.ExchangeDelegationSendOnBehalf,
			DirectoryObjectRequirementsTarget.ExchangeDelegationMailboxRights => ServiceRequirementsTarget.ExchangeDelegationMailboxRights,
			DirectoryObjectRequirementsTarget.ExchangeMessageApprovalModerator => ServiceRequirementsTarget.ExchangeMessageApprovalModerator,
			DirectoryObjectRequirementsTarget.ExchangeMessageApprovalSender => ServiceRequirementsTarget.ExchangeMessageApprovalSender,
			DirectoryObjectRequirementsTarget.ExchangeBookingDelegates => ServiceRequirementsTarget.ExchangeBookingDelegates,
			DirectoryObjectRequirementsTarget.ExchangeBookingDelegatesPolicyUsers => ServiceRequirementsTarget.ExchangeBookingDelegatesPolicyUsers,
			_ => ServiceRequirementsTarget.Unknown,
		};
	}

	/// <summary>
	/// The subject guessed from the default criteria survives only if every domain's criteria
	/// yields the same guess. Example: the default gives User and one domain gives Group, so the
	/// result is Object. Once the guess is Object, the remaining domains are not checked.
	/// </summary>
	private void BuildFromServiceRequirements(DirectoryObjectRequirementsBuilder builder, AdmDirectoryObjectRequirements requirements, CriteriaModifier criteriaModifier, bool guessSubject)
	{
		Criteria modifiedDefaultCriteria = criteriaModifier.ModifyCriteria(requirements.DefaultCriteria);
		DirectoryObjectRequirementSubject objectTypeFromCriteria = DirectoryObjectRequirementSubject.Object;
		if (guessSubject)
			objectTypeFromCriteria = GuessSubjectFromCriteria(modifiedDefaultCriteria);

		builder.SetDefaultCriteria(modifiedDefaultCriteria)
			.DirectoryRoots.SetDomains(requirements);

		foreach (var kvp in requirements.DomainCriteria)
		{
			string domainName = kvp.Key;
			Criteria domainCriteria = kvp.Value;
			Criteria modifiedDomainCriteria = criteriaModifier.ModifyCriteria(domainCriteria);

			if (guessSubject && objectTypeFromCriteria != DirectoryObjectRequirementSubject.Object)
			{
				var domainCriteriaObjType = GuessSubjectFromCriteria(modifiedDomainCriteria);
				if (domainCriteriaObjType != objectTypeFromCriteria)
					objectTypeFromCriteria = DirectoryObjectRequirementSubject.Object;
			}

			builder.DirectoryRoots.SetDomainCriteria(domainName, modifiedDomainCriteria);
		}

		if (guessSubject)
			builder.SetSubject(objectTypeFromCriteria);
	}

	/// <summary>
	/// Lists users whose adm-SearchAttrLockout value matches true, combined with the settings, and
	/// only in operating on-premises domains.
	/// </summary>
	protected virtual void BuildRequirementsForUnlockAccountAction(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		ExceptionHelper.ThrowIfNull(builder, nameof(builder));
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		builder.SetSubject(DirectoryObjectRequirementSubject.User)
			  .SetDefaultCriteria(Criteria.Create("adm-SearchAttrLockout", new[] { true }, "user"), request.CriteriaSettings)
			  .DirectoryRoots.SetAllowedDomains(DirectoryTypes.OnPremise);
	}

	/// <summary>
	/// Chooses which Exchange organization types make a domain eligible, per recipient type.
	/// Mail-enabled contacts also require an on-premises directory. Example: LinkedMailbox allows
	/// only domains with on-premises Exchange, of any directory type.
	/// </summary>
	private static void SetAllowedDomainsForEditExchangeProperties(DirectoryObjectRequirementsBuilder builder,
		ExchangePropertiesRecipientType recipientType)
	{
		ExchangeOrgTypes organizationType;
		DirectoryTypes directoryType = DirectoryTypes.All;
		switch (recipientType)
		{
			case ExchangePropertiesRecipientType.User:
				organizationType = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online | ExchangeOrgTypes.External;
				break;
			case ExchangePropertiesRecipientType.LinkedMailbox:
				organizationType = ExchangeOrgTypes.OnPremise;
				break;
			case ExchangePropertiesRecipientType.MailEnabledContact:
				organizationType = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online;
				directoryType = DirectoryTypes.OnPremise;
				break;
			default:
				organizationType = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online;
				break;
		}

		builder.DirectoryRoots.SetAllowedDomains(organizationType, directoryType);
	}

	/// <summary>
	/// Every configured container type is added to the criteria, and the request's criteria
	/// settings are then And-merged on top.
	/// </summary>
	private void SetContainersCriteria(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		ICollection<string> containerObjects = containerObjectTypes.Value;
		Criteria criteria = new Criteria().AddTypes(containerObjects);
		builder.SetDefaultCriteria(criteria, request.CriteriaSettings);
	}

	/// <summary>
	/// A null argument produces type-only criteria. Otherwise one equality item on
	/// adm-SearchAttrAccountDisabled is built, and the same item object is passed to each of the
	/// eight account and mailbox types.
	/// </summary>
	private static Criteria CreateEnabledDisableAccountActionCriteria(bool? disabledStatusToDisplay = null)
	{
		SimpleCriteriaItem? statusItem = null;
		if (disabledStatusToDisplay.HasValue)
		{
			statusItem = new SimpleCriteriaItem
			{
				Property = "adm-SearchAttrAccountDisabled",
				Operator = "eq",
				Values = { disabledStatusToDisplay.Value }
			};
		}

		return new Criteria()
			.AddType("user", statusItem)
			.AddType("adm-LinkedMailbox", statusItem)
			.AddType("adm-RoomMailbox", statusItem)
			.AddType("adm-EquipmentMailbox", statusItem)
			.AddType("computer", statusItem)
			.AddType("msDS-ManagedServiceAccount", statusItem)
			.AddType("msDS-GroupManagedServiceAccount", statusItem)
			.AddType("msDS-DelegatedManagedServiceAccount", statusItem);
	}

	/// <summary>
	/// Matches users whose adm-SearchAttrAccountDisabled equals false and who are also not
	/// recipients. Both conditions are joined by And under the user type.
	/// </summary>
	private static Criteria CreateCriteriaForCreateMailbox()
	{
		var nonMailboxUser = SimpleCriteriaItem.CreateEqual("adm-SearchAttrAccountDisabled", false);
		var notRecipientItem = CreateNotRecipientItem();
		Criteria criteria = new Criteria();
		criteria.AddType("user", new CompoundCriteriaItem
		{
			LogicalOperator = LogicalOperator.And,
			Items = { nonMailboxUser, notRecipientItem }
		});
		return criteria;
	}

	/// <summary>
	/// A "not a recipient" item requires adm-SearchAttrMailboxType to equal "none" and
	/// adm-SearchAttrMailEnabled to equal false. Mailbox creation, mailbox moves, mailbox-type
	/// matching and conversion all reuse it.
	/// </summary>
	private static CompoundCriteriaItem CreateNotRecipientItem()
	{
		return new CompoundCriteriaItem
		{
			LogicalOperator = LogicalOperator.And,
			Items =
			{
				SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "none"),
				SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailEnabled", false)
			}
		};
	}

	/// <summary>
	/// Called once per allowed domain. A domain with no Exchange organization type gets void
	/// criteria. Any recipient type without a case throws ArgumentOutOfRangeException.
	/// </summary>
	private static Criteria CreateCriteriaForExchangeRecipient(ExchangePropertiesRecipientType recipientType, ManagedDomainInfo domain)
	{
		if (domain.AvailableExchangeOrganizationTypes == ExchangeOrgTypes.None)
			return Criteria.CreateVoid();

		Criteria criteria;
		switch (recipientType)
		{
			case ExchangePropertiesRecipientType.User:
				criteria = CreateCriteriaForMailboxType(domain, "user");
				break;

			case ExchangePropertiesRecipientType.MailEnabledUser:
				criteria = CreateCriteriaForMailEnabled(domain, ["user"]);
				break;

			case ExchangePropertiesRecipientType.MailEnabledContact:
				criteria = CreateCriteriaForMailEnabled(domain, ["contact"]);
				break;

			case ExchangePropertiesRecipientType.MailEnabledGroup:
				criteria = CreateCriteriaForMailEnabled(domain, ["group"]);
				break;

			case ExchangePropertiesRecipientType.MailEnabledUserAndContact:
				criteria = CreateCriteriaForMailEnabled(domain, ["user", "contact"]);
				break;

			case ExchangePropertiesRecipientType.RoomMailbox:
				criteria = new Criteria().AddType("adm-RoomMailbox");
				break;

			case ExchangePropertiesRecipientType.EquipmentMailbox:
				criteria = new Criteria().AddType("adm-EquipmentMailbox");
				break;

			case ExchangePropertiesRecipientType.SharedMailbox:
				criteria = CreateCriteriaForMailboxType(domain, "shared");
				break;

			case ExchangePropertiesRecipientType.LinkedMailbox:
				criteria = new Criteria().AddType("adm-LinkedMailbox");
				break;

			default:
				throw new ArgumentOutOfRangeException(nameof(recipientType), recipientType, null);
		}

		return criteria;

	}

	/// <summary>
	/// In Azure AD domains the mailbox type is matched on any object type. In other domains that
	/// have Exchange Online or external mail users, a user matches either by mailbox type or by not
	/// yet being a recipient. In the remaining domains only the mailbox type counts.
	/// </summary>
	private static Criteria CreateCriteriaForMailboxType(ManagedDomainInfo domain, string mailboxType)
	{
		if (domain.DomainType == DirectoryType.AzureAD)
			return Criteria.Create("adm-SearchAttrMailboxType", mailboxType, "*");

		bool isExchangeOnline = (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.Online) > 0;
		bool hasMailUsers = (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.External) > 0;
		if (isExchangeOnline || hasMailUsers)
		{
			return new Criteria(new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.Or,
				Items =
				{
					SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", mailboxType),
					CreateNotRecipientItem()
				}
			}, "user");
		}

		return Criteria.Create("adm-SearchAttrMailboxType", mailboxType, "user");
	}

	/// <summary>
	/// In Azure AD domains, or in domains without Exchange Online, every type requires
	/// adm-SearchAttrMailEnabled to equal true. In on-premises domains with Exchange Online, users
	/// need mailbox type "none", contacts and groups get a CreateEmpty check on mail (passing
	/// false), and other types are unrestricted.
	/// </summary>
	private static Criteria CreateCriteriaForMailEnabled(ManagedDomainInfo domain, string[] objectTypes)
	{
		var mailEnableProperty = SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailEnabled", true);

		if (domain.DomainType == DirectoryType.AzureAD)
		{
			return CreateCriteria(objectTypes, mailEnableProperty);
		}

		bool containsExchangeOnline = (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.Online) > 0;
		if (!containsExchangeOnline)
		{
			return CreateCriteria(objectTypes, mailEnableProperty);
		}

		Criteria criteria = new Criteria();
		foreach (var item in objectTypes)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(item, "user"))
			{
				criteria.AddType(item, SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "none"));
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(item, "contact"))
			{
				criteria.AddType(item, SimpleCriteriaItem.CreateEmpty("mail", false));
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(item, "group"))
			{
				criteria.AddType(item, SimpleCriteriaItem.CreateEmpty("mail", false));
			}
			else
			{
				criteria.AddType(item);
			}
		}

		return criteria;
	}

	/// <summary>
	/// The item is cloned for each type, so every type entry gets its own instance.
	/// </summary>
	private static Criteria CreateCriteria(string[] objectTypes, CriteriaItem item)
	{
		Criteria criteria = new Criteria();
		foreach (var objType in objectTypes)
		{
			criteria.AddType(objType, item.Clone());
		}

		return criteria;
	}

	/// <summary>
	/// Example traces: a domain with neither external mail users nor on-premises Exchange gets void
	/// criteria. With both, any type must have a local mailbox, and users may instead be
	/// non-recipients. With only external mail users, users are unrestricted. With only on-premises
	/// Exchange, any type must have a local mailbox.
	/// </summary>
	private static Criteria CreateCriteriaForMoveMailbox(MoveMailboxMode mode, ManagedDomainInfo domain)
	{
		bool hasMailUsers = (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.External) != 0;
		bool isExchangeOn = (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.OnPremise) != 0;
		bool hasArchiveProp = mode == MoveMailboxMode.PrimaryAndArchive;

		// void criteria
		if (!hasMailUsers && !isExchangeOn)
			return Criteria.CreateVoid();

		// local type
		var item = new CompoundCriteriaItem
		{
			LogicalOperator = LogicalOperator.And,
			Items = { SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "local") }
		};

		// In primary-and-archive mode an emptiness check on msExchArchiveDatabaseLink (passing
		// false) is added to the local-mailbox condition.
		if (hasArchiveProp)
		{
			item.Add(SimpleCriteriaItem.CreateEmpty("msExchArchiveDatabaseLink", false));
		}

		Criteria criteria;
		if (hasMailUsers)
		{
			criteria = new Criteria();
			if (isExchangeOn)
			{
				criteria.AddType("*", item);
				criteria.AddType("user", new CompoundCriteriaItem
				{
					Items = { CreateNotRecipientItem(), item },
					LogicalOperator = LogicalOperator.Or
				});
			}
			else
			{
				criteria.AddType("user", (CriteriaItem)null);
			}
		}
		else
		{
			criteria = new Criteria(item, "*");
		}

		return criteria;
	}

	/// <summary>
	/// For user commands, objects whose adm-SearchAttrObjectType equals inetOrgPerson are excluded.
	/// An additional object type, if the command defines one, is added without conditions.
	/// </summary>
	private static Criteria CreateCriteriaForCustomCommand(ICustomCommand command)
	{
		Criteria criteria = new Criteria();
		var stringComparer = StringComparer.OrdinalIgnoreCase;
		var objectType = command.ObjectType;
		var additionalObjectType = command.AdditionalObjectType;

		CriteriaItem? criteriaItem = null;
		if (stringComparer.Equals(objectType, "user"))
		{
			criteriaItem = SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrObjectType", "inetOrgPerson");
		}

		criteria.AddType(objectType, criteriaItem);
		if (!string.IsNullOrEmpty(additionalObjectType))
		{
			criteria.AddType(additionalObjectType);
		}

		return criteria;
	}

	/// <summary>
	/// Only a single requested type narrows the user condition. An empty list, two or more types,
	/// or a single Room or Equipment type all reach the default branch, which accepts user or
	/// shared mailboxes. Example: [Room] in a cloud domain gives users with mailbox type user or
	/// shared, plus equipment mailboxes, and no room mailboxes.
	/// </summary>
	private static Criteria CreateCriteriaConvertMailbox(ConvertMailboxType[] mailboxTypes, ManagedDomainInfo domain)
	{
		ConvertMailboxType? singleType = null;
		if (mailboxTypes.Length == 1)
			singleType = mailboxTypes[0];

		Criteria criteria = new Criteria();
		switch (singleType)
		{
			case ConvertMailboxType.Shared:
				criteria.AddType("user", SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "shared"));
				break;

			case ConvertMailboxType.Regular:
				criteria.AddType("user", SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "user"));
				break;

			default:
				criteria.AddType("user", SimpleCriteriaItem.CombineWithOr("adm-SearchAttrMailboxType", new[] { "user", "shared" }));
				break;
		}

		// In on-premises domains with Exchange Online, users who are not recipients are accepted
		// as well, by Or-merging the not-recipient criteria.
		if (domain.DomainType == DirectoryType.OnPremise
			&& (domain.AvailableExchangeOrganizationTypes & ExchangeOrgTypes.Online) != 0)
		{
			criteria = criteria.MergeWith(new Criteria(CreateNotRecipientItem(), "user"), LogicalOperator.Or);
		}

		// Room and equipment mailboxes are offered unless they are the single conversion target.
		// Linked mailboxes are offered only in on-premises domains.
		if (singleType != ConvertMailboxType.Room)
		{
			criteria.AddType("adm-RoomMailbox");
		}

		if (singleType != ConvertMailboxType.Equipment)
		{
			criteria.AddType("adm-EquipmentMailbox");
		}

		if (domain.DomainType == DirectoryType.OnPremise)
		{
			criteria.AddType("adm-LinkedMailbox");
		}

		return criteria;
	}

	/// <summary>
	/// Lists every member-capable type without conditions. Groups are also included, except those
	/// whose adm-SearchAttrGroupType equals "microsoft 365".
	/// </summary>
	private static Criteria CreateCriteriaForAddRemoveMember()
	{
		Criteria criteria = new Criteria();
		criteria.AddTypes(new[] { "user", "contact",
				"computer", "adm-RoomMailbox", "adm-EquipmentMailbox", "adm-LinkedMailbox",
				"msDS-ManagedServiceAccount", "msDS-GroupManagedServiceAccount", "msDS-DelegatedManagedServiceAccount" })
				.AddType("group", SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "microsoft 365"));
		return criteria;
	}

	/// <summary>
	/// Explicit TopNodes win over the provider. An empty TopNodes array still produces an empty,
	/// non-null list, so DirectoryRootsBuilder.Build adds no domain trees at all.
	/// </summary>
	private void SetTopLevelNodes(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		CreateDirectoryObjectDtoParameters createParams = GetCreateDirectoryObjectParams();

		IList<DirectoryRootObject> topLevelObjects;
		if (request.TopNodes != null)
		{
			if (request.TopNodes.Length == 0)
			{
				topLevelObjects = Array.Empty<DirectoryRootObject>();
			}
			else
			{
				var containerDtos = Array.ConvertAll(request.TopNodes, x => x.Container);
				// Resolution keeps input order, so objectDtos[i] corresponds to TopNodes[i].
				// Unresolvable or hidden domain entries are skipped, and the priority counter
				// advances only for the objects that are kept.
				DirectoryObjectDto?[] objectDtos = objRefsResolver.ResolveAll(containerDtos, createParams);
				int index = 0;
				topLevelObjects = new List<DirectoryRootObject>(request.TopNodes.Length);
				for (int i = 0; i < request.TopNodes.Length; ++i)
				{
					var topLevelObjectInfo = request.TopNodes[i];
					var topLevelObject = objectDtos[i];

					if (topLevelObject == null)
						continue; // directory root isn't visible

					// hide management domain container
					if (topLevelObject.ObjectTypeCode == Models.Directory.DirectoryObjectTypeCode.DomainDns
					 && !managedDomains.IsDomainVisible(topLevelObject))
					{
						continue;
					}

					if (!string.IsNullOrEmpty(topLevelObjectInfo.DisplayName))
						topLevelObject.DisplayName = topLevelObjectInfo.DisplayName;

					topLevelObjects.Add(new DirectoryRootObject
					{
						Object = topLevelObject,
						DisplayPriority = index++
					});
				}
			}
		}
		else
		{
			HashSet<Guid> addedObjectsGuids = new();
			// Browse objects come first and get ascending priorities. GetAllowedDomains returns
			// null when domains are unrestricted.
			var topLevelObjectInfos = topLevelObjectsProvider.GetForBrowse(builder.DirectoryRoots.GetAllowedDomains());
			topLevelObjects = new List<DirectoryRootObject>();
			int index = 0;

			foreach (var topLevelObjectInfo in topLevelObjectInfos)
			{
				DirectoryObjectDto? topLevelObject = topLevelObjectInfo.ToDto(createParams);
				addedObjectsGuids.Add(topLevelObject.Guid);
				topLevelObjects.Add(new DirectoryRootObject
				{
					Object = topLevelObject,
					DisplayPriority = index++
				});
			}

			// Search roots whose GUID was already added as a browse root are skipped. The rest get
			// priority -1.
			var topLevelSearchObjectInfos = topLevelObjectsProvider.GetForSearch(builder.DirectoryRoots.DefaultDomain, builder.DirectoryRoots.GetAllowedDomains());
			foreach (var searchObjInfo in topLevelSearchObjectInfos)
			{
				if (addedObjectsGuids.Contains(searchObjInfo.Object.GetObjectGuid()))
					continue;

				DirectoryObjectDto? topLevelObject = searchObjInfo.ToDto(createParams);
				topLevelObjects.Add(new DirectoryRootObject
				{
					Object = topLevelObject,
					DisplayPriority = -1
				});
			}
		}

		// SetTopLevelObjects also drops entries that have no display name and entries whose DN
		// repeats an earlier one.
		builder.DirectoryRoots.SetTopLevelObjects(topLevelObjects);
	}

	/// <summary>
	/// When every resolved object has the same type (case-insensitive), domains are limited to
	/// those where that type applies. When they all share one domain, it becomes the default.
	/// Example: two users from the same domain give both restrictions, while a user and a group
	/// give neither. Unresolved ids are ignored.
	/// </summary>
	private void BuildRequirementsForCopyObjectLocation(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		DirectoryObjectKey[]? objectIds = request.Payload?.ObjectIds;
		if (objectIds is { Length: > 0 })
		{
			var resolved = objKeyResolver.ResolveObjectKeys(objectIds, GetCreateDirectoryObjectParams());
			string? commonDefaultObjectType = null;
			foreach (var kvp in resolved)
			{
				var value = kvp.Value;
				if (value == null)
					continue;

				if (commonDefaultObjectType == null)
				{
					commonDefaultObjectType = value.ObjectType;
				}
				else if (!StringComparer.OrdinalIgnoreCase.Equals(commonDefaultObjectType, value.ObjectType))
				{
					// objects are of different types, nothing to guess
					commonDefaultObjectType = null;
					break;
				}
			}

			if (commonDefaultObjectType != null)
			{
				builder.DirectoryRoots.SetAllowedDomainsApplicableFor(commonDefaultObjectType);
			}

			SetCommonDefaultDomains(builder, resolved.Select(kvp => kvp.Value).Where(obj => obj != null)!);
		}

		SetContainersCriteria(builder, request);
	}

	/// <summary>
	/// The container criteria are always set. When ids are given, allowed domains and backend
	/// container roots are derived from where the objects live. Domain names are first taken from
	/// DN keys, which avoids resolving those objects.
	/// </summary>
	private void BuildRequirementsForMoveObjectLocation(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		SetContainersCriteria(builder, request);

		DirectoryObjectKey[]? objectIds = request.Payload?.ObjectIds;
		if (objectIds.IsNullOrEmpty())
			return;

		// objects belonging to different domains -> show only common containers
		// possibly objects from different directories -> show all well known containers and common AD containers

		// try to use domain name from DirectoryObjectKey instead of resolving to object
		HashSet<string> commonDomains = new(StringComparer.OrdinalIgnoreCase);
		List<DirectoryObjectKey>? remaining = null;
		foreach (DirectoryObjectKey objId in objectIds)
		{
			if (objId is DNDirectoryObjectKey dnObjId)
			{
				string? domainName = Transform.ExtractDomainNameFromDN(dnObjId.GetDN());
				if (!string.IsNullOrEmpty(domainName))
				{
					commonDomains.Add(domainName);
					continue;
				}
			}

			remaining ??= new List<DirectoryObjectKey>();
			remaining.Add(objId);
		}

		Dictionary<WellKnownDirectoryObject, BackendContainerInfo>? commonBackendContainers = null;
		if (remaining != null)
		{
			// Keys that could not supply a domain from their DN trigger resolution of the full id
			// list, and the domains of resolved objects join the set.
			var resolved = objKeyResolver.ResolveObjectKeys(objectIds, GetCreateDirectoryObjectParams());

			foreach (var kvp in resolved)
			{
				var value = kvp.Value;
				if (value == null)
					continue;

				// A resolved object without a domain name is matched to a backend container
				// (business units or security roles) instead of a directory domain.
				if (string.IsNullOrEmpty(value.DomainName))
				{
					commonBackendContainers = new();
					var bkInfo = GetBackendContainerFor(value);
					if (bkInfo != null && !commonBackendContainers.ContainsKey(bkInfo.Alias))
					{
						commonBackendContainers.Add(bkInfo.Alias, bkInfo);
					}
				}
				else
				{
					commonDomains.Add(value.DomainName);
				}
			}
		}

		if (commonBackendContainers == null && commonDomains.Count == 0)
			return;

		// Every collected domain contributes all domains of its forest. Example: an object in one
		// child domain allows its sibling and root domains too.
		if (commonDomains.Count != 0)
		{
			HashSet<string> allowedDomains = new(StringComparer.OrdinalIgnoreCase);
			foreach (var name in commonDomains)
			{
				var forestDomains = managedDomains.GetDomainsFromSameForest(name);
				allowedDomains.UnionWith(forestDomains.Select(d => d.Name));
			}

			builder.DirectoryRoots.SetAllowedDomains(allowedDomains);
		}
		else
		{
			// An empty set, unlike null, hides every directory domain, which leaves only backend
			// container roots.
			builder.DirectoryRoots.SetAllowedDomains([]);
		}

		if (commonBackendContainers != null)
		{
			foreach (var kvp in commonBackendContainers)
				builder.BackendRoots.AddContainersRequirement(kvp.Value);
		}

		// A default domain is chosen only when the objects come from exactly one domain and none
		// of them are backend objects.
		if (commonDomains.Count == 1 && commonBackendContainers == null)
			builder.DirectoryRoots.SetDefaultDomain(commonDomains.First());
	}

	/// <summary>
	/// Uses the last known parent DN for deleted objects and the object's own DN otherwise. For
	/// each container in order, an object type match is tried first, then a DN that equals the
	/// container DN or lies beneath it. The first match wins, and no match returns null.
	/// </summary>
	private BackendContainerInfo? GetBackendContainerFor(DirectoryObjectDto obj)
	{
		DN? parentDn = null;
		if (obj.DeletedObjectInfo != null)
		{
			//restore from LastKnownParent
			if (!string.IsNullOrEmpty(obj.DeletedObjectInfo.LastKnownParent))
				parentDn = new(obj.DeletedObjectInfo.LastKnownParent);
		}
		else
		{
			parentDn = new DN(obj.DN);
		}

		foreach (var info in BackendContainers)
		{
			// try to use Object Type
			var objType = obj.ObjectType;
			if (info.IsObjectTypeSpecificForContainer(objType))
				return info;

			// try to use a DN
			if (parentDn != null && (parentDn.IsDescendantOf(info.DN) || parentDn.Equals(info.DN)))
				return info;
		}

		return null;
	}

	/// <summary>
	/// Sets a default domain only when every object reports the same domain name
	/// (case-insensitive). An empty sequence sets nothing.
	/// </summary>
	private static void SetCommonDefaultDomains(DirectoryObjectRequirementsBuilder builder, IEnumerable<DirectoryObjectDto> objects)
	{
		string? defaultDomain = null;
		foreach (DirectoryObjectDto obj in objects)
		{
			if (defaultDomain == null)
				defaultDomain = obj.DomainName;
			else if (!StringComparer.OrdinalIgnoreCase.Equals(defaultDomain, obj.DomainName))
			{
				// objects are from different domains
				defaultDomain = null;
				break;
			}
		}

		if (defaultDomain != null)
		{
			builder.DirectoryRoots.SetDefaultDomain(defaultDomain);
		}
	}

	/// <summary>
	/// Without ids, any group can be picked. With ids, the service supplies the domains, and the
	/// criteria match groups whose adm-SearchAttrDirectMembers contains any of the given objects
	/// (values joined by Or).
	/// </summary>
	private void BuildRequirementsForRemoveFromGroupGroup(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		DirectoryObjectKey[]? objectIds = request.Payload?.ObjectIds;
		if (objectIds == null || objectIds.Length == 0)
		{
			builder.SetSubject(DirectoryObjectRequirementSubject.Group)
				.SetDefaultCriteria(new Criteria().AddType("group"), request.CriteriaSettings);
		}
		else
		{
			AdmDirectoryObjectRequirementsArgs requirementsArgs = new()
			{
				Target = ServiceRequirementsTarget.MemberOf,
				ObjectPaths = objectIds.Select(k => k.ToAdsPath()).ToArray()
			};
			AdmDirectoryObjectRequirements requirements = (AdmDirectoryObjectRequirements)adaxesService.GetDirectoryObjectRequirementsFactory()
				.Create(requirementsArgs);

			builder.DirectoryRoots.SetDomains(requirements);

			builder.SetSubject(DirectoryObjectRequirementSubject.Group)
				.SetDefaultCriteria(new Criteria(
					SimpleCriteriaItem.CombineWithOr("adm-SearchAttrDirectMembers", objectIds.Select(objectId => objectId.ToCriteriaValue())), "group"),
				request.CriteriaSettings);
		}
	}

	/// <summary>
	/// With no parameters, only the criteria settings apply. Otherwise the one-level flag is set
	/// and the base object becomes the single top node, but only if the caller sent no TopNodes.
	/// The request itself is changed here, and SetTopLevelNodes reads it later.
	/// </summary>
	private void BuildRequirementsForSelectObjectParams(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		SelectObjectParametersDto? soParams = request.Payload?.SelectObjectParams;
		if (soParams == null)
		{
			builder.SetDefaultCriteria(null, request.CriteriaSettings);
			return;
		}

		builder.SetOneLevel(soParams.DirectChildrenOnly);

		if (request.TopNodes == null && soParams.BaseObject != null)
		{
			request.TopNodes = [new() { Container = soParams.BaseObject }];
		}

		Criteria criteria = new();
		if (soParams.Criteria != null)
		{
			criteria.FromDto(soParams.Criteria);
		}

		var objTypes = criteria.ObjectTypes;
		// If every requested type belongs to one backend container, that container becomes the
		// only root, with no directory domains. The method returns early, so no subject is set.
		// Otherwise the criteria are used as given, without merging settings.
		if (objTypes.Length != 0)
		{
			foreach (var backendContainer in BackendContainers)
			{
				if (objTypes.All(x => backendContainer.IsObjectTypeSpecificForContainer(x)))
				{
					builder.BackendRoots.AddRoot(backendContainer.Alias, criteria);
					builder.DirectoryRoots.SetAllowedDomains([]);
					return;
				}
			}
		}

		builder.SetSubject(GuessSubjectFromCriteria(criteria))
			.SetDefaultCriteria(criteria);
	}

	/// <summary>
	/// Ids are required. For each member type that the host settings allow reading, objects whose
	/// adm-SearchAttrDirectMemberOf matches any id are listed. The same criteria item object is
	/// added to each type.
	/// </summary>
	private void BuildRequirementsForRemoveMember(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		DirectoryObjectKey[]? objectIds = request.Payload?.ObjectIds;
		if (objectIds == null || objectIds.Length == 0)
		{
			throw new InvalidRequestException();
		}

		AdmDirectoryObjectRequirementsArgs requirementsArgs = new()
		{
			Target = ServiceRequirementsTarget.Members,
			ObjectPaths = objectIds.Select(k => k.ToAdsPath()).ToArray()
		};

		AdmDirectoryObjectRequirements requirements = (AdmDirectoryObjectRequirements)adaxesService.GetDirectoryObjectRequirementsFactory()
			.Create(requirementsArgs);

		builder.DirectoryRoots.SetDomains(requirements);

		Criteria memberCriteria = new Criteria();
		SimpleCriteriaItem criteriaOfMemberObjectIds = SimpleCriteriaItem.CombineWithOr(
			"adm-SearchAttrDirectMemberOf", objectIds.Select(objectId => objectId.ToCriteriaValue()));
		foreach (var memberObjectType in ObjectClassNames.GroupMemberTypes)
		{
			if (Context.HostAppOperationsSettings.IsObjectTypeReadable(memberObjectType))
			{
				memberCriteria.AddType(memberObjectType, criteriaOfMemberObjectIds);
			}
		}

		builder.SetSubject(DirectoryObjectRequirementSubject.GroupMember)
			   .SetDefaultCriteria(memberCriteria, request.CriteriaSettings);
	}

	/// <summary>
	/// Follows the move-location steps, with two differences: deleted objects are resolved from
	/// tombstones, and domains are not widened to the whole forest. When only backend objects were
	/// found, the empty domain set hides all directory domains.
	/// </summary>
	private void BuildRequirementsForRestoreDeletedLocation(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		SetContainersCriteria(builder, request);

		DirectoryObjectKey[]? objectIds = request.Payload?.ObjectIds;
		if (objectIds.IsNullOrEmpty())
			return;

		HashSet<string> commonDomains = new(StringComparer.OrdinalIgnoreCase);
		List<DirectoryObjectKey>? remaining = null;
		foreach (DirectoryObjectKey objId in objectIds)
		{
			if (objId is DNDirectoryObjectKey dnObjId)
			{
				string? domainName = Transform.ExtractDomainNameFromDN(dnObjId.GetDN());
				if (!string.IsNullOrEmpty(domainName))
				{
					commonDomains.Add(domainName);
					continue;
				}
			}

			remaining ??= [];
			remaining.Add(objId);
		}

		Dictionary<WellKnownDirectoryObject, BackendContainerInfo>? commonBackendContainers = null;
		if (remaining != null)
		{
			// Deleted objects must be resolvable here, so searchTombstone is set.
			var resolved = objKeyResolver.ResolveObjectKeys(objectIds, GetCreateDirectoryObjectParams(), searchTombstone: true);

			foreach (var kvp in resolved)
			{
				var value = kvp.Value;
				if (value == null)
					continue;

				if (string.IsNullOrEmpty(value.DomainName))
				{
					commonBackendContainers = new();
					var bkInfo = GetBackendContainerFor(value);
					if (bkInfo != null && !commonBackendContainers.ContainsKey(bkInfo.Alias))
					{
						commonBackendContainers.Add(bkInfo.Alias, bkInfo);
					}
				}
				else
				{
					commonDomains.Add(value.DomainName);
				}
			}
		}

		if (commonBackendContainers == null && commonDomains.Count == 0)
			return;

		builder.DirectoryRoots.SetAllowedDomains(commonDomains);
		if (commonBackendContainers != null)
		{
			foreach (var kvp in commonBackendContainers)
				builder.BackendRoots.AddContainersRequirement(kvp.Value);
		}
		if (commonDomains.Count == 1 && commonBackendContainers == null)
			builder.DirectoryRoots.SetDefaultDomain(commonDomains.First());
	}

	private void BuildRequirementsForEditMicrosoft365Properties(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		// Only domains associated with the Microsoft 365 container are allowed. The subject is
		// guessed only when the settings select a user, room or equipment type.
		IM365Container m365Container = Context.DirectoryObjectProvider.GetWellKnownObject<IM365Container>(WellKnownDirectoryObject.CloudServicesM365);
		string[] m365Domains = m365Container.GetAllAssociatedDomains();

		builder.DirectoryRoots.SetAllowedDomains(m365Domains);
		builder.SetSubject(GuessSubjectFromCriteriaSettings(request.CriteriaSettings,
				[DirectoryObjectRequirementSubject.User,
				DirectoryObjectRequirementSubject.MailboxRoom,
				DirectoryObjectRequirementSubject.MailboxEquipment]))
			.SetDefaultCriteria(new Criteria().AddTypes(new[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" }), request.CriteriaSettings);
	}

	/// <summary>
	/// Offers only reports that are both allowed by the reports container and permitted for
	/// generation by the host settings. With none left, the root gets void criteria. Directory
	/// domains are hidden, so the Reports container is the only root.
	/// </summary>
	private void BuildRequirementsForReports(DirectoryObjectRequirementsBuilder builder)
	{
		ICollection<Guid> reportIds = Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.Reports)
			.As<IAllowedReportOps>().GetAllowedReportIds();

		reportIds = reportIds.Where(id => Context.HostAppOperationsSettings.ReportsSettings.IsReportGenerationAllowed(id)).ToArray();

		var getCriteria = reportIds.Count == 0
			? Criteria.CreateVoid()
			: Criteria.Create(reportIds, "adm-Report");

		builder.BackendRoots.AddRoot(WellKnownDirectoryObject.Reports, getCriteria);
		builder.DirectoryRoots.SetAllowedDomains([]);
		builder.SetSubject(DirectoryObjectRequirementSubject.Report);
	}

	private void BuildRequirementsForMembershipRuleSelectGroup(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		// This default applies even when the payload is missing or carries more than one id. Only
		// a single id adds a default domain.
		builder.SetSubject(DirectoryObjectRequirementSubject.Group);
		builder.SetDefaultCriteria(new Criteria().AddType("group"));

		var objects = request.Payload?.ObjectIds;
		if (objects == null || objects.Length != 1)
		{
			return;
		}

		string? objectDomain = GetObjectDomain(objects[0]);
		if (!string.IsNullOrEmpty(objectDomain))
		{
			builder.DirectoryRoots.SetDefaultDomain(objectDomain!);
		}
	}

	protected virtual void BuildRequirementsForActivityScopeAssignee(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
		=> throw new NotSupportedException();

	protected virtual void BuildRequirementsForActivityScopeAppliesTo(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
		=> throw new NotSupportedException();

	/// <summary>
	/// Users whose mailbox type is not "shared" qualify, as do groups whose type equals "security"
	/// and not "local". The criteria settings are not merged here.
	/// </summary>
	private void BuildRequirementsForAdaxesServiceAdmins(DirectoryObjectRequirementsBuilder builder)
	{
		Criteria criteria = new();
		criteria.AddType("user", SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrMailboxType", "shared"))
				.AddType("group", new CompoundCriteriaItem
				{
					Items = { SimpleCriteriaItem.CreateEqual("adm-SearchAttrGroupType", "security"),
							  SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "local") },
					LogicalOperator = LogicalOperator.And
				});
		builder.SetDefaultCriteria(criteria);
	}

	/// <summary>
	/// The given ids are excluded through objectGuid "ne" conditions whose values are joined by
	/// And, so a role must differ from every id. With no ids, all roles qualify. Only the
	/// SecurityRoles container is offered.
	/// </summary>
	private void BuildRequirementsForParentSecurityRoles(DirectoryObjectRequirementsBuilder builder, GetDirectoryObjectRequirementsRequest request)
	{
		SimpleCriteriaItem? roleCriteria = null;
		if (request.Payload.ObjectIds is { Length: > 0 } objectIds)
		{
			roleCriteria = new SimpleCriteriaItem
			{
				Property = "objectGuid",
				Operator = "ne",
				ValueLogicalOperator = LogicalOperator.And
			};
			foreach (DirectoryObjectKey objectId in objectIds)
			{
				roleCriteria.Values.Add(objectId.ToCriteriaValue());
			}
		}

		Criteria criteria = new Criteria()
			.AddType("adm-Role", roleCriteria);

		builder.BackendRoots.AddRoot(WellKnownDirectoryObject.SecurityRoles, criteria);
		builder.DirectoryRoots.SetAllowedDomains([]);
	}

	/// <summary>
	/// The domain is taken from the parent for an unbound child and from the object itself
	/// otherwise. A DN key is read directly, and other keys are looked up through the object
	/// provider. Business-unit children, and any exception, yield null.
	/// </summary>
	private string? GetObjectDomain(DirectoryObjectKey objectId)
	{
		try
		{
			if (IsUnboundChild(objectId, out ChildDirectoryObjectInfo childInfo))
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(childInfo.ObjectType, "adm-BusinessUnit"))
				{
					// default domain not applicable
					return null;
				}

				if (childInfo.ParentId is DNDirectoryObjectKey parentDnKey)
					return Transform.ExtractDomainNameFromDN(parentDnKey.GetDN());

				return Transform.ExtractDomainNameFromDN(new(Context.DirectoryObjectProvider.GetObject(childInfo.ParentId).GetObjectDN()));
			}

			if (objectId is DNDirectoryObjectKey dnKey)
				return Transform.ExtractDomainNameFromDN(dnKey.GetDN());

			return Transform.ExtractDomainNameFromDN(new(Context.DirectoryObjectProvider.GetObject(objectId).GetObjectDN()));
		}
		catch (Exception)
		{
			return null;
		}
	}

	private ICustomCommand GetCustomCommand(GetDirectoryObjectRequirementsRequest request)
	{
		Guid? cmdId = request.Payload?.CustomCommandId;
		if (cmdId == null)
		{
			throw new InvalidRequestException();
		}

		// Looks the command up by id in the custom commands container. The false argument is
		// passed through unchanged.
		return Context.DirectoryObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.CustomCommands)
			.As<ICustomCommandContainer>()
			.GetCustomCommand(cmdId.Value, false);
	}

	private CreateDirectoryObjectDtoParameters GetCreateDirectoryObjectParams()
	{
		return Context.CreateDirectoryObjectDtoParamsFactory(null, false);
	}

	/// <summary>
	/// Compares the type case-insensitively against known user, group, computer and mailbox types,
	/// then against the configured container types. Anything else maps to Object.
	/// </summary>
	private DirectoryObjectRequirementSubject GuessSubjectFromObjectType(string objectType)
	{
		if (objectType.Equals("user", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.User;
		}

		if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.Group;
		}

		if (objectType.Equals("computer", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.Computer;
		}

		if (objectType.Equals("adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.MailboxLinked;
		}

		if (objectType.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.MailboxRoom;
		}

		if (objectType.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
		{
			return DirectoryObjectRequirementSubject.MailboxEquipment;
		}

		// get container object types
		if (containerObjectTypes.Value.Contains(objectType))
		{
			return DirectoryObjectRequirementSubject.Location;
		}

		return DirectoryObjectRequirementSubject.Object;
	}

	/// <summary>
	/// A subject is guessed only when the settings select exactly one enabled type. Example:
	/// enabled user and inetOrgPerson collapse to "user", giving User. If allowedSubjects is given
	/// and does not contain the guess, the result is Object.
	/// </summary>
	private DirectoryObjectRequirementSubject GuessSubjectFromCriteriaSettings(
		CriteriaSettingsDto? criteriaSettings,
		DirectoryObjectRequirementSubject[]? allowedSubjects = null)
	{
		string[] objectTypes = GetObjectTypesFromCriteriaSettings(criteriaSettings);
		if (objectTypes.Length != 1)
		{
			return DirectoryObjectRequirementSubject.Object;
		}

		var obj = GuessSubjectFromObjectType(objectTypes[0]);
		if (allowedSubjects == null)
			return obj;

		foreach (DirectoryObjectRequirementSubject type in allowedSubjects)
		{
			if (type == obj)
				return obj;
		}

		return DirectoryObjectRequirementSubject.Object;
	}

	/// <summary>
	/// A wildcard type or unrestricted criteria gives Object. inetOrgPerson and contact count as
	/// user, so {user, contact} gives User. Several types that are all containers give Location.
	/// </summary>
	private DirectoryObjectRequirementSubject GuessSubjectFromCriteria(Criteria? criteria)
	{
		if (criteria == null)
		{
			return DirectoryObjectRequirementSubject.Object;
		}

		if (criteria["*"] != null || criteria.HasNoRestriction())
		{
			// return Std UI default
			return DirectoryObjectRequirementSubject.Object;
		}

		var objTypeSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// try to convert inetOrgPerson and contact to user
		foreach (string type in criteria.ObjectTypes)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(type, "inetOrgPerson")
				|| StringComparer.OrdinalIgnoreCase.Equals(type, "contact"))
			{
				objTypeSet.Add("user");
			}
			else
			{
				objTypeSet.Add(type);
			}
		}

		if (objTypeSet.Count == 1)
		{
			return GuessSubjectFromObjectType(objTypeSet.First());
		}

		var locations = containerObjectTypes.Value;
		if (objTypeSet.All(locations.Contains))
		{
			return DirectoryObjectRequirementSubject.Location;
		}

		return DirectoryObjectRequirementSubject.Object;
	}

	private DirectoryObjectRequirementSubject GuessSubjectFromRecipientType(ExchangePropertiesRecipientType recipientType,
		CriteriaSettingsDto? criteriaSettings)
	{
		switch (recipientType)
		{
			case ExchangePropertiesRecipientType.User:
			case ExchangePropertiesRecipientType.MailEnabledUser:
			case ExchangePropertiesRecipientType.SharedMailbox:
				return DirectoryObjectRequirementSubject.User;

			case ExchangePropertiesRecipientType.MailEnabledContact:
				return DirectoryObjectRequirementSubject.Object;

			case ExchangePropertiesRecipientType.MailEnabledGroup:
				return DirectoryObjectRequirementSubject.Group;

			case ExchangePropertiesRecipientType.MailEnabledUserAndContact:
				// For users and contacts combined, the subject depends on the settings narrowing
				// the choice to a single user type. Otherwise it is Object.
				return GuessSubjectFromCriteriaSettings(criteriaSettings, [DirectoryObjectRequirementSubject.User]);

			case ExchangePropertiesRecipientType.RoomMailbox:
				return DirectoryObjectRequirementSubject.MailboxRoom;

			case ExchangePropertiesRecipientType.EquipmentMailbox:
				return DirectoryObjectRequirementSubject.MailboxEquipment;

			case ExchangePropertiesRecipientType.LinkedMailbox:
				return DirectoryObjectRequirementSubject.MailboxLinked;

			default:
				return DirectoryObjectRequirementSubject.Object;
		}
	}

	/// <summary>
	/// Returns the distinct, enabled, case-insensitive object types of Specific-mode settings, with
	/// inetOrgPerson folded into "user". Default mode, a missing list or an empty list all yield an
	/// empty array.
	/// </summary>
	private static string[] GetObjectTypesFromCriteriaSettings(CriteriaSettingsDto? criteriaSettings)
	{
		if (criteriaSettings == null || criteriaSettings.Mode == CriteriaSettingsMode.Default)
			return [];

		if (criteriaSettings.Specific?.ObjectTypes == null)
			return [];

		if (criteriaSettings.Specific.ObjectTypes.Length == 0)
			return [];

		var set = new HashSet<string>(criteriaSettings.Specific.ObjectTypes.Length, StringComparer.OrdinalIgnoreCase);
		foreach (var objType in criteriaSettings.Specific.ObjectTypes)
		{
			if (objType.Enabled)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(objType.Type, "inetOrgPerson"))
				{
					set.Add("user");
				}
				else
				{
					set.Add(objType.Type);
				}
			}
		}

		var array = new string[set.Count];
		set.CopyTo(array, 0);
		return array;
	}

	/// <summary>
	/// Collects the result state during Handle. The subject keeps its enum default until some
	/// branch sets it, and Build is meant to run once, after SetTopLevelNodes.
	/// </summary>
	protected class DirectoryObjectRequirementsBuilder(GetDirectoryObjectRequirementsRequestHandler owner)
	{
		private readonly GetDirectoryObjectRequirementsRequestHandler owner = owner;
		private readonly DirectoryRootsBuilder directoryRoots = new(owner);
		private readonly BackendRootsBuilder backendRoots = new(owner);

		private readonly List<string> warnings = new();

		private Criteria? defaultCriteria;
		private DirectoryObjectRequirementSubject subject;

		public DirectoryObjectRequirementsBuilder SetSubject(DirectoryObjectRequirementSubject value)
		{
			this.subject = value;
			return this;
		}

		private bool oneLevel;

		public DirectoryRootsBuilder DirectoryRoots => directoryRoots;

		public BackendRootsBuilder BackendRoots => backendRoots;

		public DirectoryObjectRequirementsBuilder SetOneLevel(bool value)
		{
			this.oneLevel = value;
			return this;
		}

		public DirectoryObjectRequirementsBuilder SetDefaultCriteria(Criteria? criteria)
		{
			defaultCriteria = criteria;
			return this;
		}

		public DirectoryObjectRequirementsBuilder SetDefaultCriteria(Criteria? criteria, CriteriaSettingsDto? criteriaSettings)
		{
			// If no built-in criteria are given, the settings alone are used. If neither exists,
			// an empty Criteria is stored, so the default criteria are not null after this
			// overload.
			Criteria? criteriaFromSettings = owner.criteriaUtils.ToCriteria(criteriaSettings);

			if (criteria == null)
			{
				criteria = criteriaFromSettings;
			}
			else
			{
				criteria = criteria.MergeWith(criteriaFromSettings, LogicalOperator.And);
			}

			if (criteria == null)
				criteria = new();

			return SetDefaultCriteria(criteria);
		}

		public DirectoryObjectRequirementsBuilder AddWarning(string warning)
		{
			warnings.Add(warning);
			return this;
		}

		/// <summary>
		/// Directory roots are added before backend roots. When exactly one root results, it is
		/// marked Default, whatever the root builders decided. Warnings are copied only if any were
		/// added.
		/// </summary>
		public DirectoryObjectRequirementsDto Build()
		{
			DirectoryObjectRequirementsDto dto = new()
			{
				DefaultCriteria = defaultCriteria?.ToDto(),
				Subject = subject,
				OneLevel = oneLevel
			};

			directoryRoots.Build(dto.Roots);
			backendRoots.Build(dto.Roots);

			if (dto.Roots.Count == 1)
			{
				dto.Roots[0].Default = true;
			}

			if (warnings.Count != 0)
			{
				dto.Warnings = warnings.ToArray();
			}

			return dto;
		}
	}

	/// <summary>
	/// allowedDomains uses three states: null means every operating domain, an empty set means
	/// none, and otherwise only the listed names (case-insensitive). The top-level object list
	/// switches Build from per-domain trees to explicit containers.
	/// </summary>
	protected class DirectoryRootsBuilder(GetDirectoryObjectRequirementsRequestHandler owner)
	{
		private readonly GetDirectoryObjectRequirementsRequestHandler owner = owner;
		private HashSet<string>? allowedDomains;
		private string? defaultDomain;
		private Dictionary<string, Criteria>? domainCriteriaMap;
		private List<DirectoryRootObject>? topLevelObjects;

		public string? DefaultDomain => defaultDomain;

		public string[]? GetAllowedDomains()
		{
			return allowedDomains?.ToArray();
		}

		public DirectoryRootsBuilder SetAllowedDomains(IEnumerable<string>? domains)
		{
			allowedDomains = new(domains!, StringComparer.OrdinalIgnoreCase);
			return this;
		}

		/// <summary>
		/// DirectoryTypes.All removes the restriction. Any other value keeps the operating domains
		/// whose directory type matches.
		/// </summary>
		public DirectoryRootsBuilder SetAllowedDomains(DirectoryTypes directoryType)
		{
			if (directoryType == DirectoryTypes.All)
			{
				// no restriction, all domains are allowed
				allowedDomains = null;
				return this;
			}

			return SetAllowedDomains(owner.managedDomains.GetDomains(directoryType, operatingOnly: true).Select(domain => domain.Name));
		}

		/// <summary>
		/// A domain passes when at least one of its Exchange organization types is requested and
		/// its directory type bit is set. Example: OnPremise|Online with OnPremise directories
		/// rejects an Azure AD domain and a domain without Exchange.
		/// </summary>
		public DirectoryRootsBuilder SetAllowedDomains(ExchangeOrgTypes organizationType, DirectoryTypes directoryType = DirectoryTypes.All)
		{
			var domains = owner.managedDomains.GetDomains(DirectoryTypes.All, operatingOnly: true);

			return SetAllowedDomains(
				domains.Where(domain =>
				{
					if ((domain.AvailableExchangeOrganizationTypes & organizationType) == ExchangeOrgTypes.None)
						return false;

					if (((int)domain.DomainType & (int)directoryType) == 0)
						return false;

					return true;
				})
				.Select(domain => domain.Name));
		}

		/// <summary>
		/// An empty type name, or one the schema does not know, removes the restriction. Otherwise
		/// only operating domains whose forest the class applies to remain.
		/// </summary>
		public DirectoryRootsBuilder SetAllowedDomainsApplicableFor(string objectType)
		{
			if (string.IsNullOrEmpty(objectType))
			{
				allowedDomains = null;
				return this;
			}

			ObjectClass? objectClass = owner.Context.SchemaOps.GetObjectClass(objectType, false);
			if (objectClass == null)
			{
				allowedDomains = null;
				return this;
			}

			var domains = owner.managedDomains.GetDomains(DirectoryTypes.All, operatingOnly: true);

			return SetAllowedDomains(
				domains.Where(domain => objectClass.IsApplicableFor(domain.ForestName))
				.Select(domain => domain.Name));
		}

		public DirectoryRootsBuilder SetDomains(AdmDirectoryObjectRequirements requirements)
		{
			// Copies the service's default domain. An empty allowed list from the service means
			// unrestricted.
			SetDefaultDomain(requirements.DefaultDomain);
			if (requirements.AllowedDomains.Count == 0)
				allowedDomains = null;
			else
				SetAllowedDomains(requirements.AllowedDomains?.ToArray());

			return this;
		}

		public DirectoryRootsBuilder SetDefaultDomain(string? domain)
		{
			defaultDomain = domain;
			return this;
		}

		/// <summary>
		/// The map is created on first use and compares domain names case-insensitively. A later
		/// call for the same domain replaces its criteria.
		/// </summary>
		public DirectoryRootsBuilder SetDomainCriteria(string domain, Criteria criteria)
		{
			domainCriteriaMap ??= new(StringComparer.OrdinalIgnoreCase);
			domainCriteriaMap[domain] = criteria;
			return this;
		}

		/// <summary>
		/// The factory runs for each currently allowed domain, or for every operating domain when
		/// unrestricted. The settings are And-merged into each result, so the allowed domains must
		/// be set before this is called.
		/// </summary>
		public DirectoryRootsBuilder SetCriteriaForDomains(Func<ManagedDomainInfo, Criteria?> criteriaFactory, CriteriaSettingsDto? criteriaSettings)
		{
			Criteria? criteriaFromSettings = owner.criteriaUtils.ToCriteria(criteriaSettings);

			IReadOnlyList<ManagedDomainInfo> domains;
			if (allowedDomains == null)
			{
				domains = owner.managedDomains.GetDomains(DirectoryTypes.All, operatingOnly: true);
			}
			else
			{
				domains = owner.managedDomains.GetDomains(allowedDomains);
			}

			foreach (ManagedDomainInfo domain in domains)
			{
				Criteria? domainCriteria = criteriaFactory.Invoke(domain);
				if (criteriaFromSettings != null)
				{
					domainCriteria = domainCriteria.MergeWith(criteriaFromSettings, LogicalOperator.And);
				}

				SetDomainCriteria(domain.Name, domainCriteria);
			}

			return this;
		}

		public DirectoryRootsBuilder SetTopLevelObjects(IEnumerable<DirectoryRootObject> value)
		{
			HashSet<string> topLevelDns = new(DN.StringComparer);
			topLevelObjects = new();

			foreach (DirectoryRootObject obj in value)
			{
				if (string.IsNullOrEmpty(obj.Object.DisplayName))
					continue;

				if (!topLevelDns.Add(obj.Object.DN))
					continue; // container is duplicated

				topLevelObjects.Add(obj);
			}

			return this;
		}

		/// <summary>
		/// Without top-level objects, one tree is built per allowed operating domain, with the
		/// default domain first at priority 0. With them, objects from the default domain are added
		/// first, followed by objects from all other domains.
		/// </summary>
		public void Build(IList<DirectoryObjectRequirementsRootDto> container)
		{
			if (topLevelObjects == null)
			{
				// create trees for all allowed domains
				int priority = 0;

				if (!string.IsNullOrEmpty(defaultDomain))
				{
					var domain = owner.managedDomains.GetDomain(defaultDomain!);
					if (domain != null)
					{
						TryAddRoot(domain, isDefault: true, priority++, container);
					}
				}

				foreach (var domain in owner.managedDomains.GetDomains(DirectoryTypes.All, operatingOnly: true))
				{
					if (!string.IsNullOrEmpty(defaultDomain)
						&& defaultDomain!.Equals(domain.Name, StringComparison.OrdinalIgnoreCase))
					{
						//added earlier
						continue;
					}

					TryAddRoot(domain, isDefault: false, priority++, container);
				}
			}
			else
			{
				// add top level objects
				if (!string.IsNullOrEmpty(defaultDomain))
				{
					List<DirectoryObjectRequirementsRootDto> defaultDomainObjects = [];
					// add objects from the specified default domain
					foreach (var obj in topLevelObjects)
					{
						if (defaultDomain!.Equals(obj.Object.DomainName, StringComparison.OrdinalIgnoreCase))
						{
							TryAddRoot(obj, defaultDomainObjects);
						}
					}

					// set default from this collection
					for (int i = 0; i < defaultDomainObjects.Count; ++i)
					{
						var dto = defaultDomainObjects[i];
						DN objectDn = new DN(dto.Object.DN);
						bool isDefult = true;
						for (int j = 0; j < defaultDomainObjects.Count; ++j)
						{
							if (i != j && !new DN(defaultDomainObjects[j].Object.DN).IsDescendantOf(objectDn))
							{
								// the object isn't in the branch of some other object within this domain
								isDefult = false;
								break;
							}
						}

						if (isDefult)
						{
							dto.Default = true;
							break;
						}
					}

					foreach (var x in defaultDomainObjects)
						container.Add(x);
				}

				// add objects from all domains (the same group of directory object might dobule due to FSPs)
				foreach (var obj in topLevelObjects)
				{
					if (!string.IsNullOrEmpty(defaultDomain)
						&& defaultDomain!.Equals(obj.Object.DomainName, StringComparison.OrdinalIgnoreCase))
					{
						//added earlier
						continue;
					}

					TryAddRoot(obj, container);
				}
			}
		}

		/// <summary>
		/// Skips domains outside the allowed set and attaches that domain's criteria, if any were
		/// recorded.
		/// </summary>
		private void TryAddRoot(ManagedDomainInfo domain, bool isDefault, int displayPriority, IList<DirectoryObjectRequirementsRootDto> container)
		{
			if (allowedDomains != null && !allowedDomains.Contains(domain.Name))
				return;

			var dto = new DirectoryObjectRequirementsRootDto
			{
				Object = domain.ToDto(),
				Default = isDefault,
				DisplayPriority = displayPriority,
			};

			if (domainCriteriaMap != null && domainCriteriaMap.TryGetValue(domain.Name, out Criteria? criteria))
			{
				dto.Criteria = criteria.ToDto();
			}

			container.Add(dto);
		}

		/// <summary>
		/// Filters by the object's domain name and reuses that domain's criteria. The object's own
		/// display priority is kept.
		/// </summary>
		private void TryAddRoot(DirectoryRootObject topLevelObject, IList<DirectoryObjectRequirementsRootDto> container)
		{
			if (allowedDomains != null && !allowedDomains.Contains(topLevelObject.Object.DomainName))
				return;

			var dto = new DirectoryObjectRequirementsRootDto
			{
				Object = topLevelObject.Object,
				DisplayPriority = topLevelObject.DisplayPriority,
			};

			if (domainCriteriaMap != null && domainCriteriaMap.TryGetValue(topLevelObject.Object.DomainName, out Criteria? criteria))
			{
				dto.Criteria = criteria.ToDto();
			}

			container.Add(dto);
		}
	}

	/// <summary>
	/// Pairs a top-level container with its display order. Search-only roots use -1.
	/// </summary>
	protected class DirectoryRootObject
	{
		public required DirectoryObjectDto Object { get; init; }

		public required int DisplayPriority { get; init; }
	}

	/// <summary>
	/// Holds roots for backend containers. These are added after directory roots and are not
	/// filtered by allowed domains.
	/// </summary>
	protected class BackendRootsBuilder(GetDirectoryObjectRequirementsRequestHandler owner)
	{
		private readonly GetDirectoryObjectRequirementsRequestHandler owner = owner;
		private List<DirectoryObjectRequirementsRootDto> roots = [];

		/// <summary>
		/// Offers the well-known container itself as a root, restricted to objects of type
		/// "container".
		/// </summary>
		public void AddContainersRequirement(BackendContainerInfo rootInfo)
		{
			IDirectoryObject obj = owner.Context.DirectoryObjectProvider.GetWellKnownObjectFast(rootInfo.Alias);
			Criteria crit = new Criteria().AddType("container");

			DirectoryObjectRequirementsRootDto rootDto = new()
			{
				Object = obj.ToDto(owner.GetCreateDirectoryObjectParams()),
				Criteria = crit.ToDto()
			};

			roots.Add(rootDto);
		}

		public void AddRoot(WellKnownDirectoryObject alias, Criteria criteria)
		{
			IDirectoryObject obj = owner.Context.DirectoryObjectProvider.GetWellKnownObjectFast(alias);

			DirectoryObjectRequirementsRootDto rootDto = new()
			{
				Object = obj.ToDto(owner.GetCreateDirectoryObjectParams()),
				Criteria = criteria.ToDto()
			};

			roots.Add(rootDto);
		}

		public void Build(IList<DirectoryObjectRequirementsRootDto> container)
		{
			foreach (var obj in roots)
			{
				container.Add(obj);
			}
		}
	}

	/// <summary>
	/// Describes one backend container: its alias, its DN (resolved once at construction) and the
	/// object types that live only there, compared case-insensitively.
	/// </summary>
	protected class BackendContainerInfo
	{
		private readonly DN dn;
		private readonly WellKnownDirectoryObject alias;
		private readonly string[] specificObjectTypes;

		public BackendContainerInfo(WellKnownDirectoryObject alias, IDirectoryObjectProvider objectProvider, string[] specificObjectTypes)
		{
			this.dn = new(objectProvider.GetWellKnownObjectDN(alias));
			this.alias = alias;
			this.specificObjectTypes = specificObjectTypes;
		}

		public DN DN => dn;

		public WellKnownDirectoryObject Alias => alias;

		public bool IsObjectTypeSpecificForContainer(string objType)
		{
			foreach (var type in specificObjectTypes)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(type, objType))
					return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Adapts the service-supplied criteria to the request's criteria settings.
	/// BuildRequirementsService chooses the variant according to the settings mode.
	/// </summary>
	private abstract class CriteriaModifier(Criteria? criteriaFromSettings)
	{
		public abstract Criteria? ModifyCriteria(Criteria? criteria);

		protected Criteria? CriteriaFromSettings { get; } = criteriaFromSettings;
	}

	private class DefaultCriteriaModifier : CriteriaModifier
	{
		public DefaultCriteriaModifier(Criteria? criteriaFromSettings)
			: base(criteriaFromSettings)
		{
		}

		/// <summary>
		/// When either side is null, the other side is returned unchanged. Otherwise both are
		/// merged with And.
		/// </summary>
		public override Criteria? ModifyCriteria(Criteria? criteria)
		{
			if (CriteriaFromSettings == null)
				return criteria;

			if (criteria == null)
				return CriteriaFromSettings;

			return criteria.MergeWith(CriteriaFromSettings, LogicalOperator.And);
		}
	}

	private class SpecificCriteriaSettingsCriteriaModifier : CriteriaModifier
	{
		public SpecificCriteriaSettingsCriteriaModifier(Criteria? criteriaFromSettings)
			: base(criteriaFromSettings)
		{
		}

		/// <summary>
		/// Example: service criteria {user, group} and settings {user: X, contact: Y}. Since user
		/// exists in both, props become {user: X}, and contact goes to types. The result is the
		/// service criteria And props, then Or {contact: Y}. If no settings type appears in the
		/// service criteria, the settings are returned alone.
		/// </summary>
		public override Criteria? ModifyCriteria(Criteria? criteria)
		{
			if (criteria == null)
				return CriteriaFromSettings;

			Criteria? props = null;
			Criteria? types = null;
			/*
			 * Remove types that weren't specified in the neccessary
			 * criteria but were specified in the criteria settings.
			 * Convert criteria to Or conditions.
			 */
			foreach (var objType in CriteriaFromSettings!.ObjectTypes)
			{
				if (criteria[objType] != null)
				{
					if (props == null)
						props = new();
					props.AddType(objType, CriteriaFromSettings[objType]);
				}
				else
				{
					if (types == null)
						types = new();
					types.AddType(objType, CriteriaFromSettings[objType]);
				}
			}

			if (props == null)
				return CriteriaFromSettings;

			var result = criteria.MergeWith(props, LogicalOperator.And);

			if (types != null)
				result = result.MergeWith(types, LogicalOperator.Or);

			return result;
		}
	}
}
