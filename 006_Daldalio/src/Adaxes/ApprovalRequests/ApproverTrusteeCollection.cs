/*
 * Holds approver trustees as object GUIDs and binds each one on demand as IAdmTop, with the client
 * context and pipelined flag given at construction. Add and Remove reduce an object to the GUID of
 * its pipelined view, and GetObject and the enumerator bind stored GUIDs back. IsApprover wraps a
 * candidate in AdmObjectWithParentGroups and asks whether it is the same object as any stored
 * GUID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.ApprovalRequests;

[ComVisible(true)]
[Guid("92D887EB-9819-4c33-A74F-E0D45D28FB31")]
public sealed class ApproverTrusteeCollection : AdmMarshalByRefObject, IAdmApproverTrustees, IEnumerable, IApproverTrustees, IEnumerable<IAdmTop>
{
	private bool pipelined;

	private ClientContext clientContext;

	private List<Guid> trusteeGuids;

	/// <summary>
	/// Count, like every other member, goes through ObjectGuidList, which creates the list on first
	/// use.
	/// </summary>
	public int Count => ObjectGuidList.Count;

	private List<Guid> ObjectGuidList
	{
		get
		{
			if (trusteeGuids == null)
			{
				trusteeGuids = new List<Guid>();
			}
			return trusteeGuids;
		}
	}

	internal Guid[] ObjectGuids
	{
		get
		{
			return ObjectGuidList.ToArray();
		}
		set
		{
			ObjectGuidList.Clear();
			foreach (Guid guid in value)
			{
				ObjectGuidList.Add(guid);
			}
		}
	}

	public ApproverTrusteeCollection(ClientContext clientContext, bool pipelined)
	{
		this.clientContext = clientContext;
		this.pipelined = pipelined;
	}

	public void Add(IAdmTop obj)
	{
		if (obj == null)
		{
			throw new ArgumentNullException("obj");
		}
		IAdmTop pipelined = obj.GetPipelined();
		Guid objectGuid = ((IAdmObject)pipelined).ObjectInfo.ObjectGuid;
		AddByGuid(objectGuid);
	}

	public void Clear()
	{
		ObjectGuidList.Clear();
	}

	public void Remove(IAdmTop obj)
	{
		if (obj == null)
		{
			throw new ArgumentNullException("obj");
		}
		IAdmTop pipelined = obj.GetPipelined();
		ObjectGuidList.Remove(((IAdmObject)pipelined).ObjectInfo.ObjectGuid);
	}

	public IAdmTop GetObject(int index)
	{
		return AdmObjectBinder.BindToObject(new Guid((byte[])GetObjectGuid(index)), clientContext, pipelined);
	}

	public object GetObjectGuid(int index)
	{
		// Any index outside 0 to Count-1 raises a COM exception with a fixed HRESULT.
		if (index < 0 || index >= ObjectGuidList.Count)
		{
			throw new ComExceptionBuilder(-2147463160, null).CreateException();
		}
		return ObjectGuidList[index].ToByteArray();
	}

	public bool IsApprover(IAdmTop obj)
	{
		if (obj == null)
		{
			throw new ArgumentNullException("obj");
		}
		// The wrapper is built with true and passed to the internal overload, which matches it by
		// IsSameObject against each stored GUID.
		AdmObjectWithParentGroups objNested = new AdmObjectWithParentGroups((IAdmObject)obj, true);
		return IsApprover(objNested);
	}

	/// <summary>
	/// Explicit IApproverTrustees member that forwards to the internal overload, so callers that
	/// already hold a wrapper do not build a new one.
	/// </summary>
	bool IApproverTrustees.IsApprover(AdmObjectWithParentGroups user)
	{
		return IsApprover(user);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerator<IAdmTop> GetEnumerator()
	{
		foreach (Guid objGuid in ObjectGuidList)
		{
			IAdmTop obj;
			try
			{
				obj = AdmObjectBinder.BindToObject(objGuid, clientContext, pipelined);
			}
			catch (COMException e)
			{
				// Objects that fail to bind with this one COM error are skipped; any other error
				// ends the enumeration.
				if (e.ErrorCode != ComHresult.FromWin32(8240))
				{
					throw;
				}
				continue;
			}
			yield return obj;
		}
	}

	/// <summary>
	/// Returns true on the first stored GUID that IsSameObject accepts, and false for an empty
	/// list.
	/// </summary>
	internal bool IsApprover(AdmObjectWithParentGroups approver)
	{
		foreach (Guid guidCurrCollGroup in ObjectGuidList)
		{
			if (approver.IsSameObject(guidCurrCollGroup))
			{
				return true;
			}
		}
		return false;
	}

	internal bool IsInCollection(Guid guid)
	{
		foreach (Guid guidCurrent in ObjectGuidList)
		{
			if (guidCurrent == guid)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends the GUID as given, with no duplicate check; IsInCollection does that lookup
	/// separately.
	/// </summary>
	internal void AddByGuid(Guid guid)
	{
		ObjectGuidList.Add(guid);
	}
}
