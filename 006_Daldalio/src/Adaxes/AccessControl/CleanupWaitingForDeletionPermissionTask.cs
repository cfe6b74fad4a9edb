/*
 * Finds role permissions flagged as waiting for deletion and settles each according to whether its
 * extended right still exists. FindWaitingForDeletionPermissions collects each flagged permission
 * with its right GUID. ArrangeExtendedRights sorts the distinct GUIDs into three disjoint sets:
 * rights still alive, custom commands found in the tombstone, and rights found nowhere. Execute
 * then deletes permissions whose right is gone and clears the waiting flag on those whose right is
 * alive. Permissions whose right is only tombstoned are left flagged.
 */
using RolePermissionAccessMask = Daldalio.Adaxes.Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM;

namespace Daldalio.Adaxes.AccessControl;

public class CleanupWaitingForDeletionPermissionTask : Utils.Task
{
	public override Utils.TaskExecutionMode ExecutionMode
	{
		get
		{
			return Utils.TaskExecutionMode.ThreadPool;
		}
	}

	/// <summary>
	/// The order matters: each permission is looked up in the sets built from the whole batch, so
	/// every GUID is resolved by at most three directory searches rather than one per permission.
	/// </summary>
	public override void Execute()
	{
		List<PermissionInfo> permissions = FindWaitingForDeletionPermissions();
		// With nothing flagged there is no GUID to classify, and no custom command search is made.
		if (permissions.Count == 0)
		{
			return;
		}
		ArrangedExtendedRights arrangedExtendedRights = ArrangeExtendedRights(permissions);
		int deletedCount = 0;
		foreach (PermissionInfo item in permissions)
		{
			// A GUID is in at most one of the three sets. A permission whose GUID is only in
			// TombstoneRights matches neither branch and stays waiting for a later run.
			if (arrangedExtendedRights.DeletedRights.Contains(item.ExtendedRightId))
			{
				((Interop.Adsi.Utils.IADsDeleteOps)item.Permission).DeleteObject(Interop.Adsi.ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO);
				deletedCount++;
			}
			else if (arrangedExtendedRights.AliveRights.Contains(item.ExtendedRightId))
			{
				((Interop.Adsi.IADs)item.Permission).Put("adm-IsWaitingForDeletion", null);
				((Interop.Adsi.IADs)item.Permission).SetInfo();
			}
		}
	}

	public override string ToString()
	{
		return taskName;
	}

	/// <summary>
	/// Searches the AccessControlRoles container for role permission objects whose access mask is
	/// exactly control access and whose waiting flag is true. It binds each hit so that Execute can
	/// delete or update it.
	/// </summary>
	private static List<PermissionInfo> FindWaitingForDeletionPermissions()
	{
		var searcher = Adsi.Search.DirectorySearcherBuilder.Default(Backend.BackendInfo.GetContainerPath("AccessControlRoles"))
			.AddPropertiesToLoad("objectGuid", "objectClass", "adm-ObjectTypeGuid")
			.Criteria(
				new Directory.Criteria.Criteria(
					new System.Collections.Generic.Dictionary<string, Directory.Criteria.CompoundCriteriaItem>
					{
						{
							"adm-RolePermission",
							new Directory.Criteria.CompoundCriteriaItem
							{
								LogicalOperator = Directory.Criteria.LogicalOperator.And,
								Items = {
									new Directory.Criteria.SimpleCriteriaItem
									{
										// The criterion is an equality, so a permission that also
										// carries other access bits is not matched.
										Property = "adm-AccessMask",
										Operator = "eq",
										Values = { (int) RolePermissionAccessMask.ADS_RIGHT_DS_CONTROL_ACCESS }
									},
									new Directory.Criteria.SimpleCriteriaItem
									{
										Property = "adm-IsWaitingForDeletion",
										Operator = "eq",
										Values = { true }
									}
								}
							}
						}
					}
				)
			)
			.Build();
		var permissions = new List<PermissionInfo>();

		foreach (Adsi.Search.AdmSearchResult result in searcher)
		{
			// Results without an object type GUID name no right to classify, so they are skipped
			// and never deleted or cleared.
			if (result.ContainsProperty("adm-ObjectTypeGuid"))
			{
				var extendedRightGuidBytes = (byte[])result.Properties["adm-ObjectTypeGuid"].Value;
				// The Guid byte-array constructor needs exactly 16 bytes and throws otherwise.
				var extendedRightId = new Guid(extendedRightGuidBytes);

				Adsi.IAdmObject permissionObject = Adsi.AdmObjectBinder.BindToObject(result, null, false);
				var permissionInfo = new PermissionInfo(extendedRightId, permissionObject);

				permissions.Add(permissionInfo);
			}
		}

		return permissions;
	}

