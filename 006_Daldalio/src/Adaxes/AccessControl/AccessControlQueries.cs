/*
 * Runs directory searches over the role objects and role assignments held in the backend's
 * AccessControlRoles container. It can find the assignments that apply to a trustee, find the
 * assignments whose activity scope covers a given object, collect the permissions inherited
 * through parent roles, and check whether one role is assigned to a trustee over one object. Each
 * search is built from Criteria trees with DirectorySearcherBuilder. The stored
 * adm-ActivityScopeItems strings of each assignment are turned into an ActivityScope and tested
 * before a result is kept. The only shared state is a property-set map that maps property-set
 * GUIDs to attribute GUIDs; it is built once under a lock on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.AccessControl
{
	#region AccessControlQueries

	/// <summary>
	/// Provides static methods for directory searches related to role-based access management.
	/// </summary>
	internal static class AccessControlQueries
	{
		#region Fields

		/// <summary>
		/// Rights mask made of the read-control, list, read-property and list-object bits, combined
		/// into one value.
		/// </summary>
		internal const ADS_RIGHTS_ENUM GenericReadRights = ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL
			| ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT;

		/// <summary>
		/// Rights mask made of read-control, self and write-property.
		/// </summary>
		internal const ADS_RIGHTS_ENUM GenericWriteRights = ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;
		/// <summary>
		/// Rights mask made of read-control and list only.
		/// </summary>
		internal const ADS_RIGHTS_ENUM GenericExecuteRights = ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL
			| ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST;

		/// <summary>
		/// Union of every individual right listed here plus the extra raw bits cast in at the end;
		/// any change to the other masks does not change this one.
		/// </summary>
		internal const ADS_RIGHTS_ENUM GenericAllRights = ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE
			| ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL
			| ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC
			| ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD
			| ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT
			| ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS
			| (ADS_RIGHTS_ENUM)0xE00;

		// Use lazy initialization instead of a static field initializer to avoid performance penalty in cases,
		// when BuildPropertySetsMap() is not helpful.
		private static Dictionary<Guid, Guid[]> propertySetsMap;

		/// <summary>
		/// Maps each property-set GUID to the GUIDs of the attributes it covers. The map is built
		/// on first access through double-checked locking and then reused for the life of the
		/// process.
		/// </summary>
		internal static Dictionary<Guid, Guid[]> PropertySetsMap
		{
			get
			{
				// The unlocked check lets every access after initialization skip the lock.
				if (propertySetsMap == null)
				{
					lock (syncRoot)
					{
						// Checked again inside the lock, so that when several threads pass the
						// first check together, only the first of them builds the map.
						if (propertySetsMap == null)
						{
							var map = BuildPropertySetsMap();
							// The barrier makes the filled dictionary visible before the non-null
							// reference is published, so a thread that skips the lock never sees a
							// half-built map.
							Thread.MemoryBarrier();
							// If BuildPropertySetsMap throws, this assignment never runs and the
							// field stays null, so the next access tries the build again.
							propertySetsMap = map;
						}
					}
				}

				return propertySetsMap;
			}
		}

		/// <summary>
		/// Guards only the one-time build of propertySetsMap.
		/// </summary>
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Used as the value of the Microsoft365AccountProperties entry in the property-set map.
		/// </summary>
		private static readonly Guid[] m365AccountProperties =
		[
			AttributeGuids.AdmO365AccountLocation,
			AttributeGuids.AdmO365AccountLicenses,
			AttributeGuids.AdmO365AccountBlocked,
			AttributeGuids.AdmO365AccountInitialPassword,
		];

		#endregion


		#region Methods

		/// <summary>
		/// Returns the assignments whose trustee matches the trustee's own SID or any SID from its
		/// access token. For a non-group trustee it also returns the SELF assignments whose scope
		/// includes that user. Only assignments that have a role and at least one include scope
		/// item are kept. propertiesToLoad may be null or empty.
		/// </summary>
		public static ICollection<AdmSearchResult> GetAssignedRoleAssignments(IAdmObject trustee,
			string[] propertiesToLoad)
		{
			if (trustee == null)
			{
				throw new ArgumentNullException("trustee");
			}

			var roleAssignments = new List<AdmSearchResult>();

			Sid trusteeSid;

			// A trustee without objectSid, such as an object that is not a security principal,
			// yields an empty list. Any other COM error is rethrown.
			try
			{
				trusteeSid = new Sid((byte[])trustee.Get("objectSid"));
			}
			catch (COMException error)
			{
				const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
				if (error.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
				{
					// The trustee has no SID.
					return roleAssignments;
				}

				throw;
			}

			// Groups are handled differently in two ways: SELF assignments are not looked up for
			// them, and the Everyone and Authenticated Users SIDs in their token are ignored.
			bool isGroup = StringComparer.OrdinalIgnoreCase.Equals(
				AdsiHelper.GetObjectClassName(trustee), "group");
			var accessToken = AccessTokenFactory.Instance.GetAccessToken(trusteeSid);

			IList<string> assignmentsWithSelfTrustee = null;
			// SELF assignments are resolved against the token's user, so this lookup applies only
			// to non-group trustees.
			if (!isGroup)
			{
				assignmentsWithSelfTrustee = GetAssignedAssignmentsWithSelfTrustee(accessToken);
			}

			// Each way the trustee can match goes into this OR group. Later the group is ANDed
			// with the has-a-role condition.
			var trusteeSearchCriteria = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.Or };

			// The distinguishedName clause is added only when at least one SELF assignment applied
			// to the user, so that the clause never has an empty value list.
			if (assignmentsWithSelfTrustee != null && assignmentsWithSelfTrustee.Count > 0)
			{
				var criteriaItem = new SimpleCriteriaItem
				{
					Property = "distinguishedName",
					Operator = "eq",
					ValueLogicalOperator = LogicalOperator.Or
				};
				criteriaItem.AddValues(assignmentsWithSelfTrustee);
				trusteeSearchCriteria.Add(criteriaItem);
			}

			// The trustee's own SID is always one of the alternatives, even when the token yields
			// no SIDs.
			trusteeSearchCriteria.Add(new SimpleCriteriaItem
			{
				Property = "adm-TrusteeSid",
				Operator = "eq",
				Values = { trusteeSid }
			});

			foreach (var trusteeSid2 in accessToken.BuildAllSids())
			{
				if (isGroup
					&& (trusteeSid2.IsWellKnown(WellKnownSidType.WorldSid)
						|| trusteeSid2.IsWellKnown(WellKnownSidType.AuthenticatedUserSid)))
				{
					// Everyone and Authenticated Users should not take effect on role assignments
					continue;
				}

				CriteriaItem criteriaItem;
				// Builtin SIDs are the same in every domain. They are matched only together with
				// the stored trustee domain SID, so that a builtin group of one domain does not
				// match assignments made for another.
				if (trusteeSid2 is FullQualifiedBuiltinSid builtinSid)
				{
					criteriaItem = new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
						{
							new SimpleCriteriaItem
							{
								Property = "adm-TrusteeSid",
								Operator = "eq",
								Values = { builtinSid }
							},
							new SimpleCriteriaItem
							{
								Property = "adm-TrusteeDomainSid",
								Operator = "eq",
								Values = { new Sid(builtinSid.DomainSid) }
							}
						}
					};
				}
				else
				{
					criteriaItem = new SimpleCriteriaItem
					{
						Property = "adm-TrusteeSid",
						Operator = "eq",
						Values = { trusteeSid2 }
					};
				}

				trusteeSearchCriteria.Add(criteriaItem);
			}

			// Targets adm-RoleAssignment objects: the role must be set AND one of the trustee
			// alternatives must match.
			var searchCriteria = new global::Daldalio.Adaxes.Directory.Criteria.Criteria(
				new Dictionary<string, CompoundCriteriaItem>()
				{
					{
						"adm-RoleAssignment", new CompoundCriteriaItem
						{
							LogicalOperator = LogicalOperator.And,
							Items =
							{
								// skip invalid assignments
								new SimpleCriteriaItem
								{
									// "empty" with the value false requires the assignment to have
									// a role value.
									Property = "adm-AssignmentRole",
									Operator = "empty",
									Values = { false }
								},
								trusteeSearchCriteria
							}
						}
					}
				});
			// adm-ActivityScopeItems is always loaded, because the loop below needs it, whether or
			// not the caller asked for it.
			var searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
				.AddPropertiesToLoad("adm-ActivityScopeItems")
				.Criteria(searchCriteria).Build();
			// Caller properties are added to the built searcher before enumeration starts the
			// search.
			if (!propertiesToLoad.IsNullOrEmpty())
			{
				searcher.SearchParameters.PropertiesToLoad.AddRange(propertiesToLoad);
			}

			foreach (AdmSearchResult roleAssignment in searcher)
			{
				// An assignment without any stored scope items is left out of the result.
				if (roleAssignment.Properties.Contains("adm-ActivityScopeItems"))
				{
					var scopeItemsStrings = new List<string>();
					foreach (string scopeItemString in roleAssignment.Properties["adm-ActivityScopeItems"].Values)
					{
						scopeItemsStrings.Add(scopeItemString);
					}

					var scope = new ActivityScope(scopeItemsStrings);

					// Example: a scope made only of exclude items fails Any(!Exclude) and is
					// skipped. A scope with one include item and one exclude item passes.
					if (!scope.ScopeItems.Any(x => !x.Exclude))
					{
						// Assignment with exclude(s) only never appropriate for role assignments search
						continue;
					}

					roleAssignments.Add(roleAssignment);
				}
			}
			return roleAssignments;
		}

		// Method GetAssignedAssignmentsWithSelfTrustee
		private static IList<string> GetAssignedAssignmentsWithSelfTrustee(AccessToken accessToken)
		{
			// Finds valid assignments whose trustee is the well-known SELF SID. The DNs of those
			// whose scope includes the token's user are returned.
			var roleAssignmentsWithSelfTrusteeCriteria = new global::Daldalio.Adaxes.Directory.Criteria.Criteria(
				new Dictionary<string, CompoundCriteriaItem>()
				{
					{
						"adm-RoleAssignment", new CompoundCriteriaItem
						{
							LogicalOperator = LogicalOperator.And,
							Items =
							{
								// skip invalid assignments
								new SimpleCriteriaItem
								{
									Property = "adm-AssignmentRole",
									Operator = "empty",
									Values = { false }
								},
								new SimpleCriteriaItem
								{
									Property = "adm-TrusteeSid",
									Operator = "eq",
									Values = { new Sid(WellKnownSidType.SelfSid) }
								}
							}
						}
					}
				});

			var selfAssignmentsSearcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
				.AddPropertiesToLoad("adm-ActivityScopeItems")
				.Criteria(roleAssignmentsWithSelfTrusteeCriteria)
				.Build();

			var assignmentsWithSelfTrustee = new List<string>();

			// Without a user object no SELF scope can be evaluated, so an empty list is returned
			// before the search is enumerated.
			IAdmObject user = accessToken.GetUser();
			if (user == null)
			{
				// In this case there is no need to iterate through role assignments, they will never be appropriate.
				return assignmentsWithSelfTrustee;
			}

			foreach (AdmSearchResult roleAssignment in selfAssignmentsSearcher)
			{
				if (roleAssignment.Properties.Contains("adm-ActivityScopeItems"))
				{
					var scopeItemsStrings = new List<string>(
						capacity: roleAssignment.Properties["adm-ActivityScopeItems"].Values.Count);
					foreach (string scopeItemString in roleAssignment.Properties["adm-ActivityScopeItems"].Values)
					{
						scopeItemsStrings.Add(scopeItemString);
					}

					var scope = new ActivityScope(scopeItemsStrings);

					// Value references inside the scope are resolved against this user before the
					// membership test, so the same assignment can match different users.
					scope = scope.ResolveValueReferences(user);

					// Membership is tested against the token's user info with the default
					// calculation context.
					if (!accessToken.UserInfo.IsInScope(scope, ActivityScopeCalculationContext.Default))
					{
						// Skip role assignment which is not appropriate in context of the user
						continue;
					}

					// The DN is returned, not the search result, because the caller only uses it
					// as a distinguishedName criteria value.
					assignmentsWithSelfTrustee.Add(roleAssignment.AdsPath.DN);
				}
			}
			return assignmentsWithSelfTrustee;
		}

		/// <summary>
		/// Returns the assignments of enabled roles whose activity scope contains securableObject.
		/// This takes two searches: first the enabled role DNs, then the assignments that reference
		/// them.
		/// </summary>
		public static ICollection<AdmSearchResult> GetEffectiveRoleAssignments(IAdmObject securableObject,
			string[] propertiesToLoad)
		{
			var assignments = new List<AdmSearchResult>();
			var enabledRoleDNs = FindEnabledRoleDNs();
			// With no enabled roles, the method returns at once, so it never builds an OR clause
			// with no values.
			if (enabledRoleDNs.Count == 0)
			{
				return assignments;
			}

			// Any assignment whose adm-AssignmentRole equals one of the enabled role DNs matches.
			var effectiveAssignmentsCriteria = new global::Daldalio.Adaxes.Directory.Criteria.Criteria(
				new Dictionary<string, CompoundCriteriaItem>()
				{
					{
						"adm-RoleAssignment", new CompoundCriteriaItem
						{
							Items =
							{
								new SimpleCriteriaItem
								{
									Property = "adm-AssignmentRole",
									Operator = "eq",
									ValueLogicalOperator = LogicalOperator.Or
								}.AddValues(enabledRoleDNs)
							}
						}
					}
				});
			var searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
				.AddPropertiesToLoad("adm-ActivityScopeItems")
				.Criteria(effectiveAssignmentsCriteria).Build();
			if (propertiesToLoad != null && propertiesToLoad.Length > 0)
			{
				searcher.SearchParameters.PropertiesToLoad.AddRange(propertiesToLoad);
			}

			// The user used to resolve scope value references comes from the securable object's
			// client context. It stays null when there is no context or no access token.
			IAdmObject user = null;
			var clientContext = securableObject.ObjectInfo.ClientContext;
			if (clientContext != null && clientContext.AccessToken != null)
			{
				user = securableObject.ObjectInfo.ClientContext.AccessToken.GetUser();
			}

			foreach (AdmSearchResult roleAssignment in searcher)
			{
				if (roleAssignment.Properties.Contains("adm-ActivityScopeItems"))
				{
					// Assignments without stored scope items are never added.
					IList scopeItems = roleAssignment.Properties["adm-ActivityScopeItems"].Values;
					var scopeItemsStrings = new List<string>(capacity: scopeItems.Count);
					foreach (string scopeItemString in scopeItems)
					{
						scopeItemsStrings.Add(scopeItemString);
					}

					var scope = new ActivityScope(scopeItemsStrings);

					// securableObject must also implement IAdmTop, or the cast throws
					// InvalidCastException.
					if (scope.ResolveValueReferences(user).IsInScope((IAdmTop)securableObject))
					{
						assignments.Add(roleAssignment);
					}
				}
			}

			return assignments;
		}

		/// <summary>
		/// Collects the adm-RolePermissions values of every role reachable through adm-ParentRoles
		/// from the given role, but not the role's own permissions. The values come back as one
		/// flat array in depth-first order.
		/// </summary>
		public static object[] GetRoleInheritedPermissions(AdsPath rolePath)
		{
			if (rolePath == null)
			{
				throw new ArgumentNullException("rolePath");
			}

			// Only the keys are used. They mark roles whose parents were already searched, so that
			// a cycle of parent roles ends.
			var processedRoles = new Dictionary<DN, bool>();
			var result = new ArrayList();
			GetRoleInheritedPermissions(new DN(rolePath.DN), processedRoles, result);
			return result.ToArray();
		}

		// GetRoleInheritedPermissions
		private static void GetRoleInheritedPermissions(DN roleDN, Dictionary<DN, bool> processedRoles,
			ArrayList result)
		{
			// Add throws on a duplicate key. Recursive calls are made only after a ContainsKey
			// check, and the first call uses a fresh dictionary.
			processedRoles.Add(roleDN, false);
			// The search is attribute-scoped on adm-ParentRoles, so each result is an object that
			// this role lists as a parent.
			var searcher = DirectorySearcherBuilder
				.Default(new AdsPath(BackendInfo.Instance.Server, roleDN.ToString()))
				.AttributeScope("adm-ParentRoles")
				.AddPropertiesToLoad("adm-RolePermissions", "adm-ParentRoles")
				.Build();

			foreach (AdmSearchResult researchResult in searcher)
			{
				var parentRoleDN = new DN(researchResult.AdsPath.DN);
				// A parent already visited is skipped. Example: if A lists B and B lists A,
				// starting at A visits B, and B's result for A is skipped.
				if (processedRoles.ContainsKey(parentRoleDN))
				{
					continue;
				}

				if (researchResult.Properties.Contains("adm-RolePermissions"))
				{
					// A parent's permissions are added before its own parents are searched.
					// Example: with R, parent P1 and P1's parent P2, the result holds P1's values,
					// then P2's.
					result.AddRange(researchResult.Properties["adm-RolePermissions"].Values);
				}
				// The method recurses only into parents that have parents of their own. A parent
				// without parents is never marked in processedRoles.
				if (researchResult.Properties.Contains("adm-ParentRoles"))
				{
					GetRoleInheritedPermissions(parentRoleDN, processedRoles, result);
				}
			}
		}

		// Method IsRoleAssigned
		public static bool IsRoleAssigned(IAdmRole admRole, IAdmObject trustee,
			IAdmObject admSecurableObject)
		{
			// All three arguments are required. The method returns true when the cached role with
			// the same GUID as admRole is assigned to the trustee over the securable object, and
			// false when the object, the role or an unbound representation of the object cannot be
			// found.
			if (admRole == null)
			{
				throw new ArgumentNullException("admRole");
			}
			if (trustee == null)
			{
				throw new ArgumentNullException("trustee");
			}
			if (admSecurableObject == null)
			{
				throw new ArgumentNullException("admSecurableObject");
			}

			var roleObject = (IAdmObject)admRole;
			try
			{
				IAdmObject admObject = trustee.AsNonPipelined();
				IAdmObject admObject2 = admSecurableObject.AsNonPipelined();
				// Here a trustee without objectSid is not handled as an empty result. The
				// COMException falls to the catch below and is rethrown unless it carries the
				// no-such-object code.
				var trusteeSid = new Sid((byte[])admObject.Get("objectSid"));

				bool objectBound = false;
				// A bound object gets its path refreshed first. If the refresh throws a
				// COMException, the object is handled as unbound.
				if (admObject2.ObjectInfo.Bound)
				{
					try
					{
						((IAdmTop)admObject2).UpdateAdsPath();
						objectBound = true;
					}
					catch (COMException)
					{
						objectBound = false;
					}
				}

				List<SecurableObject> securableObjects;

				// Bound case: the object is fetched by DN from its own server. No match means no
				// assignment.
				if (objectBound)
				{
					string distinguishedName = (string)admObject2.Get("distinguishedName");
					var sofo = new SecurableObjectFetcher(ServerInfoFactory.GetServerInfo(admObject2.ObjectInfo.Path.Server),
						new[] { new DN(distinguishedName) }, null);
					securableObjects = sofo.FetchObjects();
					if (securableObjects.Count == 0)
					{
						return false;
					}
				}
				else
				{
					// Unbound case: only an object addressed by SID can be represented; any other
					// object gives false.
					securableObjects = new List<SecurableObject>(capacity: 1);
					SecurableObject securableObject = CreateUnboundSecurableObject(admObject2);
					if (securableObject != null)
					{
						securableObjects.Add(securableObject);
					}
					else
					{
						return false;
					}
				}

				// Exactly one securable object is present at this point, so index 0 is always
				// valid.
				var securableObject2 = securableObjects[0];

				var rolesCollection = RolesCache.Instance.Roles;

				// The role is looked up in RolesCache by its object GUID. A role missing from the
				// cache is treated as not assigned.
				var filter = new RoleFilter[] { new RoleGuidRoleFilter(roleObject.ObjectInfo.ObjectGuid) };
				var list = RoleFilter.FilterRoles(rolesCollection, filter);
				if (list.Count == 0)
				{
					return false;
				}

				var accessToken = AccessTokenFactory.Instance.GetAccessToken(trusteeSid);
				// The context carries the trustee's access token and the single securable object,
				// and the role decides from them.
				var context = new FetchAccessInfoContext(accessToken);
				context.SecurableObjects.Add(securableObject2);

				var role = list[0];
				return role.IsAssignedForAnySecurableObject(context);
			}
			catch (COMException error)
			{
				// The Win32 no-such-object code is converted to an HRESULT for the comparison. An
				// object that has disappeared gives false, not an exception.
				const int ERROR_DS_NO_SUCH_OBJECT = 8240;
				if (error.ErrorCode == ComHresult.FromWin32(ERROR_DS_NO_SUCH_OBJECT))
				{
					// The object does not exist.
					return false;
				}

				throw;
			}
		}

		// CreateUnboundSecurableObject
		private static SecurableObject CreateUnboundSecurableObject(IAdmObject admObject)
		{
			// Only a SID-based path can stand in for an object that is not bound. Any other path
			// type returns null.
			if (admObject.ObjectInfo.Path.PathType != AdsPathType.Sid)
			{
				return null;
			}

			// The path's DN is the only value carried; every other field is empty or null.
			return new SecurableObject(admObject.ObjectInfo.Path.DN, Guid.Empty, null, null, null,
				null, null, null, null);
		}

		/// <summary>
		/// Returns the DNs of the roles in AccessControlRoles that are not disabled.
		/// </summary>
		private static ICollection<string> FindEnabledRoleDNs()
		{
			var enabledRolesCriteria = new global::Daldalio.Adaxes.Directory.Criteria.Criteria(
				new Dictionary<string, CompoundCriteriaItem>()
				{
					{
						"adm-Role", new CompoundCriteriaItem
						{
							Items =
							{
								new SimpleCriteriaItem
								{
									// The criteria excludes the value false rather than requiring
									// true.
									Property = "adm-Enabled",
									Operator = "ne",
									Values = { false }
								}
							}
						}
					}
				});

			// No attributes are loaded, because only the DN of each result is used.
			var searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
				.DoNotLoadProperties()
				.Criteria(enabledRolesCriteria)
				.Build();
			var roleDNs = new List<string>();
			foreach (AdmSearchResult roleResult in searcher)
			{
				// These DNs are later compared with the adm-AssignmentRole values of assignments.
				roleDNs.Add(roleResult.AdsPath.DN);
			}

			return roleDNs;
		}

		// BuildPropertySetsMap
		private static Dictionary<Guid, Guid[]> BuildPropertySetsMap()
		{
			// Dictionary.Add throws on a duplicate key, so each PropertySets key may appear only
			// once here. A throw leaves propertySetsMap null.
			var map = new Dictionary<Guid, Guid[]>();

			map.Add(PropertySets.DnsHostNameAttributes,
				new[] {
					new Guid("72e39547-7b18-11d1-adef-00c04fd8d5cd"),
					new Guid("80863791-dbe9-4eb8-837e-7f0ab55d9ac7")
				});
			map.Add(PropertySets.DomainOtherParameters,
				new[] {
					new Guid("bf96795e-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967977-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679c5-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679ea-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a33-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a34-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a61-0de6-11d0-a285-00aa003049e2")
				});
			map.Add(PropertySets.DomainPassword,
				new[] {
					new Guid("bf9679a4-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679a5-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679a6-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679bb-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679c2-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679c3-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a09-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a0b-0de6-11d0-a285-00aa003049e2")
				});
			// This set is kept in the map but maps to no attributes.
			map.Add(PropertySets.EmailInformation,
				new Guid[] { });
			map.Add(PropertySets.GeneralInformation,
				new[] {
					new Guid("bf967919-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967938-0de6-11d0-a285-00aa003049e2"),
					new Guid("5fd42471-1262-11d0-a060-00aa006c33ed"),
					new Guid("bf967953-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679e8-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a00-0de6-11d0-a285-00aa003049e2"),
					new Guid("3e0abfd0-126a-11d0-a060-00aa006c33ed"),
					new Guid("6e7b626c-64f2-11d0-afd2-00c04fd930c9"),
					new Guid("c3dbafa6-33df-11d2-98b2-0000f87a57d4"),
					new Guid("bf967984-0de6-11d0-a285-00aa003049e2"),
					new Guid("17eb4278-d167-11d0-b002-0000f80367c1"),
					new Guid("bf967a6a-0de6-11d0-a285-00aa003049e2"),
					new Guid("0bb0fca0-1e89-429f-901a-1413894d9f59")
				});
			map.Add(PropertySets.Membership,
				new[] {
					new Guid("bf967991-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679c0-0de6-11d0-a285-00aa003049e2")
				});
			map.Add(PropertySets.PersonalInformation,
				new[] {
					new Guid("f0f8ff84-1191-11d0-a060-00aa006c33ed"),
					new Guid("16775781-47f3-11d1-a9c3-0000f80367c1"),
					new Guid("0296c11c-40da-11d1-a9c0-0000f80367c1"),
					new Guid("bf96793e-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967945-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967974-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf96798d-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679a2-0de6-11d0-a285-00aa003049e2"),
					new Guid("9a0dc33c-c100-11d1-bbc5-0080c76670c0"),
					new Guid("9a0dc33b-c100-11d1-bbc5-0080c76670c0"),
					new Guid("16775858-47f3-11d1-a9c3-0000f80367c1"),
					new Guid("0296c11d-40da-11d1-a9c0-0000f80367c1"),
					new Guid("f0f8ffa2-1191-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ffa1-1191-11d0-a060-00aa006c33ed"),
					new Guid("4d146e4b-48d4-11d1-a9c3-0000f80367c1"),
					new Guid("4d146e4a-48d4-11d1-a9c3-0000f80367c1"),
					new Guid("0296c11f-40da-11d1-a9c0-0000f80367c1"),
					new Guid("0296c11e-40da-11d1-a9c0-0000f80367c1"),
					new Guid("f0f8ffa3-1191-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ffa5-1191-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ffa4-1191-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ffa6-1191-11d0-a060-00aa006c33ed"),
					new Guid("bf9679f7-0de6-11d0-a285-00aa003049e2"),
					new Guid("8d3bca50-1d7e-11d0-a081-00aa006c33ed"),
					new Guid("bf9679fb-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679fc-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679fd-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679fe-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a10-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a39-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a3a-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a49-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a4a-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a4b-0de6-11d0-a285-00aa003049e2"),
					new Guid("0296c121-40da-11d1-a9c0-0000f80367c1"),
					new Guid("bf967a69-0de6-11d0-a285-00aa003049e2"),
					new Guid("9a9a021f-4a5b-11d1-a9c3-0000f80367c1"),
					new Guid("9a9a0220-4a5b-11d1-a9c3-0000f80367c1"),
					new Guid("e16a9db2-403c-11d1-a9c0-0000f80367c1"),
					new Guid("bf967a7b-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a7f-0de6-11d0-a285-00aa003049e2"),
					new Guid("5fd42471-1262-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ffa7-1191-11d0-a060-00aa006c33ed"),
				});
			map.Add(PropertySets.PublicInformation,
				new[] {
					new Guid("6d05fb41-246b-11d0-a9c8-00aa006c33ed"),
					new Guid("9a7ad940-ca53-11d1-bbd0-0080c76670c0"),
					new Guid("9a7ad941-ca53-11d1-bbd0-0080c76670c0"),
					new Guid("9a7ad942-ca53-11d1-bbd0-0080c76670c0"),
					new Guid("9a7ad943-ca53-11d1-bbd0-0080c76670c0"),
					new Guid("00fbf30c-91fe-11d1-aebc-0000f80367c1"),
					new Guid("bf96793f-0de6-11d0-a285-00aa003049e2"),
					new Guid("f0f8ff88-1191-11d0-a060-00aa006c33ed"),
					new Guid("bf96794f-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967950-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967954-0de6-11d0-a285-00aa003049e2"),
					new Guid("fe6136a0-2073-11d0-a9c2-00aa006c33ed"),
					new Guid("bf967961-0de6-11d0-a285-00aa003049e2"),
					new Guid("f0f8ff8e-1191-11d0-a060-00aa006c33ed"),
					new Guid("f0f8ff90-1191-11d0-a060-00aa006c33ed"),
					new Guid("28630ebc-41d5-11d1-a9c1-0000f80367c1"),
					new Guid("bf9679b5-0de6-11d0-a285-00aa003049e2"),
					new Guid("800d94d7-b7a1-42a1-b14d-7cae1423d07f"),
					new Guid("c4af1073-ee50-4be0-b8c0-89a41fe99abe"),
					new Guid("e185d243-f6ce-4adb-b496-b0c005d7823c"),
					new Guid("bf9679e4-0de6-11d0-a285-00aa003049e2"),
					new Guid("26d97369-6070-11d1-a9c6-0000f80367c1"),
					new Guid("bf9679e5-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679e7-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679ef-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679f0-0de6-11d0-a285-00aa003049e2"),
					new Guid("0296c123-40da-11d1-a9c0-0000f80367c1"),
					new Guid("bf967a06-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a0e-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a1c-0de6-11d0-a285-00aa003049e2"),
					new Guid("f3a64788-5306-11d1-a9c5-0000f80367c1"),
					new Guid("3e74f60e-3e73-11d1-a9c0-0000f80367c1"),
					new Guid("bf967a41-0de6-11d0-a285-00aa003049e2"),
					new Guid("e0fa1e62-9b45-11d0-afdd-00c04fd930c9"),
					new Guid("f0f8ffa7-1191-11d0-a060-00aa006c33ed"),
					new Guid("bf967a55-0de6-11d0-a285-00aa003049e2"),
					new Guid("28630ebb-41d5-11d1-a9c1-0000f80367c1"),
				});
			map.Add(PropertySets.RasInformation,
				new[] {
					new Guid("db0c9085-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("db0c908a-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("db0c909c-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("db0c90a4-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("db0c90a9-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("db0c90b6-c1f2-11d1-bbc5-0080c76670c0"),
					new Guid("b7c69e6d-2cc7-11d2-854e-00a0c983f608"),
					new Guid("46a9b11d-60ae-405a-b7e8-ff8a58d456d2"),
					new Guid("040fc392-33df-11d2-98b2-0000f87a57d4")
				});
			map.Add(PropertySets.UserAccountRestrictions,
				new[] {
					new Guid("bf967915-0de6-11d0-a285-00aa003049e2"),
					new Guid("2cc4b836-b63f-4940-8d23-ea7acf06af56"),
					new Guid("bf967a0a-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a68-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a6d-0de6-11d0-a285-00aa003049e2")
				});
			map.Add(PropertySets.UserLogon,
				new[] {
					new Guid("bf96792e-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967985-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967986-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967996-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967997-0de6-11d0-a285-00aa003049e2"),
					new Guid("c0e20a04-0e5a-4ff3-9482-5efeaecd7060"),
					new Guid("bf9679aa-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679ab-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679ac-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf967a05-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679a8-0de6-11d0-a285-00aa003049e2"),
					new Guid("bf9679d7-0de6-11d0-a285-00aa003049e2"),
				});
			map.Add(PropertySets.WebInformation,
				new[] {
					new Guid("bf967a7a-0de6-11d0-a285-00aa003049e2"),
					new Guid("9a9a0221-4a5b-11d1-a9c3-0000f80367c1")
				});
			// The Exchange entries use the GUID arrays from ExchangePropertySets directly instead
			// of inline lists.
			map.Add(PropertySets.ExchangeProperties, ExchangePropertySets.AllPropertiesGuids);
			map.Add(PropertySets.ExchangeGeneralProperties, ExchangePropertySets.GeneralPropertiesGuids);
			map.Add(PropertySets.ExchangeEmailAddressesProperties, ExchangePropertySets.EmailAddressesPropertiesGuids);
			map.Add(PropertySets.ExchangeSendAsProperties, ExchangePropertySets.SendAsPropertiesGuids);
			map.Add(PropertySets.ExchangeSendOnBehalfProperties, ExchangePropertySets.SendOnBehalfPropertiesGuids);
			map.Add(PropertySets.ExchangeMailboxRightsProperties, ExchangePropertySets.MailboxRightsPropertiesGuids);
			map.Add(PropertySets.ExchangeMailTipProperties, ExchangePropertySets.MailTipPropertiesGuids);
			map.Add(PropertySets.ExchangeDeliveryOptionsProperties, ExchangePropertySets.DeliveryOptionsPropertiesGuids);
			map.Add(PropertySets.ExchangeMessageDeliveryRestrictionsProperties,
				ExchangePropertySets.MessageDeliveryRestrictionsPropertiesGuids);
			map.Add(PropertySets.ExchangeMessageModerationProperties, ExchangePropertySets.MessageModerationPropertiesGuids);
			map.Add(PropertySets.ExchangeMessageSizeRestrictionsProperties,
				ExchangePropertySets.MessageSizeRestrictionsPropertiesGuids);
			map.Add(PropertySets.ExchangeMailboxQuotasProperties, ExchangePropertySets.MailboxQuotasPropertiesGuids);
			map.Add(PropertySets.ExchangeMailboxPoliciesProperties, ExchangePropertySets.MailboxPoliciesPropertiesGuids);
			map.Add(PropertySets.ExchangeUMFeatureProperties, ExchangePropertySets.UMFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeActiveSyncFeatureProperties, ExchangePropertySets.ActiveSyncFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeOutlookAppProperties, ExchangePropertySets.OutlookAppFeatureProperties);
			map.Add(PropertySets.ExchangeArchiveFeatureProperties, ExchangePropertySets.ArchiveFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeMapiFeatureProperties, ExchangePropertySets.MapiFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeOwaFeatureProperties, ExchangePropertySets.OwaFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeRetentionHoldFeatureProperties,
				ExchangePropertySets.RetentionHoldFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeLitigationHoldFeatureProperties,
				ExchangePropertySets.LitigationHoldFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangePop3FeatureProperties, ExchangePropertySets.Pop3FeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeImapFeatureProperties, ExchangePropertySets.ImapFeaturePropertiesGuids);
			map.Add(PropertySets.ExchangeAutoReplyConfigurationProperties,
				ExchangePropertySets.AutoReplyConfigurationPropertiesGuids);
			map.Add(PropertySets.ExchangeCalendarSettingsProperties, ExchangePropertySets.CalendarSettingsPropertiesGuids);
			map.Add(PropertySets.ExchangeCalendarPermissionsProperties, ExchangePropertySets.CalendarPermissionsPropertiesGuids);
			map.Add(PropertySets.ExchangeResourceBookingDelegatesProperties, ExchangePropertySets.ResourceBookingDelegatesPropertiesGuids);
			map.Add(PropertySets.ExchangeResourceBookingPoliciesProperties, ExchangePropertySets.ResourceBookingPoliciesPropertiesGuids);
			map.Add(PropertySets.ExchangeResourceCalendarSettingsProperties, ExchangePropertySets.ResourceCalendarSettingsPropertiesGuids);

			map.Add(PropertySets.Microsoft365AccountProperties, m365AccountProperties);

			// Depends on the schema as read when the map is built. Because the map is built only
			// once, later schema changes are not reflected.
			map.Add(PropertySets.AdaxesCustomAttributes, BuildAdaxesCustomAttributeGuids());
			// Both rule-based membership sets include the update-schedule XML attribute.
			map.Add(PropertySets.RuleBasedMembershipProperties,
				new[] {
					AttributeGuids.AdmGroupMembershipRulesXml, // "adm-GroupMembershipRulesXml",
					AttributeGuids.AdmGroupMembershipUpdateScheduleXml, // "adm-GroupMembershipUpdateScheduleXml",
					AttributeGuids.AdmGroupMembershipUpdateNow // "adm-GroupMembershipUpdateNow",
				});
			map.Add(PropertySets.RuleBasedMembershipUpdateScheduleProperties,
				new[] {
					AttributeGuids.AdmGroupMembershipUpdateScheduleXml, // "adm-GroupMembershipUpdateScheduleXml",
					AttributeGuids.AdmGroupMembershipUpdateScheduleDescription, // "adm-GroupMembershipUpdateScheduleDescription",
					AttributeGuids.AdmGroupMembershipUpdateRecurrenceType // "adm-GroupMembershipUpdateRecurrenceType",
				});
			return map;
		}

		// BuildAdaxesCustomAttributeGuids
		private static Guid[] BuildAdaxesCustomAttributeGuids()
		{
			// Each name is looked up in the service schema. Names the schema lacks are skipped, so
			// the result can be shorter than the name list, or empty.
			var guids = new List<Guid>(AttributeNames.AdaxesCustomAttributes.Length);
			var schema = ServiceDirectorySchemaProvider.Schema;
			foreach (string attributeName in AttributeNames.AdaxesCustomAttributes)
			{
				try
				{
					var attribute = schema.GetAttributeType(attributeName);
					guids.Add(attribute.Guid);
				}
				catch (DirectorySchemaItemNotFoundException)
				{
					// The attribute is not present in the schema.
					continue;
				}
			}

			return guids.ToArray();
		}
		#endregion

		#region RoleGuidRoleFilter

		/// <summary>
		/// A RoleFilter that accepts only the role whose ObjectGuid equals the given GUID;
		/// IsRoleAssigned uses it to pick one role out of RolesCache.
		/// </summary>
		private sealed class RoleGuidRoleFilter : RoleFilter
		{
			private readonly Guid roleGuid;

			public RoleGuidRoleFilter(Guid roleGuid)
			{
				this.roleGuid = roleGuid;
			}

			public override bool IsRoleAppropriate(Role role)
			{
				return role.ObjectGuid == roleGuid;
			}
		}

		#endregion
	}

	#endregion
}
