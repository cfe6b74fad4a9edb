using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web.Http;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Adsi.Exceptions;



namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	/// <summary>
	/// Controller serves the requests related to duplicating directory objects.
	/// The URL to this controller must be in the following format: /Directory/Copy/{0}.
	/// Where {0} is one of the methods of this class.
	/// </summary>
	public class CopyController : DirectoryObjectOperationsController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CopyController"/> class.
		/// </summary>
		public CopyController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
		}

		/// <summary>
		/// Returns the properties of the object involved in it's duplication.
		/// </summary>
		/// <remarks>
		/// URI: /Directory/Copy/Properties
		/// </remarks>
		/// <param name="directoryObject"> — the path to the directory object which properties should be duplicated.</param>
		/// <param name="containerObject"> — the path to the directory container in which directory object will be duplicated.</param>
		/// <returns>
		/// Returns an <see cref="CopyDirectoryObjectDto"/> object, that containes the properties of the object being copied.
		/// </returns>
		[HttpGet]
		[ActionName("Properties")]
		public async Task<CopyDirectoryObjectDto> GetProperties(DirectoryObjectKey directoryObject, DirectoryObjectKey containerObject)
		{
			EnsureThatNotNull(directoryObject, nameof(directoryObject));
			EnsureThatNotNull(containerObject, nameof(containerObject));

			// The container key must resolve to an object that can be viewed as
			// IDirectoryContainer.
			var directoryContainer = (await GetDirectoryObjectAsync(containerObject)).As<IDirectoryContainer>();
			var directoryObjectSource = await GetDirectoryObjectAsync(directoryObject);

			return directoryContainer.GetPropertiesToCopyHere(directoryObjectSource);
		}

		/// <summary>
		/// Gets the groups to which the directory object is a member of.
		/// </summary>
		/// <remarks>
		/// URI: /Directory/Copy/ParentGroups
		/// </remarks>
		/// <param name="directoryObject">The directory object which groups to get.</param>
		/// <returns>Returns the array of <see cref="DirectoryObjectKey"/> which conatains the matched groups.</returns>
		[HttpGet]
		[ActionName("ParentGroups")]
		public async Task<DirectoryObjectKey[]> GetParentGroups(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, nameof(directoryObject));

			var sourceObject = await GetDirectoryObjectAsync(directoryObject);
			IList<DirectoryObjectKey> groups = new List<DirectoryObjectKey>();

			var groupsGuids = await sourceObject.GetPropertyValuesAsync<object>("adm-DirectMemberOfGuid");
			if (groupsGuids != null)
			{
				// Each element is unboxed to Guid, so the property must hold an array of Guid
				// values.
				foreach (Guid guid in (Array)groupsGuids)
				{
					var dn = new GuidDirectoryObjectKey(guid);

					IDirectoryObject groupObject;
					try
					{
						groupObject = await DirectoryObjectProvider.GetObjectAsync(dn);
					}
					catch (DirectoryObjectNotFoundException)
					{
						continue;
					}

					// Primary, Azure dynamic and rule-based groups are left out of the groups
					// returned for copying.
					if (IsPrimaryGroupMembership(sourceObject, groupObject)
						|| IsAzureDynamicMembershipGroup(groupObject)
						|| IsRuleBasedGroup(groupObject))
					{
						continue;
					}

					// Groups are looked up by GUID but returned as DN keys.
					groups.Add(new DNDirectoryObjectKey(groupObject.GetObjectDN()));
				}
			}

			// Empty array, not null, when the object has no direct groups or none pass the
			// filters.
			return groups.ToArray();
		}

		/// <summary>
		/// Gets the members of the group.
		/// </summary>
		/// <remarks>
		/// URI: /Directory/Copy/Members
		/// </remarks>
		/// <param name="directoryObject">The group which members to get.</param>
		/// <returns>Returns the array of <see cref="DirectoryObjectKey"/>-s, containing the group members.</returns>
		[HttpGet]
		[ActionName("Members")]
		public async Task<DirectoryObjectKey[]> GetMembers(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, nameof(directoryObject));

			var group = await GetDirectoryObjectAsync(directoryObject);
			var groupMembers = await group.GetAllPropertyValuesAsync<DirectoryObjectKey>("member");
			if (groupMembers == null)
			{
				// An empty array is returned, not null, when the group has no member values.
				return Array.Empty<DirectoryObjectKey>();
			}

			// The capacity is an upper bound because unresolved members are dropped.
			var result = new List<DirectoryObjectKey>(groupMembers.Length);

			var length = groupMembers.Length;
			for (var i = 0; i < length; ++i)
			{
				// Every value of "member" is expected to be a DN key; any other key type throws
				// InvalidCastException here.
				var memberKey = (DNDirectoryObjectKey)groupMembers[i];

				IDirectoryObject member;
				// When the leaf value of a member's DN parses as a SID, the member is looked up by
				// that SID instead of by its DN.
				if (Sid.TryParse(memberKey.GetDN().Leaf.Value, out Sid sid))
				{
					member = await GetDirectoryObjectAsync(new SidDirectoryObjectKey(sid), true);
				}
				else
				{
					member = await GetDirectoryObjectAsync(memberKey, true);
				}

				// Members that could not be resolved come back as null and are left out, so the
				// result can be shorter than the "member" list.
				if (member == null)
				{
					continue;
				}

				result.Add(new DNDirectoryObjectKey(member.GetObjectDN()));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns true, if the object <paramref name="groupObject"/> is a primary group membership of the object
		/// <paramref name="sourceObject"/> based on its primaryGroupID.
		/// </summary>
		/// <param name="sourceObject">Object being checked for group membership.</param>
		/// <param name="groupObject">Group should be checked against.</param>
		/// <returns><see langword="true"/> if the verification check has been successfully passed or <see langword="false"/> otherwise.</returns>
		private static bool IsPrimaryGroupMembership(IDirectoryObject sourceObject, IDirectoryObject groupObject)
		{
			var sourceGroupId = sourceObject.GetPropertyValue<int?>("primaryGroupID");
			var groupObjectGroupToken = groupObject.GetPropertyValue<int?>("primaryGroupToken");

			// If either value is missing, the group is not treated as the primary group.
			return sourceGroupId.HasValue
				   && groupObjectGroupToken.HasValue
				   && sourceGroupId.Value == groupObjectGroupToken.Value;
		}

		/// <summary>
		/// Returns true, if the group <paramref name="groupObj"/> represents an Azure dynamic membership group.
		/// </summary>
		/// <param name="groupObj">Group is going to be check against Azure dynamic membership condition.</param>
		/// <returns><see langword="true"/> if the verification check has been successfully passed or <see langword="false"/> otherwise.</returns>
		private static bool IsAzureDynamicMembershipGroup(IDirectoryObject groupObj)
		{
			// Only Azure AD groups are checked for dynamic membership; other directory types
			// return false without reading the property.
			if (groupObj.DirectoryType != DirectoryType.AzureAD)
			{
				return false;
			}

			return groupObj.GetPropertyValue<bool>("adm-AzureDynamicMembership");
		}

		/// <summary>
		/// Returns true, if the group <paramref name="groupObj"/> represents an rule-based group.
		/// </summary>
		/// <param name="groupObj">Group is going to be check against rule-based membership condition.</param>
		/// <returns><see langword="true"/> if the verification check has been successfully passed or <see langword="false"/> otherwise.</returns>
		private static bool IsRuleBasedGroup(IDirectoryObject groupObj)
		{
			var groupMembership = groupObj.GetPropertyValue<int>("adm-GroupMembershipType");
			return (GroupMembershipType)groupMembership == GroupMembershipType.Rule;
		}
	}
}