	/// <summary>
	/// Resolves GUIDs in stages and returns as soon as none is left. Example: if the flagged GUIDs
	/// are {A, B, C}, A is a known extended right, B is a live custom command and C is found
	/// nowhere, then A is removed in the first loop and B by the live search. C is missing from the
	/// tombstone search as well, so it ends up in DeletedRights.
	/// </summary>
	private static ArrangedExtendedRights ArrangeExtendedRights(IList<PermissionInfo> permissions)
	{
		var extendedRightIDs = new HashSet<Guid>();

		foreach (PermissionInfo permisssion in permissions)
		{
			extendedRightIDs.Add(permisssion.ExtendedRightId);
		}

		var arrangeResult = new ArrangedExtendedRights();

		// Known extended rights count as alive without any directory search. Each match is removed
		// so that later searches query only the unresolved GUIDs.
		foreach (Guid extendedRightId in Ldap.ExtendedRights.AllExtendedRights)
		{
			if (extendedRightIDs.Contains(extendedRightId))
			{
				arrangeResult.AliveRights.Add(extendedRightId);
				_ = extendedRightIDs.Remove(extendedRightId);
				if (extendedRightIDs.Count == 0)
				{
					return arrangeResult;
				}
			}
		}

		// When this is reached the set is never empty, because the loop above returns once the set
		// empties.
		List<Guid> aliveCustomCommandIds = FindAliveCustomCommandIds(extendedRightIDs);
		if (aliveCustomCommandIds.Count > 0)
		{
			arrangeResult.AliveRights.UnionWith(aliveCustomCommandIds);
			extendedRightIDs.ExceptWith(aliveCustomCommandIds);
			if (extendedRightIDs.Count == 0)
			{
				return arrangeResult;
			}
		}

		// Only GUIDs not found among live custom commands reach the tombstone search, which keeps
		// the alive and tombstone sets disjoint.
		List<Guid> deletedCustomCommandIds = FindCustomCommandsInTombstone(extendedRightIDs);
		if (deletedCustomCommandIds.Count > 0)
		{
			arrangeResult.TombstoneRights.UnionWith(deletedCustomCommandIds);
			extendedRightIDs.ExceptWith(deletedCustomCommandIds);
			if (extendedRightIDs.Count == 0)
			{
				return arrangeResult;
			}
		}

		// Whatever is left matched no known right, no live custom command and no tombstoned one.
		arrangeResult.DeletedRights.UnionWith(extendedRightIDs);

		return arrangeResult;
	}

