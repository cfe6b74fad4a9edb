/*
 * Holds a list of approver objects, each kept by its object GUID and bound to a directory object
 * either at once, when added as an object, or lazily on first use, when loaded through the
 * internal ObjectGuids setter. Index lookups raise a COM bad-parameter error for out-of-range
 * indexes, while enumeration quietly skips items whose directory object cannot be found.
 * IsApprover checks whether a user, or one of the user's parent groups, matches a cached item,
 * treating items that fail with a COMException as no match. All items use the owning collection's
 * client context and pipelined flag when they bind lazily.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.ApprovalRequests
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;

	public sealed class CachedApproverCollection :
		Remoting.AdmMarshalByRefObject, Interop.Adsi.ApprovalRequests.IAdmApproverTrustees, IApproverTrustees, IEnumerable<IAdmTop>
	{
		/// <summary>
		/// HRESULT thrown by GetObject and GetObjectGuid when the index is outside 0 to Count-1.
		/// </summary>
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);
		/// <summary>
		/// Win32 code that enumeration turns into an HRESULT with ComHresult.FromWin32, so that
		/// items failing with it can be skipped.
		/// </summary>
		private const int ERROR_DS_NO_SUCH_OBJECT = 8240;

		private readonly ClientContext clientContext;
		private readonly bool pipelined;
		private readonly List<CollectionItem> items = new List<CollectionItem>();

		public CachedApproverCollection(ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public void Add(IAdmTop obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// The stored object is the one returned by AdsiHelper.GetPipelined, and CollectionItem
			// reads its GUID at once. Duplicates are not checked, so adding the same object twice
			// stores two items.
			var admObject = (IAdmObject)AdsiHelper.GetPipelined(obj, pipelined);
			items.Add(new CollectionItem(this, admObject));
		}

		public void Clear()
		{
			items.Clear();
		}

		public void Remove(IAdmTop obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Matching is by object GUID, not by reference, so a different instance for the same
			// directory object still removes the entry.
			Guid objectGuid = ((IAdmObject)obj).ObjectInfo.ObjectGuid;

			// The loop runs backwards and stops at the first hit, so only the last matching item
			// is removed and any earlier duplicates stay.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i].ObjectGuid == objectGuid)
				{
					items.RemoveAt(i);
					break;
				}
			}
		}

		public IAdmTop GetObject(int index)
		{
			if (index < 0 || index >= items.Count)
			{
				throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER)
					.CreateException();
			}

			// Reading AdmObject may bind to the directory now, and it can throw the COMException
			// from that bind.
			return items[index].AdmObject;
		}

		public object GetObjectGuid(int index)
		{
			if (index < 0 || index >= items.Count)
			{
				throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER)
					.CreateException();
			}

			// The GUID is returned as a 16-byte array in Guid.ToByteArray order rather than as a
			// Guid.
			return items[index].ObjectGuid.ToByteArray();
		}

		public bool IsApprover(IAdmTop obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

            // Wraps the user so that the shared IsApprover overload can test both the user and its
            // parent groups.
            var user = new AdmObjectWithParentGroups((IAdmObject)obj, true);
            return this.IsApprover(user);
		}

        internal Guid[] ObjectGuids
        {
            get
            {
                // Builds a snapshot from the stored GUIDs only, so reading this property never
                // binds any item.
                Guid[] result = new Guid[this.items.Count];
                for (int i = 0; i < items.Count; i++)
                {
                    result[i] = items[i].ObjectGuid;
                }

                return result;
            }

            set
            {
                // Setting replaces the whole list, and null leaves it empty. Each new item stores
                // only its GUID and binds on first access to AdmObject.
                this.items.Clear();
                if (value != null)
                {
                    foreach (var objectGuid in value)
                    {
                        this.items.Add(new CollectionItem(this, objectGuid));
                    }
                }
            }
        }

        #region IApproverTrustees Members

		bool IApproverTrustees.IsApprover(AdmObjectWithParentGroups user)
        {
            return this.IsApprover(user);
        }
        #endregion

        internal bool IsApprover(AdmObjectWithParentGroups user)
        {
            foreach (var item in items)
            {
                // A COMException from one item, such as a failed bind, is swallowed so the
                // remaining approvers are still checked.
                try
                {
                    if (user.IsSameObjectOrParentGroup(item.AdmObject))
                    {
                        return true;
                    }
                }
                catch (COMException)
                {
                }
            }

            return false;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<IAdmTop> GetEnumerator()
        {
            foreach (var item in items)
            {
                IAdmObject AdmObject;
                try
                {
                    AdmObject = item.AdmObject;
                }
                catch (COMException e)
                {
                    // Only the no-such-object error is skipped; any other COM error ends the
                    // enumeration with that exception.
                    if (e.ErrorCode != ComHresult.FromWin32(ERROR_DS_NO_SUCH_OBJECT))
                    {
                        throw;
                    }

                    continue;
                }

                yield return AdmObject;
            }
        }

        /// <summary>
        /// Holds one approver's GUID and, once bound, its object. It binds on demand through the
        /// owner's client context and pipelined flag.
        /// </summary>
        private class CollectionItem
        {
            private readonly Guid objectGuid;
            private IAdmObject admObject;
            private COMException bindObjectException;
            private readonly CachedApproverCollection owner;

            public CollectionItem(CachedApproverCollection owner, Guid objectGuid)
            {
                this.owner = owner;
                this.objectGuid = objectGuid;
            }

            public CollectionItem(CachedApproverCollection owner, IAdmObject admObject)
            {
                this.owner = owner;
                this.admObject = admObject;
                // When built from an object, the GUID is taken from that object, so no lazy bind
                // is ever needed.
                this.objectGuid = this.admObject.ObjectInfo.ObjectGuid;
            }

            public Guid ObjectGuid
            {
                get { return objectGuid; }
            }

            public IAdmObject AdmObject
            {
                get 
                {
                    if (this.admObject == null)
                    {
                        // Once a bind has failed, the same exception is rethrown on every later
                        // access, so the lookup is not repeated.
                        if (this.bindObjectException != null)
                        {
                            throw this.bindObjectException;
                        }

                        try
                        {
                            this.admObject = AdmObjectBinder.BindToObject(
                                this.objectGuid, this.owner.clientContext, this.owner.pipelined);
                        }
                        catch (COMException e)
                        {
                            this.bindObjectException = e;
                            throw;
                        }
                    }

                    return this.admObject;
                }
            }
        }
    }
}
