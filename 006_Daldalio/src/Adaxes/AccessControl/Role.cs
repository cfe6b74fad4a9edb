/*
 * Decides which securable objects a role applies to for one user and attaches the role's
 * permissions to them. Each assignment pairs a trustee SID with an activity scope.
 * FilterObjectsByAssignments turns the assignments whose SID matches the user's trustee SIDs, or
 * that use special SIDs such as self, creator owner or manager, into scopes, merges them and
 * filters the objects' DNs through the result. FetchPermissions and
 * IsAssignedForAnySecurableObject both build on that filter, while IsEffectiveFor checks the
 * assignments against an access token alone, with no securable objects. All fields are set once in
 * the constructor.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;

namespace Daldalio.Adaxes.AccessControl
{
	[SuppressMessage(
		"Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Id is single readonly field")]
	internal sealed class Role
	{
		private readonly Guid objectGuid;
		private readonly bool disabled;
		private readonly ReadOnlyCollection<RolePermission> permissions;
		private readonly ReadOnlyCollection<RoleAssignment> assignments;

		// Defines as what activity scope interpret filter by membership BSFs
		private readonly ActivityScopeCalculationContext scopeFilterByMembershipContext;

		public Role(
			Guid objectGuid, bool disabled, List<RolePermission> permissions, List<RoleAssignment> assignments,
			ActivityScopeCalculationContext scopeFilterByMembershipContext)
		{
			this.objectGuid = objectGuid;
			this.disabled = disabled;
			// AsReadOnly wraps the caller's lists rather than copying them, so later changes to
			// those lists show through these properties.
			this.permissions = permissions.AsReadOnly();
			this.assignments = assignments.AsReadOnly();

			this.scopeFilterByMembershipContext = scopeFilterByMembershipContext;
		}

		public ReadOnlyCollection<RoleAssignment> Assignments
		{
			[DebuggerStepThrough]
			get
			{
				return assignments;
			}
		}

		public bool Disabled
		{
			get
			{
				return disabled;
			}
		}

		public Guid ObjectGuid
		{
			[DebuggerStepThrough]
			get
			{
				return objectGuid;
			}
		}

		public ReadOnlyCollection<RolePermission> Permissions
		{
			[DebuggerStepThrough]
			get
			{
				return permissions;
			}
		}

		/// <summary>
		/// Adds to each securable object in the context the permissions of this role that apply to
		/// it. An object qualifies when its DN passes FilterObjectsByAssignments. A permission then
		/// goes to it when the permission's InheritedObjectType is empty or equals the object's
		/// schema class GUID. For example, a permission with an empty InheritedObjectType reaches
		/// every qualifying object, while one tied to a single class GUID reaches only qualifying
		/// objects of that class.
		/// </summary>
		public void FetchPermissions(FetchAccessInfoContext context)
		{
			// With no objects nothing can qualify, so the filtering, which builds scopes and loads
			// the user, is skipped.
			if (context.SecurableObjects.Count == 0)
			{
				return;
			}

			List<string> dnsOfSuitableObjects = FilterObjectsByAssignments(context);

			if (dnsOfSuitableObjects.Count == 0)
			{
				return;
			}

			// A case-insensitive set of the qualifying DNs, so the test for each object below is
			// one lookup instead of a list scan.
			Dictionary<string, bool> dnsDictionary =
				new Dictionary<string, bool>(dnsOfSuitableObjects.Count, StringComparer.InvariantCultureIgnoreCase);

			for (int i = 0; i < dnsOfSuitableObjects.Count; i++)
			{
				dnsDictionary.Add(dnsOfSuitableObjects[i], false);
			}

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (dnsDictionary.ContainsKey(obj.DNAsStringFromDirectory))
				{
					for (int i = 0; i < Permissions.Count; i++)
					{
						// An empty InheritedObjectType means the permission is not limited to one
						// object class.
						if (Permissions[i].InheritedObjectType == Guid.Empty
							|| Permissions[i].InheritedObjectType == obj.ObjectClassSchemaGuid)
						{
							obj.AddPermission(Permissions[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns <see lang="true" /> if this role is assigned for any securable object.
		/// </summary>
		/// <param name="context">Specifies securable objects.</param>
		/// <returns>
		/// <see langword="true" /> if this role is assigned at lease for one
		/// securable object.
		/// </returns>
		/// <seealso cref="RoleAssignment" />
		/// <seealso cref="SecurableObject" />
		public bool IsAssignedForAnySecurableObject(FetchAccessInfoContext context)
		{
			// Same early exit as in FetchPermissions: without securable objects the role counts as
			// not assigned.
			if (context.SecurableObjects.Count == 0)
			{
				return false;
			}

			return FilterObjectsByAssignments(context).Count != 0;
		}

		/// <summary>
		/// Determines wether the role is effective for specified access token.
		/// </summary>
		/// <param name="accessToken">Specifies access token.</param>
		/// <returns>
		/// <see langword="true" /> if is effective.
		/// </returns>
		public bool IsEffectiveFor(AccessToken accessToken)
		{
			// The token's full SID set is built lazily, only when an assignment reaches the
			// general trustee check, and at most once per call.
			HashSet<Sid> allSids = null;

			foreach (RoleAssignment assign in assignments)
			{
				// A self assignment counts only when the token's user can be loaded and lies
				// inside the assignment's scope after value references are resolved against that
				// user. Otherwise the loop moves on to the next assignment.
				if (assign.TrusteeSid.IsWellKnown(WellKnownSidType.SelfSid))
				{
					IAdmObject user = accessToken.GetUser();
					if (user == null)
						continue;

					ActivityScope assignScope = assign.Scope.ResolveValueReferences(user);
					if (!accessToken.UserInfo.IsInScope(assignScope, scopeFilterByMembershipContext))
						continue;

					return true;
				}

				// For the owner, assistant, manager and secretary SIDs, no relation between the
				// user and any object is checked here. Such an assignment counts as soon as its
				// scope has at least one item that is not an exclusion, so a scope made only of
				// excluded items never makes the role effective.
				if (assign.TrusteeSid.Equals(Sid.OwnerSid)
					|| assign.TrusteeSid.Equals(Sid.AssistantSid)
					|| assign.TrusteeSid.Equals(Sid.ManagerSid)
					|| assign.TrusteeSid.Equals(Sid.SecretarySid))
				{
					if (!assign.Scope.ScopeItems.Any(scopeItem => !scopeItem.Exclude))
						continue;

					return true;
				}

				if (allSids == null)
				{
					allSids = accessToken.BuildAllSids();
				}

				// Any other trustee must be one of the token's SIDs, and its scope must also hold
				// a non-excluded item.
				if (!allSids.Contains(assign.TrusteeSid))
				{
					continue;
				}

				if (assign.Scope.ScopeItems.Any(scopeItem => !scopeItem.Exclude))
				{
					return true;
				}
			}

			// Also reached when the role has no assignments.
			return false;
		}

		/// <summary>
		/// Returns DNs of securable objects suitable for this roles
		/// (for which this role is defined in assignments collection).
		/// </summary>
		/// <param name="context">Specifies securable objects.</param>
		/// <returns>List of distinguished names for suitable securable objects.</returns>
		private List<string> FilterObjectsByAssignments(FetchAccessInfoContext context)
		{
			List<string> dnsOfSuitableObjects = new List<string>();

			// Keys are the DNs of all securable objects, the candidates handed to the merged scope
			// at the end. Add throws when two objects have DNs that differ only in case, so the
			// context must hold distinct DNs.
			Dictionary<string, bool> dnsDictionary =
				new Dictionary<string, bool>(context.SecurableObjects.Count, StringComparer.InvariantCultureIgnoreCase);

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				dnsDictionary.Add(obj.DNAsStringFromDirectory, false);
			}

			// scopeToResolve collects the scopes of assignments whose trustee is one of the user's
			// SIDs. standardSids collects the single-object include and exclude items produced by
			// special-SID assignments.
			List<ActivityScope> scopeToResolve = new List<ActivityScope>(Assignments.Count);
			List<ScopeItem> standardSids = new List<ScopeItem>();

			// The user is fetched once and used to resolve value references in every scope below.
			IAdmObject user = context.UserInfo.GetUser();

			for (int i = 0; i < Assignments.Count; i++)
			{
				if (dnsDictionary.Count == 0)
				{
					break;
				}

				RoleAssignment assign = Assignments[i];

				ICollection<string> concernedDNs = null;

				// Special SIDs are not matched against the user's SIDs directly. Each one picks
				// the objects whose own SID, owner, group, managedBy, manager, secretary or
				// assistant relation points at the user. Each of these branches returns a list,
				// even an empty one, so such assignments never fall through to the TrusteeSids
				// check.
				if (assign.TrusteeSid.IsWellKnown(WellKnownSidType.SelfSid))
				{
					concernedDNs = GetDNsBySelfSid(context);
				}
				else if (assign.TrusteeSid.IsWellKnown(WellKnownSidType.CreatorOwnerSid))
				{
					concernedDNs = GetDNsByOwnerSid(context);
				}
				else if (assign.TrusteeSid.IsWellKnown(WellKnownSidType.CreatorGroupSid))
				{
					concernedDNs = GetDNsByGroupSid(context);
				}
				else if (Sid.OwnerSid.Equals(assign.TrusteeSid))
				{
					concernedDNs = GetDNsByPrimaryOwnerSid(context);
				}
				else if (Sid.ManagerSid.Equals(assign.TrusteeSid))
				{
					concernedDNs = GetDNsByManagerSid(context);
				}
				else if (Sid.SecretarySid.Equals(assign.TrusteeSid))
				{
					concernedDNs = GetDNsBySecretarySid(context);
				}
				else if (Sid.AssistantSid.Equals(assign.TrusteeSid))
				{
					concernedDNs = GetDNsByAssistantSid(context);
				}

				if (concernedDNs != null)
				{
					// well known sid
					if (concernedDNs.Count != 0)
					{
						// The assignment's scope is applied only to the objects the special SID
						// picked. DNs returned by GetOnlyExcluded become exclusion items and DNs
						// from GetOnlyIncluded become inclusion items, each naming a single
						// object.
						ActivityScope scope = Assignments[i].Scope;
						scope = scope.ResolveValueReferences(user);
						foreach (string dnToExlude in scope.GetOnlyExcluded(concernedDNs, scopeFilterByMembershipContext))
						{
							SpecificObjectScopeItem scopeItem = new SpecificObjectScopeItem(new DN(dnToExlude), true);
							standardSids.Add(scopeItem);
						}

						foreach (string dnToInclude in scope.GetOnlyIncluded(concernedDNs, scopeFilterByMembershipContext))
						{
							SpecificObjectScopeItem scopeItem = new SpecificObjectScopeItem(new DN(dnToInclude), false);
							standardSids.Add(scopeItem);
						}
					}
				}
				else if (context.TrusteeSids.Contains(assign.TrusteeSid))
				{
					// get sids user trustee
					scopeToResolve.Add(assign.Scope);
				}
			}

			// All single-object items from special SIDs form one extra scope, placed beside the
			// trustee scopes.
			if (standardSids.Count > 0)
			{
				ActivityScope scope = new ActivityScope(standardSids);
				scopeToResolve.Add(scope);
			}

			// The scopes are merged into one and value references are resolved again. Every
			// securable DN is then filtered through the merged scope, and the DNs that pass are
			// the result. With no matching assignment the list stays empty.
			if (scopeToResolve.Count > 0 && dnsDictionary.Count > 0)
			{
				ActivityScope scope = new ActivityScope(scopeToResolve);
				scope = scope.ResolveValueReferences(user);

				ICollection<string> dnsFullyFiltered = scope.FilterByMembership(dnsDictionary.Keys, scopeFilterByMembershipContext);
				dnsOfSuitableObjects.AddRange(dnsFullyFiltered);
			}

			return dnsOfSuitableObjects;
		}

		/// <summary>
		/// Picks objects whose own SID identifies the context's user. Objects without a SID are
		/// skipped.
		/// </summary>
		private static ICollection<string> GetDNsBySelfSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (obj.ObjectSid == null)
					continue;

				if (context.UserInfo.IsSameObject(obj.ObjectSid))
				{
					concernedDNs.Add(obj.DNAsStringFromDirectory);
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Picks objects whose owner SID is one of the user's trustee SIDs. Objects without an
		/// owner SID are skipped.
		/// </summary>
		private static ICollection<string> GetDNsByOwnerSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (obj.OwnerSid == null)
					continue;

				if (context.TrusteeSids.Contains(obj.OwnerSid))
				{
					concernedDNs.Add(obj.DNAsStringFromDirectory);
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Same as the owner check, but for the object's group SID.
		/// </summary>
		private static ICollection<string> GetDNsByGroupSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (obj.GroupSid == null)
					continue;

				if (context.TrusteeSids.Contains(obj.GroupSid))
				{
					concernedDNs.Add(obj.DNAsStringFromDirectory);
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Picks objects where at least one managedBy DN resolves to a SID among the user's trustee
		/// SIDs. DNs that do not resolve are skipped, and the first match ends the scan for that
		/// object.
		/// </summary>
		private static ICollection<string> GetDNsByPrimaryOwnerSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (obj.ManagedByDNs != null)
				{
					bool isMemberOfOwnerGroup = false;

					foreach (string containingObjectDN in obj.ManagedByDNs)
					{
						Sid dnSid = context.ResolveContainingObjectDN(containingObjectDN);
						if (dnSid != null && context.TrusteeSids.Contains(dnSid))
						{
							isMemberOfOwnerGroup = true;
							break;
						}
					}

					if (isMemberOfOwnerGroup)
					{
						concernedDNs.Add(obj.DNAsStringFromDirectory);
					}
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Picks objects whose single manager DN resolves to one of the user's trustee SIDs. An
		/// empty or missing manager DN is skipped.
		/// </summary>
		private static ICollection<string> GetDNsByManagerSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (!string.IsNullOrEmpty(obj.ManagerDN))
				{
					Sid dnSid = context.ResolveContainingObjectDN(obj.ManagerDN);
					if (dnSid != null && context.TrusteeSids.Contains(dnSid))
					{
						concernedDNs.Add(obj.DNAsStringFromDirectory);
					}
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Works like the managedBy check, but over the secretary DNs.
		/// </summary>
		private static ICollection<string> GetDNsBySecretarySid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (obj.SecretaryDNs != null)
				{
					bool isMemberOfSecretaryGroup = false;

					foreach (string containingObjectDN in obj.SecretaryDNs)
					{
						Sid dnSid = context.ResolveContainingObjectDN(containingObjectDN);
						if (dnSid != null && context.TrusteeSids.Contains(dnSid))
						{
							isMemberOfSecretaryGroup = true;
							break;
						}
					}

					if (isMemberOfSecretaryGroup)
					{
						concernedDNs.Add(obj.DNAsStringFromDirectory);
					}
				}
			}

			return concernedDNs;
		}

		/// <summary>
		/// Works like the manager check, but for the single assistant DN.
		/// </summary>
		private static ICollection<string> GetDNsByAssistantSid(FetchAccessInfoContext context)
		{
			List<string> concernedDNs = new List<string>();

			foreach (SecurableObject obj in context.SecurableObjects)
			{
				if (!string.IsNullOrEmpty(obj.AssistantDN))
				{
					Sid dnSid = context.ResolveContainingObjectDN(obj.AssistantDN);
					if (dnSid != null && context.TrusteeSids.Contains(dnSid))
					{
						concernedDNs.Add(obj.DNAsStringFromDirectory);
					}
				}
			}

			return concernedDNs;
		}
	}
}