	/// <summary>
	/// Returns the IDs of custom commands that still exist in the CustomCommands container, drawn
	/// from the given IDs.
	/// </summary>
	private static List<Guid> FindAliveCustomCommandIds(System.Collections.Generic.ICollection<Guid> commandIDs)
	{
		var searcher = Adsi.Search.DirectorySearcherBuilder.Default(Backend.BackendInfo.GetContainerPath("CustomCommands"))
			.AddPropertiesToLoad("adm-CustomCommandID")
			.Criteria(
				new Directory.Criteria.Criteria(
					new System.Collections.Generic.Dictionary<string, Directory.Criteria.CompoundCriteriaItem>
					{
						{ "adm-CustomCommand", new Directory.Criteria.CompoundCriteriaItem
							{
								Items = {
									new Directory.Criteria.SimpleCriteriaItem {
										// The OR across values matches a command whose ID equals
										// any of the given GUIDs, so one search covers the whole
										// set.
										Property = "adm-CustomCommandID",
										Operator = "eq",
										ValueLogicalOperator = Directory.Criteria.LogicalOperator.Or
										}.AddValues(commandIDs)
								}
							} 
						}
					}
				)
			)
			.Build();
		var commandIds = new List<Guid>();

		foreach (Adsi.Search.AdmSearchResult result in searcher)
		{
			if (result.ContainsProperty("adm-CustomCommandID"))
			{
				var customCommandGuidBytes = (byte[])result.Properties["adm-CustomCommandID"].Value;
				commandIds.Add(new Guid(customCommandGuidBytes));
			}
		}

		return commandIds;
	}

	private static List<Guid> FindCustomCommandsInTombstone(System.Collections.Generic.ICollection<Guid> commandIDs)
	{
		// Searches the whole replicated partition with tombstone results enabled, and requires
		// isDeleted to be true, so only deleted custom commands with a matching ID are returned.
		var searcher = Adsi.Search.DirectorySearcherBuilder.Default(Backend.BackendInfo.Instance.ReplicatedPartition.PartitionPath)
			.AddPropertiesToLoad("adm-CustomCommandID")
			.Tombstone(true)
			.Criteria(
				new Directory.Criteria.Criteria(
					new System.Collections.Generic.Dictionary<string, Directory.Criteria.CompoundCriteriaItem>
					{
						{ "adm-CustomCommand", new Directory.Criteria.CompoundCriteriaItem
							{
								LogicalOperator = Directory.Criteria.LogicalOperator.And,
								Items = {
									new Directory.Criteria.SimpleCriteriaItem
									{
										Property = "isDeleted",
										Operator = "eq",
										Values = { true }
										},
									new Directory.Criteria.SimpleCriteriaItem {
										Property = "adm-CustomCommandID",
										Operator = "eq",
										ValueLogicalOperator = Directory.Criteria.LogicalOperator.Or
									}.AddValues(commandIDs)
								}
							} 
						}
					}
				)
			)
			.Build();
		var commandIds = new List<Guid>();

		foreach (Adsi.Search.AdmSearchResult result in searcher)
		{
			if (result.ContainsProperty("adm-CustomCommandID"))
			{
				var customCommandGuidBytes = (byte[])result.Properties["adm-CustomCommandID"].Value;
				commandIds.Add(new Guid(customCommandGuidBytes));
			}
		}

		return commandIds;
	}

	/// <summary>
	/// Immutable pair of the right a permission grants and the bound directory object that Execute
	/// deletes or updates.
	/// </summary>
	private class PermissionInfo
	{
		public PermissionInfo(Guid extendedRightId, Adsi.IAdmObject permission)
		{
			this.extendedRightId = extendedRightId;
			this.permission = permission;
		}

		public Guid ExtendedRightId
		{
			get
			{
				return extendedRightId;
			}
		}

		public Adsi.IAdmObject Permission
		{
			get
			{
				return permission;
			}
		}

		private readonly Guid extendedRightId;
		private readonly Adsi.IAdmObject permission;
	};

	/// <summary>
	/// Holds the three result sets of ArrangeExtendedRights. It exposes the sets themselves, so
	/// callers fill them in place.
	/// </summary>
	private class ArrangedExtendedRights
	{
		public HashSet<Guid> AliveRights
		{
			get
			{
				return aliveRights;
			}
		}

		public HashSet<Guid> TombstoneRights
		{
			get
			{
				return tombstoneRights;
			}
		}

		public HashSet<Guid> DeletedRights
		{
			get
			{
				return deletedRights;
			}
		}

		private readonly HashSet<Guid> aliveRights = [];
		private readonly HashSet<Guid> tombstoneRights = [];
		private readonly HashSet<Guid> deletedRights = [];
	};

	private const string taskName = "CleanupCustomCommandPermissionTask";
}
