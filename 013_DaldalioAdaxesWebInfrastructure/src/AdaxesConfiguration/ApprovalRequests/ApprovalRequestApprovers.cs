/*
 * Exposes the approver settings of the wrapped approvers info object: four flags pick approvers by
 * their relation to the request, and an explicit list holds trustees and groups kept in two
 * separate native collections. Reading merges both collections into DTOs, trustees first. Writing
 * either replaces the whole list or applies add and remove sets. Each resolved object goes to the
 * group or trustee collection according to its native type. Every write returns an undo
 * modification that restores the previous state. Each write rereads the current collections and
 * matches entries by object GUID.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests;

[ServiceRegistration(typeof(IApprovalRequestApprovers))]
public class ApprovalRequestApprovers : BaseAdsiAdapter<IAdmRequestApproversInfo>, IApprovalRequestApprovers
{
	public ApprovalRequestApprovers(IAdmRequestApproversInfo adaptee, AdmTopAdapterContext context)
		: base(adaptee, context)
	{
	}

	/// <summary>
	/// Maps to the native flag for the trustee's manager; the other three flags are reached through
	/// IAdmRequestApproversInfo2, so the wrapped object must also implement that interface or the
	/// cast throws.
	/// </summary>
	public bool ManagerOfInitiator
	{
		get
		{
			return base.Adaptee.ManagerOfTrusteeIsApprover;
		}
		set
		{
			base.Adaptee.ManagerOfTrusteeIsApprover = value;
		}
	}

	public bool OwnersOfInitiatorOU
	{
		get
		{
			return ((IAdmRequestApproversInfo2)base.Adaptee).OwnerOfRequestorOUIsApprover;
		}
		set
		{
			((IAdmRequestApproversInfo2)base.Adaptee).OwnerOfRequestorOUIsApprover = value;
		}
	}

	public bool OwnersOrManagerOfObject
	{
		get
		{
			return ((IAdmRequestApproversInfo2)base.Adaptee).ManagerOfTargetObjectIsApprover;
		}
		set
		{
			((IAdmRequestApproversInfo2)base.Adaptee).ManagerOfTargetObjectIsApprover = value;
		}
	}

	public bool OwnersOfObjectOU
	{
		get
		{
			return ((IAdmRequestApproversInfo2)base.Adaptee).OwnerOfTargetObjectOUIsApprover;
		}
		set
		{
			((IAdmRequestApproversInfo2)base.Adaptee).OwnerOfTargetObjectOUIsApprover = value;
		}
	}

	public DirectoryObjectDto[] GetExplicitApprovers(CreateDirectoryObjectDtoParameters createParams)
	{
		ExceptionHelper.ThrowIfNull(createParams, "createParams");
		// Entries that cannot be read are already dropped by GetTrustees and GetGroups, so the
		// result may hold fewer items than the native counts.
		List<IDirectoryObject> trustees = GetTrustees();
		List<IDirectoryObject> groups = GetGroups();
		List<DirectoryObjectDto> approvers = new List<DirectoryObjectDto>(trustees.Count + groups.Count);
		for (int i = 0; i < trustees.Count; i++)
		{
			approvers.Add(trustees[i].ToDto(createParams));
		}
		for (int j = 0; j < groups.Count; j++)
		{
			approvers.Add(groups[j].ToDto(createParams));
		}
		return approvers.ToArray();
	}

	/// <summary>
	/// Replace takes precedence: when it is set, Add and Remove are ignored. undoModifications
	/// stays null when nothing changed, so callers can tell a no-op from a real edit.
	/// </summary>
	public void SetExplicitApprovers(CollectionModificationsDto<DirectoryObjectKey> modifications, out CollectionModificationsDto<DirectoryObjectKey> undoModifications)
	{
		ExceptionHelper.ThrowIfNull(modifications, "modifications");
		undoModifications = null;
		if (modifications.Replace != null)
		{
			ReplaceApprovers(modifications.Replace, out undoModifications);
		}
		else
		{
			AddRemoveApprovers(modifications.Add, modifications.Remove, out undoModifications);
		}
	}

	private void ReplaceApprovers(DirectoryObjectKey[] newApprovers, out CollectionModificationsDto<DirectoryObjectKey> undoModifications)
	{
		List<IDirectoryObject> trustees = GetTrustees();
		List<IDirectoryObject> groups = GetGroups();
		// The map acts as the set of approvers not yet confirmed: each requested object found in
		// it is taken out, and whatever remains afterwards is removed.
		Dictionary<Guid, IDirectoryObject> approversByGuid = CreateApproversMap(trustees, groups);
		bool changed = false;
		AdmTopAdapterContext admTopAdapterContext = (AdmTopAdapterContext)base.Context;
		foreach (DirectoryObjectKey key in newApprovers)
		{
			IDirectoryObject directoryObject = admTopAdapterContext.DirectoryObjectProvider.GetObject(key);
			Guid objectGuid = directoryObject.GetObjectGuid();
			// Example: current {A, B}, requested {B, C}: B is taken out of the map and kept, C is
			// added, and A is left in the map and removed by the next loop.
			if (!approversByGuid.Remove(objectGuid))
			{
				AddApprover(directoryObject);
				changed = true;
			}
		}
		foreach (KeyValuePair<Guid, IDirectoryObject> item in approversByGuid)
		{
			RemoveApprover(item.Value);
			changed = true;
		}
		undoModifications = null;
		if (changed)
		{
			// The undo restores the list read before any change, as a full Replace of GUID keys
			// with trustees ahead of groups.
			undoModifications = new CollectionModificationsDto<DirectoryObjectKey>
			{
				Replace = trustees.Select((IDirectoryObject x) => new GuidDirectoryObjectKey(x.GetObjectGuid())).Concat<DirectoryObjectKey>(groups.Select((IDirectoryObject x) => new GuidDirectoryObjectKey(x.GetObjectGuid()))).ToArray()
			};
		}
	}

	private void AddRemoveApprovers(DirectoryObjectKey[] add, DirectoryObjectKey[] remove, out CollectionModificationsDto<DirectoryObjectKey> undoModifications)
	{
		List<IDirectoryObject> trustees = GetTrustees();
		List<IDirectoryObject> groups = GetGroups();
		// The map is a snapshot taken before any change, so both the remove and the add checks
		// compare against the original approvers, not against those left after removals.
		Dictionary<Guid, IDirectoryObject> approversByGuid = CreateApproversMap(trustees, groups);
		AdmTopAdapterContext admTopAdapterContext = (AdmTopAdapterContext)base.Context;
		List<DirectoryObjectKey> removedKeys = null;
		if (remove != null)
		{
			foreach (DirectoryObjectKey directoryObjectKey in remove)
			{
				IDirectoryObject directoryObject = admTopAdapterContext.DirectoryObjectProvider.GetObject(directoryObjectKey);
				Guid objectGuid = directoryObject.GetObjectGuid();
				// Keys that do not name a current approver are skipped and not recorded, so the
				// undo reverses only real changes.
				if (approversByGuid.ContainsKey(objectGuid))
				{
					RemoveApprover(directoryObject);
					if (removedKeys == null)
					{
						removedKeys = new List<DirectoryObjectKey>(remove.Length);
					}
					removedKeys.Add(directoryObjectKey);
				}
			}
		}
		List<DirectoryObjectKey> addedKeys = null;
		if (add != null)
		{
			foreach (DirectoryObjectKey directoryObjectKey in add)
			{
				IDirectoryObject directoryObject = admTopAdapterContext.DirectoryObjectProvider.GetObject(directoryObjectKey);
				Guid objectGuid = directoryObject.GetObjectGuid();
				if (!approversByGuid.ContainsKey(objectGuid))
				{
					AddApprover(directoryObject);
					if (addedKeys == null)
					{
						addedKeys = new List<DirectoryObjectKey>(add.Length);
					}
					addedKeys.Add(directoryObjectKey);
				}
			}
		}
		undoModifications = null;
		// The undo swaps roles: what was removed is added back and what was added is removed, each
		// with the caller's own keys; a side with no changes stays null.
		if (removedKeys != null || addedKeys != null)
		{
			undoModifications = new CollectionModificationsDto<DirectoryObjectKey>
			{
				Add = removedKeys?.ToArray(),
				Remove = addedKeys?.ToArray()
			};
		}
	}

	/// <summary>
	/// Wraps each native trustee in a directory object through the context's creator; an entry
	/// whose read or wrap throws COMException is skipped, so the list can be shorter than Count.
	/// </summary>
	private List<IDirectoryObject> GetTrustees()
	{
		AdmTopAdapterContext context = (AdmTopAdapterContext)base.Context;
		IAdmApproverTrustees admApproverTrustees = base.Adaptee.ApproverTrustees;
		int count = admApproverTrustees.Count;
		List<IDirectoryObject> trustees = new List<IDirectoryObject>(count);
		for (int i = 0; i < count; i++)
		{
			try
			{
				IAdmTop admTop = admApproverTrustees.GetObject(i);
				IDirectoryObject directoryObject = context.ObjectCreator.Create<IDirectoryObject>(admTop, context);
				trustees.Add(directoryObject);
			}
			catch (COMException)
			{
			}
		}
		return trustees;
	}

	/// <summary>
	/// Works like GetTrustees on the native group collection, with the same skipping of entries
	/// that throw COMException.
	/// </summary>
	private List<IDirectoryObject> GetGroups()
	{
		AdmTopAdapterContext context = (AdmTopAdapterContext)base.Context;
		IAdmApproverGroups admApproverGroups = base.Adaptee.ApproverGroups;
		int count = admApproverGroups.Count;
		List<IDirectoryObject> groups = new List<IDirectoryObject>(count);
		for (int i = 0; i < count; i++)
		{
			try
			{
				IAdmTop group = (IAdmTop)admApproverGroups.GetObject(i);
				IDirectoryObject directoryObject = context.ObjectCreator.Create<IDirectoryObject>(group, context);
				groups.Add(directoryObject);
			}
			catch (COMException)
			{
			}
		}
		return groups;
	}

	/// <summary>
	/// Keyed by object GUID; TryAdd keeps the first entry, so an object listed twice, or in both
	/// lists, maps to its trustee entry.
	/// </summary>
	private static Dictionary<Guid, IDirectoryObject> CreateApproversMap(List<IDirectoryObject> trustees, List<IDirectoryObject> groups)
	{
		Dictionary<Guid, IDirectoryObject> approversByGuid = new Dictionary<Guid, IDirectoryObject>(trustees.Count + trustees.Count);
		foreach (IDirectoryObject trustee in trustees)
		{
			Guid objectGuid = trustee.GetObjectGuid();
			approversByGuid.TryAdd(objectGuid, trustee);
		}
		foreach (IDirectoryObject group in groups)
		{
			Guid objectGuid = group.GetObjectGuid();
			approversByGuid.TryAdd(objectGuid, group);
		}
		return approversByGuid;
	}

	/// <summary>
	/// The directory object must expose its native object through
	/// IRawAdapteeProvider&lt;IAdmTop&gt;; a native group goes to ApproverGroups and any other
	/// object to ApproverTrustees, matching how GetGroups and GetTrustees read them back.
	/// </summary>
	private void AddApprover(IDirectoryObject approver)
	{
		IAdmTop adaptee = ((IRawAdapteeProvider<IAdmTop>)approver).Adaptee;
		if (adaptee is IAdmGroup group)
		{
			base.Adaptee.ApproverGroups.Add(group);
		}
		else
		{
			base.Adaptee.ApproverTrustees.Add(adaptee);
		}
	}

	/// <summary>
	/// Mirrors AddApprover, so an object is removed from the same collection it would have been
	/// added to.
	/// </summary>
	private void RemoveApprover(IDirectoryObject approver)
	{
		IAdmTop adaptee = ((IRawAdapteeProvider<IAdmTop>)approver).Adaptee;
		if (adaptee is IAdmGroup group)
		{
			base.Adaptee.ApproverGroups.Remove(group);
		}
		else
		{
			base.Adaptee.ApproverTrustees.Remove(adaptee);
		}
	}
}
