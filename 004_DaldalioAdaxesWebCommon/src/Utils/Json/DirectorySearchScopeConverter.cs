/*
 * Maps the "ScopeType" discriminator of a DirectorySearchScope JSON object to one of ten concrete
 * scope classes. These range from everywhere and child-object scopes to basket, team, department,
 * managed-object and deleted-object scopes.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectorySearchScopeConverter :
		AbstractClassConverter<DirectorySearchScope, DirectorySearchScopeType>
	{
		protected override String PropertyName
		{
			get { return "ScopeType"; }
		}

		protected override Type TryDetermineType(DirectorySearchScopeType typeId)
		{
			switch (typeId)
			{
				case DirectorySearchScopeType.Everywhere:
					return typeof (EverywhereSearchScope);
				case DirectorySearchScopeType.ChildObjects:
					return typeof (ChildObjectsSearchScope);
				case DirectorySearchScopeType.GroupMembers:
					return typeof (GroupMembersSearchScope);
				case DirectorySearchScopeType.BusinessUnitMembers:
					return typeof (BusinessUnitMemebersSearchScope);
				case DirectorySearchScopeType.Aggregate:
					return typeof (AggregateSearchScope);
				case DirectorySearchScopeType.Basket:
					return typeof (BasketSearchScope);
				case DirectorySearchScopeType.MyDepartment:
					return typeof (MyDepartmentSearchScope);
				case DirectorySearchScopeType.MyTeam:
					return typeof (MyTeamSearchScope);
				case DirectorySearchScopeType.MyManagedObjects:
					return typeof (MyManagedObjectsSearchScope);
				case DirectorySearchScopeType.DeletetedObjects:
					return typeof (DeletedObjectsSearchScope);
				// Values outside these ten cases return null and are rejected by the base class
				// with BadRequest.
				default:
					return null;
			}
		}
	}
}
