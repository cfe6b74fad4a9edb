/*
 * Gives short aliases for the product's own property names and for criteria search attribute
 * names. Each is a const copied from AttributeNames or CriteriaProperties, so it can stand in
 * switch cases and attribute arguments. Being const, each value is compiled into every assembly
 * that uses it, so a change to a source name reaches another assembly only when that assembly is
 * rebuilt. Members are listed in ordinal order of their names.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Names of the product's own (adm-) properties, the virtual ones that exist only in the
	/// service and the virtual search attributes (SearchAttr...) that criteria use. Each name is the
	/// one <see cref="AttributeNames"/> or <see cref="CriteriaProperties"/> declares.
	/// </summary>
	public static class AdmProperties
	{
		public const string ApprovalState = AttributeNames.AdmApprovalState;
		public const string AzureManagedObjects = AttributeNames.AdmAzureManagedObjects;
		public const string BusinessUnitMembershipRules = AttributeNames.AdmBusinessUnitMembershipRules;
		/// <summary>
		/// The alias spells Cannot as one word while the source member is AdmCanNotChangePassword,
		/// so search for both spellings when tracing uses.
		/// </summary>
		public const string CannotChangePassword = AttributeNames.AdmCanNotChangePassword;
		public const string DefaultLocations = AttributeNames.AdmDefaultLocations;
		/// <summary>
		/// DirectoryType names the stored attribute from AttributeNames; SearchAttrDirectoryType
		/// further down is a separate constant taken from CriteriaProperties.
		/// </summary>
		public const string DirectoryType = AttributeNames.AdmDirectoryType;
		public const string DomainNationalCloud = AttributeNames.AdmDomainNationalCloud;
		public const string DomainSyncedObjectManagement = AttributeNames.AdmDomainSyncedObjectManagement;
		public const string DomainTenantId = AttributeNames.AdmDomainTenantId;
		public const string Enabled = AttributeNames.AdmEnabled;
		public const string GroupMembershipRulesXml = AttributeNames.AdmGroupMembershipRulesXml;
		public const string GroupMembershipType = AttributeNames.AdmGroupMembershipType;
		public const string GroupMembershipUpdateNow = AttributeNames.AdmGroupMembershipUpdateNow;
		public const string GroupMembershipUpdateScheduleXml = AttributeNames.AdmGroupMembershipUpdateScheduleXml;
		public const string Licenses = AttributeNames.AdmO365AccountLicenses;
		public const string ManagedByList = AttributeNames.AdmManagedByList;
		/// <summary>
		/// Here and for Licenses the alias differs from its source member's name (here
		/// AdmManagerCanUpdateMembershipViaNativeTools), so searching by the alias alone misses
		/// uses of the source constant.
		/// </summary>
		public const string ManagerCanUpdateMembersOptions = AttributeNames.AdmManagerCanUpdateMembershipViaNativeTools;
		public const string ParentRoles = AttributeNames.AdmParentRoles;
		public const string ProtectedFromDeletion = AttributeNames.AdmProtectedFromDeletion;
		/// <summary>
		/// From here through SearchAttrSubordinates every value comes from CriteriaProperties
		/// rather than AttributeNames.
		/// </summary>
		public const string SearchAttrAllManagers = CriteriaProperties.AllManagers;
		public const string SearchAttrChangePasswordAtLogon = CriteriaProperties.ChangePasswordAtLogon;
		public const string SearchAttrDenyDelete = CriteriaProperties.DenyDelete;
		public const string SearchAttrDenyMove = CriteriaProperties.DenyMove;
		public const string SearchAttrDirectManagedObjects = CriteriaProperties.DirectManagedObjects;
		public const string SearchAttrDirectMemberOf = CriteriaProperties.DirectMemberOf;
		public const string SearchAttrDirectMembers = CriteriaProperties.DirectMembers;
		public const string SearchAttrDirectOwners = CriteriaProperties.DirectOwners;
		public const string SearchAttrDirectoryType = CriteriaProperties.DirectoryType;
		public const string SearchAttrGroupType = CriteriaProperties.GroupType;
		public const string SearchAttrGuest = CriteriaProperties.Guest;
		public const string SearchAttrLockout = CriteriaProperties.Lockout;
		public const string SearchAttrMailEnabled = CriteriaProperties.MailEnabled;
		public const string SearchAttrManagedObjects = CriteriaProperties.ManagedObjects;
		public const string SearchAttrMemberOf = CriteriaProperties.MemberOf;
		public const string SearchAttrMembers = CriteriaProperties.Members;
		public const string SearchAttrMembershipType = CriteriaProperties.MembershipType;
		public const string SearchAttrOwners = CriteriaProperties.Owners;
		public const string SearchAttrSubordinates = CriteriaProperties.Subordinates;
		/// <summary>
		/// From this line on, values come from AttributeNames again.
		/// </summary>
		public const string SslUsage = AttributeNames.AdmSslUsage;
		/// <summary>
		/// The source member ends in Sec, which the alias drops.
		/// </summary>
		public const string SyncDataInterval = AttributeNames.AdmSyncDataIntervalSec;
		public const string SyncDataOwner = AttributeNames.AdmSyncDataOwner;
		/// <summary>
		/// This is a distinct constant from SyncDataOwner above, with its own source member.
		/// </summary>
		public const string SyncDataOwnerPermanent = AttributeNames.AdmSyncDataOwnerPermanent;
	}
}
