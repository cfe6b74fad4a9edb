/*
 * Server-side object reference that serializes itself as a ClientObjRef and adds the referenced
 * object's lease hash code under LeaseHashCode.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Remoting;
using Daldalio.Remoting.Lifetime;

namespace Daldalio.Adaxes.Remoting
{
	[Serializable]
	public class ServerObjRef : ObjRef
	{
		/// <summary>
		/// Kept only until the first serialization, then dropped; later serializations reuse the
		/// stored leaseHashCode.
		/// </summary>
		private MarshalByRefObjectBase cachedObject;
		private int leaseHashCode = 0;

		public ServerObjRef(MarshalByRefObjectBase obj, string baseUri) : base(obj, baseUri)
		{
			cachedObject = obj;
		}

		protected ServerObjRef(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			base.GetObjectData(info, context);

			// SetType makes the receiving side deserialize a ClientObjRef instead of this type.
			info.SetType(typeof(ClientObjRef));

			// Put lease information into object info
			if (cachedObject != null)
			{
				ILease lease = (ILease)cachedObject.GetLifetimeService();
				if (lease != null)
					leaseHashCode = lease.GetHashCode();
				cachedObject = null;
			}

			info.AddValue("LeaseHashCode", leaseHashCode);
		}
	}
}
