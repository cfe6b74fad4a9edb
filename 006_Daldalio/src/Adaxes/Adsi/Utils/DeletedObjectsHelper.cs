/*
 * Rebuilds the names and former locations of deleted directory objects, finds a deleted object by
 * GUID, and spots deleted-object markers in DN strings. Names come from msDS-LastKnownRDN or
 * lastKnownParent when they are set, and otherwise from the current DN with its non-readable
 * suffix stripped.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils;

internal static class DeletedObjectsHelper
{
	public static string? GetLastKnownNameOfDeletedObject(IAdmObject deletedObject)
	{
		if (deletedObject == null)
		{
			return null;
		}

		string lastKnowRdnName = AdsiHelper.GetAttributeValue<string>(deletedObject, "msDS-LastKnownRDN", string.Empty);
		if (!string.IsNullOrEmpty(lastKnowRdnName))
		{
			// The saved RDN value keeps the attribute type of the current leaf.
			return new Rdn(deletedObject.ObjectInfo.DN.Leaf.Type, lastKnowRdnName).ToString();
		}

		string nameWithPostfix = deletedObject.ObjectInfo.DN.Leaf.ToString();
		return Transform.RemoveNonReadableSuffixFromRdn(nameWithPostfix);
	}

	public static string? BuildObjectDnBeforeItWasDeleted(IAdmObject? obj)
	{
		if (obj == null)
		{
			return null;
		}

		if (obj.ObjectInfo.Path.PathType != AdsPathType.Guid)
		{
			// Only GUID-based paths are handled; other paths give an empty string rather than
			// null.
			return string.Empty;
		}
		
		string? formedLastKnowLeafName = GetLastKnownNameOfDeletedObject(obj);
		string lastKnownRdn = AdsiHelper.GetAttributeValue<string>(obj, "lastKnownParent", string.Empty);

		if (string.IsNullOrEmpty(lastKnownRdn))
		{
			// Without lastKnownParent, the object's current parent DN is used instead.
			lastKnownRdn = new AdsPath(((IADs)obj).Parent).DN;
		}

		var lastKnownRdnDn = new DN(lastKnownRdn);

		string lastKnownParentNameWithPostfix = lastKnownRdnDn.Leaf.ToString();
		string lastKnownParentName = Transform.RemoveNonReadableSuffixFromRdn(lastKnownParentNameWithPostfix);

		// The parent is rebuilt from its own parent plus its cleaned leaf, then the object's last
		// known name is appended beneath it.
		var lastKnownParent = new DN(lastKnownRdnDn.Parent);

		lastKnownParent.AddLeaf(lastKnownParentName);
		lastKnownParent.AddLeaf(formedLastKnowLeafName);
		
		return lastKnownParent.ToString();
	}
	
	public static AdmSearchResult? FindDeletedObjectByGuid(Guid objectGuid)
	{
		DirectorySearcher searcher = Search.DirectorySearcherBuilder.Everywhere()
			.Tombstone(true)
			.Criteria(Criteria.Create(objectGuid))
			.Build();
		
		foreach (var result in searcher)
		{
			return result;
		}

		// When nothing is found under the virtual root, the same search runs again against the
		// replicated partition on its replica server.
		searcher.VirtualRoot = false;
		string replicatedPartitionDn = BackendInfo.Instance.ReplicatedPartition.PartitionPath.DN;
		string replicationServerName = AdsiHelper.GetObjectReplicaServerName(new DN(replicatedPartitionDn));
		
		var searchBasePath = new AdsPath("Adaxes", replicationServerName, replicatedPartitionDn);
		searcher.BaseObjectPath = searchBasePath.ToString();

		foreach (var result in searcher)
		{
			return result;
		}
		
		return null;
	}

	
	public static bool IsDeletedObjectDN(string dn)
	{
		// The bound keeps every seven-character comparison inside the string, and an escaped
		// backslash pair is skipped whole so that its second backslash never starts a match.
		for (int dnLength = dn.Length - ("\\0ADEL:".Length - 1), i = 0; i < dnLength; i++)
		{
			if (dn[i] != '\\')
			{
				continue;
			}

			if (dn[i + 1] == '\\')
			{
				i++;
				continue;
			}

			if (dn.AsSpan(i, "\\0ADEL:".Length).SequenceEqual("\\0ADEL:".AsSpan()))
			{
				return true;
			}
		}

		return false;
	}
}
