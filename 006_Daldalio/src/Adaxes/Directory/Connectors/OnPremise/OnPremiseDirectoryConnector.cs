/*
 * Implements the on-premise directory connector over LDAP using
 * System.DirectoryServices.Protocols: creating, modifying, deleting, moving and restoring objects,
 * choosing a search source, managing protection from deletion, and resolving group membership.
 * Each write is built as an LDAP request, and attribute values pass through
 * InitDirectoryAttribute, which converts them with the target server's schema. Every request goes
 * through SendDirectoryRequest, which applies the caller's authentication options and optional
 * DN-recovery handler and marks a managed domain inactive on a server-down error. Parent-group
 * lookups combine the primary group, in-forest member searches, foreign security principals in
 * other forests and Azure AD groups in one GUID-keyed map, which also prevents duplicates and
 * endless recursion.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.OnPremise.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using ADM_FSMO_ROLE_ENUM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_FSMO_ROLE_ENUM;
using IAdmDomain = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmDomain;
using AdmSearchResult = Daldalio.Adaxes.Adsi.Search.AdmSearchResult;
using System.Collections;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;

	internal partial class OnPremiseDirectoryConnector : DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>
	{
		public override DirectoryType DirectoryType => DirectoryType.OnPremise;

		/// <summary>
		/// Initial capacity of the GUID-to-SID map in GetParentGroupGuids; it only presizes the
		/// dictionary and does not cap how many groups are returned.
		/// </summary>
		private const int defaultParentGroupsCapacity = 100;

		public override IDirectorySchema GetDirectorySchema(string forestName)
		{
			// The schema comes from context info looked up by forest name; when no info is found
			// the method returns null instead of throwing.
			var serverInfo = OnPremiseServerInfoFactory.LookupContextInfo(forestName);
			return serverInfo?.DirectorySchema;
		}

		public override IDirectoryServerInfo GetServerInfo(string server)
		{
			// A server-down COM error first goes to OnServerDownException and is then rethrown
			// unchanged, so the caller still sees the original exception.
			try
			{
				return OnPremiseServerInfoFactory.GetServerInfo(server);
			}
			catch (COMException e) when (IsServerDownException(e))
			{
				OnServerDownException(new NtdsDirectoryIdentifier(server));
				throw;
			}
		}

		public override string GetGetPreferredDomainController(string server, bool doNotIncludePort)
		{
			// The server string is first resolved to a directory identifier with a port, and the
			// LDAP connection pool then maps it to its preferred identifier; doNotIncludePort
			// picks the host-only form of the result.
			var directoryIdToCheck = DirectoryIdentifierPortResolver.Resolve(server);
			var preferredDirectoryId = Ldap.LdapConnectionPool.Instance.GetPreferredDirectoryId(directoryIdToCheck);
			return !doNotIncludePort ? preferredDirectoryId.Server : preferredDirectoryId.ServerWithoutPort;
		}

		public override CreateDirectoryObjectResult CreateObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> properties, DirectoryConnectorOperationContext context)
		{
			// Room and equipment mailbox creation takes a separate path; every other object is
			// created with a plain LDAP add below.
			if (TryCreateResourceMailboxOperation(objectPath, properties, out CreateResourceMailboxOperation resourceMailboxOperation, out List<PropertyModification> postCreateModifications))
			{
				return CreateResourceMailbox(objectPath, resourceMailboxOperation, postCreateModifications, context);
			}

			// Create LDAP AddObjectRequest
			var addRequest = new AddRequest { DistinguishedName = GetDistinguishedName(objectPath) };

			foreach (PropertyModification modification in properties)
			{
				// A brand-new object has no values to clear or delete, so these operations are
				// dropped from the add request instead of being sent.
				if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
					modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
				{
					continue;
				}

				DirectoryAttribute attributeToModify = new DirectoryAttribute();
				InitDirectoryAttribute(objectPath.Server, attributeToModify, modification.PropertyName, modification.Values);
				addRequest.Attributes.Add(attributeToModify);
			}

			try
			{
				// Referrals are chased. A referral returned in place of success comes back as the
				// Win32 0x2030 error handled below.
				this.SendDirectoryRequest(
					objectPath.Server,
					addRequest,
					context,
					ReferralChasingOptions.All);
			}
			catch (DirectoryComException e) when (e.HResult == ComHresult.FromWin32(8240))
			{
				// API returns 0x2030 when the request fails because a referral is returned instead of success result,
				// so we need to check whether the parent container exists and return an appropriate error.
				// Relevant bug: BUGZID: 00346242.

				var parentPath = GetParentPath(objectPath);
				// The original referral error is rethrown when the parent exists; only a missing
				// parent is turned into DirectoryObjectNotFoundException.
				if (!DoesObjectExist(parentPath, context))
				{
					string parentObjName = ObjectNameHelper.GetObjectNameForErrorMessage(parentPath.ToString());
					throw new DirectoryObjectNotFoundException(
						ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorObjectNotExistTemplate,
							parentObjName));
				}

				throw;
			}

			// Reading the new object's GUID is best-effort. A COMException is swallowed, so a
			// successful create is still reported, with Guid.Empty as the GUID.
			var guid = Guid.Empty;
			try
			{
				IAdmSearchResult createdObject = this.GetObject(objectPath, ["objectGuid"], false, context);
				var tempGuid = Adsi.Search.AdmSearchResult.ExtractGuidValue(createdObject, "objectGuid");
				if (tempGuid != null)
				{
					guid = (Guid)tempGuid;
				}
			}
			catch (COMException) { }

			return new CreateDirectoryObjectResult(objectPath, guid);
		}

		/// <summary>
		/// Sorts the incoming properties. An objectClass value of adm-RoomMailbox or
		/// adm-EquipmentMailbox selects the mailbox type. The name and homeMDB values become
		/// arguments of the operation. objectClass is consumed as well. Every other non-clear,
		/// non-delete property is kept for postCreateModifications. The method returns false when
		/// no resource class is present. In that case CreateObject ignores the out list and
		/// performs an ordinary LDAP add.
		/// </summary>
		private bool TryCreateResourceMailboxOperation(
			AdsPath objectPath,
			IReadOnlyCollection<PropertyModification> properties,
			out CreateResourceMailboxOperation operation,
			out List<PropertyModification> postCreateModifications)
		{
			operation = null;
			postCreateModifications = new List<PropertyModification>(properties.Count);

			if (properties.IsNullOrEmpty())
			{
				return false;
			}

			// Note: WPF UI doesn't update the container object in newly created constructor,
			// so we need to extract it from object path:
			// BUGZID: 00385440
			var containerPath = DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.GetParentPath(objectPath);

			string name = null;
			string mailboxDatabaseDN = null;
			ResourceMailboxType? resourceMailboxType = default;

			foreach (var modification in properties)
			{
				var controlCode = modification.ControlCode;
				if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
					controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
				{
					continue;
				}

				if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "objectClass"))
				{
					// CreateResourceMailboxOperation operation will define the objectClass in a way that's compatible with
					// a specific Exchange Server version (e.g., msExchRoomMailbox instead of adm-RoomMailbox).
					foreach (var classNameObj in modification.Values)
					{
						// The first matching class wins; the break exits only the loop over this
						// attribute's values.
						var className = classNameObj?.ToString();
						if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-RoomMailbox"))
						{
							resourceMailboxType = ResourceMailboxType.Room;
							break;
						}
						else if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-EquipmentMailbox"))
						{
							resourceMailboxType = ResourceMailboxType.Equipment;
							break;
						}
					}
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "name"))
				{
					// Only a single value is taken for name and homeMDB.
					name = modification.GetValue<string>();
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "homeMDB"))
				{
					mailboxDatabaseDN = modification.GetValue<string>();
				}
				else
				{
					postCreateModifications.Add(modification);
				}
			}

			if (resourceMailboxType is null)
			{
				return false;
			}

			// When no name was supplied, it falls back to the value of the leaf RDN of the
			// object's DN; for example, CN=Room1,OU=Res,DC=corp gives Room1.
			if (string.IsNullOrEmpty(name))
			{
				var objectDN = new DN(objectPath.DN);
				name = objectDN.Leaf.Value;
			}

			// The container comes from the parent of objectPath and not from any property, so the
			// operation always creates the mailbox under the path's parent.
			operation = new CreateResourceMailboxOperation(name, containerPath, resourceMailboxType.Value, mailboxDatabaseDN);
			return true;
		}

		/// <summary>
		/// Runs the mailbox operation first and then applies each leftover property in its own
		/// ModifyObject call. A COMException on one property is logged as a warning and does not
		/// stop the others or undo the mailbox. The GUID is then read on a best-effort basis, as in
		/// CreateObject.
		/// </summary>
		private CreateDirectoryObjectResult CreateResourceMailbox(AdsPath objectPath, CreateResourceMailboxOperation operation, IReadOnlyCollection<PropertyModification> postCreateModifications, DirectoryConnectorOperationContext context)
		{
			operation.Execute();

			foreach (var modification in postCreateModifications)
			{
				try
				{
					ModifyObject(objectPath, [modification], context);
				}
				catch (COMException e)
				{
					string warning = ExceptionHelper.FormatMessage(AdsiStrings.ErrorPropertyWasNotSetTemplate, modification.PropertyName, e.Message);
					context.LogWarning(warning);
				}
			}

			var guid = Guid.Empty;
			try
			{
				IAdmSearchResult createdObject = this.GetObject(objectPath, ["objectGuid"], false, context);
				var tempGuid = Adsi.Search.AdmSearchResult.ExtractGuidValue(createdObject, "objectGuid");
				if (tempGuid != null)
				{
					guid = (Guid)tempGuid;
				}
			}
			catch (COMException) { }

			return new CreateDirectoryObjectResult(objectPath, guid);
		}

		/// <summary>
		/// Packs all modifications into one ModifyRequest sent to the path's server. The
		/// permissive-modify control makes the server accept adding a value that already exists and
		/// deleting a value that is absent, instead of failing. A CLEAR passes null values and so
		/// becomes a Replace with no values, which removes the attribute. ADS_PROPERTY_NONE entries
		/// are skipped.
		/// </summary>
		public override void ModifyObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> modifications, DirectoryConnectorOperationContext context)
		{
			bool isNTSecurityDescriptorModified = false;

			// Create LDAP modifications request.
			var modifyRequest = new ModifyRequest { DistinguishedName = GetDistinguishedName(objectPath) };
			modifyRequest.Controls.Add(new PermissiveModifyControl());
			foreach (PropertyModification modification in modifications)
			{
				if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
				{
					continue;
				}

				if (StringComparer.OrdinalIgnoreCase.Equals("ntSecurityDescriptor", modification.PropertyName))
				{
					isNTSecurityDescriptorModified = true;
				}

				var directoryAttributeModification = new DirectoryAttributeModification();
				InitDirectoryAttribute(
					objectPath.Server,
					directoryAttributeModification,
					modification.PropertyName,
					modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ? null : modification.Values);

				// DELETE maps to Delete, CLEAR and UPDATE map to Replace, and APPEND maps to Add.
				switch (modification.ControlCode)
				{
					case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Delete;
						break;

					case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Replace;
						break;

					case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Replace;
						break;

					case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
						directoryAttributeModification.Operation = DirectoryAttributeOperation.Add;
						break;
				}

				modifyRequest.Modifications.Add(directoryAttributeModification);
			}

			// Add optional controls to request.
			if (isNTSecurityDescriptorModified)
			{
				// The flag control tells the server which parts of the security descriptor this
				// write covers, taken from context.SecurityInfo. It is added only when
				// ntSecurityDescriptor is among the changes.
				modifyRequest.Controls.Add(
					new SecurityDescriptorFlagControl((SecurityMasks)context.SecurityInfo));
			}

			// Send request to appropriate domain controller (if this request isn't empty)
			if (modifyRequest.Modifications.Count > 0)
			{
				// Deleted objects can be modified only with the show-deleted control;
				// RestoreDeletedObject depends on this to reach the deleted object by its DN.
				if (objectPath.PathType == AdsPathType.DN && DeletedObjectsHelper.IsDeletedObjectDN(objectPath.DN))
				{
					modifyRequest.Controls.Add(new ShowDeletedControl());
				}

				this.SendDirectoryRequest(
					objectPath.Server,
					modifyRequest,
					context,
					ReferralChasingOptions.All);
			}
		}

		/// <summary>
		/// With deleteAsSubtree, the tree-delete control is marked critical, so a server that
		/// cannot honor it rejects the request instead of treating it as a single-object delete.
		/// </summary>
		public override void DeleteObject(AdsPath objectPath, bool deleteAsSubtree, DirectoryConnectorOperationContext context)
		{
			// Create LDAP DeleteRequest request.
			var deleteRequest = new DeleteRequest { DistinguishedName = GetDistinguishedName(objectPath) };

			if (deleteAsSubtree)
			{
				var treeDeleteControl = new TreeDeleteControl() { IsCritical = true };
				deleteRequest.Controls.Add(treeDeleteControl);
			}

			try
			{
				this.SendDirectoryRequest(
					objectPath.Server,
					deleteRequest,
					context,
					ReferralChasingOptions.All);
			}
			catch (COMException e)
			{
				// Only this HRESULT, and only for an object that GetProtectedFromDeletion reports
				// as protected, is replaced by the protected-from-deletion message. Every other
				// error is rethrown as is.
				if (e.ErrorCode == -2147024891 && GetProtectedFromDeletion(objectPath, context))
				{
					throw new DirectoryComException(AdsiStrings.ErrorProtectedFromDeletion, -2147024891, e);
				}
				else
				{
					throw;
				}
			}
		}

		public override AdsPath MoveObject(AdsPath objectPath, AdsPath newContainerPath, string newRdn, DirectoryConnectorOperationContext context)
		{
			// A DN target whose domain is an Azure AD managed domain is refused before any LDAP
			// call, with a COM exception built from Win32 code 8216.
			if (newContainerPath.PathType == AdsPathType.DN)
			{
				string newContainerDomain = Transform.ExtractDomainNameFromDN(new DN(newContainerPath.DN));
				if (!string.IsNullOrEmpty(newContainerDomain) &&
					ManagedDomainServices.TryGetManagedDomain(newContainerDomain, out ManagedDomain domain) &&
					domain.DirectoryType == DirectoryType.AzureAD)
				{
					throw new ComExceptionBuilder(ComHresult.FromWin32(8216), null).CreateException();
				}
			}
			// The public move starts with unprotectFromDeletion false; MoveObjectCore retries with
			// it set when protection blocks the move.
			AdsPath result = MoveObjectCore(objectPath, newContainerPath, newRdn, false, context);

			// Exchange operations are told the new path only after the move succeeded, since any
			// exception above skips this call.
			ExchangeOperations.NotifyObjectIsMoved(result, context);

			return result;
		}

		public override AdsPath RestoreDeletedObject(AdsPath objectPath, AdsPath restoreContainerPath, string newRdn, DirectoryConnectorOperationContext context)
		{
			// Builds the restored DN from the new RDN and the target container; for example,
			// CN=Ann and OU=Users,DC=corp give CN=Ann,OU=Users,DC=corp.
			string restoreDN;
			{
				var rdn = new Rdn(newRdn);
				var containerDN = new DN(restoreContainerPath.DN);
				containerDN.AddLeaf(rdn);

				restoreDN = containerDN.ToString();
			}

			PropertyModification[] restoreModifications =
			{
				// RF019.
				new PropertyModification("isDeleted", ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR),
				new PropertyModification("distinguishedName", ADSTYPEENUM.ADSTYPE_DN_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, restoreDN)
			};

			// ModifyObject adds the show-deleted control for a deleted-object DN, and both changes
			// travel in a single request.
			this.ModifyObject(objectPath, restoreModifications, context);

			// Output adjusted object path to the caller.
			return new AdsPath(restoreContainerPath.Server, restoreDN);
		}

		public override Adsi.Search.ISearchResultSource CreateSearchResultSource(AdsPath baseObjectPath, DirectoryConnectorOperationContext context)
		{
			// A search needs both a base path and a server. A base path in an Azure AD managed
			// domain yields an empty result source. A server without a domain name gets the
			// backend search source, and every other server gets the on-premise source.
			if (baseObjectPath == null)
			{
				throw new InvalidOperationException(AdsiStrings.ErrorSearchBaseObjectNotSpecified);
			}

			if (string.IsNullOrEmpty(baseObjectPath.Server))
			{
				throw new InvalidOperationException(AdsiStrings.ErrorSearchAdsPathServerless);
			}

			if (ManagedDomainServices.TryGetManagedDomain(NtdsDirectoryIdentifier.GetServerWithoutPort(baseObjectPath.Server), out ManagedDomain domain)
				&& domain is AzureADManagedDomain)
			{
				return new EmptySearchResultSource(context.ClientContext);
			}

			OnPremiseSearchResultSourceBase result;

			if (string.IsNullOrEmpty(GetServerInfo(baseObjectPath.Server).DomainName))
			{
				result = new BackendSearchResultSource(this, context);
			}
			else
			{
				result = new OnPremiseSearchResultSource(this, context);
			}

			result.BaseObjectPath = baseObjectPath;

			return result;
		}

		public override bool GetProtectedFromDeletion(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			// A set 0x04000000 bit in systemFlags counts as protected on its own, without looking
			// at any ACL.
			if ((GetPropertyValue<int>(objectPath, "systemFlags", context) & 0x04000000) != 0)
			{
				return true;
			}

			// BUGZID: 00312076, 00330782, 00331683, 00331688, 00332655, 00352676, 00353065
			RawSecurityDescriptor objectSecDescriptor = GetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, context);

			if (objectSecDescriptor == null)
			{
				// Object doesn't have security descriptor
				return false;
			}

			// A null parent descriptor comes from an object without a parent path or from a parent
			// whose descriptor could not be read.
			RawSecurityDescriptor parentSecDescriptor = GetParentObjectSecurityDescriptor(objectPath, SecurityMasks.Dacl, context);

			if (parentSecDescriptor == null)
			{
				// Object of unsupported class
				return false;
			}

			return AdmProtectedFromDeletionAttributeHelper.GetAttributeValue(objectSecDescriptor, parentSecDescriptor);
		}

		public override void SetProtectedFromDeletion(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context)
		{
			// Clearing protection is refused while the systemFlags bit checked in
			// GetProtectedFromDeletion is set; setting protection skips this check.
			if (!value &&
				(GetPropertyValue<int>(objectPath, "systemFlags", context) & 0x04000000) != 0)
			{
				throw new UnwillingToPerformException();
			}

			RawSecurityDescriptor objectSecDescriptor = GetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, context);

			if (objectSecDescriptor == null)
			{
				throw new InvalidOperationException(AdsiStrings.FailedToGetSecurityDescriptor);
			}

			RawSecurityDescriptor parentSecDescriptor = GetParentObjectSecurityDescriptor(objectPath, SecurityMasks.Dacl, context);

			if (parentSecDescriptor == null)
			{
				throw new InvalidOperationException(AdsiStrings.FailedToGetParentSecurityDescriptor);
			}

			// The helper edits both descriptors in memory and reports which of them changed. Only
			// changed descriptors are written back, the parent's first and then the object's. A
			// failure while writing the object leaves an already written parent change in place.
			SetProtectedFromDeletionChanges appliedChanges = AdmProtectedFromDeletionAttributeHelper.SetAttributeValue(value, objectSecDescriptor, parentSecDescriptor);

			if ((appliedChanges & SetProtectedFromDeletionChanges.ParentModified) != 0)
			{
				// Update security descriptor of parent.
				AdsPath parentPath = DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.GetParentPath(objectPath);
				SetSecurityDescriptorValue(parentPath, SecurityMasks.Dacl, parentSecDescriptor, context);
			}

			if ((appliedChanges & SetProtectedFromDeletionChanges.ObjectModified) != 0)
			{
				// Update security descriptor of the object.
				SetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, objectSecDescriptor, context);
			}
		}

		/// <summary>
		/// Returns GUIDs of groups containing the object. With directOnly false, it also follows
		/// nesting through managed domains. Objects on the backend server have no groups here. The
		/// map key is the group GUID, so each group appears once and recursion stops at groups
		/// already seen.
		/// </summary>
		public override Guid[] GetParentGroupGuids(AdsPath objectPath, bool directOnly, DirectoryConnectorOperationContext context)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(objectPath.Server, BackendInfo.Instance.Server))
			{
				return [];
			}

			Dictionary<Guid, Sid> map = new Dictionary<Guid, Sid>(defaultParentGroupsCapacity);

			var directoryObj = GetObject(objectPath, ["primaryGroupID", "objectSid", "objectGuid"], false, context);

			uint? primaryGroupId = null;
			if (directoryObj.ContainsProperty("primaryGroupID"))
			{
				// primaryGroupID is read as int and reinterpreted as uint so the RID prints
				// without a sign.
				primaryGroupId = (uint)directoryObj.GetValue<int>("primaryGroupID");
			}

			Sid objectSid = null;
			if (directoryObj.ContainsProperty("objectSid"))
			{
				objectSid = new Sid(directoryObj.GetValue<byte[]>("objectSid"), 0);
			}

			// Process case when there's primaryGroupToken attribute not included into tokenGroups list.
			if (primaryGroupId.HasValue && objectSid != null)
			{
				// This computation of primary group sid is defined in MSDN article:
				// http://msdn.microsoft.com/en-us/library/windows/desktop/dd392390(v=vs.85).aspx
				var primaryGroupSid = new Sid($"{objectSid.AccountDomainSid}-{primaryGroupId.Value.ToString(NumberFormatInfo.InvariantInfo)}");
				// The primary group is bound by SID, because primaryGroupID holds only a RID.
				var primaryGroupPath = new AdsPath("Adaxes", objectPath.Server, primaryGroupSid);
				var backendPrimaryGroup = GetObject(primaryGroupPath, ["objectGuid", "objectSid"], true, context);
				var primaryGroupGuid = backendPrimaryGroup?.GetGuidValue("objectGuid");

				// The primary group, and its own parents when directOnly is false, are added
				// before the object's other groups, and only if its GUID is not already in the
				// map.
				if (primaryGroupGuid.HasValue && !map.ContainsKey(primaryGroupGuid.Value))
				{
					map.Add(primaryGroupGuid.Value, primaryGroupSid);
					if (!directOnly)
					{
						AddParentGroupsFromManagedDomains(backendPrimaryGroup, map, false, context);
					}
				}
			}

			// The object's own memberships come next, and the Azure AD groups are merged into the
			// same map last.
			AddParentGroupsFromManagedDomains(directoryObj, map, directOnly, context);
			AddParentGroupsFromAzureADDomains(directoryObj, directOnly, map);

			return map.Keys.ToArray();
		}

		public override Sid[] GetTokenGroups(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			var groups = new List<Sid>();

			// The directory supplies tokenGroups as binary SIDs; a missing attribute yields only
			// the Azure AD groups.
			var directGroups = GetPropertyValues<byte[]>(objectPath, "tokenGroups", context);
			if (directGroups != null)
			{
				groups.AddRange(directGroups.Select(value => new Sid(value, 0)));
			}

			// Azure AD security groups are appended without any duplicate check against the
			// directory SIDs.
			AddParentSecurityGroupSidsFromAzureADDomains(objectPath, groups);

			return groups.ToArray();
		}

		public override Sid[] GetTokenGroupsGlobalAndUniversal(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			var groups = new List<Sid>();

			var directGroups = GetPropertyValues<byte[]>(objectPath, "tokenGroupsGlobalAndUniversal", context);
			if (directGroups != null)
			{
				groups.AddRange(directGroups.Select(value => new Sid(value, 0)));
			}

			// The same Azure AD security groups are appended as in GetTokenGroups.
			AddParentSecurityGroupSidsFromAzureADDomains(objectPath, groups);

			return groups.ToArray();
		}

		protected override OnPremiseDirectoryConnectorQueries CreateDirectoryQueries()
		{
			// Each factory passes this connector to the helper it creates.
			return new OnPremiseDirectoryConnectorQueries(this);
		}

		protected override OnPremiseGroupOperations CreateGroupOperations()
		{
			return new OnPremiseGroupOperations(this);
		}

		protected override OnPremiseUserOperations CreateUserOperations()
		{
			return new OnPremiseUserOperations(this);
		}

		protected override OnPremiseManagedByOperations CreateManagedByOperations()
		{
			return new OnPremiseManagedByOperations(this);
		}

		protected override OnPremiseExchangeOperations CreateExchangeOperations()
		{
			return new OnPremiseExchangeOperations(this);
		}

		protected override OnPremiseDomainManager CreateDomainManager()
		{
			return new OnPremiseDomainManager(this);
		}

		public bool GetIsAccountLocked(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			// The computed account-control value is read as int and widened to long before the
			// lockout flag is tested.
			long value = GetPropertyValue<int>(objectPath, "msDS-User-Account-Control-Computed", context);

			return (value & (long)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) != 0;
		}

		/// <summary>
		/// Moves or renames an object with a ModifyDNRequest sent to the source server, and returns
		/// the object's new path. When unprotectFromDeletion is true, protection is cleared first.
		/// The finally block then puts it back on the new path after success, or on the source path
		/// after failure. It does this only if this call cleared it.
		/// </summary>
		private AdsPath MoveObjectCore(AdsPath sourceObjectPath, AdsPath newParentPath, string newRdn, bool unprotectFromDeletion, DirectoryConnectorOperationContext context)
		{
			bool protectedFromDeletionCleared = false;
			if (unprotectFromDeletion)
			{
				protectedFromDeletionCleared = TryProtectFromDeletion(sourceObjectPath, false, context);
			}

			// Format strings.
			AdsPath result;

			// The expected path is the new parent's DN plus newRdn on the new parent's server, so
			// with parent OU=B,DC=corp and CN=x it is CN=x,OU=B,DC=corp.
			var newObjectDN = new DN(GetDistinguishedName(newParentPath));
			newObjectDN.AddLeaf(newRdn);
			result = new AdsPath(newParentPath.Server, newObjectDN.ToString());

			bool moveSucceeded = false;

			ModifyDNRequest moveRequest = new ModifyDNRequest(
				GetDistinguishedName(sourceObjectPath),
				GetDistinguishedName(newParentPath),
				newRdn)
			{
				DeleteOldRdn = true
			};

			try
			{
				this.SendDirectoryRequest(
					sourceObjectPath.Server,
					moveRequest,
					context,
					ReferralChasingOptions.All);

				moveSucceeded = true;

				// After success, the path is checked against the request, and its server is
				// recomputed when the DNs differ.
				result = EnsureMovedObjectPathCorrect(result, moveRequest);

				return result;
			}
			catch (COMException e)
			{
				// If the first attempt fails with this code and the object is protected, the move
				// is retried once with unprotection. The retry passes true, so it cannot recurse
				// again, and its own finally restores protection.
				if (!unprotectFromDeletion && e.ErrorCode == -2147024891 &&
					GetProtectedFromDeletion(sourceObjectPath, context))
				{
					return MoveObjectCore(sourceObjectPath, newParentPath, newRdn, true, context);
				}

				// Only Win32 error 31 leads to the cross-domain retry below; any other error is
				// rethrown.
				if (e.ErrorCode != ComHresult.FromWin32(31))
				{
					throw;
				}

				// A target DN without a resolvable domain cannot use the cross-domain control, so
				// the original error is rethrown.
				string domain = AdsiHelper.GetObjectDomain(new DN(moveRequest.NewParentDistinguishedName));
				if (string.IsNullOrEmpty(domain))
				{
					throw;
				}

				// Repeat the operation with the 'cross-domain move' control.
				var crossDomainMoveControl = new CrossDomainMoveControl(OnPremiseServerInfoFactory.GetServerInfo(domain).RootDse.DnsHostname);
				moveRequest.Controls.Add(crossDomainMoveControl);

				// The retry goes to the source domain's RID master, or to the source server when
				// that lookup fails. It adds delegation to whatever options the client context
				// holds.
				string rid = GetServerForCrossDomainMove(sourceObjectPath.Server, context);

				ADS_AUTHENTICATION_ENUM authOptions = ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION;
				if (context.ClientContext != null)
				{
					authOptions |= context.ClientContext.AuthOptions;
				}

				DirectoryRequestErrorHandler requestErrorHandler = CreateRequestErrorHandler(context.DNRecover);
				SendDirectoryRequest(rid, moveRequest, authOptions, ReferralChasingOptions.All, requestErrorHandler);

				result = EnsureMovedObjectPathCorrect(result, moveRequest);
				// Here moveSucceeded is set after the path check, unlike the first attempt. A
				// failure in EnsureMovedObjectPathCorrect therefore makes the finally restore
				// protection on the source path.
				moveSucceeded = true;

				return result;
			}
			finally
			{
				if (protectedFromDeletionCleared)
				{
					AdsPath requiredPath = moveSucceeded ? result : sourceObjectPath;

					TryProtectFromDeletion(requiredPath, true, context);
				}
			}
		}

		/// <summary>
		/// Rebuilds the DN from the request's new parent and new name. If it equals the path's DN,
		/// the path is returned unchanged. Otherwise ModifyDNInPath builds a new path for the
		/// rebuilt DN.
		/// </summary>
		private static AdsPath EnsureMovedObjectPathCorrect(AdsPath pathToCheck, ModifyDNRequest request)
		{
			DN objectNewDN = new DN(request.NewParentDistinguishedName);
			objectNewDN.AddLeaf(request.NewName);

			if (objectNewDN.Equals(new DN(pathToCheck.DN)))
			{
				return pathToCheck;
			}

			return ModifyDNInPath(pathToCheck, objectNewDN);
		}

		/// <summary>
		/// Swallows any exception from SetProtectedFromDeletion and logs a warning that says
		/// whether protecting or unprotecting failed. The return value tells MoveObjectCore whether
		/// protection was actually cleared and so must be restored.
		/// </summary>
		private bool TryProtectFromDeletion(AdsPath objectPath, bool protect, DirectoryConnectorOperationContext context)
		{
			try
			{
				SetProtectedFromDeletion(objectPath, protect, context);
			}
			catch (Exception)
			{
				if (protect)
				{
					AddMessageToExecutionLog(AdsiStrings.ErrorProtectFromDeletion, MessageType.Warning, context);
				}
				else
				{
					AddMessageToExecutionLog(AdsiStrings.ErrorUnprotectFromDeletion, MessageType.Warning, context);
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Finds the RID master of the domain served by the given server. It binds the domain at
		/// its default naming context and reads fSMORoleOwner from the RID role object. It then
		/// takes that DN's parent and reads dnsHostName there. An empty host name or any exception
		/// produces a warning in the execution log and falls back to the original server.
		/// </summary>
		private static string GetServerForCrossDomainMove(string server, DirectoryConnectorOperationContext context)
		{
			try
			{
				NtdsServerInfo serverInfo = OnPremiseServerInfoFactory.GetServerInfo(server);

				AdsPath domainPath = new AdsPath(server, serverInfo.RootDse.DefaultNamingContext);
				IAdmDomain domain = (IAdmDomain)AdmObjectBinder.BindToObject(domainPath);

				var ridMasterDN = new DN(AdsiHelper.GetAttributeValue<string>((IAdmObject)domain.GetFsmoRoleObject(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_RID), "fSMORoleOwner"));
				string dnsHostName = AdsiHelper.GetAttributeValue<string>(AdmObjectBinder.BindToObject(new AdsPath(server, ridMasterDN.Parent.ToString()), null, false, ["dnsHostName"]), "dnsHostName");
				if (string.IsNullOrEmpty(dnsHostName))
				{
					DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.AddMessageToExecutionLog(
							FormattedMessageUtils.EnsureAccuracy(string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorGetRidMasterTemplate, server, string.Empty)),
							MessageType.Warning,
							context);
					return server;
				}
				return dnsHostName;
			}
			catch (Exception e)
			{
				DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.AddMessageToExecutionLog(
							string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorGetRidMasterTemplate, server, e.Message),
							MessageType.Warning,
							context);
				return server;
			}
		}

		private RawSecurityDescriptor GetParentObjectSecurityDescriptor(AdsPath objectPath, SecurityMasks securityMasks, DirectoryConnectorOperationContext context)
		{
			// Objects without a parent path have no parent descriptor, and callers treat that null
			// as unsupported.
			AdsPath parentObjectPath = GetParentPath(objectPath);
			if (parentObjectPath == null)
			{
				return null;
			}

			return GetSecurityDescriptorValue(parentObjectPath, securityMasks, context);
		}

		/// <summary>
		/// Reads ntSecurityDescriptor with a base-scope search. The flag control limits the result
		/// to the requested parts, such as the DACL only. A missing entry, a missing attribute or
		/// an empty attribute each give null, and otherwise the first value is parsed.
		/// </summary>
		internal RawSecurityDescriptor GetSecurityDescriptorValue(
			AdsPath objectPath,
			SecurityMasks securityMasks,
			DirectoryConnectorOperationContext context)
		{
			var request = new SearchRequest(
				GetDistinguishedName(objectPath),
				"(objectClass=*)",
				SearchScope.Base,
				"ntSecurityDescriptor")
			{
				Controls =
				{
					new SecurityDescriptorFlagControl(securityMasks)
				}
			};

			var response = (SearchResponse)this.SendDirectoryRequest(objectPath.Server, request, context, ReferralChasingOptions.All);
			if (response.Entries.Count == 0)
			{
				return null;
			}

			SearchResultEntry entry = response.Entries[0];

			if (!entry.Attributes.Contains("ntSecurityDescriptor"))
			{
				return null;
			}

			DirectoryAttribute attribute = entry.Attributes["ntSecurityDescriptor"];
			if (attribute.Count == 0)
			{
				return null;
			}

			byte[] bytes = (byte[])attribute[0];
			var descriptor = new RawSecurityDescriptor(bytes, 0);
			return descriptor;
		}

		internal void SetSecurityDescriptorValue(AdsPath objectPath, SecurityMasks securityMasks, RawSecurityDescriptor value, DirectoryConnectorOperationContext context)
		{
			// The descriptor is serialized into a buffer of exactly its binary length.
			byte[] bytes = new byte[value.BinaryLength];
			value.GetBinaryForm(bytes, 0);

			// The flag control restricts the Replace to the masked parts, so a DACL-only mask
			// leaves owner, group and SACL as stored.
			var request = new ModifyRequest
			{
				DistinguishedName = GetDistinguishedName(objectPath),
				Controls =
				{
					new PermissiveModifyControl(),
					new SecurityDescriptorFlagControl(securityMasks)
				}
			};

			var mod = new DirectoryAttributeModification
			{
				Operation = DirectoryAttributeOperation.Replace,
				Name = "ntSecurityDescriptor"
			};
			mod.Add(bytes);

			request.Modifications.Add(mod);

			this.SendDirectoryRequest(objectPath.Server, request, context, ReferralChasingOptions.All);
		}

		/// <summary>
		/// Treats the two Win32 codes tested below as a lost connection to the server; both the
		/// schema lookups and the LDAP requests use this test.
		/// </summary>
		internal static bool IsServerDownException(COMException e)
		{
			return e.HResult == ComHresult.FromWin32(8207) ||
				e.HResult == ComHresult.FromWin32(8250);
		}

		internal static void OnServerDownException(NtdsDirectoryIdentifier id)
		{
			// Connections on the global catalog port never mark a domain inactive, and only hosts
			// that are managed domains are marked. The match uses the host name without its port.
			if (id.HasGlobalCatalogPort)
			{
				return;
			}

			if (!ManagedDomainServices.IsManagedDomain(id.ServerWithoutPort))
			{
				return;
			}

			ManagedDomainServices.MarkDomainAsInactive(id.ServerWithoutPort);
		}

		/// <summary>
		/// Finds the Azure AD object synced from the given on-premise object. The GUID comes from a
		/// GUID path directly, or from a backend lookup for other path types, which returns null
		/// when the object or its GUID is missing. Each operating Azure AD managed domain is
		/// searched for onPremisesObjectGuid equal to that GUID. The first hit is returned, or null
		/// when no domain has one.
		/// </summary>
		public AdmSearchResult GetAzureADSyncedObject(AdsPath objectPath, string[] requiredAttributes, bool returnHiddenObjects, DirectoryConnectorOperationContext context)
		{
			Guid objectGuid;
			if (objectPath.PathType == AdsPathType.Guid)
			{
				objectGuid = objectPath.Guid;
			}
			else
			{
				var backendObjResult = GetObject(objectPath, ["objectGuid"], true, context);

				if (backendObjResult == null)
				{
					return null;
				}

				var objectGuidNullable = backendObjResult.GetObjectGuid();
				if (objectGuidNullable is null)
				{
					return null;
				}
				objectGuid = objectGuidNullable.Value;
			}

			var criteria = Criteria.Create("onPremisesObjectGuid", [objectGuid], "*");

			foreach (ManagedDomain domain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
			{
				if (!domain.Status.IsOperating)
				{
					continue;
				}

				DirectorySearcherBuilder builder = DirectorySearcherBuilder
					.Default(domain)
					.Criteria(criteria)

					// Request all the generic attributes that are necessary for backend handler to handle this result.
					.PropertiesToLoad(PrepareRequiredAttributes(requiredAttributes));

				if (returnHiddenObjects)
				{
					// With returnHiddenObjects, the domain's search source is swapped for one that
					// shows all synced objects.
					builder.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)domain));
				}

				// The loop returns the first result of the first domain that has one, so later
				// domains are not searched.
				foreach (var result in builder.Build())
				{
					return result;
				}
			}

			return null;
		}

		private bool DoesObjectExist(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			// The attribute list 1.1 is the LDAP convention for requesting no attributes, so this
			// base search only tests that the entry can be read.
			var request = new SearchRequest(
				GetDistinguishedName(objectPath),
				"(objectClass=*)",
				SearchScope.Base,
				"1.1");

			try
			{
				this.SendDirectoryRequest(objectPath.Server, request, context, ReferralChasingOptions.All);
				return true;
			}
			catch (COMException)
			{
				// Every COMException counts as not existing, including errors unrelated to the
				// object itself.
				return false;
			}
		}

		private DirectoryResponse SendDirectoryRequest(
			string server,
			DirectoryRequest request,
			DirectoryConnectorOperationContext operationContext,
			ReferralChasingOptions referralChasing = ReferralChasingOptions.All)
		{
			// Without a client context, the authentication options are 0. An error handler is
			// created only when the context carries a DN-recovery object.
			ADS_AUTHENTICATION_ENUM authOptions = 0;
			if (operationContext.ClientContext != null)
			{
				authOptions = operationContext.ClientContext.AuthOptions;
			}

			DirectoryRequestErrorHandler errorHandler = CreateRequestErrorHandler(operationContext.DNRecover);
			return SendDirectoryRequest(server, request, authOptions, referralChasing, errorHandler);
		}

		private static DirectoryResponse SendDirectoryRequest(
			string server,
			DirectoryRequest request,
			ADS_AUTHENTICATION_ENUM authOptions,
			ReferralChasingOptions referralChasing,
			IDirectoryRequestErrorHandler errorHandler)
		{
			var directoryId = new NtdsDirectoryIdentifier(server);

			try
			{
				// Server-down errors from the shared request helper mark the domain before being
				// rethrown, as in GetServerInfo.
				return LdapRequestHelper.SendDirectoryRequest(directoryId, authOptions, request, referralChasing, errorHandler);
			}
			catch (COMException e) when (IsServerDownException(e))
			{
				OnServerDownException(directoryId);
				throw;
			}
		}

		/// <summary>
		/// Sets the attribute name and converts each value through the server's schema: FromAny
		/// into the syntax's value, then ToLdap for the wire form. Null or empty values leave a
		/// value-less attribute, which ModifyObject relies on for CLEAR. A string result is added
		/// as text, and anything else is cast to byte[]. On servers without a domain name, string
		/// values with DN syntax first go through EnsureBackendDNValueSafe.
		/// </summary>
		private static void InitDirectoryAttribute(string server, DirectoryAttribute directoryAttribute, string name, IList<object> values)
		{
			directoryAttribute.Name = name;

			if (values != null && values.Count != 0)
			{
				var serverProxy = ServerInfoFactory.GetServerInfo(server);
				IDirectorySchema schemaToUse = serverProxy.DirectorySchema;
				bool serverHasBackendHierarchy = string.IsNullOrEmpty(serverProxy.DomainName);

				Adaxes.Directory.Schema.Syntax syntax = schemaToUse.GetAttributeSyntax(name);

				foreach (object obj in values)
				{
					object directoryValue = obj;

					if (serverHasBackendHierarchy &&
						syntax.Type.GetBaseSyntax() == Directory.Schema.SyntaxType.DN &&
						obj is string dnValue)
					{
						directoryValue = EnsureBackendDNValueSafe(dnValue);
					}

					object csv = syntax.ToLdap(syntax.FromAny(directoryValue, LocalizationContext.Current));

					if (csv is string csvString)
					{
						directoryAttribute.Add(csvString);
					}
					else
					{
						directoryAttribute.Add((byte[])csv);
					}
				}
			}
		}

		/// <summary>
		/// Replace non-existent native guid with the backend guid as seen in <see cref="MemberPropertyInfo.Append(object?, object?)"/>.
		/// </summary>
		public static string EnsureBackendDNValueSafe(string dnValue)
		{
			if (string.IsNullOrEmpty(dnValue))
			{
				return dnValue;
			}

			// Only values in the <GUID=...> form are rewritten. Such a GUID is mapped to its
			// native GUID and reformatted, and a FormatException while parsing leaves the value
			// unchanged.
			const string guidPrefix = "<GUID=";
			if (dnValue.StartsWith(guidPrefix, StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					Guid nativeGuid = ObjectGuidBackendHandler.ToNativeObjectGuid(new AdsPath(null, dnValue).Guid);
					return AdsPath.FormatGuid(nativeGuid);
				}
				catch (FormatException)
				{
				}
			}

			return dnValue;
		}

		public TimeSpan GetTimeSkew(string server, DirectoryConnectorOperationContext context)
		{
			// Local time is taken before the RootDSE read, and the result is local minus remote.
			// For example, local 10:00:05 and remote 10:00:00 UTC give +5 seconds, so a positive
			// value means the local clock is ahead.
			DateTime localTime = DateTime.UtcNow;
			string remoteTimeStr = this.GetObject(new AdsPath(server, "RootDSE"), ["currentTime"], false, context).GetValue<string>("currentTime");

			if (remoteTimeStr == null)
			{
				// A server that returns no currentTime is reported as having no skew.
				return TimeSpan.Zero;
			}

			DateTime remoteTime = Transform.ParseGeneralizedTime(remoteTimeStr);
			return localTime.Subtract(remoteTime);
		}

		private DirectoryRequestErrorHandler CreateRequestErrorHandler(IDirectoryObjectDNRecover dnRecover)
		{
			if (dnRecover == null)
			{
				return null;
			}

			return new DirectoryRequestErrorHandler(this, dnRecover);
		}

		/// <summary>
		/// Namespace and server roots map to the empty DN. A SID path becomes the &lt;SID=hex&gt;
		/// form built from the SID's binary bytes. A DN path gives its DN, and any other path type
		/// passes its full path string through.
		/// </summary>
		private static string GetDistinguishedName(AdsPath adsPath)
		{
			switch (adsPath.PathType)
			{
				case AdsPathType.NamespaceRoot:
				case AdsPathType.ServerRoot:
					return "";
				case AdsPathType.Sid:
					{
						Sid sid = adsPath.Sid;
						byte[] bytes = new byte[sid.BinaryLength];
						sid.GetBinaryForm(bytes, 0);
						return "<SID=" + Transform.ToHexString(bytes) + ">";
					}
				case AdsPathType.DN:
					return adsPath.DN;
				default:
					return adsPath.Path;
			}
		}

		private static AdsPath ModifyDNInPath(AdsPath path, DN newDN)
		{
			// The server is the replica server for the new DN, and the original path's port is
			// kept when it had one; for example, a path server dc1:1234 and replica dc2 give
			// dc2:1234.
			var replicaServerNameForDN = new NtdsDirectoryIdentifier(AdsiHelper.GetObjectReplicaServerName(newDN));
			int? objectPathPort = NtdsDirectoryIdentifier.GetPort(path.Server);

			return new AdsPath(
				!objectPathPort.HasValue ? replicaServerNameForDN.Server : $"{replicaServerNameForDN.ServerWithoutPort}:{objectPathPort.Value}",
				newDN.ToString());
		}

		/// <summary>
		/// Collects groups that list the object as a member in its own forest, and groups reached
		/// through foreign security principals in other forests. It adds each GUID not already in
		/// the map together with its SID, skipping groups without a SID. When directOnly is false,
		/// it recurses into each newly added group, which gives the transitive closure without
		/// revisiting a group.
		/// </summary>
		private void AddParentGroupsFromManagedDomains(AdmSearchResult entry, IDictionary<Guid, Sid> groupGuids, bool directOnly, DirectoryConnectorOperationContext context)
		{
			var domainGroups = new List<AdmSearchResult>();

			string[] attributesToFetch = ["objectGuid", "objectSid"];
			AddParentGroupsInsideForest(entry, attributesToFetch, domainGroups);
			AddParentGroupsOutsideForest(entry, attributesToFetch, domainGroups, context);

			foreach (AdmSearchResult group in domainGroups)
			{
				var groupGuid = group.GetGuidValue("objectGuid");
				if (groupGuid is Guid _groupGuid && !groupGuids.ContainsKey(_groupGuid))
				{
					var groupSid = group.GetSidValue("objectSid");
					if (groupSid == null)
					{
						continue;
					}

					groupGuids.Add(_groupGuid, groupSid);
					if (!directOnly)
					{
						AddParentGroupsFromManagedDomains(group, groupGuids, false, context);
					}
				}
			}
		}

		private static void AddParentGroupsFromAzureADDomains(AdmSearchResult directoryObj, bool directOnly, Dictionary<Guid, Sid> map)
		{
			// Nesting is not followed here: directOnly only selects the membership attribute used
			// in the Azure AD search, and GUIDs already in the map are skipped.
			var groups = GetAzureADParentGroups(directoryObj.AdsPath, directOnly, null, ["objectGuid", "objectSid"]);
			foreach (var group in groups)
			{
				var groupGuid = group.GetObjectGuid();
				if (!groupGuid.HasValue || map.ContainsKey(groupGuid.Value))
				{
					continue;
				}

				var groupSid = group.GetSidValue("objectSid");
				if (groupSid == null)
				{
					continue;
				}

				map.Add(groupGuid.Value, groupSid);
			}
		}

		private static void AddParentSecurityGroupSidsFromAzureADDomains(AdsPath objectPath, List<Sid> container)
		{
			// The search is limited to security groups, always covers transitive membership and
			// loads only objectSid; results are appended without removing duplicates.
			var azureCriteria = new Criteria().AddType("group", SimpleCriteriaItem.CreateEqual("adm-SearchAttrGroupType", "security"));

			var groups = GetAzureADParentGroups(objectPath, false, azureCriteria, ["objectSid"]);
			foreach (var group in groups)
			{
				var groupSid = group.GetSidValue("objectSid");
				if (groupSid == null)
				{
					continue;
				}

				container.Add(groupSid);
			}
		}

		private void AddParentGroupsInsideForest(AdmSearchResult entry, string[] attributesToFetch, List<AdmSearchResult> groups)
		{
			var memberCriteria = new Criteria();
			// Groups whose member attribute equals the object's DN, searched across the object's
			// whole forest; an object without a resolvable forest adds nothing.
			memberCriteria.AddType("group", new SimpleCriteriaItem()
			{
				Property = "member",
				Operator = "eq",
				Values = { entry.AdsPath.DN }
			});

			string forest = AdsiHelper.GetObjectForest(entry.AdsPath);
			if (string.IsNullOrEmpty(forest))
			{
				return;
			}

			IList<AdmSearchResult> entryGroups = Queries.FindObjects(forest, memberCriteria, null, attributesToFetch);
			groups.AddRange(entryGroups);
		}

		private void AddParentGroupsOutsideForest(AdmSearchResult directoryObj, string[] attributesToFetch, List<AdmSearchResult> groups, DirectoryConnectorOperationContext context)
		{
			// An object without a SID cannot be matched to foreign security principals, so other
			// forests are skipped.
			var objectSid = directoryObj.GetSidValue("objectSid");
			if (objectSid == null)
			{
				return;
			}

			IList<ManagedForest> managedForests;

			string objectForest = AdsiHelper.GetObjectForest(directoryObj.AdsPath);
			if (string.IsNullOrEmpty(objectForest))
			{
				// When the object's forest is unknown, all managed forests are searched, and this
				// branch does not check HasOperatingDomains.
				managedForests = ManagedDomainServices.AllManagedForests;
			}
			else
			{
				ManagedForest[] forests = ManagedDomainServices.AllManagedForests;
				managedForests = new List<ManagedForest>(forests.Length);
				foreach (var forest in forests)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(objectForest, forest.Name))
					{
						continue;
					}

					if (forest.HasOperatingDomains)
					{
						managedForests.Add(forest);
					}
				}
			}

			if (managedForests.Count == 0)
			{
				// No other forests at all or no working domains in other forests,
				// skip this step.
				return;
			}

			// Foreign security principals are matched by the object's binary SID in every selected
			// forest.
			var fspCriteria = new Criteria()
				.AddType("foreignSecurityPrincipal", new SimpleCriteriaItem()
				{
					Property = "objectSid",
					Operator = "eq",
					Values = { objectSid.GetBinaryForm() }
				});

			string[] fspAttributes = ["objectClass", "objectGuid", "memberOf"];
			foreach (var fsp in Queries.FindObjects(managedForests, fspCriteria, null, fspAttributes))
			{
				var memberOf = fsp.GetValues<string>("memberOf");
				if (memberOf.IsNullOrEmpty())
				{
					continue;
				}

				// Each principal's memberOf DNs are looked up on the principal's own server. The
				// search is a subtree search from the empty base, paged at that server's maximum
				// page size.
				DirectorySearcher searcher = this.BuildSearcher(context)
					.BaseObjectPath(new AdsPath(fsp.AdsPath.Server, string.Empty))
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
					.PageSize(AdsiHelper.GetServerMaxPageSize(fsp.AdsPath.Server))
					.AddPropertiesToLoad(PrepareRequiredAttributes(attributesToFetch))
					.Criteria(Criteria.Create("distinguishedName", memberOf, "group"))
					.Build();

				groups.AddRange(searcher);
			}
		}

		private static IList<AdmSearchResult> GetAzureADParentGroups(AdsPath objectPath, bool directOnly, Criteria additionalCriteria, string[] requiredAttributes)
		{
			// Only objects in an on-premise managed domain can have Azure AD parent groups here;
			// any other object gets an empty list.
			var objectDomain = ManagedDomainServices.GetManagedDomainFor(objectPath, false);
			if (objectDomain is null)
			{
				return [];
			}

			if (objectDomain.DirectoryType != DirectoryType.OnPremise)
			{
				return [];
			}

			string parentAttribute = directOnly ? "adm-SearchAttrDirectMembers" : "adm-SearchAttrMembers";
			// Paths that are not DN-based are matched by their full path string.
			string objectDN = objectPath.PathType == AdsPathType.DN ? objectPath.DN : objectPath.Path;

			// Groups whose membership attribute holds the object and whose onPremisesObjectGuid
			// passes the empty test; extra criteria from the caller are combined with And.
			var parentGroupsCondition = new CompoundCriteriaItem()
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					SimpleCriteriaItem.CreateEqual(parentAttribute, objectDN),
					SimpleCriteriaItem.CreateEmpty("onPremisesObjectGuid", true),
				}
			};

			var groupsCriteria = new Criteria().AddType("group", parentGroupsCondition);

			if (additionalCriteria is not null)
			{
				groupsCriteria = groupsCriteria.MergeWith(additionalCriteria, LogicalOperator.And);
			}

			var azureADDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);
			var list = new List<AdmSearchResult>();

			// Each operating Azure AD managed domain is searched at its default naming context,
			// and the results from all of them are concatenated.
			foreach (var domain in azureADDomains)
			{
				if (!domain.Status.IsOperating)
				{
					continue;
				}

				DirectorySearcher searcher = DirectorySearcherBuilder
					.Default(new AdsPath(domain.Name, domain.DefaultNamingContext))
					.Criteria(groupsCriteria)

					// Request only those attributes that are requested on the calling site
					// to avoid atribute value conversion and potential unnecessary exceptions.
					// As required attribute is used on the calling site, it will be added to the request
					// anyway (because OnPremiseDSHelpers.CreatePartialDirectoryObject checks if each attribute
					// is present in the returned data).
					.PropertiesToLoad(requiredAttributes ?? [])
					.Build();

				list.AddRange(searcher);
			}

			return list;
		}
	}
}
