/*
 * Builds the table that maps each built-in report's well-known GUID to the creator object that
 * makes that report, and returns a new Dictionary on each call. Most entries bind a GUID to a
 * creator class that takes no arguments. A few shared creator classes are instantiated many times
 * with different arguments: processed approval requests by approval state, mailbox types by search
 * criteria, quotas and limits by criteria plus the GUIDs of sibling reports, and disabled mailbox
 * features by criteria plus the GUID of the matching enabled report. After the entries written
 * here, the same dictionary goes in turn to three more Add methods of this partial class before it
 * is returned. No field or static state is touched, so each call yields independent creator
 * instances.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Adaxes;
using Daldalio.Adaxes.Interop.Adsi.Console;
using con = Daldalio.Adaxes.Interop.Adsi.Console;

namespace Daldalio.Adaxes.Backend
{
	using System.Collections.Generic;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Directory.Criteria;
	using Daldalio.Adaxes.Interop.Adsi.ActionTasks;
	using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
	using Daldalio.Adaxes.Interop.Adsi.Config.Constants;
	using Daldalio.Adaxes.Interop.Adsi.Reports;

	internal abstract partial class BuiltinReportCreator : BuiltinConfigObjectCreator
	{
		/// <summary>
		/// Fills the table with one Dictionary.Add call per report and then with the three
		/// AddBuiltinReportCreatorsFor methods. Which creator a GUID finds does not depend on the
		/// order of the calls, because lookup is by key. Add throws ArgumentException when a key is
		/// already present, so registering one GUID twice in this method aborts the whole call and
		/// no table is returned. Guid is a value type, so a null key cannot occur.
		/// </summary>
		public static Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinReportCreators()
		{
			// The table is local and is created on every call, and nothing is cached. A caller
			// that needs it repeatedly builds every creator again, but it may change its copy
			// without affecting any other caller.
			Dictionary<Guid, BuiltinConfigObjectCreator> creators = new Dictionary<Guid, BuiltinConfigObjectCreator>();

			// None of the entries from here through the configuration-object reports pass
			// constructor arguments, so nothing about them is configured in this table. What they
			// produce is decided by their classes alone, and a similar new report needs a new
			// class plus a new GUID and creator pair here.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsNotProtectedFromDeletion,
				new CreatorObjectsNotProtectedFromDeletion());
			// Deleted objects by criteria and all recently deleted objects are two classes under
			// two GUIDs. No criteria are supplied from this table.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedObjectsByCriteria,
				new CreatorRecentlyDeletedObjectsByCriteria());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedObjects,
				new CreatorRecentlyDeletedObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedObjects,
				new CreatorRecentlyCreatedObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDomainsWithRecycleBinDisabled,
				new CreatorDomainsWithRecycleBinDisabled());
			// The configuration-object counterparts of the created and deleted object reports have
			// their own GUIDs and classes, so changing one of these pairs leaves the other
			// untouched.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedConfigObjects,
				new CreatorRecentlyCreatedConfigObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedConfigObjects,
				new CreatorRecentlyDeletedConfigObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputersWithOffsiteSelfPasswordReset,
				new CreatorComputersWithOffsiteSelfPasswordReset());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPrinters,
				new CreatorPrinters());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPhoneNumbers,
				new CreatorPhoneNumbers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEmails,
				new CreatorEmails());
			// Pending requests take no approval state, unlike the three processed-request reports
			// that follow. Those three all share one class.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAllPendingRequests,
				new CreatorPendingRequests());
			// CreatorProcessedRequests is registered three times under different GUIDs, and the
			// instances differ only by display name, description and the approval state passed
			// last. Here the state is ADM_APPROVAL_STATE_APPROVED. A new processed-request report
			// needs only another entry of this shape with its own state, name, description and
			// GUID.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyApprovedRequests,
				new CreatorProcessedRequests(
					ReportStrings.ReportNameRecentlyApprovedRequests,
					ReportStrings.ReportDescriptionRecentlyApprovedRequests,
					ADM_APPROVALSTATE_ENUM.ADM_APPROVAL_STATE_APPROVED));
			// This is the same class as above, with only the strings and ADM_APPROVAL_STATE_DENIED
			// changed.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeniedRequests,
				new CreatorProcessedRequests(
					ReportStrings.ReportNameRecentlyDeniedRequests,
					ReportStrings.ReportDescriptionRecentlyDeniedRequests,
					ADM_APPROVALSTATE_ENUM.ADM_APPROVAL_STATE_DENIED));
			// The state constant is spelled ADM_APPROVAL_STATE_CANCELED, while the key and the
			// string members say Cancelled. Each identifier must be written exactly as its own
			// declaration spells it.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCancelledRequests,
				new CreatorProcessedRequests(
					ReportStrings.ReportNameRecentlyCancelledRequests,
					ReportStrings.ReportDescriptionRecentlyCancelledRequests,
					ADM_APPROVALSTATE_ENUM.ADM_APPROVAL_STATE_CANCELED));
			// The reports for requests of a selected user, the current user's requests, requests
			// waiting for a user's approval and the current user's approvals each have a separate
			// class. No user is passed from this table.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRequestsInitiatedBySelectedUser,
				new CreatorRequestsInitiatedBySelectedUser());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMyRequests,
				new CreatorMyRequests());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRequestsWaitingUserApproval,
				new CreatorRequestsWaitingForUserApproval());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMyApprovals,
				new CreatorMyApprovals());
			// Both log reports take no arguments. The errors-only view is its own class rather
			// than a flag on the log creator, so each keeps a separate GUID.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAdaxesLog,
				new CreatorAdaxesLog());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidErrorsInAdaxesLog,
				new CreatorErrorsInAdaxesLog());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagementActivity,
				new CreatorManagementActivity());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagementHistory,
				new CreatorManagementHistory());

			// Every entry from here through ReportGuidObjectsInMyManagedOUs takes no arguments.
			// Report behaviour for users, groups, computers and OUs therefore changes only in the
			// classes, never in this table.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers,
				new CreatorSmartCardLogonUsers());
			// Inactive users and inactive users allowed to log in are separate classes. The
			// narrower report is not made from the broader one by passing an argument here.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidInactiveUsers,
				new CreatorInactiveUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidInactiveUsersAllowedToLogIn,
				new CreatorInactiveUsersAllowedToLogIn());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyLoggedUsers,
				new CreatorRecentlyLoggedUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNeverLoggedUsers,
				new CreatorNeverLoggedUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
				new CreatorLastLogon());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
				new CreatorLogonHours());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLogonComputers,
				new CreatorLogonComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteDesktopProfiles,
				new CreatorRemoteDesktopProfiles());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteControlSettings,
				new CreatorRemoteControlSettings());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts,
				new CreatorGuestAccounts());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDialinSettings,
				new CreatorDialinSettings());
			// Not-protected-from-deletion reports appear six times, for objects, users, groups,
			// security groups, computers and OUs. Each has its own class and GUID, so a change to
			// one kind does not carry over to the others.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersNotProtectedFromDeletion,
				new CreatorUsersNotProtectedFromDeletion());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUserProfilePaths,
				new CreatorUserProfilePaths());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithLogonScript,
				new CreatorUsersWithLogonScript());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutLogonScript,
				new CreatorUsersWithoutLogonScript());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithPhoto,
				new CreatorUsersWithPhoto());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutPhoto,
				new CreatorUsersWithoutPhoto());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersEnabledForSkypeForBusiness,
				new CreatorUsersEnabledForSkypeForBusiness());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersNotEnabledForSkypeForBusiness,
				new CreatorUsersNotEnabledForSkypeForBusiness());
			// Duplicate-, empty- and non-empty-property reports are three classes under three
			// GUIDs. Nothing here names the properties they inspect.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithDuplicateProperties,
				new CreatorUsersWithDuplicateProperties());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithEmptyProperties,
				new CreatorUsersWithEmptyProperties());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithNonEmptyProperties,
				new CreatorUsersWithNonEmptyProperties());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers,
				new CreatorRecentlyCreatedUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedUsers,
				new CreatorRecentlyModifiedUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedUsers,
				new CreatorRecentlyDeletedUsers());
			// The home folder reports are five classes. Whether a folder is missing, not unique or
			// measured for size is fixed in each class, not selected by a parameter here.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutHomeFolders,
				new CreatorUsersWithoutHomeFolders());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNonExistingNetworkHomeFolders,
				new CreatorNonExistingNetworkHomeFolders());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNotUniqueHomeFolders,
				new CreatorNotUniqueHomeFolders());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNetworkHomeFolderSizes,
				new CreatorNetworkHomeFolderSizes());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidHomeFolders,
				new CreatorHomeFolders());
			// Account state reports come in sets such as enabled and disabled, each with its own
			// GUID. Nothing here links the members of a set, unlike the disabled mailbox feature
			// entries further down, which pass their partner's GUID.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEnabledUsers,
				new CreatorEnabledUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDisabledUsers,
				new CreatorDisabledUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
				new CreatorLockedUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEnabledAndNotExpiredUsers,
				new CreatorEnabledAndNotExpiredUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidExpiredUsers,
				new CreatorExpiredUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNonExpiringUsers,
				new CreatorNonExpiringUsers());
			// The soon-to-expire and recently-expired reports get no time window from this table,
			// so any such period is set outside these lines.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSoonToExpireUsers,
				new CreatorSoonToExpireUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyExpiredUsers,
				new CreatorRecentlyExpiredUsers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration,
				new CreatorAccountExpiration());
			// Each password report is a fixed class. Periods such as long ago or recently, and the
			// expiry checks, are not passed from here.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordLongAgo,
				new CreatorUsersChangedPasswordLongAgo());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordRecently,
				new CreatorUsersChangedPasswordRecently());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
				new CreatorLastPasswordChange());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
				new CreatorMustChangePasswordAtNextLogon());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword,
				new CreatorCannotChangeOwnPassword());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSoonToExpirePasswords,
				new CreatorSoonToExpirePasswords());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords,
				new CreatorExpiredPasswords());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
				new CreatorReversiblePasswords());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
				new CreatorNoPasswordComplexity());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNoPasswordRequired,
				new CreatorNoPasswordRequired());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPasswordNeverExpires,
				new CreatorPasswordNeverExpires());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
				new CreatorPasswordExpiration());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPasswordPolicies,
				new CreatorPasswordPolicies());
			// ReportGuidSubordinatesOfUser and the other manager reports are bound without any
			// user argument, so whichever user a report needs is not fixed by this table.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutManager,
				new CreatorUsersWithoutManager());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersWithManager,
				new CreatorUsersWithManager());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagers,
				new CreatorManagers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSubordinatesOfUser,
				new CreatorSubordinatesOfUser());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsers,
				new CreatorUsers());
			// Managed, unmanaged and owner reports are split by object kind (groups, computers,
			// OUs) into separate classes rather than one class with a type argument.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUnmanagedObjects,
				new CreatorUnmanagedObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagedObjects,
				new CreatorManagedObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectOwners,
				new CreatorObjectOwners());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsManagedByUser,
				new CreatorObjectsManagedByUser());
			// ReportGuidMyManagedObjects and ReportGuidObjectsManagedByUser use different classes,
			// so a change to one is not shared with the other.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMyManagedObjects,
				new CreatorMyManagedObjects());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroupOwners,
				new CreatorGroupOwners());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputerOwners,
				new CreatorComputerOwners());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOuOwners,
				new CreatorOuOwners());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagedGroups,
				new CreatorManagedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagedComputers,
				new CreatorManagedComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidManagedOUs,
				new CreatorManagedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUnmanagedGroups,
				new CreatorUnmanagedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUnmanagedComputers,
				new CreatorUnmanagedComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUnmanagedOUs,
				new CreatorUnmanagedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSecurityGroups,
				new CreatorSecurityGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDistributionGroups,
				new CreatorDistributionGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroups,
				new CreatorGroups());
			// Direct member count and the empty-group reports are separate classes. Emptiness for
			// each group type is chosen by class, not by a parameter.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDirectMemberCount,
				new CreatorDirectMemberCount());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEmptySecurityGroups,
				new CreatorEmptySecurityGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEmptyDistributionGroups,
				new CreatorEmptyDistributionGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
				new CreatorEmptyGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroupsNotProtectedFromDeletion,
				new CreatorGroupsNotProtectedFromDeletion());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSecurityGroupsNotProtectedFromDeletion,
				new CreatorSecurityGroupsNotProtectedFromDeletion());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedGroups,
				new CreatorRecentlyCreatedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedGroups,
				new CreatorRecentlyModifiedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedGroups,
				new CreatorRecentlyDeletedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroupsWithoutDescription,
				new CreatorGroupsWithoutDescription());
			// The key here is ReportGuidGroupMembers but the class is
			// CreatorMembersOfSelectedGroups, while ReportGuidMembersOfGroups below maps to
			// CreatorMembersOfGroups. When editing either one, match them by GUID, not by their
			// similar names.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroupMembers,
				new CreatorMembersOfSelectedGroups());
			// Membership reports are split by member kind: any object, users, computers and
			// contacts, besides the plain membership report. Each has its own GUID.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMembershipInGroups,
				new CreatorMembershipInGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsMembershipInGroups,
				new CreatorObjectsMembershipInGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUsersMembershipInGroups,
				new CreatorUsersMembershipInGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputersMembershipInGroups,
				new CreatorComputersMembershipInGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidContactsMembershipInGroups,
				new CreatorContactsMembershipInGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNestedSecurityGroups,
				new CreatorNestedSecurityGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMembersOfGroups,
				new CreatorMembersOfGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMembersOfMyManagedGroups,
				new CreatorMembersOfMyManagedGroups());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEnabledComputers,
				new CreatorEnabledComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDisabledComputers,
				new CreatorDisabledComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
				new CreatorComputersTrustedForDelegation());
			// Inactive, active and never-logged computers are three classes. No activity threshold
			// is passed here.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
				new CreatorInactiveComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidActiveComputers,
				new CreatorActiveComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidNeverLoggedComputers,
				new CreatorNeverLoggedComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputerOperatingSystems,
				new CreatorComputerOperatingSystems());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputersWithoutDescription,
				new CreatorComputersWithoutDescription());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidComputersNotProtectedFromDeletion,
				new CreatorComputersNotProtectedFromDeletion());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedComputers,
				new CreatorRecentlyCreatedComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedComputers,
				new CreatorRecentlyModifiedComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedComputers,
				new CreatorRecentlyDeletedComputers());
			// Workstations, servers, domain controllers, the ReportGuidRODCs entry and all
			// computers each have a separate class.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidWorkstations,
				new CreatorWorkstations());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidServers,
				new CreatorServers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDomainControllers,
				new CreatorDomainControllers());
			// The key ReportGuidRODCs pairs with the class CreatorReadOnlyDCs, so searching for
			// either name alone finds only half of the pair.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRODCs,
				new CreatorReadOnlyDCs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAllComputers,
				new CreatorAllComputers());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAllOUs,
				new CreatorAllOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedOUs,
				new CreatorRecentlyCreatedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedOUs,
				new CreatorRecentlyModifiedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedOUs,
				new CreatorRecentlyDeletedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGpoLinkedOUs,
				new CreatorGpoLinkedOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOUsWithBlockedGpoInheritance,
				new CreatorOUsWithBlockedGpoInheritance());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOUsWithoutDescription,
				new CreatorOUsWithoutDescription());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOUsNotProtectedFromDeletion,
				new CreatorOUsNotProtectedFromDeletion());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs,
				new CreatorEmptyOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOUsWithObjectTypes,
				new CreatorOUsWithObjectTypes());
			// Objects in a selected OU, in OUs, and in the current user's managed OUs are three
			// distinct classes. This is the last entry with no arguments before the mailbox type
			// reports.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsInSelectedOU,
				new CreatorObjectsInSelectedOU());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsInOUs,
				new CreatorObjectsInOUs());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidObjectsInMyManagedOUs,
				new CreatorObjectsInMyManagedOUs());
			// Mailbox type reports share CreatorMailboxTypes and differ by criteria, strings and
			// two trailing flags. This entry and the remote user entry build their criteria
			// inline, as type user with adm-SearchAttrMailboxType equal to a fixed string, here
			// user. These two are the only entries passing true as the first flag; every other
			// mailbox type entry passes false.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUserMailboxes,
				new CreatorMailboxTypes(
					new Criteria().AddType("user", new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrMailboxType",
						Operator = "eq",
						Values = { "user" }
					}),
					ReportStrings.ReportNameUserMailboxes,
					ReportStrings.ReportDescriptionUserMailboxes, true, true));
			// Mailboxes that have a MailboxTypes value get their criteria from
			// CriteriaBuilder.Mailboxes. Every call to it in this table passes false as the second
			// argument.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLinkedMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Linked, false),
					ReportStrings.ReportNameLinkedMailboxes,
					ReportStrings.ReportDescriptionLinkedMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidSharedMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Shared, false),
					ReportStrings.ReportNameSharedMailboxes,
					ReportStrings.ReportDescriptionSharedMailboxes, false, true));
			// Types without a MailboxTypes value use CriteriaBuilder.ExchangeRecipientTypeDetails
			// with a string first argument and a recipient type detail value cast to long, which
			// con. reaches through the Console interop alias. The first argument is * for legacy,
			// team, group, remote team and remote group mailboxes. It is adm-SystemMailbox for
			// arbitration, discovery, monitoring and audit log mailboxes, and adm-RoomMailbox for
			// linked room mailboxes.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLegacyMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("*", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_LegacyMailbox),
					ReportStrings.ReportNameLegacyMailboxes,
					ReportStrings.ReportDescriptionLegacyMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRoomMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Room, false),
					ReportStrings.ReportNameRoomMailboxes,
					ReportStrings.ReportDescriptionRoomMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidEquipmentMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Equipment, false),
					ReportStrings.ReportNameEquipmentMailboxes,
					ReportStrings.ReportDescriptionEquipmentMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidArbitrationMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("adm-SystemMailbox", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_ArbitrationMailbox),
					ReportStrings.ReportNameArbitrationMailboxes,
					ReportStrings.ReportDescriptionArbitrationMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDiscoveryMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("adm-SystemMailbox", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_DiscoveryMailbox),
					ReportStrings.ReportNameDiscoveryMailboxes,
					ReportStrings.ReportDescriptionDiscoveryMailboxes, false, true));
			// The public folder report is the one CriteriaBuilder.Mailboxes call that passes
			// MailboxTypes.Folder. Its arguments are only split across more lines, with the same
			// flags as its neighbours.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPublicFolderMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Folder, false),
					ReportStrings.ReportNamePublicFolderMailboxes,
					ReportStrings.ReportDescriptionPublicFolderMailboxes,
					false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidTeamMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("*", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_TeamMailbox),
					ReportStrings.ReportNameTeamMailboxes,
					ReportStrings.ReportDescriptionTeamMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMonitoringMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("adm-SystemMailbox", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_MonitoringMailbox),
					ReportStrings.ReportNameMonitoringMailboxes,
					ReportStrings.ReportDescriptionMonitoringMailboxes, false, true));
			// Group mailboxes and remote group mailboxes are the only mailbox type entries whose
			// second flag is false.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidGroupMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("*", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_GroupMailbox),
					ReportStrings.ReportNameGroupMailboxes,
					ReportStrings.ReportDescriptionGroupMailboxes,
					false, false));
			// Linked room mailboxes use a recipient type detail value under adm-RoomMailbox rather
			// than CriteriaBuilder.Mailboxes with MailboxTypes.Room. Their criteria are therefore
			// not built from the plain room report's.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLinkedRoomMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("adm-RoomMailbox", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_LinkedRoomMailbox),
					ReportStrings.ReportNameLinkedRoomMailboxes,
					ReportStrings.ReportDescriptionLinkedRoomMailboxes,
					false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAuditLogMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("adm-SystemMailbox", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_AuditLogMailbox),
					ReportStrings.ReportNameAuditLogMailboxes,
					ReportStrings.ReportDescriptionAuditLogMailboxes,
					false, true));
			// This has the same inline shape as the user mailbox entry, but the value compared
			// with eq is the exact string remote user.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteUserMailboxes,
				new CreatorMailboxTypes(
					new Criteria().AddType("user", new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrMailboxType",
						Operator = "eq",
						Values = { "remote user" }
					}),
					ReportStrings.ReportNameRemoteUserMailboxes,
					ReportStrings.ReportDescriptionRemoteUserMailboxes, true, true));
			// Remote room, equipment and shared reports take the local criteria and combine them
			// with CriteriaBuilder.RemoteMailboxes through MergeWith using And, so an object must
			// satisfy both. For example, a room mailbox that fails the remote criteria appears in
			// the room report but not in this one.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteRoomMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Room, false).MergeWith(CriteriaBuilder.RemoteMailboxes(), LogicalOperator.And),
					ReportStrings.ReportNameRemoteRoomMailboxes,
					ReportStrings.ReportDescriptionRemoteRoomMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteEquipmentMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Equipment, false).MergeWith(CriteriaBuilder.RemoteMailboxes(), LogicalOperator.And),
					ReportStrings.ReportNameRemoteEquipmentMailboxes,
					ReportStrings.ReportDescriptionRemoteEquipmentMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteSharedMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.Mailboxes(MailboxTypes.Shared, false).MergeWith(CriteriaBuilder.RemoteMailboxes(), LogicalOperator.And),
					ReportStrings.ReportNameRemoteSharedMailboxes,
					ReportStrings.ReportDescriptionRemoteSharedMailboxes, false, true));
			// Remote team and remote group reports use their own recipient type detail values with
			// * instead of merging with the remote criteria.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteTeamMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("*", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_RemoteTeamMailbox),
					ReportStrings.ReportNameRemoteTeamMailboxes,
					ReportStrings.ReportDescriptionRemoteTeamMailboxes, false, true));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRemoteGroupMailboxes,
				new CreatorMailboxTypes(
					CriteriaBuilder.ExchangeRecipientTypeDetails("*", (long)con.ADM_RECIPIENT_TYPE_DETAILS.ADM_RecipientTypeDetails_RemoteGroupMailbox),
					ReportStrings.ReportNameRemoteGroupMailboxes,
					ReportStrings.ReportDescriptionRemoteGroupMailboxes,
					false, false));
			// CreatorQuotasAndLimits is called with two argument shapes here. One shape starts
			// with a MailboxTypes value, a flag and a SimpleCriteriaItem; the other starts with a
			// MailboxTypes value and a filter string. Both go on with a name, a description, an
			// array of related report GUIDs and optional extra values. Default storage quotas
			// match mDBUseDefaults eq true and list the custom report as related; the custom entry
			// below uses ne true and lists this one back.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDefaultStorageQuotas,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinkedFolder, false,
					new SimpleCriteriaItem
					{
						Property = "mDBUseDefaults",
						Operator = "eq",
						Values = { true }
					},
					ReportStrings.ReportNameDefaultStorageQuotas,
					ReportStrings.ReportDescriptionDefaultStorageQuotas,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidCustomStorageQuotas }));
			// Only the custom side of each default and custom pair passes an object array of
			// property names: three here, and one each for retention, sending size, receiving size
			// and recipient limit. The default entries and the four acceptance reports pass none.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCustomStorageQuotas,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinkedFolder, true,
					new SimpleCriteriaItem
					{
						Property = "mDBUseDefaults",
						Operator = "ne",
						Values = { true }
					},
					ReportStrings.ReportNameCustomStorageQuotas,
					ReportStrings.ReportDescriptionCustomStorageQuotas,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidDefaultStorageQuotas },
					new object[] { "mDBStorageQuota", "mDBOverQuotaLimit", "mDBOverHardQuotaLimit" }));
			// Deleted item retention depends on whether deletedItemFlags is empty. Values true
			// with the empty operator selects empty values for the default report, and false
			// selects non-empty values for the custom one, so on that property the two criteria
			// are complements. The flag after MailboxTypes is true here and false for the custom
			// entry.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDefaultDeletedItemRetention,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked, true,
					new SimpleCriteriaItem
					{
						Property = "deletedItemFlags",
						Operator = "empty",
						Values = { true }
					},
					ReportStrings.ReportNameDefaultDeletedItemRetention,
					ReportStrings.ReportDescriptionDefaultDeletedItemRetention,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidCustomDeletedItemRetention }));
			// After the property array, the custom retention entry passes the property name again
			// plus true. The sending size custom entry does the same, while the receiving size and
			// recipient limit custom entries pass the name without the trailing bool.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCustomDeletedItemRetention,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked, false,
					new SimpleCriteriaItem
					{
						Property = "deletedItemFlags",
						Operator = "empty",
						Values = { false }
					},
					ReportStrings.ReportNameCustomDeletedItemRetention,
					ReportStrings.ReportDescriptionCustomDeletedItemRetention,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidDefaultDeletedItemRetention },
					new object[] { "garbageCollPeriod" },
					"garbageCollPeriod", true));
			// The four message size reports use the filter-string shape, and each names the other
			// three as related, so adding a fifth means updating all four arrays. Default sending
			// size matches submissionContLength -empty $True, and its custom counterpart uses
			// $False.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDefaultSendingMessageSize,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"submissionContLength -empty $True",
					ReportStrings.ReportNameDefaultSendingMessageSize,
					ReportStrings.ReportDescriptionDefaultSendingMessageSize,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidCustomSendingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidCustomReceivingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidDefaultReceivingMessageSize}));
			// The order inside the related arrays differs from entry to entry, and nothing in this
			// table depends on that order.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCustomSendingMessageSize,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"submissionContLength -empty $False",
					ReportStrings.ReportNameCustomSendingMessageSize,
					ReportStrings.ReportDescriptionCustomSendingMessageSize,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidDefaultSendingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidCustomReceivingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidDefaultReceivingMessageSize},
					new object[] { "submissionContLength" },"submissionContLength", true));
			// Receiving size mirrors sending size on delivContLength, with the same three-way
			// cross references.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDefaultReceivingMessageSize,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"delivContLength -empty $True",
					ReportStrings.ReportNameDefaultReceivingMessageSize,
					ReportStrings.ReportDescriptionDefaultReceivingMessageSize,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidCustomReceivingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidCustomSendingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidDefaultSendingMessageSize}));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCustomReceivingMessageSize,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"delivContLength -empty $False",
					ReportStrings.ReportNameCustomReceivingMessageSize,
					ReportStrings.ReportDescriptionCustomReceivingMessageSize,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidDefaultReceivingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidCustomSendingMessageSize,
						WellKnownBuiltinConfigObjects.ReportGuidDefaultSendingMessageSize},
					new object[] { "delivContLength" },"delivContLength"));
			// Maximum recipients follows the retention pattern, an empty test on msExchRecipLimit
			// with true for the default report and false for the custom one. The flag after
			// MailboxTypes is again true for default and false for custom.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidDefaultMaximumRecipients,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked, true,
					new SimpleCriteriaItem
					{
						Property = "msExchRecipLimit",
						Operator = "empty",
						Values = { true }
					},
					ReportStrings.ReportNameDefaultMaximumRecipients,
					ReportStrings.ReportDescriptionDefaultMaximumRecipients,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidCustomMaximumRecipients }));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidCustomMaximumRecipients,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked, false,
					new SimpleCriteriaItem
					{
						Property = "msExchRecipLimit",
						Operator = "empty",
						Values = { false }
					},
					ReportStrings.ReportNameCustomMaximumRecipients,
					ReportStrings.ReportDescriptionCustomMaximumRecipients,
					new Guid[] { WellKnownBuiltinConfigObjects.ReportGuidDefaultMaximumRecipients },
					new object[] { "msExchRecipLimit" },"msExchRecipLimit"));
			// The four message acceptance reports also each list the other three. Everyone
			// requires msExchRequireAuthToSendTo not true and both dLMemSubmitPerms and authOrig
			// empty. Specific senders keeps the first test but needs at least one list non-empty,
			// so under that test the two reports are complements. For example, a mailbox with no
			// auth requirement and one authOrig entry fails here and matches specific senders.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromEveryone,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"(msExchRequireAuthToSendTo -ne $True) -and (dLMemSubmitPerms -empty $True) -and (authOrig -empty $True)",
					ReportStrings.ReportNameAcceptMessagesFromEveryone,
					ReportStrings.ReportDescriptionAcceptMessagesFromEveryone,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromMyOrganization,
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromSpecificSenders,
						WellKnownBuiltinConfigObjects.ReportGuidRejectMessagesFromSpecificSenders }));
			// Organization-only is chosen solely by msExchRequireAuthToSendTo -eq $True, so such a
			// mailbox is left out of both reports that test -ne $True.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromMyOrganization,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"msExchRequireAuthToSendTo -eq $True",
					ReportStrings.ReportNameAcceptMessagesFromMyOrganization,
					ReportStrings.ReportDescriptionAcceptMessagesFromMyOrganization,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromEveryone,
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromSpecificSenders,
						WellKnownBuiltinConfigObjects.ReportGuidRejectMessagesFromSpecificSenders}));
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromSpecificSenders,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"(msExchRequireAuthToSendTo -ne $True) -and ((dLMemSubmitPerms -empty $False) -or (authOrig -empty $False))",
					ReportStrings.ReportNameAcceptMessagesFromSpecificSenders,
					ReportStrings.ReportDescriptionAcceptMessagesFromSpecificSenders,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromEveryone,
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromMyOrganization,
						WellKnownBuiltinConfigObjects.ReportGuidRejectMessagesFromSpecificSenders}));
			// The reject filter does not test msExchRequireAuthToSendTo. A mailbox with a
			// non-empty dLMemRejectPerms or unauthOrig therefore also shows up in whichever
			// acceptance report it matches.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRejectMessagesFromSpecificSenders,
				new CreatorQuotasAndLimits(
					MailboxTypes.UserSharedLinked,
					"(dLMemRejectPerms -empty $False) -or (unauthOrig -empty $False)",
					ReportStrings.ReportNameRejectMessagesFromSpecificSenders,
					ReportStrings.ReportDescriptionRejectMessagesFromSpecificSenders,
					new Guid[] {
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromEveryone,
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromMyOrganization,
						WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromSpecificSenders}));
			// From here, the mail-enabled recipient reports and each enabled mailbox feature
			// report are classes taking no arguments, registered with one line each.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledUsers, new CreatorMailEnabledUsers());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledContacts, new CreatorMailEnabledContacts());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledSecurityGroups, new CreatorMailEnabledSecurityGroups());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledDistributionLists, new CreatorMailEnabledDistributionLists());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroups, new CreatorMailEnabledGroups());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidAllMailEnabledRecipients, new CreatorAllMailEnabledRecipients());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroupsWithoutModerators, new CreatorMailEnabledGroupsWithoutModerators());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroupsWithModerators, new CreatorMailEnabledGroupsWithModerators());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidOutlookWebAppEnabled, new CreatorOutlookWebAppEnabled());
			// Each disabled mailbox feature uses CreatorDisabledMailboxFeature with a criteria
			// item, the mailbox types, strings and the GUID of its enabled counterpart registered
			// just before it. Because a GUID is passed rather than the enabled creator, the
			// counterpart need not be in the table yet. Here ValueLogicalOperator Or lets
			// protocolSettings match if it contains either listed value.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOutlookWebAppDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "protocolSettings",
						Operator = "contains",
						Values ={"HTTP§0", "OWA§0"},
						ValueLogicalOperator = LogicalOperator.Or
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNameOutlookWebAppDisabled,
					ReportStrings.ReportDescriptionOutlookWebAppDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidOutlookWebAppEnabled));
			// This enabled report's GUID is the last argument of the disabled entry that follows,
			// which is how the two are paired.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidOwaForDevicesEnabled, new CreatorOwaForDevicesEnabled());
			// Among the entries testing an adm-SearchAttr property for false, OWA for devices,
			// ActiveSync, unified messaging and retention hold use MailboxTypes.UserLinked.
			// Litigation hold, like the protocolSettings and archiving entries, uses
			// UserSharedLinked.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidOwaForDevicesDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrOwaForDevicesEnabled",
						Operator = "eq",
						Values = { false }
					},
					 MailboxTypes.UserLinked,
					 ReportStrings.ReportNameOwaForDevicesDisabled,
					 ReportStrings.ReportDescriptionOwaForDevicesDisabled,
					 WellKnownBuiltinConfigObjects.ReportGuidOwaForDevicesEnabled));
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidActiveSyncEnabled, new CreatorActiveSyncEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidActiveSyncDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrActiveSyncEnabled",
						Operator = "eq",
						Values = { false }
					},
					 MailboxTypes.UserLinked,
					 ReportStrings.ReportNameActiveSyncDisabled,
					 ReportStrings.ReportDescriptionActiveSyncDisabled,
					 WellKnownBuiltinConfigObjects.ReportGuidActiveSyncEnabled));
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidPop3Enabled, new CreatorPop3Enabled());
			// POP3 disabled matches one protocolSettings value, so ValueLogicalOperator is left
			// unset; the IMAP and MAPI entries follow the same pattern.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidPop3Disabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "protocolSettings",
						Operator = "contains",
						Values = { "POP3§0" }
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNamePop3Disabled,
					ReportStrings.ReportDescriptionPop3Disabled,
					WellKnownBuiltinConfigObjects.ReportGuidPop3Enabled));
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidImapEnabled, new CreatorImapEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidImapDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "protocolSettings",
						Operator = "contains",
						Values = { "IMAP4§0" }
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNameImapDisabled,
					ReportStrings.ReportDescriptionImapDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidImapEnabled));
			// MAPI uses the same contains test on protocolSettings as POP3 and IMAP, over the same
			// mailbox types.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMapiEnabled, new CreatorMapiEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidMapiDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "protocolSettings",
						Operator = "contains",
						Values = { "MAPI§0" }
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNameMapiDisabled,
					ReportStrings.ReportDescriptionMapiDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidMapiEnabled));
			// Unified messaging is paired in the same way, with the enabled class first and the
			// disabled entry pointing to its GUID.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidUnifiedMessagingEnabled, new CreatorUnifiedMessagingEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidUnifiedMessagingDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrUnifiedMessagingEnabled",
						Operator = "eq",
						Values = { false }
					},
					MailboxTypes.UserLinked,
					ReportStrings.ReportNameUnifiedMessagingDisabled,
					ReportStrings.ReportDescriptionUnifiedMessagingDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidUnifiedMessagingEnabled));
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidRetentionHoldEnabled, new CreatorRetentionHoldEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidRetentionHoldDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrRetentionHoldEnabled",
						Operator = "eq",
						Values = { false }
					},
					MailboxTypes.UserLinked,
					ReportStrings.ReportNameRetentionHoldDisabled,
					ReportStrings.ReportDescriptionRetentionHoldDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidRetentionHoldEnabled));
			// Litigation hold disabled uses UserSharedLinked even though its criteria have the
			// same adm-SearchAttr shape as the UserLinked entries above it.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidLitigationHoldEnabled, new CreatorLitigationHoldEnabled());
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidLitigationHoldDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "adm-SearchAttrLitigationHoldEnabled",
						Operator = "eq",
						Values = { false }
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNameLitigationHoldDisabled,
					ReportStrings.ReportDescriptionLitigationHoldDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidLitigationHoldEnabled));
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidArchivingEnabled, new CreatorArchivingEnabled());
			// Archiving disabled tests msExchArchiveGUID for emptiness instead of an
			// adm-SearchAttr flag, and points back to ReportGuidArchivingEnabled.
			creators.Add(
				WellKnownBuiltinConfigObjects.ReportGuidArchivingDisabled,
				new CreatorDisabledMailboxFeature(
					new SimpleCriteriaItem
					{
						Property = "msExchArchiveGUID",
						Operator = "empty",
						Values = { true }
					},
					MailboxTypes.UserSharedLinked,
					ReportStrings.ReportNameArchivingDisabled,
					ReportStrings.ReportDescriptionArchivingDisabled,
					WellKnownBuiltinConfigObjects.ReportGuidArchivingEnabled));
			// The remaining mailbox reports take no arguments, and this method registers no
			// disabled counterpart for any of them.
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidEmailConnectivity, new CreatorEmailConnectivity());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidPhoneAndVoiceFeatures, new CreatorPhoneAndVoiceFeatures());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidLitigationHold, new CreatorLitigationHold());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidArchiving, new CreatorArchiving());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidRemoteMailboxes, new CreatorRemoteMailboxes());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidAllMailboxes, new CreatorAllMailboxes());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutMailbox, new CreatorUsersWithoutMailbox());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidMailboxesWithForwarding, new CreatorMailboxesWithForwarding());
			creators.Add(WellKnownBuiltinConfigObjects.ReportGuidHiddenFromAddressLists, new CreatorHiddenFromAddressLists());

			// Runs the other AddBuiltinReportCreatorsFor methods on this same dictionary once all
			// entries above are present. They receive the instance itself, so their changes appear
			// in the returned table.
			AddBuiltinReportCreatorsFor2019_2(creators);
			AddBuiltinReportCreatorsFor2020_1(creators);
			AddBuiltinReportCreatorsFor2024(creators);

			// Returns the table, which the caller now owns; this method keeps no other reference
			// to it.
			return creators;
		}
	}
}
