/*
 * Builds the rules for picking directory objects in two cases: objects that may be added as
 * members of a group, or groups that an object may join. The result says which objects may be
 * picked, per domain, and which domains may be used. The constructor fixes one of the two
 * operations. Create then branches on whether one object is given, whether its directory is
 * on-premises or Azure AD, and on group scope or Azure group type. Each builder fills
 * DefaultCriteria, DomainCriteria and AllowedDomains on the result object it is handed. The nested
 * AddType helpers change a Criteria in place, while the Exclude helpers return a criteria that
 * callers must assign back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	/// <summary>
	/// Turns one object, or a set of objects with their domains, into an
	/// AdmDirectoryObjectRequirements. The state it reads (Object, Domains, ManagedDomains,
	/// DirectoryTypes, SingleObject, ObjectType) comes from DirectoryObjectRequirementsBase.
	/// </summary>
	internal class DirectoryObjectRequirementsGroupMembership : DirectoryObjectRequirementsBase
	{
		/// <summary>
		/// Set once by a constructor and read only by Create, so one instance always builds the
		/// same kind of requirements.
		/// </summary>
		private readonly DirectoryObjectRequirementsGroupMembership.OperationType type;

		/// <summary>
		/// The base constructor receives args before the null check here runs. Members maps to
		/// AddMember and MemberOf maps to AddToGroup. Any other target throws
		/// InvalidOperationException, so an instance never exists without a valid operation.
		/// </summary>
		public DirectoryObjectRequirementsGroupMembership(AdmDirectoryObjectRequirementsArgs args)
			: base(args)
		{
			ExceptionHelper.ThrowIfNull<AdmDirectoryObjectRequirementsArgs>(args, "args");
			if (args.Target == DirectoryObjectRequirementsTarget.Members)
			{
				this.type = DirectoryObjectRequirementsGroupMembership.OperationType.AddMember;
				return;
			}
			if (args.Target != DirectoryObjectRequirementsTarget.MemberOf)
			{
				throw new InvalidOperationException();
			}
			this.type = DirectoryObjectRequirementsGroupMembership.OperationType.AddToGroup;
		}

		/// <summary>
		/// Same target mapping as the public constructor, but for an object that is already
		/// resolved. This overload does not check for null.
		/// </summary>
		internal DirectoryObjectRequirementsGroupMembership(DirectoryObjectRequirementsTarget target, IAdmObject @object)
			: base(@object)
		{
			if (target == DirectoryObjectRequirementsTarget.Members)
			{
				this.type = DirectoryObjectRequirementsGroupMembership.OperationType.AddMember;
				return;
			}
			if (target != DirectoryObjectRequirementsTarget.MemberOf)
			{
				throw new InvalidOperationException();
			}
			this.type = DirectoryObjectRequirementsGroupMembership.OperationType.AddToGroup;
		}

		/// <summary>
		/// Each call builds a new AdmDirectoryObjectRequirements, so results from separate calls
		/// share no collections.
		/// </summary>
		public override AdmDirectoryObjectRequirements Create()
		{
			if (this.type == DirectoryObjectRequirementsGroupMembership.OperationType.AddMember)
			{
				return this.CreateAddMember();
			}
			return this.CreateAddToGroup();
		}

		/// <summary>
		/// First entry of Domains, or null when Domains is null or empty. The single-object
		/// builders use it as a DomainCriteria key, and a Dictionary throws ArgumentNullException
		/// on a null key.
		/// </summary>
		private string Domain
		{
			get
			{
				if (Domains.IsNullOrEmpty())
				{
					return null;
				}
				return Domains.ElementAt(0);
			}
		}

		/// <summary>
		/// Only a single object whose directory type is exactly OnPremise or AzureAD gets the
		/// specialised rules. Multiple objects, and any other DirectoryTypes value, fall through to
		/// the multi-object builder.
		/// </summary>
		private AdmDirectoryObjectRequirements CreateAddMember()
		{
			AdmDirectoryObjectRequirements admDirectoryObjectRequirements = new AdmDirectoryObjectRequirements();
			if (SingleObject)
			{
				// Set before branching so the specialised builders start from the object's own
				// domain. CreateAddMemberAzure may later replace it with the domain of a synced
				// on-premises copy.
				admDirectoryObjectRequirements.DefaultDomain = Domain;
				if (DirectoryTypes == Directory.DirectoryTypes.OnPremise)
				{
					CreateAddMemberOnPrem(admDirectoryObjectRequirements);
					return admDirectoryObjectRequirements;
				}
				if (DirectoryTypes == Directory.DirectoryTypes.AzureAD)
				{
					CreateAddMemberAzure(admDirectoryObjectRequirements);
					return admDirectoryObjectRequirements;
				}
			}
			CreateAddMemberMulti(admDirectoryObjectRequirements);
			return admDirectoryObjectRequirements;
		}

		/// <summary>
		/// Reads the group's scope and builds member rules per domain. Global groups accept
		/// accounts, SID-less persons and global groups from their own domain, but only SID-less
		/// persons from the rest of the forest. Domain-local groups accept more widely, including
		/// managed domains outside the forest. Universal groups accept the same set everywhere in
		/// the forest.
		/// </summary>
		private void CreateAddMemberOnPrem(AdmDirectoryObjectRequirements result)
		{
			// A missing groupType reads as 0. No scope bit then matches, and the result is left
			// with no criteria and no allowed domains.
			int groupType = AdsiHelper.GetAttributeValue<int>(Object, "groupType", 0, false);
			string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(Domain, true).ToArray<string>();
			// Scopes are tested in the order global, domain local, universal, and each branch
			// returns. A value with several scope bits set takes the first branch that matches.
			if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				DirectoryObjectRequirementsGroupMembership.AddType.Accounts(criteria);
				DirectoryObjectRequirementsGroupMembership.AddType.Persons(criteria);
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global" });
				// Self returns a new criteria, so the reassignment is required. It must come
				// before the criteria is stored, so the group cannot be offered as its own member.
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				// Built lazily inside the loop, so all forest domains share one instance, and
				// nothing is built when there are no other forest domains.
				Criteria forestCriteria = null;
				foreach (string forestDomain in forestDomains)
				{
					if (forestCriteria == null)
					{
						forestCriteria = new Criteria();
						// Only the person types are added for other forest domains. Persons are
						// limited to entries whose objectSid is empty.
						DirectoryObjectRequirementsGroupMembership.AddType.Persons(forestCriteria);
					}
					result.DomainCriteria[forestDomain] = forestCriteria;
				}
				// Own domain first, then forest domains, matching the keys just written to
				// DomainCriteria.
				result.AllowedDomains.Add(Domain);
				result.AllowedDomains.AddRange(forestDomains);
				return;
			}
			if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				DirectoryObjectRequirementsGroupMembership.AddType.Accounts(criteria);
				DirectoryObjectRequirementsGroupMembership.AddType.Persons(criteria);
				// An empty type list with excludeBuiltin true gives a filter that drops only
				// groups with the system type, so every other group kind in the own domain is
				// accepted.
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, Array.Empty<string>());
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				Criteria forestCriteria = null;
				foreach (string forestDomain in forestDomains)
				{
					if (forestCriteria == null)
					{
						forestCriteria = new Criteria();
						DirectoryObjectRequirementsGroupMembership.AddType.Accounts(forestCriteria);
						DirectoryObjectRequirementsGroupMembership.AddType.Persons(forestCriteria);
						// Groups from the rest of the forest are limited to global and universal
						// scope.
						DirectoryObjectRequirementsGroupMembership.AddType.Groups(forestCriteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global", "universal" });
					}
					result.DomainCriteria[forestDomain] = forestCriteria;
				}
				// Managed on-premises domains outside the forest get accounts and global or
				// universal groups only. Persons are left out there.
				string[] outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(Domain).ToArray<string>();
				Criteria outsideForestCriteria = null;
				foreach (string outsideDomain in outsideForestDomains)
				{
					if (outsideForestCriteria == null)
					{
						outsideForestCriteria = new Criteria();
						DirectoryObjectRequirementsGroupMembership.AddType.Accounts(outsideForestCriteria);
						DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global", "universal" });
					}
					result.DomainCriteria[outsideDomain] = outsideForestCriteria;
				}
				result.AllowedDomains.Add(Domain);
				result.AllowedDomains.AddRange(forestDomains);
				// Allowed domains run own domain, then forest, then outside-forest domains.
				result.AllowedDomains.AddRange(outsideForestDomains);
				return;
			}
			if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				DirectoryObjectRequirementsGroupMembership.AddType.Accounts(criteria);
				DirectoryObjectRequirementsGroupMembership.AddType.Persons(criteria);
				// Own-domain and forest rules start identical. Only the clone below gets the
				// self-exclusion.
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global", "universal" });
				// Cloning keeps the self-exclusion on the own-domain copy. Forest domains share
				// the unmodified criteria object, since the group's GUID cannot match an object
				// there.
				Criteria ownDomainCriteria = criteria.Clone();
				ownDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, ownDomainCriteria);
				result.DefaultCriteria = ownDomainCriteria;
				result.DomainCriteria[Domain] = ownDomainCriteria;
				foreach (string forestDomain in forestDomains)
				{
					result.DomainCriteria[forestDomain] = criteria;
				}
				result.AllowedDomains.Add(Domain);
				result.AllowedDomains.AddRange(forestDomains);
			}
		}

		/// <summary>
		/// Member rules for an Azure AD group depend on adm-AzureGroupType, read with Unknown as
		/// the default. Unknown or any other unhandled type returns early with only DefaultDomain
		/// set. For handled types, synced on-premises domains get rules limited to objects synced
		/// to Azure. If the group itself has an on-premises copy, that copy's rules are merged in
		/// and its domain becomes the default.
		/// </summary>
		private void CreateAddMemberAzure(AdmDirectoryObjectRequirements result)
		{
			AzureADGroupType azureGroupType = AdsiHelper.GetAttributeValue<AzureADGroupType>(Object, "adm-AzureGroupType", AzureADGroupType.Unknown, false);
			if (azureGroupType == AzureADGroupType.Microsoft365)
			{
				// Microsoft 365 groups accept users and room or equipment mailboxes only. No
				// groups are accepted.
				Criteria criteria = new Criteria().AddTypes(new string[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" });
				Criteria ownDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria.Clone());
				result.DefaultCriteria = ownDomainCriteria;
				result.DomainCriteria[Domain] = ownDomainCriteria;
				// The object is passed, so the domains are narrowed to the forest the group is
				// synced with. The result is null when the Azure domain is unknown or lists no
				// synced domains.
				string[] syncedOnPremDomains = GetSyncedOnPremDomains(Object, Domain)?.ToArray<string>();
				if (syncedOnPremDomains != null)
				{
					// Synced domains reuse the unexcluded base criteria and keep only objects
					// synced to Azure. Self is not excluded here.
					Criteria syncedDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(criteria);
					foreach (string syncedDomain in syncedOnPremDomains)
					{
						result.DomainCriteria[syncedDomain] = syncedDomainCriteria;
					}
				}
				result.AllowedDomains.Add(Domain);
				if (syncedOnPremDomains != null)
				{
					result.AllowedDomains.AddRange(syncedOnPremDomains);
				}
			}
			else if (azureGroupType == AzureADGroupType.Security)
			{
				Criteria criteria = new Criteria().AddTypes(new string[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" });
				Criteria ownDomainCriteria = criteria.Clone();
				// Security groups may also hold groups, except Microsoft 365 groups. Built-in
				// groups are not filtered, because excludeBuiltin is false.
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(ownDomainCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Exclude, new string[] { "microsoft 365" });
				ownDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, ownDomainCriteria);
				// Applied only to the own-domain criteria, and after Self, so both restrictions
				// are carried.
				ownDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.AddCriteriaForSyncedAzureObjects(Object, ownDomainCriteria, ManagedDomains);
				result.DefaultCriteria = ownDomainCriteria;
				result.DomainCriteria[Domain] = ownDomainCriteria;
				string[] syncedOnPremDomains = GetSyncedOnPremDomains(Object, Domain)?.ToArray<string>();
				// Here an empty array is skipped as well as null. An empty array would add nothing
				// anyway.
				if (!syncedOnPremDomains.IsNullOrEmpty())
				{
					Criteria syncedDomainCriteria = criteria.Clone();
					// In synced on-premises domains, any group is accepted before the
					// synced-to-Azure and self filters are applied.
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(syncedDomainCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, Array.Empty<string>());
					syncedDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(syncedDomainCriteria);
					syncedDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, syncedDomainCriteria);
					foreach (string syncedDomain in syncedOnPremDomains)
					{
						result.DomainCriteria[syncedDomain] = syncedDomainCriteria;
					}
				}
				result.AllowedDomains.Add(Domain);
				if (syncedOnPremDomains != null)
				{
					result.AllowedDomains.AddRange(syncedOnPremDomains);
				}
			}
			else if (azureGroupType == AzureADGroupType.Distribution || azureGroupType == AzureADGroupType.MailEnabledSecurity)
			{
				// Distribution and mail-enabled security groups accept only mail recipients. These
				// are resource mailboxes, users with a mailbox or mail, and mail-enabled groups
				// other than Microsoft 365.
				Criteria ownDomainCriteria = new Criteria().AddTypes(new string[] { "adm-RoomMailbox", "adm-EquipmentMailbox" });
				DirectoryObjectRequirementsGroupMembership.AddType.ExchangeRecipientUsers(ownDomainCriteria);
				DirectoryObjectRequirementsGroupMembership.AddType.MailEnabledGroups(true, ownDomainCriteria);
				ownDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, ownDomainCriteria);
				ownDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.AddCriteriaForSyncedAzureObjects(Object, ownDomainCriteria, ManagedDomains);
				result.DefaultCriteria = ownDomainCriteria;
				result.DomainCriteria[Domain] = ownDomainCriteria;
				string[] syncedOnPremDomains = GetSyncedOnPremDomains(Object, Domain)?.ToArray<string>();
				if (syncedOnPremDomains != null)
				{
					// On-premises groups count as recipients when they have mail or
					// proxyAddresses, since the mail-enabled search attribute is not used for
					// synced domains.
					Criteria syncedDomainCriteria = new Criteria().AddTypes(new string[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" });
					DirectoryObjectRequirementsGroupMembership.AddType.GroupsWithEmailOrProxy(syncedDomainCriteria);
					syncedDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(syncedDomainCriteria);
					syncedDomainCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, syncedDomainCriteria);
					foreach (string syncedDomain in syncedOnPremDomains)
					{
						result.DomainCriteria[syncedDomain] = syncedDomainCriteria;
					}
				}
				result.AllowedDomains.Add(Domain);
				if (syncedOnPremDomains != null)
				{
					result.AllowedDomains.AddRange(syncedOnPremDomains);
				}
			}
			else
			{
				// Unhandled types also skip the on-premises merge below.
				return;
			}
			// Runs only after one of the handled group types has filled the result.
			IAdmObject syncedOnPremObject = DirectoryObjectRequirementsBase.AzureOps.GetSyncedOnPremObject(Object);
			if (syncedOnPremObject != null)
			{
				AdmDirectoryObjectRequirementsArgs onPremArgs = new AdmDirectoryObjectRequirementsArgs();
				onPremArgs.Target = DirectoryObjectRequirementsTarget.Members;
				onPremArgs.ObjectPaths = new AdsPath[] { syncedOnPremObject.ObjectInfo.Path };
				// Runs the whole add-member logic again, for the group's on-premises copy. It
				// builds an independent result so its per-domain rules can be merged.
				AdmDirectoryObjectRequirements onPremRequirements = new DirectoryObjectRequirementsGroupMembership(onPremArgs).Create();
				// Only on-premises domains that already have a key in this result are tightened.
				// Domains absent here are not added.
				MergeCriteriaForOnPremDomains(onPremRequirements.DomainCriteria, result.DomainCriteria);
				string onPremDomain = Transform.ExtractDomainNameFromDN(syncedOnPremObject.ObjectInfo.DN);
				if (!string.IsNullOrEmpty(onPremDomain))
				{
					// Kept as the object's Azure domain when the DN yields no domain name.
					result.DefaultDomain = onPremDomain;
				}
			}
		}

		/// <summary>
		/// Several objects, or one object outside the two handled directory types. When exactly one
		/// domain is involved and it is on-premises or Azure AD, rules mirror the single-object
		/// ones without group-scope or self filters. Otherwise only DefaultCriteria is set, to all
		/// member kinds, and AllowedDomains is emptied.
		/// </summary>
		private void CreateAddMemberMulti(AdmDirectoryObjectRequirements result)
		{
			// Example: Domains with two entries gives null and goes straight to the fallback at
			// the end. One entry is used as the domain.
			string singleDomain = ((Domains.Count == 1) ? Domains.ElementAt(0) : null);
			if (!string.IsNullOrEmpty(singleDomain))
			{
				DirectoryType domainType = ManagedDomains.GetDomainType(singleDomain);
				if (domainType == DirectoryType.OnPremise)
				{
					// Accounts, SID-less persons and any group, with no group-type filter.
					Criteria criteria = CreateAllMembersCriteria();
					result.DefaultCriteria = criteria;
					result.DomainCriteria[singleDomain] = criteria;
					// Null-conditional here, so a null list skips the forest rules.
					string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(singleDomain, true)?.ToArray<string>();
					if (!forestDomains.IsNullOrEmpty())
					{
						Criteria forestCriteria = new Criteria();
						DirectoryObjectRequirementsGroupMembership.AddType.Accounts(forestCriteria);
						DirectoryObjectRequirementsGroupMembership.AddType.Persons(forestCriteria);
						DirectoryObjectRequirementsGroupMembership.AddType.Groups(forestCriteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global", "universal" });
						foreach (string forestDomain in forestDomains)
						{
							result.DomainCriteria[forestDomain] = forestCriteria;
						}
					}
					string[] outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(singleDomain).ToArray<string>();
					Criteria outsideForestCriteria = null;
					foreach (string outsideDomain in outsideForestDomains)
					{
						if (outsideForestCriteria == null)
						{
							outsideForestCriteria = new Criteria();
							DirectoryObjectRequirementsGroupMembership.AddType.Accounts(outsideForestCriteria);
							DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "global", "universal" });
						}
						result.DomainCriteria[outsideDomain] = outsideForestCriteria;
					}
					result.DefaultDomain = singleDomain;
					// Cleared before adding, so AllowedDomains holds exactly own, forest and
					// outside-forest domains.
					result.AllowedDomains.Clear();
					result.AllowedDomains.Add(singleDomain);
					if (forestDomains != null)
					{
						result.AllowedDomains.AddRange(forestDomains);
					}
					result.AllowedDomains.AddRange(outsideForestDomains);
					return;
				}
				if (domainType == DirectoryType.AzureAD)
				{
					Criteria criteria = new Criteria().AddTypes(new string[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" });
					// Own Azure domain: users, resource mailboxes and any group except Microsoft
					// 365.
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Exclude, new string[] { "microsoft 365" });
					result.DefaultCriteria = criteria;
					result.DomainCriteria[singleDomain] = criteria;
					// A null object means no forest narrowing. Every managed domain synced to this
					// Azure domain is returned.
					string[] syncedOnPremDomains = GetSyncedOnPremDomains(null, singleDomain)?.ToArray<string>();
					if (syncedOnPremDomains != null)
					{
						// Synced domains accept groups of any type, limited to objects synced to
						// Azure.
						Criteria syncedDomainCriteria = new Criteria().AddTypes(new string[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox", "group" });
						syncedDomainCriteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(syncedDomainCriteria);
						foreach (string syncedDomain in syncedOnPremDomains)
						{
							result.DomainCriteria[syncedDomain] = syncedDomainCriteria;
						}
					}
					result.DefaultDomain = singleDomain;
					result.AllowedDomains.Add(singleDomain);
					if (syncedOnPremDomains != null)
					{
						result.AllowedDomains.AddRange(syncedOnPremDomains);
					}
					return;
				}
			}
			// Fallback: members of every kind, with no per-domain rules and an empty
			// AllowedDomains.
			result.DefaultCriteria = CreateAllMembersCriteria();
			result.AllowedDomains.Clear();
		}

		/// <summary>
		/// Group-picking side: which groups the object may join. On-premises single objects first
		/// get rules for the Azure domains they sync to, then own-domain rules by class.
		/// AddSyncedAzureDomain runs first, so Azure domains lead AllowedDomains.
		/// </summary>
		private AdmDirectoryObjectRequirements CreateAddToGroup()
		{
			AdmDirectoryObjectRequirements admDirectoryObjectRequirements = new AdmDirectoryObjectRequirements();
			if (SingleObject)
			{
				admDirectoryObjectRequirements.DefaultDomain = Domain;
				if (DirectoryTypes == Directory.DirectoryTypes.OnPremise)
				{
					AddSyncedAzureDomain(admDirectoryObjectRequirements);
					// Only the group class gets scope-based rules. Every other class goes to the
					// generic branch.
					if (Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
					{
						CreateAddToGroupOnPremGroup(admDirectoryObjectRequirements);
						return admDirectoryObjectRequirements;
					}
					CreateAddToGroupOnPremOtherTypes(admDirectoryObjectRequirements);
					return admDirectoryObjectRequirements;
				}
				else if (DirectoryTypes == Directory.DirectoryTypes.AzureAD)
				{
					CreateAddToGroupAzure(admDirectoryObjectRequirements);
					return admDirectoryObjectRequirements;
				}
			}
			CreateAddToGroupMulti(admDirectoryObjectRequirements);
			return admDirectoryObjectRequirements;
		}

		/// <summary>
		/// Scope decides which groups an on-premises group may join. Global: any group in its own
		/// domain, domain-local or universal groups in the forest, domain-local groups outside it.
		/// Domain local: only non-built-in domain-local groups of its own domain. Universal:
		/// domain-local or universal groups in its own domain and forest, domain-local groups
		/// outside. With no scope bit set, nothing is added.
		/// </summary>
		private void CreateAddToGroupOnPremGroup(AdmDirectoryObjectRequirements result)
		{
			int groupType = AdsiHelper.GetAttributeValue<int>(Object, "groupType", 0, false);
			if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				// Any group in the own domain, with no type or built-in filter, minus the group
				// itself.
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, Array.Empty<string>());
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(Domain, true)?.ToArray<string>();
				if (forestDomains != null)
				{
					Criteria forestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(forestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local", "universal" });
					foreach (string forestDomain in forestDomains)
					{
						result.DomainCriteria[forestDomain] = forestCriteria;
					}
				}
				// Unlike the add-member path, null lists are tolerated here.
				string[] outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(Domain)?.ToArray<string>();
				if (outsideForestDomains != null)
				{
					Criteria outsideForestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local" });
					foreach (string outsideDomain in outsideForestDomains)
					{
						result.DomainCriteria[outsideDomain] = outsideForestCriteria;
					}
				}
				result.AllowedDomains.Add(Domain);
				if (forestDomains != null)
				{
					result.AllowedDomains.AddRange(forestDomains);
				}
				if (outsideForestDomains != null)
				{
					result.AllowedDomains.AddRange(outsideForestDomains);
					// Returns only after outside-forest domains are added. Otherwise control falls
					// to the end of the method, with the same effect.
					return;
				}
			}
			else if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				// Built-in groups are excluded here, unlike the other branches of this method.
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local" });
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				result.AllowedDomains.Add(Domain);
				return;
			}
			else if ((groupType & (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				Criteria criteria = new Criteria();
				DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local", "universal" });
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(Domain, true)?.ToArray<string>();
				if (forestDomains != null)
				{
					Criteria forestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(forestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local", "universal" });
					foreach (string forestDomain in forestDomains)
					{
						result.DomainCriteria[forestDomain] = forestCriteria;
					}
				}
				string[] outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(Domain)?.ToArray<string>();
				if (outsideForestDomains != null)
				{
					Criteria outsideForestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local" });
					foreach (string outsideDomain in outsideForestDomains)
					{
						result.DomainCriteria[outsideDomain] = outsideForestCriteria;
					}
				}
				result.AllowedDomains.Add(Domain);
				if (forestDomains != null)
				{
					result.AllowedDomains.AddRange(forestDomains);
				}
				if (outsideForestDomains != null)
				{
					result.AllowedDomains.AddRange(outsideForestDomains);
				}
			}
		}

		/// <summary>
		/// Non-group on-premises objects may join any group in their own domain. Wider rules depend
		/// on whether the schema lists objectSid for the object's type. With it, forest domains
		/// allow domain-local or universal groups and outside-forest domains allow domain-local
		/// groups. Without it, forest domains reuse the own-domain rule and outside-forest domains
		/// are not offered.
		/// </summary>
		private void CreateAddToGroupOnPremOtherTypes(AdmDirectoryObjectRequirements result)
		{
			Criteria criteria = new Criteria();
			DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, Array.Empty<string>());
			result.DefaultCriteria = criteria;
			result.DomainCriteria[Domain] = criteria;
			// The schema query runs at most once; the cached Value serves both checks below. The
			// second check always evaluates it, even when there are no forest domains.
			Lazy<bool> hasObjectSid = new Lazy<bool>(() => ((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).GetQueries().IsInAttributes(ObjectType, "objectSid", QueryAttributeOptions.GetEverything));
			string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(Domain, true)?.ToArray<string>();
			if (forestDomains != null)
			{
				// Starts as the same instance as the own-domain criteria and is replaced only for
				// SID-bearing types.
				Criteria forestCriteria = criteria;
				if (hasObjectSid.Value)
				{
					forestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(forestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local", "universal" });
				}
				foreach (string forestDomain in forestDomains)
				{
					result.DomainCriteria[forestDomain] = forestCriteria;
				}
			}
			// Stays null for types without objectSid, so outside-forest domains are neither given
			// rules nor allowed.
			string[] outsideForestDomains = null;
			if (hasObjectSid.Value)
			{
				outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(Domain)?.ToArray<string>();
				if (outsideForestDomains != null)
				{
					Criteria outsideForestCriteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local" });
					foreach (string outsideDomain in outsideForestDomains)
					{
						result.DomainCriteria[outsideDomain] = outsideForestCriteria;
					}
				}
			}
			result.AllowedDomains.Add(Domain);
			if (forestDomains != null)
			{
				result.AllowedDomains.AddRange(forestDomains);
			}
			if (outsideForestDomains != null)
			{
				result.AllowedDomains.AddRange(outsideForestDomains);
			}
		}

		/// <summary>
		/// Chooses the groups an Azure AD object may join. Security groups may join security groups
		/// that are not mail-enabled. Distribution and mail-enabled security groups may join
		/// mail-enabled non-Microsoft 365 groups. Exchange Online recipients may join any group,
		/// and other objects only security or Microsoft 365 groups. Every rule drops dynamic
		/// groups, and synced groups when the object is not synced.
		/// </summary>
		private void CreateAddToGroupAzure(AdmDirectoryObjectRequirements result)
		{
			bool isGroup = Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase);
			// && binds before ||, so inetOrgPerson is tested on its own. A class equal to group
			// cannot also equal inetOrgPerson, so the result is unchanged.
			bool isUser = !isGroup && Object.Class.Equals("user", StringComparison.OrdinalIgnoreCase) || Object.Class.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase);
			bool isResourceMailbox = !isGroup && !isUser && (Object.Class.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) || Object.Class.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase));
			// An object not yet created (empty GUID) has its recipient status predicted from its
			// pending licence settings. Existing objects count when they are resource mailboxes,
			// or users with a mailbox or mail. Other classes give false.
			bool isExchangeOnlineRecipient = ((Object.ObjectInfo.ObjectGuid == Guid.Empty) ? WillBeExchangeOnlineRecipient(Object) : (isResourceMailbox || (isUser && IsUserMailboxOrMailUser(Object))));
			if (isGroup)
			{
				// Microsoft 365 and Unknown types match neither branch below, leaving the result
				// with only DefaultDomain.
				AzureADGroupType azureGroupType = AdsiHelper.GetAttributeValue<AzureADGroupType>(Object, "adm-AzureGroupType", AzureADGroupType.Unknown, false);
				if (azureGroupType == AzureADGroupType.Security)
				{
					Criteria criteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.SecurityNotMailEnabledGroups(criteria);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
					// Applied last, so a cloud-only object is offered only groups that are not
					// synced from on-premises.
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.SyncedObjectsIfObjectNotSynced(Object, criteria);
					result.DefaultCriteria = criteria;
					result.DomainCriteria[Domain] = criteria;
					result.AllowedDomains.Add(Domain);
					return;
				}
				if (azureGroupType == AzureADGroupType.Distribution || azureGroupType == AzureADGroupType.MailEnabledSecurity)
				{
					Criteria criteria = new Criteria();
					DirectoryObjectRequirementsGroupMembership.AddType.SecurityMailEnabledNotM365Groups(criteria);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.SyncedObjectsIfObjectNotSynced(Object, criteria);
					result.DefaultCriteria = criteria;
					result.DomainCriteria[Domain] = criteria;
					result.AllowedDomains.Add(Domain);
					return;
				}
			}
			else
			{
				if (isExchangeOnlineRecipient)
				{
					// A null item adds the group type with no property filter, so any group is
					// accepted before the exclusions.
					Criteria recipientCriteria = new Criteria().AddType("group", (CriteriaItem)null);
					recipientCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(recipientCriteria);
					recipientCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.SyncedObjectsIfObjectNotSynced(Object, recipientCriteria);
					result.DefaultCriteria = recipientCriteria;
					result.DomainCriteria[Domain] = recipientCriteria;
					result.AllowedDomains.Add(Domain);
					return;
				}
				Criteria criteria = new Criteria();
				DirectoryObjectRequirementsGroupMembership.AddType.SecurityAndM365Groups(criteria);
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.SyncedObjectsIfObjectNotSynced(Object, criteria);
				result.DefaultCriteria = criteria;
				result.DomainCriteria[Domain] = criteria;
				result.AllowedDomains.Add(Domain);
			}
		}

		/// <summary>
		/// Rules when the single object is not on-premises or Azure AD, or when several objects are
		/// involved. Only a single on-premises or Azure domain gets per-domain rules; otherwise
		/// only DefaultCriteria is set. Every branch excludes dynamic groups from its own-domain
		/// criteria.
		/// </summary>
		private void CreateAddToGroupMulti(AdmDirectoryObjectRequirements result)
		{
			string singleDomain = ((Domains.Count == 1) ? Domains.ElementAt(0) : null);
			if (!string.IsNullOrEmpty(singleDomain))
			{
				DirectoryType domainType = ManagedDomains.GetDomainType(singleDomain);
				if (domainType == DirectoryType.OnPremise)
				{
					Criteria criteria = new Criteria().AddType("group", (CriteriaItem)null);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
					result.DefaultCriteria = criteria;
					result.DomainCriteria[singleDomain] = criteria;
					// Forest domains share the own-domain criteria instance.
					string[] forestDomains = ManagedDomains.GetDomainsFromSameForest(singleDomain, true)?.ToArray<string>();
					if (forestDomains != null)
					{
						foreach (string forestDomain in forestDomains)
						{
							result.DomainCriteria[forestDomain] = criteria;
						}
					}
					string[] outsideForestDomains = ManagedDomains.GetOnPremDomainsOutsideForest(singleDomain)?.ToArray<string>();
					if (outsideForestDomains != null)
					{
						Criteria outsideForestCriteria = new Criteria();
						// Outside-forest domains accept non-built-in domain-local groups only.
						DirectoryObjectRequirementsGroupMembership.AddType.Groups(outsideForestCriteria, true, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, new string[] { "local" });
						foreach (string outsideDomain in outsideForestDomains)
						{
							result.DomainCriteria[outsideDomain] = outsideForestCriteria;
						}
					}
					// Each managed Azure domain also reuses the own-domain criteria.
					string[] azureDomains = ManagedDomains.GetAzureDomains()?.ToArray<string>();
					if (azureDomains != null)
					{
						foreach (string azureDomain in azureDomains)
						{
							result.DomainCriteria[azureDomain] = criteria;
						}
					}
					result.DefaultDomain = singleDomain;
					// AllowedDomains ends up empty in this branch, even though DomainCriteria now
					// has entries for several domains.
					result.AllowedDomains.Clear();
					return;
				}
				if (domainType == DirectoryType.AzureAD)
				{
					Criteria criteria = new Criteria().AddType("group", (CriteriaItem)null);
					criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
					result.DefaultCriteria = criteria;
					result.DomainCriteria[singleDomain] = criteria;
					result.DefaultDomain = singleDomain;
					result.AllowedDomains.Clear();
					// Cleared and then limited to the single Azure domain.
					result.AllowedDomains.Add(singleDomain);
					return;
				}
			}
			// Fallback: any non-dynamic group. AllowedDomains keeps its initial state from the new
			// result.
			Criteria anyGroupCriteria = new Criteria().AddType("group", (CriteriaItem)null);
			anyGroupCriteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(anyGroupCriteria);
			result.DefaultCriteria = anyGroupCriteria;
		}

		/// <summary>
		/// Adds rules for the Azure domains that an on-premises group, user or resource mailbox
		/// syncs to. Other classes, and domains with no synced Azure domain, add nothing. Groups
		/// use their predicted Azure type, and Unknown adds nothing. Users and mailboxes get any
		/// group when they will be Exchange Online recipients, otherwise security or Microsoft 365
		/// groups. Dynamic groups are always removed.
		/// </summary>
		private void AddSyncedAzureDomain(AdmDirectoryObjectRequirements result)
		{
			bool isGroup = Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase);
			bool isUser = !isGroup && Object.Class.Equals("user", StringComparison.OrdinalIgnoreCase) || Object.Class.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase);
			bool isResourceMailbox = !isGroup && !isUser && (Object.Class.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) || Object.Class.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase));
			if (!isGroup && !isUser && !isResourceMailbox)
			{
				return;
			}
			// Null or empty means this on-premises domain has no synced Azure domain, so there is
			// nothing to add.
			string[] syncedAzureDomains = ManagedDomains.GetSyncedAzureDomains(Domain)?.ToArray<string>();
			if (syncedAzureDomains == null || syncedAzureDomains.Length == 0)
			{
				return;
			}
			Criteria criteria;
			if (isGroup)
			{
				// The group's type once synced decides whether it may join mail-enabled or
				// non-mail-enabled security groups.
				AzureADGroupType groupTypeWhenSyncedToAzure = GetGroupTypeWhenSyncedToAzure(Object);
				if (groupTypeWhenSyncedToAzure == AzureADGroupType.Unknown)
				{
					return;
				}
				criteria = new Criteria();
				if (groupTypeWhenSyncedToAzure == AzureADGroupType.Distribution || groupTypeWhenSyncedToAzure == AzureADGroupType.MailEnabledSecurity)
				{
					DirectoryObjectRequirementsGroupMembership.AddType.SecurityMailEnabledNotM365Groups(criteria);
				}
				else
				{
					DirectoryObjectRequirementsGroupMembership.AddType.SecurityNotMailEnabledGroups(criteria);
				}
				criteria = DirectoryObjectRequirementsGroupMembership.Exclude.Self(Object, criteria);
			}
			else
			{
				bool willBeExchangeOnlineRecipient;
				// An empty GUID means the object is still being created. Its target tenant and
				// Azure domain then come from pre-create info.
				if (Object.ObjectInfo.ObjectGuid == Guid.Empty)
				{
					PreCreateAzureADObjectInfo preCreateInfo = PreCreateAzureADObjectInfo.GetFor(Object);
					if (PreCreateAzureADObjectInfo.GetFor(Object) == null)
					{
						return;
					}
					// Replaces the domain list with the single Azure domain the new object will be
					// created for.
					syncedAzureDomains = new string[] { preCreateInfo.AzureDomain.Name };
					willBeExchangeOnlineRecipient = WillBeExchangeOnlineRecipient(Object, preCreateInfo.Tenant);
				}
				else
				{
					// Builds a filter for the object's own class restricted to synced objects.
					// Objects outside that filter return without changes.
					Criteria syncedCriteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(new Criteria().AddType(Object.Class, (CriteriaItem)null));
					if (!DirectoryObjectRequirementsBase.DoesObjectMeetCriteria(Object, syncedCriteria))
					{
						return;
					}
					// Checks the object, then its synced Azure copy, for mail or mailbox status.
					// Resource mailboxes always count.
					willBeExchangeOnlineRecipient = isResourceMailbox || IsUserMailboxOrMailUser(Object) || IsSyncedObjectUserMailboxOrMailUser(Object);
				}
				criteria = new Criteria();
				if (willBeExchangeOnlineRecipient)
				{
					DirectoryObjectRequirementsGroupMembership.AddType.Groups(criteria, false, DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, Array.Empty<string>());
				}
				else
				{
					DirectoryObjectRequirementsGroupMembership.AddType.SecurityAndM365Groups(criteria);
				}
			}
			// Applied to both the group and non-group criteria before they are stored.
			criteria = DirectoryObjectRequirementsGroupMembership.Exclude.DynamicGroups(criteria);
			foreach (string syncedDomain in syncedAzureDomains)
			{
				result.DomainCriteria[syncedDomain] = criteria;
			}
			result.AllowedDomains.AddRange(syncedAzureDomains);
		}

		/// <summary>
		/// Predicts the Azure group type of an on-premises group. Null gives Unknown. An existing
		/// group must pass the synced-to-Azure filter and have a readable groupType. A group not
		/// yet created takes its type from pre-create group info, or Unknown if there is none.
		/// </summary>
		private static AzureADGroupType GetGroupTypeWhenSyncedToAzure(IAdmObject obj)
		{
			if (obj == null)
			{
				return AzureADGroupType.Unknown;
			}
			if (obj.ObjectInfo.ObjectGuid != Guid.Empty)
			{
				Criteria criteria = new Criteria().AddType("group", (CriteriaItem)null);
				criteria = DirectoryObjectRequirementsBase.CriteriaOps.ExcludeNotSyncedToAzure(criteria);
				if (!DirectoryObjectRequirementsBase.DoesObjectMeetCriteria(obj, criteria))
				{
					return AzureADGroupType.Unknown;
				}
				// A group counts as addressed if mail is non-empty or proxyAddresses has any
				// value.
				bool hasAddress = !string.IsNullOrEmpty(AdsiHelper.GetAttributeValue<string>(obj, "mail", null, false)) || !AdsiHelper.GetAttributeValues<object>(obj, "proxyAddresses", false).IsNullOrEmpty();
				int groupType;
				try
				{
					// Any failure reading or casting groupType gives Unknown rather than an
					// exception.
					groupType = (int)obj.Get("groupType");
				}
				catch (Exception)
				{
					return AzureADGroupType.Unknown;
				}
				// Tests the highest bit of groupType. Any negative value has it, for example
				// -2147483646, giving Security without an address and MailEnabledSecurity with
				// one. Without the bit, an addressed group is Distribution and an unaddressed one
				// is Unknown.
				if ((groupType & int.MinValue) != 0)
				{
					if (!hasAddress)
					{
						return AzureADGroupType.Security;
					}
					return AzureADGroupType.MailEnabledSecurity;
				}
				else if (!hasAddress)
				{
					return AzureADGroupType.Unknown;
				}
				return AzureADGroupType.Distribution;
			}
			else
			{
				PreCreateAzureADObjectInfo preCreateInfo = PreCreateAzureADObjectInfo.GetFor(obj);
				PreCreateAzureADGroupInfo preCreateAzureADGroupInfo = ((preCreateInfo != null) ? (preCreateInfo as PreCreateAzureADGroupInfo) : null);
				if (preCreateAzureADGroupInfo == null)
				{
					return AzureADGroupType.Unknown;
				}
				return preCreateAzureADGroupInfo.GroupType;
			}
		}

		/// <summary>
		/// Lists the managed on-premises domains synced to the given Azure domain. Throws on a null
		/// or empty domain. Returns null when the domain is not managed or lists no synced domains,
		/// and otherwise a list that may be empty. With an object, names are also limited to the
		/// forest that object is synced with. Without one, or when no forest is known, they are
		/// not.
		/// </summary>
		public IEnumerable<string> GetSyncedOnPremDomains(IAdmObject obj, string domain)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domain, "domain");
			IAdmManagedDomainInfo admManagedDomainInfo;
			if (!ManagedDomains.Domains.TryGetValue(domain, out admManagedDomainInfo))
			{
				return null;
			}
			string[] syncedDomainNames = admManagedDomainInfo.SyncedDomainNames;
			if (syncedDomainNames.IsNullOrEmpty())
			{
				return null;
			}
			HashSet<string> syncedForestDomains = null;
			if (obj != null)
			{
				IEnumerable<string> domainsFromForestAzureObjectSyncedWith = ManagedDomains.GetDomainsFromForestAzureObjectSyncedWith(obj);
				if (domainsFromForestAzureObjectSyncedWith != null)
				{
					// Case-insensitive, so names that differ only in letter case still match.
					syncedForestDomains = new HashSet<string>(domainsFromForestAzureObjectSyncedWith, StringComparer.OrdinalIgnoreCase);
				}
			}
			List<string> syncedDomains = new List<string>();
			foreach (string syncedDomainName in syncedDomainNames)
			{
				// Example: synced names a.com and b.com, with the forest set holding only A.COM.
				// Only a.com is kept, and only if it is itself a managed domain.
				if ((syncedForestDomains == null || syncedForestDomains.Contains(syncedDomainName)) && ManagedDomains.Domains.ContainsKey(syncedDomainName))
				{
					syncedDomains.Add(syncedDomainName);
				}
			}
			return syncedDomains;
		}

		/// <summary>
		/// Tightens existing per-domain rules with rules from another result. It acts only on
		/// on-premises domains present in both dictionaries, and only when the incoming rule
		/// restricts anything. An empty or unrestricted target rule is replaced; otherwise the two
		/// are combined with And. Keys missing from the target are never added.
		/// </summary>
		private void MergeCriteriaForOnPremDomains(Dictionary<string, Criteria> from, Dictionary<string, Criteria> to)
		{
			if (from.IsNullOrEmpty() || to.IsNullOrEmpty())
			{
				return;
			}
			// A null domain list is treated as empty, so nothing is merged.
			HashSet<string> onPremDomains = new HashSet<string>(ManagedDomains.GetOnPremDomains() ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, Criteria> keyValuePair in from)
			{
				if (onPremDomains.Contains(keyValuePair.Key))
				{
					Criteria value = keyValuePair.Value;
					if (value != null && !value.HasNoRestriction())
					{
						Criteria critToMerge;
						if (to.TryGetValue(keyValuePair.Key, out critToMerge))
						{
							if (critToMerge == null || critToMerge.HasNoRestriction())
							{
								to[keyValuePair.Key] = value;
							}
							else
							{
								to[keyValuePair.Key] = critToMerge.And(value, true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// True for an existing object that is an Exchange recipient with mail or a mailbox
		/// enabled. Objects not yet created, and objects that are not IExchangeRecipient, return
		/// false. A null object throws.
		/// </summary>
		private static bool IsUserMailboxOrMailUser(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull<IAdmObject>(obj, "obj");
			if (obj.ObjectInfo.ObjectGuid == Guid.Empty)
			{
				return false;
			}
			IExchangeRecipient exchangeRecipient = obj as IExchangeRecipient;
			if (exchangeRecipient != null)
			{
				ExchangeRecipientInfo recipientInfo = exchangeRecipient.GetRecipientInfo(GetExchangeRecipientInfoOptions.None);
				return recipientInfo.IsMailEnabled() || recipientInfo.IsMailboxEnabled();
			}
			return false;
		}

		/// <summary>
		/// Without an associated Microsoft 365 tenant, the object is not treated as a future
		/// recipient.
		/// </summary>
		private static bool WillBeExchangeOnlineRecipient(IAdmObject obj)
		{
			M365Tenant associatedTenant = M365TenantManager.Instance.GetAssociatedTenant(obj);
			return associatedTenant != null && WillBeExchangeOnlineRecipient(obj, associatedTenant);
		}

		/// <summary>
		/// Predicts from pending licence settings whether Exchange Online will be on. If the
		/// adm-O365AccountLicenses property is absent from the property list, or the new state is
		/// null, the result is false.
		/// </summary>
		private static bool WillBeExchangeOnlineRecipient(IAdmObject obj, M365Tenant tenant)
		{
			IAdmPropertyList admPropertyList = (IAdmPropertyList)obj;
			if (!admPropertyList.HasProperty("adm-O365AccountLicenses"))
			{
				return false;
			}
			AdmM365AccountProperties admM365AccountProperties = new AdmM365AccountProperties(tenant.CreateLicenses());
			admM365AccountProperties.LoadFromPropertyList(admPropertyList);
			bool? exchangeOnlineServiceNewState = admM365AccountProperties.GetExchangeOnlineServiceNewState(tenant);
			return exchangeOnlineServiceNewState.GetValueOrDefault();
		}

		/// <summary>
		/// Looks up the object's synced Azure AD copy, by server and GUID, through the on-premises
		/// connector and reads msExchRecipientTypeDetails. No synced copy gives false. Only the
		/// three listed values give true.
		/// </summary>
		private static bool IsSyncedObjectUserMailboxOrMailUser(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull<IAdmObject>(obj, "obj");
			DirectoryConnectorOperationContext directoryConnectorOperationContext = DirectoryConnectorOperationContext.CreateFromAdmObject(obj);
			AdmSearchResult azureADSyncedObject = DirectoryConnectorProvider.Instance.OnPremiseConnector.GetAzureADSyncedObject(new AdsPath(obj.ObjectInfo.Path.Server, obj.ObjectInfo.ObjectGuid), new string[] { "msExchRecipientTypeDetails" }, true, directoryConnectorOperationContext);
			if (azureADSyncedObject == null)
			{
				return false;
			}
			long value = azureADSyncedObject.GetValue<long>("msExchRecipientTypeDetails");
			return value == 1L || value == 4L || value == 128L;
		}

		/// <summary>
		/// Every member kind without type filters: accounts, SID-less persons and any group. Shared
		/// by the multi-object add-member paths.
		/// </summary>
		public static Criteria CreateAllMembersCriteria()
		{
			Criteria criteria = new Criteria();
			DirectoryObjectRequirementsGroupMembership.AddType.Accounts(criteria);
			DirectoryObjectRequirementsGroupMembership.AddType.Persons(criteria);
			criteria.AddType("group", (CriteriaItem)null);
			return criteria;
		}

		/// <summary>
		/// Chosen by the target passed to a constructor: Members gives AddMember, MemberOf gives
		/// AddToGroup.
		/// </summary>
		private enum OperationType
		{
			AddMember,
			AddToGroup
		}

		/// <summary>
		/// Include keeps groups whose type matches any listed value. Exclude drops groups whose
		/// type matches any listed value.
		/// </summary>
		private enum GroupTypes
		{
			Include,
			Exclude
		}

		/// <summary>
		/// Each helper adds a type entry to the given criteria in place and returns nothing, so one
		/// criteria can gather several types.
		/// </summary>
		private static class AddType
		{
			/// <summary>
			/// Every account-like class, with no property filter.
			/// </summary>
			public static void Accounts(Criteria criteria)
			{
				criteria.AddTypes(new string[]
				{
					"user",
					"computer",
					"adm-RoomMailbox",
					"adm-EquipmentMailbox",
					"adm-LinkedMailbox",
					"msDS-ManagedServiceAccount",
					"msDS-GroupManagedServiceAccount",
					"msDS-DelegatedManagedServiceAccount"
				});
			}

			public static void Persons(Criteria criteria)
			{
				string[] personTypes = new string[] { "contact", "person", "organizationalPerson" };
				for (int i = 0; i < personTypes.Length; i++)
				{
					// Persons are kept only when objectSid is empty, which keeps them apart from
					// the account classes.
					criteria.AddType(personTypes[i], SimpleCriteriaItem.CreateEmpty("objectSid", true));
				}
			}

			/// <summary>
			/// With no built-in exclusion and no types, the group type is added with a null item,
			/// meaning any group. Otherwise the item ANDs a type test with a not-system test.
			/// Example: Include with global and universal and excludeBuiltin true gives (type eq
			/// global OR universal) AND type ne system. Exclude with microsoft 365 gives type ne
			/// microsoft 365.
			/// </summary>
			public static void Groups(Criteria criteria, bool excludeBuiltin, DirectoryObjectRequirementsGroupMembership.GroupTypes mode = DirectoryObjectRequirementsGroupMembership.GroupTypes.Include, params string[] groupTypes)
			{
				CompoundCriteriaItem compoundCriteriaItem = null;
				if (excludeBuiltin || !groupTypes.IsNullOrEmpty())
				{
					CompoundCriteriaItem compoundCriteriaItem2 = new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And
					};
					if (!groupTypes.IsNullOrEmpty())
					{
						compoundCriteriaItem2.Add(mode switch
						{
							DirectoryObjectRequirementsGroupMembership.GroupTypes.Exclude => new SimpleCriteriaItem
							{
								Property = "adm-SearchAttrGroupType",
								Operator = "ne",
								ValueLogicalOperator = LogicalOperator.And
							}.AddValues(groupTypes), 
							_ => new SimpleCriteriaItem
							{
								Property = "adm-SearchAttrGroupType",
								Operator = "eq",
								ValueLogicalOperator = LogicalOperator.Or
							}.AddValues(groupTypes), 
						});
					}
					if (excludeBuiltin)
					{
						compoundCriteriaItem2.Add(SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "system"));
					}
					compoundCriteriaItem = compoundCriteriaItem2;
				}
				criteria.AddType("group", compoundCriteriaItem);
			}

			/// <summary>
			/// Keeps mail-enabled groups and, when excludeM365 is true, removes Microsoft 365
			/// groups.
			/// </summary>
			public static void MailEnabledGroups(bool excludeM365, Criteria criteria)
			{
				CompoundCriteriaItem compoundCriteriaItem = new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And
				};
				compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailEnabled", true));
				if (excludeM365)
				{
					compoundCriteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "microsoft 365"));
				}
				criteria.AddType("group", compoundCriteriaItem);
			}

			/// <summary>
			/// Keeps Microsoft 365 groups, or security groups that are not mail-enabled.
			/// </summary>
			public static void SecurityAndM365Groups(Criteria criteria)
			{
				criteria.AddType("group", new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.Or,
					Items = 
					{
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							Values = { "microsoft 365" }
						},
						new CompoundCriteriaItem
						{
							LogicalOperator = LogicalOperator.And,
							Items = 
							{
								new SimpleCriteriaItem
								{
									Property = "adm-SearchAttrGroupType",
									Operator = "eq",
									Values = { "security" }
								},
								new SimpleCriteriaItem
								{
									Property = "adm-SearchAttrGroupType",
									Operator = "ne",
									Values = { "mail-enabled" }
								}
							}
						}
					}
				});
			}

			/// <summary>
			/// Keeps groups with a non-empty mail or a non-empty proxyAddresses. Either is enough.
			/// </summary>
			public static void GroupsWithEmailOrProxy(Criteria criteria)
			{
				criteria.AddType("group", new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.Or,
					Items = 
					{
						new SimpleCriteriaItem
						{
							Property = "mail",
							Operator = "empty",
							Values = { false }
						},
						new SimpleCriteriaItem
						{
							Property = "proxyAddresses",
							Operator = "empty",
							Values = { false }
						}
					}
				});
			}

			/// <summary>
			/// Keeps groups whose type is security or mail-enabled, except Microsoft 365 groups.
			/// </summary>
			public static void SecurityMailEnabledNotM365Groups(Criteria criteria)
			{
				criteria.AddType("group", new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And,
					Items = 
					{
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							Values = { "security", "mail-enabled" },
							ValueLogicalOperator = LogicalOperator.Or
						},
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrGroupType",
							Operator = "ne",
							Values = { "microsoft 365" }
						}
					}
				});
			}

			/// <summary>
			/// Keeps groups typed security that are not also typed mail-enabled.
			/// </summary>
			public static void SecurityNotMailEnabledGroups(Criteria criteria)
			{
				criteria.AddType("group", new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And,
					Items = 
					{
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							Values = { "security" }
						},
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrGroupType",
							Operator = "ne",
							Values = { "mail-enabled" }
						}
					}
				});
			}

			/// <summary>
			/// Keeps users with a mailbox of any type, or that are mail-enabled.
			/// </summary>
			public static void ExchangeRecipientUsers(Criteria criteria)
			{
				criteria.AddType("user", new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.Or,
					Items = 
					{
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrMailboxType",
							Operator = "eq",
							Values = { "any" }
						},
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrMailEnabled",
							Operator = "eq",
							Values = { true }
						}
					}
				});
			}
		}

		/// <summary>
		/// Each helper returns a criteria to assign back rather than changing its input.
		/// </summary>
		private static class Exclude
		{
			/// <summary>
			/// ANDs in a rule that drops groups with Azure dynamic membership. Other types in the
			/// criteria are not given this rule.
			/// </summary>
			public static Criteria DynamicGroups(Criteria criteria)
			{
				Criteria notDynamicCriteria = new Criteria().AddType("group", SimpleCriteriaItem.CreateNotEqual("adm-AzureDynamicMembership", true));
				return criteria.And(notDynamicCriteria, true);
			}

			/// <summary>
			/// Null or synced objects get an unchanged copy. For an unsynced object, every type is
			/// limited to entries whose onPremisesSyncEnabled is not true.
			/// </summary>
			public static Criteria SyncedObjectsIfObjectNotSynced(IAdmObject obj, Criteria criteria)
			{
				if (obj == null)
				{
					return criteria.Clone();
				}
				if (DirectoryObjectRequirementsBase.AzureOps.IsSynced(obj))
				{
					return criteria.Clone();
				}
				Criteria notSyncedCriteria = new Criteria();
				notSyncedCriteria.AddType("*", SimpleCriteriaItem.CreateNotEqual("onPremisesSyncEnabled", true));
				return notSyncedCriteria.And(criteria, true);
			}

			/// <summary>
			/// Excludes the object itself, matched by its GUID and by its onPremisesObjectGuid, in
			/// both the objectGuid and onPremisesObjectGuid properties. This catches the object and
			/// its synced copy. A null object or empty GUID returns the same instance, not a copy.
			/// </summary>
			public static Criteria Self(IAdmObject self, Criteria criteria)
			{
				if (self == null)
				{
					return criteria;
				}
				Guid objectGuid = self.ObjectInfo.ObjectGuid;
				if (objectGuid == Guid.Empty)
				{
					return criteria;
				}
				byte[] attributeValue = AdsiHelper.GetAttributeValue<byte[]>(self, "onPremisesObjectGuid", null, false);
				// Guid(byte[]) requires exactly 16 bytes and throws ArgumentException for any
				// other length.
				Guid guid = ((attributeValue != null) ? new Guid(attributeValue) : Guid.Empty);
				if (objectGuid == Guid.Empty && guid == Guid.Empty)
				{
					return criteria;
				}
				CompoundCriteriaItem compoundCriteriaItem = new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And
				};
				if (objectGuid != Guid.Empty)
				{
					compoundCriteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("objectGuid", objectGuid));
					compoundCriteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("onPremisesObjectGuid", objectGuid));
				}
				if (guid != Guid.Empty)
				{
					compoundCriteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("objectGuid", guid));
					compoundCriteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("onPremisesObjectGuid", guid));
				}
				// The "*" type applies the exclusion to every object type in the criteria.
				return criteria.And(new Criteria().AddType("*", compoundCriteriaItem), true);
			}
		}
	}
}
