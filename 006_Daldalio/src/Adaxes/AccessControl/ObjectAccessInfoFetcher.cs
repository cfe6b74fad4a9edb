using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;


namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Provides methods (<see cref="GetAccessInfo"/>/<see cref="FetchAccessInfo"/>)
	/// to obtain <see cref="ObjectAccessInfo"/> -objects. <see cref="GetAccessInfo"/>
	/// is used when only the results are needed. <see cref="FetchAccessInfo"/>
	/// can be used when more flexibility is needed.
	/// </summary>
	internal sealed class ObjectAccessInfoFetcher
	{
		private readonly List<SecurableObject> securableObjects;
		private readonly AccessToken accessToken;
		private ADS_RIGHTS_ENUM desiredRights;


		public ObjectAccessInfoFetcher(List<SecurableObject> securableObjects, AccessToken accessToken, ADS_RIGHTS_ENUM desiredRights)
		{
			this.securableObjects = securableObjects;
			this.accessToken = accessToken;
			this.desiredRights = desiredRights;
		}


		/// <summary>
		/// Gets access info for specified objects.
		/// </summary>
		/// <param name="serverInfo">The instance of <see cref="IDirectoryServerInfo"/>
		/// that is used during the operation.</param>
		/// <param name="objectDNs">DNs of object which access info must be obtained.</param>
		/// <param name="accessToken">Token that specifies which trustee
		/// the info is obtained for.</param>
		/// <param name="desiredRights">Desired rights that object access info
		/// is fetched for.</param>
		/// <returns>Dictionary that maps object DN into the corresponding info.</returns>
		public static Dictionary<DN, ObjectAccessInfo> GetAccessInfo (
			IDirectoryServerInfo serverInfo, ICollection<DN> objectDNs, AccessToken accessToken,
			ADS_RIGHTS_ENUM desiredRights
		)
		{
			if (objectDNs.Count == 0)
				return new Dictionary<DN, ObjectAccessInfo>();

			SecurableObjectFetcher objectFetcher =
				new SecurableObjectFetcher (serverInfo, objectDNs, SecurableObjectRequiredData.GetForRights (desiredRights));
			ObjectAccessInfoFetcher accessInfoFetcher = new ObjectAccessInfoFetcher (objectFetcher.FetchObjects (), accessToken, desiredRights);

			return accessInfoFetcher.FetchAccessInfo();
		}


		/// <summary>
		/// Fetches details about underlying objects.
		/// </summary>
		/// <returns>Dictionary that maps object DN into the corresponding info.</returns>
		public Dictionary<DN, ObjectAccessInfo> FetchAccessInfo()
		{
			Dictionary<DN, ObjectAccessInfo> accessInfoMap = new Dictionary<DN, ObjectAccessInfo>();
			if (securableObjects.Count == 0)
				return accessInfoMap;

			bool isAdmin = AdmConfigurationSetAdmistratorManager.IsAdministrator(accessToken);
			// Objects of unmanaged accounts get everything denied, while for
			// administrators everything is allowed. Such objects are put to the
			// returned map and are not processed further.
			for (int i = securableObjects.Count - 1; i >= 0; i--)
			{
				SecurableObject securableObject = securableObjects[i];
				// Objects with no SID, such as containers, can never be treated as unmanaged. For
				// an administrator they fall through to the allow-all branch.
				if (securableObject.ObjectSid != null && UnmanagedAccountsCache.Instance.IsAccountUnmanaged(securableObject.ObjectSid))
				{
					// Generate one permission denying everything
					List<RolePermission> permissions = new List<RolePermission>(1);
					RolePermission permission = new RolePermission (
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD |
						ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL |
						ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC |
						ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER |
						ADS_RIGHTS_ENUM.ADS_RIGHT_SYNCHRONIZE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY,
						ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY,
						Guid.Empty,
						Guid.Empty);
					permissions.Add (permission);

					accessInfoMap[securableObject.DN] = CreateAccessInfoFromAcl(securableObject, permissions);
					securableObjects.RemoveAt (i);
				}
				else if (isAdmin)
				{
					// Generate one permission allowing everything
					List<RolePermission> permissions = new List<RolePermission>(1);
					RolePermission permission = new RolePermission (
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD |
						ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS |
						ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL |
						ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC |
						ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER |
						ADS_RIGHTS_ENUM.ADS_RIGHT_SYNCHRONIZE |
						ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY,
						ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW,
						Guid.Empty,
						Guid.Empty);
					permissions.Add (permission);

					accessInfoMap[securableObject.DN] = CreateAccessInfoFromAcl(securableObject, permissions);
					securableObjects.RemoveAt (i);
				}
			}

			// If there are objects left to process, fetch their enabled
			// security roles and permissions
			if (securableObjects.Count > 0)
			{
				// Also add the generic rights, so that roles with generic permissions are not filtered out.
				if ((desiredRights & (ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP)) != 0)
				{
					// This will match roles that contain generic read permission.
					desiredRights |= ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_READ;
				}
				if ((desiredRights & (ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF)) != 0)
				{
					// This will match roles that contain generic write permission.
					desiredRights |= ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_WRITE; //because the check at role filtering is ((AccessMask & desiredPermissions) != 0)
				}
				if ((desiredRights & (ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST)) != 0)
				{
					// This will match roles that contain generic execute permission.
					desiredRights |= ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_EXECUTE; //because the check at role filtering is ((AccessMask & desiredPermissions) != 0)
				}
				// This mask is the same full set used for the allow-all and deny-all permissions
				// above. Any specific right requested therefore also matches roles that grant
				// generic all.
				if ((desiredRights & (ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD | ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF
												  | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT
												  | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS | ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE | ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC
												  | ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER | ADS_RIGHTS_ENUM.ADS_RIGHT_SYNCHRONIZE | ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY)) != 0)
				{
					// This will match roles that contain generic all permission.
					desiredRights |= ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_ALL;
				}

				// Only objects not already resolved as unmanaged or administrator cases reach role
				// processing. The map therefore never receives the same DN twice from these two
				// paths.
				FetchAccessInfoContext context = new FetchAccessInfoContext (accessToken);
				context.SecurableObjects.AddRange (securableObjects);
				FetchPermissions(context, accessInfoMap);
			}

			return accessInfoMap;
		}


		/// <summary>
		/// Fetches explicit permissions using the passed context and populates
		/// a dictionary with fetched info.
		/// </summary>
		/// <param name="context">A context to use.</param>
		/// <param name="accessInfoMap">A dictionary to populate. Must not be
		/// null. Maps object DNs to access info.</param>
		private void FetchPermissions(FetchAccessInfoContext context, Dictionary<DN, ObjectAccessInfo> accessInfoMap)
		{
			ReadOnlyCollection<Role> roles = RolesCache.Instance.Roles;
			RoleFilter[] initialFilters = new RoleFilter[] {
				new DisabledRoleFilter(),
				new PermissionsRoleFilter(desiredRights, context.SecurableObjects)
			};
			// Roles are prefiltered so that FetchPermissions runs only for enabled roles with a
			// relevant permission. Each role call records its permissions on the context's
			// objects.
			IEnumerable<Role> rolesToProcess = RoleFilter.FilterRoles(roles, initialFilters);
			foreach (Role role in rolesToProcess)
				role.FetchPermissions(context);

			foreach (SecurableObject securableObject in context.SecurableObjects)
			{
				RolePermission[] permissions = securableObject.GetPermissions();

				ObjectAccessInfo accessInfo;
				// A null array means no role gave this object any permission. Every right then
				// stays at the ObjectAccessInfo defaults before the owner and hardcoded rules are
				// applied.
				if (permissions != null)
				{
					// Sorting puts permissions in evaluation order. CreateAccessInfoFromAcl keeps
					// only the first value it sees for each right, so an unsorted array would let
					// a later, lower-priority entry decide the result.
					Array.Sort (permissions);
					accessInfo = CreateAccessInfoFromAcl(securableObject, permissions);
				}
				else
				{
					accessInfo = new ObjectAccessInfo(securableObject);
				}

				// setup all special rights
				if ((desiredRights & (ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC)) != 0)
				{
					// Ownership grants read control and write DACL unconditionally. This overrides
					// any deny that role permissions set above.
					if (securableObject.OwnerSid != null && context.TrusteeSids.Contains (securableObject.OwnerSid))
					{// current user is owner of securableObject
						accessInfo.ReadControl = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
						accessInfo.WriteDalc = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
					}
				}

				foreach (HardcodedRightsProvider rightsProvider in hardcodedRightsProviders)
					rightsProvider.AddRights(accessInfo, desiredRights, accessToken);

				// Add throws on a duplicate DN. It relies on context objects being distinct and
				// absent from the map already.
				accessInfoMap.Add (securableObject.DN, accessInfo);
			}
		}

		/// <summary>
		/// Taking into account the securableObject and ordered permissions list
		/// (order in happening by the common acl calculation algorithm scheme) fill up the
		/// access control information. (So displays actually effective permissions)
		/// </summary>
		private static ObjectAccessInfo CreateAccessInfoFromAcl(SecurableObject securableObject, IList<RolePermission> permissions)
		{
			ObjectAccessInfo accessInfo = new ObjectAccessInfo(securableObject);

			// Every right follows a first-match-wins rule. A right is set only while it is still
			// null, so the earliest permission in the list decides it and later ones cannot
			// overwrite it.
			foreach (RolePermission permission in permissions)
			{
				// Check the most common cases first.

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP) != 0)
				{
					AddPermissionToRightInfo(accessInfo.ReadPropertiesInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP) != 0)
				{
					AddPermissionToRightInfo(accessInfo.WritePropertiesInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) != 0)
				{
					AddPermissionToRightInfo(accessInfo.ExtendedRightsInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD) != 0)
				{
					AddPermissionToRightInfo(accessInfo.DeleteChildrenInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD) != 0)
				{
					AddPermissionToRightInfo(accessInfo.CreateChildrenInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE_TO) != 0)
				{
					AddPermissionToRightInfo(accessInfo.MoveToInfo, permission);
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_RESTORE_TO) != 0)
				{
					AddPermissionToRightInfo(accessInfo.RestoreToInfo, permission);
				}

				// Some permissions have null values by default.
				// Therefore, if there's an explicit permission record,
				// set the related permission type accordingly.

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL) != 0 &&
					accessInfo.ReadControl == null)
				{
					accessInfo.ReadControl = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY) != 0 &&
					accessInfo.AccessSacl == null)
				{
					accessInfo.AccessSacl = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST) != 0 &&
					accessInfo.ListChildren == null)
				{
					accessInfo.ListChildren = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT) != 0 &&
					accessInfo.ListSelf == null)
				{
					accessInfo.ListSelf = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER) != 0 &&
					accessInfo.WriteOwner == null)
				{
					accessInfo.WriteOwner = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC) != 0 &&
					accessInfo.WriteDalc == null)
				{
					accessInfo.WriteDalc = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE) != 0 &&
					accessInfo.DeleteObject == null)
				{
					accessInfo.DeleteObject = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE) != 0 &&
					accessInfo.DeleteTree == null)
				{
					accessInfo.DeleteTree = permission.AccessType;
				}

				if ((permission.AccessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE) != 0 &&
					accessInfo.Move == null)
				{
					accessInfo.Move = permission.AccessType;
				}
			}

			return accessInfo;
		}

		/// <summary>
		/// Assist <see cref="ObjectAccessInfo"/> construction from permissions ACL.
		/// This methods specifies individual right.
		/// </summary>
		/// <param name="rightInfo">Right info object which would be filled up with
		/// receiver parameters.</param>
		/// <param name="permission">New permission instance. Live instance is not maintained so all
		/// parameters are copied.</param>
		private static void AddPermissionToRightInfo(ObjectAccessRightInfo rightInfo, RolePermission permission)
		{
			// Once a general (all-properties) type is set, nothing more is recorded. Specific
			// types are only added before any general entry, and the first entry per ObjectType is
			// kept. For example, with [deny attrA, allow all, deny attrB], the result is
			// attrA=deny, general=allow, and attrB is ignored.
			if (rightInfo.GeneralPermissionType == null)
			{
				if (permission.ObjectType != Guid.Empty)
				{
					if (!rightInfo.SpecificPermissionTypes.ContainsKey(permission.ObjectType))
						rightInfo.SpecificPermissionTypes.Add (permission.ObjectType, permission.AccessType);
				}
				else
				{
					rightInfo.GeneralPermissionType = permission.AccessType;
				}
			}
		}


		/// <summary>
		/// Verifies that a role has at least one permission that is enough to
		/// modify the specified objects using the specified operation.
		/// </summary>
		private sealed class PermissionsRoleFilter : RoleFilter
		{
			private readonly ADS_RIGHTS_ENUM desiredPermissions;
			private readonly Dictionary<Guid, bool> schemaGuids;


			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="desiredPermissions">Desired permissions.</param>
			/// <param name="objects">Objects which are passed to the
			/// <see cref="IsRoleAppropriate"/> method. The method will return
			/// <see langword="true"/> only for roles that provide an appropriate
			/// permission for at least one object.</param>
			public PermissionsRoleFilter(ADS_RIGHTS_ENUM desiredPermissions, ICollection<SecurableObject> objects)
			{
				this.desiredPermissions = desiredPermissions;
				schemaGuids = new Dictionary<Guid, bool>();
				foreach (SecurableObject securebleObject in objects)
				{
					if (!schemaGuids.ContainsKey(securebleObject.ObjectClassSchemaGuid))
						schemaGuids.Add(securebleObject.ObjectClassSchemaGuid, false);
				}
			}


			/// <summary>
			/// Determines whether the specified role is appropriate.
			/// </summary>
			/// <param name="role">The role to check. Can't be null</param>
			/// <returns>
			/// True if the role has a permission that is appropriate at least
			/// for one of the objects specified for the filter.
			/// False if the role does not have an appropriate permission.
			/// </returns>
			public override bool IsRoleAppropriate(Role role)
			{
				foreach (RolePermission permission in role.Permissions)
				{
					// A permission qualifies if its mask shares any bit with the desired rights
					// and it either applies to all classes or names the class of at least one
					// object being checked. The bool values in schemaGuids are never read; the
					// dictionary serves only as a set.
					if ((permission.AccessMask & desiredPermissions) != 0 &&
						(permission.InheritedObjectType == Guid.Empty ||
						schemaGuids.ContainsKey(permission.InheritedObjectType)))
					{
						return true;
					}
				}

				return false;
			}
		}


		/// <summary>
		/// Adds rights that don't come from security roles.
		/// </summary>
		private abstract class HardcodedRightsProvider
		{
			public abstract void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken);


			protected static bool IsRightDesired(ADS_RIGHTS_ENUM allRights, ADS_RIGHTS_ENUM desiredRight)
			{
				// All bits of desiredRight must be present, unlike the any-bit test used for role
				// filtering. For example, with desired = LIST | READ_PROP, IsRightDesired(desired,
				// READ_PROP) is true and IsRightDesired(desired, WRITE_PROP) is false.
				return (allRights & desiredRight) == desiredRight;
			}
		}


		private sealed class AlwaysVisibleObjectsRightsProvider : HardcodedRightsProvider
		{
			private readonly HashSet<DN> alwaysVisibleStaticObjects;
			private readonly DN approvalRequestContainerDN;
			private readonly DN managedDomainContainerDN;
			private readonly DN reportsRooContainerDN;
			private readonly HashSet<Guid> alwaysVisibleObjectTypeGuids;


			public AlwaysVisibleObjectsRightsProvider()
			{
				approvalRequestContainerDN = new DN (BackendInfo.GetContainerPath ("ApprovalRequests").DN);
				managedDomainContainerDN = new DN (BackendInfo.GetContainerPath ("ManagedDomains").DN);
                reportsRooContainerDN = new DN(BackendInfo.GetContainerPath("ReportsRoot").DN);
				alwaysVisibleStaticObjects = BuildAlwaysVisibleStaticObjects();
				alwaysVisibleObjectTypeGuids = BuildAlwaysVisibleObjectTypeGuids();
			}


			public override void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken)
			{
				// Unauthenticated tokens never get the always-visible rights.
				if (!accessToken.IsAuthenticated)
					return;

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST) ||
					IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT))
				{
					if (IsObjectAlwaysVisible(objectAccessInfo.SecurableObject))
						objectAccessInfo.ListSelf = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP))
				{
					if (IsObjectAlwaysVisible(objectAccessInfo.SecurableObject))
					{
						if (IsReadAllPropertiesAllowed(objectAccessInfo.SecurableObject))
						{
							objectAccessInfo.ReadPropertiesInfo.GeneralPermissionType = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
							// Clearing the specific types after setting general allow stops
							// earlier specific denies from remaining alongside the general allow.
							objectAccessInfo.ReadPropertiesInfo.SpecificPermissionTypes.Clear();
						}
						else
						{
							// For service log objects only objectClass and objectGuid become
							// readable, instead of every property. Other specific entries are left
							// untouched.
							objectAccessInfo.ReadPropertiesInfo.SpecificPermissionTypes[AttributeGuids.ObjectClass] = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
							objectAccessInfo.ReadPropertiesInfo.SpecificPermissionTypes[AttributeGuids.ObjectGuid] = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
						}
					}
				}
			}


			private bool IsObjectAlwaysVisible(SecurableObject securableObject)
			{
				// Check static objects first (least expensive check)
				if (alwaysVisibleStaticObjects.Contains(securableObject.DN))
					return true;

				// Check types
				if (alwaysVisibleObjectTypeGuids.Contains(securableObject.ObjectClassSchemaGuid))
					return true;

				// Check containers for approval requests
				if (securableObject.DN.IsDescendantOf(approvalRequestContainerDN))
					return true;

				// Managed domains
				if (securableObject.DN.IsDescendantOf(managedDomainContainerDN))
					return true;

                // Report container and its descendants
                if (securableObject.DN.IsDescendantOf(reportsRooContainerDN))
                    return true;

				// "Deleted Objects" container (it's a property of Domain-DNS object,
				// so other methods don't work)
				if (IsDeletedObjectsContainer(securableObject))
					return true;

				return false;
			}


			private static bool IsDeletedObjectsContainer(SecurableObject securableObject)
			{
				// Do not call anything if there's an obvious reject
				if (!securableObject.DNAsStringFromDirectory.StartsWith("cn=Deleted Objects", StringComparison.OrdinalIgnoreCase))
					return false;

				// Get default naming context
				try
				{
					ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomain(securableObject.DomainName);
					if (string.IsNullOrEmpty(managedDomain.DefaultNamingContext))
						return false;
					DN deletedObjectsDN = new DN(managedDomain.DefaultNamingContext);
					// The expected DN is the "Deleted Objects" leaf under the domain's default
					// naming context. Only an exact match counts, not its descendants.
					deletedObjectsDN.AddLeaf("cn=Deleted Objects");

					return deletedObjectsDN.Equals(securableObject.DN);
				}
				catch (InvalidDomainException)
				{// managed domain wasn't found. That means we can't be sure if the
					// object is the 'Deleted Objects' container.
					return false;
				}
			}


			private static HashSet<DN> BuildAlwaysVisibleStaticObjects()
			{
				return new HashSet<DN>
				{
					new DN (BackendInfo.GetContainerPath("BusinessUnits").DN),
					new DN (BackendInfo.GetContainerPath("ManagedDomains").DN),
					new DN (BackendInfo.GetContainerPath("ApprovalRequests").DN),
					new DN (AdmServiceSettings.ServiceSettingsObjectPath.DN),
					new DN (BackendInfo.GetContainerPath("CloudServicesO365").DN),
					new DN (BackendInfo.GetContainerPath("ReportSchedule").DN),
					new DN (BackendInfo.GetContainerPath("CustomCommands").DN),
				};
			}


			private static HashSet<Guid> BuildAlwaysVisibleObjectTypeGuids()
			{
				return new HashSet<Guid>
				{
					ObjectClassGuids.AdmModificationLogInfo,
					ObjectClassGuids.AdmActionLogInfo,
					ObjectClassGuids.AdmConfigurationObjectContainer,
					ObjectClassGuids.AdmServiceLog,
                    ObjectClassGuids.AdmReportsRootContainer,
					ObjectClassGuids.AdmCustomCommand,
					ObjectClassGuids.AdmBusinessUnitQueries,
					ObjectClassGuids.AdmPropertyPatternContainer,
				};
			}


			private static bool IsReadAllPropertiesAllowed(SecurableObject securableObject)
			{
				// Don't show all properties for service log because it may be huge and crash everything
				if (securableObject.ObjectClassSchemaGuid == ObjectClassGuids.AdmServiceLog)
					return false;

				// All other objects allow to see all properties by default
				return true;
			}
		}


		private sealed class ExchangeObjectsVisibilityRightsProvider : HardcodedRightsProvider
		{
			/// <summary>
			/// Schema guids of exchange objects that have an
			/// exchange-related permission specified.
			/// </summary>
			private readonly HashSet<Guid> exchangeObjectTypeGuids = new HashSet<Guid>
			{
				ObjectClassGuids.MsExchConfigurationContainer,
				ObjectClassGuids.MsExchExchangeServer,
				ObjectClassGuids.MsExchStorageGroup,
				ObjectClassGuids.MsExchPrivateMDB,
				ObjectClassGuids.MsExchOrganizationContainer,
				ObjectClassGuids.MsExchAdminGroup,
			};


			public override void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken)
			{
				// Only the listed Exchange class GUIDs are affected. For all other objects this
				// provider does nothing.
				if (!exchangeObjectTypeGuids.Contains(objectAccessInfo.SecurableObject.ObjectClassSchemaGuid))
					return;

				// This will be set lazily, only after being requested for
				// the first time.
				bool? isExchangeRelatedOperationsAllowed = null;

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST) ||
					IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT))
				{
					isExchangeRelatedOperationsAllowed = IsExchangeRelatedOperationAllowed(accessToken);
					if (isExchangeRelatedOperationsAllowed.Value)
						objectAccessInfo.ListSelf = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP))
				{
					if (isExchangeRelatedOperationsAllowed ?? IsExchangeRelatedOperationAllowed(accessToken))
					{
						objectAccessInfo.ReadPropertiesInfo.SpecificPermissionTypes.Clear();
						objectAccessInfo.ReadPropertiesInfo.GeneralPermissionType = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
					}
				}
			}


			private static bool IsExchangeRelatedOperationAllowed(AccessToken accessToken)
			{
				// The Self, Creator Owner and Creator Group SIDs are added so that role
				// assignments made to those well-known trustees also count for this user.
				var sidsToCheck = accessToken.BuildAllSids();
				sidsToCheck.Add(new Sid(System.Security.Principal.WellKnownSidType.SelfSid, null));
				sidsToCheck.Add(new Sid(System.Security.Principal.WellKnownSidType.CreatorOwnerSid, null));
				sidsToCheck.Add(new Sid(System.Security.Principal.WellKnownSidType.CreatorGroupSid, null));

				foreach (Role role in RolesCache.Instance.Roles)
				{
					// Skip disabled roles.
					if (role.Disabled)
						continue;

					// Check if trustee is assigned to this role. That check isn't strict,
					// because we can't request a role's scope to check if a trustee is fully assigned to this
					// or not. But it shows an exchange admin as someone who is allowed to edit exchange objects.

					if (IsTrusteeAssignedToRole(role, sidsToCheck))
					{
						// Now see if this role can do exchange-related operations

						if (DoesRoleAllowExchangeOperation(role))
							return true;
					}
				}

				return false;
			}
			private static bool IsTrusteeAssignedToRole(Role role, HashSet<Sid> sidsToCheck)
			{
				foreach (RoleAssignment assignment in role.Assignments)
				{
					if (sidsToCheck.Contains(assignment.TrusteeSid))
					{
						// Check if at least one scope item includes something (doesn't exclude all).

						bool hasAtLeastOneInclude = false;
						// An assignment whose scope items are all excludes, or that has no items,
						// is not counted as an assignment.
						foreach (ScopeItem item in assignment.Scope.ScopeItems)
						{
							if (!item.Exclude)
							{
								hasAtLeastOneInclude = true;
								break;
							}
						}

						if (hasAtLeastOneInclude)
							return true;
					}
				}

				return false;
			}

			private static bool DoesRoleAllowExchangeOperation(Role role)
			{
				// Look at individual permissions now
				foreach (var permission in role.Permissions)
				{
					// Skip deny permissions
					if (permission.AccessType != ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW)
						continue;

					ADS_RIGHTS_ENUM writePropertiesMask = ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;
					ADS_RIGHTS_ENUM controlAccessMask = ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS;

					bool hasWriteProperties = (permission.AccessMask & writePropertiesMask) != 0;
					bool hasControlAccess = (permission.AccessMask & controlAccessMask) != 0;

					if (hasWriteProperties)
					{
						// Few options here:
						// * Apply to all properties (no object type specified)
						// * Apply to (mailNickname) property
						if (permission.ObjectType == Guid.Empty ||
							permission.ObjectType == AttributeGuids.MailNickname)
						{
							return true;
						}
					}



					if (hasControlAccess)
					{
						// Few options here:
						// * Apply to all types of control accesss (no object type specified)
						// * Specified these control accesses:
						//   - CreateMailbox
						//   - MoveMailbox
						//   - EstablishEmailAddress
						if (permission.ObjectType == Guid.Empty ||
							permission.ObjectType == ExtendedRights.CreateMailbox ||
							permission.ObjectType == ExtendedRights.MoveMailbox ||
							permission.ObjectType == ExtendedRights.EstablishEmailAddress)
						{
							return true;
						}
					}
				}

				return false;
			}
		}


		private sealed class WebUITypeVisibilityRightsProvider : HardcodedRightsProvider
		{
			private readonly DN webUITypeContainerDN;
			private readonly DN reportContainerDN;


			public WebUITypeVisibilityRightsProvider()
			{
				webUITypeContainerDN = new DN (BackendInfo.GetContainerPath("WebUIConfigurationContainer").DN);
				reportContainerDN = new DN(BackendInfo.GetContainerPath("Reports").DN);
			}


			public override void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken)
			{
				// Only anonymous tokens are excluded here. This differs from the IsAuthenticated
				// test used by AlwaysVisibleObjectsRightsProvider.
				if (accessToken.UserSid.IsWellKnown(System.Security.Principal.WellKnownSidType.AnonymousSid))
					return;

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST) ||
					IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT))
				{
					if (IsObjectAllowedToBeVisible(objectAccessInfo.SecurableObject))
						objectAccessInfo.ListSelf = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}

				if (IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP))
				{
					if (IsObjectAllowedToBeVisible(objectAccessInfo.SecurableObject))
					{
						objectAccessInfo.ReadPropertiesInfo.GeneralPermissionType = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
						objectAccessInfo.ReadPropertiesInfo.SpecificPermissionTypes.Clear();
					}
				}
			}


			private bool IsObjectAllowedToBeVisible(SecurableObject securableObject)
			{
				bool result = false;
				if (IsWebUIConfigurationObj(securableObject))
				{
					result = true;
				}
				else if (IsReportObject(securableObject))
				{
					result = true;
				}
				else if (securableObject.ObjectClassSchemaGuid.Equals(ObjectClassGuids.AdmClientAppsContainer))
				{
					result = true;
				}
				else if (securableObject.ObjectClassSchemaGuid.Equals(ObjectClassGuids.AdmRestApiClientApp))
				{
					result = true;
				}
				return result;
			}


			private bool IsWebUIConfigurationObj(SecurableObject securableObject)
			{
				if (webUITypeContainerDN.Equals(securableObject.DN))
					return true;

				if (securableObject.DN.IsDescendantOf(webUITypeContainerDN))
					return true;

				return false;
			}

			private bool IsReportObject(SecurableObject securableObject)
			{
				if (securableObject.ObjectClassSchemaGuid.Equals(ObjectClassGuids.AdmReportsRootContainer))
					return true;

				if (reportContainerDN.Equals(securableObject.DN))
					return true;

				if (securableObject.DN.IsDescendantOf(reportContainerDN))
					return true;

				return false;
			}
		}


		private sealed class ResetMultiFactorAuthForSelfProvider : HardcodedRightsProvider
		{
			public override void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken)
			{
				if (!IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS))
					return;

				// If this right is granted or denied explicitly, ignore this provider
				if (objectAccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.ResetMultifactorAuthentication) ||
					objectAccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ResetMultifactorAuthentication))
					return;

				// If the object is the user itself, allow it for self
				if (objectAccessInfo.SecurableObject.ObjectSid != null &&
					accessToken.UserInfo.IsSameObject(objectAccessInfo.SecurableObject.ObjectSid))
				{
					// Add permission for self
					objectAccessInfo.ExtendedRightsInfo.SpecificPermissionTypes.Add(ExtendedRights.ResetMultifactorAuthentication, ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW);
				}
			}
		}


		private sealed class DenyReadObjectClassRightsProvider : HardcodedRightsProvider
		{
			private static readonly HashSet<Guid> objectClasses = new HashSet<Guid>
			{
				ObjectClassGuids.AdmAuthTicketInvalidationContainer,
				ObjectClassGuids.AdmAuthTicketIdInvalidation,
				ObjectClassGuids.AdmManagedDomainBackup,
				ObjectClassGuids.AdmAzureSyncedUser,
				ObjectClassGuids.AdmAzureSyncedGroup,
				ObjectClassGuids.AdmAzureDomainDns,
				ObjectClassGuids.AdmAzureOrganizationalUnit,
				ObjectClassGuids.AdmAzureDeletedObjectContainer,
				ObjectClassGuids.AdmAccountTokenContainer,
				ObjectClassGuids.AdmAccountToken,
			};

			public override void AddRights(ObjectAccessInfo objectAccessInfo, ADS_RIGHTS_ENUM desiredRights, AccessToken accessToken)
			{
				// This runs only when list-object is fully desired. It then denies ListSelf even
				// if roles or earlier providers allowed it.
				if (!IsRightDesired(desiredRights, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT))
					return;

				// Deny list self for those object classes
				if (objectClasses.Contains(objectAccessInfo.SecurableObject.ObjectClassSchemaGuid))
				{
					objectAccessInfo.ListSelf = ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY;
				}
			}
		}
		/// <summary>
		/// Providers run in this order for every object, after role permissions and ownership are
		/// applied. DenyReadObjectClassRightsProvider is last, so its ListSelf deny overrides any
		/// allow set earlier by the visibility providers. Reordering changes the result for objects
		/// matched by more than one provider.
		/// </summary>
		private static readonly HardcodedRightsProvider[] hardcodedRightsProviders =
		{
			new AlwaysVisibleObjectsRightsProvider(),
			new ExchangeObjectsVisibilityRightsProvider(),
			new WebUITypeVisibilityRightsProvider(),
			new ResetMultiFactorAuthForSelfProvider(),
			new DenyReadObjectClassRightsProvider()
		};
	}
}
