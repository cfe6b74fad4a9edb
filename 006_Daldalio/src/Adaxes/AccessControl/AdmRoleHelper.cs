using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Security roles kept in the AccessControlRoles configuration container: before a container of
	/// roles is deleted, each role remembers the GUIDs of its parent roles (adm-ParentRoles holds
	/// DNs), so that a restored role can find its parents again after they were renamed or moved.
	/// </summary>
	internal static class AdmRoleHelper
	{
		/// <summary>
		/// Whether the object is a container (of class "container") inside the AccessControlRoles
		/// container.
		/// </summary>
		public static bool IsRolesContainer(IAdmObject container)
		{
			string objectClass = AdsiHelper.GetObjectClassName(container);
			if (!StringComparer.OrdinalIgnoreCase.Equals(objectClass, "container"))
				return false;

			DN rolesContainerDN = new DN(BackendInfo.GetContainerPath("AccessControlRoles").DN);
			return container.ObjectInfo.DN.IsDescendantOf(rolesContainerDN);
		}

		/// <summary>
		/// Stores in adm-LastKnownParentRolesGuid of every role under the container the GUIDs of
		/// the roles that its adm-ParentRoles names.
		/// </summary>
		/// <param name="container">A container of roles; see <see cref="IsRolesContainer"/>.</param>
		public static void SaveLastKnownParentRolesInChildRoles(IAdmObject container)
		{
			// The GUIDs of all roles, by DN: parent roles may stand outside the container.
			DirectorySearcher allRolesSearcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
				.AddPropertiesToLoad("objectGuid")
				.Criteria(new Criteria().AddType(ObjectClassNames.AdmRole, (CriteriaItem)null))
				.Build();

			var roleGuids = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
			foreach (AdmSearchResult result in allRolesSearcher)
			{
				if (result.ContainsProperty("objectGuid"))
					roleGuids[result.AdsPath.DN] = (byte[])result.Properties["objectGuid"].Value;
			}

			DirectorySearcher childRolesSearcher = DirectorySearcherBuilder.Default(container.ObjectInfo.Path)
				.AddPropertiesToLoad(AttributeNames.AdmParentRoles)
				.Criteria(new Criteria().AddType(ObjectClassNames.AdmRole, (CriteriaItem)null))
				.Build();

			// Every result is fetched before anything is bound or saved, so the writes do not
			// disturb the open search.
			AdmSearchResult[] childRoles;
			using (ISearchResultIterator iterator = childRolesSearcher.ExecuteSearch())
			{
				childRoles = iterator.FetchAll();
			}

			foreach (AdmSearchResult childRole in childRoles)
			{
				var parentRoleGuids = new List<byte[]>();
				if (childRole.ContainsProperty(AttributeNames.AdmParentRoles))
				{
					foreach (string parentDN in childRole.Properties[AttributeNames.AdmParentRoles].Values)
					{
						// A parent that no longer exists has no GUID to keep.
						if (roleGuids.TryGetValue(parentDN, out byte[] parentGuid))
							parentRoleGuids.Add(parentGuid);
					}
				}

				// An empty list is stored as null, which clears the attribute.
				IAdmObject role = AdmObjectBinder.BindToObject(childRole, null, false);
				role.Put(AttributeNames.AdmLastKnownParentRolesGuid, parentRoleGuids.Count > 0 ? parentRoleGuids.ToArray() : null);
				((IAdmTop)role).SetInfoEx(new string[] { AttributeNames.AdmLastKnownParentRolesGuid });
			}
		}
	}
}
