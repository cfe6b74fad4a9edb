/*
 * Groups weakly held ClientObjRef instances that share one lease hash code. Register and
 * CollectGarbage lock the list. CollectGarbage removes entries whose targets were collected and
 * reports whether the group is now empty.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Remoting
{
	internal class ObjRefsData
	{
		public ObjRefsData(ClientObjRef objRef)
		{
			if (objRef == null)
			{
				throw new ArgumentNullException(nameof(objRef));
			}

			// The lease hash code comes from the first reference. Later registrations do not
			// compare their own code against it.
			leaseHashCode = objRef.LeaseHashCode;
			objRefs.Add(new WeakReference<ClientObjRef>(objRef));
		}

		public int LeaseHashCode
		{
			get { return leaseHashCode; }
		}

		public IList<WeakReference<ClientObjRef>> ObjRefs
		{
			get { return objRefs; }
		}

		public bool IsEmpty
		{
			get { return objRefs.Count == 0; }
		}

		public void Register(ClientObjRef objRef)
		{
			lock(objRefs)
			{
				// Held weakly, so the group does not keep ClientObjRef instances alive.
				objRefs.Add(new WeakReference<ClientObjRef>(objRef));
			}
		}

		public bool CollectGarbage()
		{
			lock(objRefs)
			{
				// The loop only records dead slots. Removal happens in a second pass, because
				// removing during this loop would shift the indexes still to be checked.
				List<int> foundIndexes = new List<int>(objRefs.Count);

				for(int i = 0; i < objRefs.Count; i++)
				{
					ClientObjRef objRef;

					if(!objRefs[i].TryGetTarget(out objRef))
					{
						foundIndexes.Add(i);
					}
				}

				// Removes from the highest index down. For dead slots {1, 3}, removing 3 first
				// leaves slot 1 in place.
				for(int i = foundIndexes.Count - 1; i >= 0; i--)
				{
					objRefs.RemoveAt(foundIndexes[i]);
				}

				// True tells the caller that no live references remain in the group.
				return (objRefs.Count == 0);
			}
		}

		private readonly int leaseHashCode;
		private readonly List<WeakReference<ClientObjRef>> objRefs = new List<WeakReference<ClientObjRef>>();
	}
}
