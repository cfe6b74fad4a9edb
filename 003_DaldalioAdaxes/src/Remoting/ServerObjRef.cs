/*
 * Object reference that the server serializes so that it arrives as a ClientObjRef. Besides the
 * base data it writes a lease hash code and the server context cookie. On first serialization both
 * come from the marshaled object and the call context; the object reference is then dropped, and
 * later serializations reuse the cached values.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Security;

namespace Daldalio.Adaxes.Remoting
{
	[Serializable]
	public class ServerObjRef : ObjRef
	{
		internal const string LeaseHashCodeName = "LeaseHashCode";
		internal const string OriginUriName = "OriginUri";

		public ServerObjRef(MarshalByRefObject obj, Type requestedType) :
			base(obj, requestedType)
		{
			// Held only until the first GetObjectData call, which reads the object's lease from
			// it.
			cachedObject = obj;
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			base.GetObjectData(info, context);
			// assign actual full name 
			info.SetType(typeof(ClientObjRef));

			if (cachedObject != null)
			{
				// Caches an actual lease hash code.
				ILease objLease = (ILease)cachedObject.GetLifetimeService();
				// Assumes the lifetime service is an ILease. Any other type fails at this cast.
				leaseHashCode = objLease.GetHashCode();

				// Caches an actual server context cockie.
				originUri = ContextCookie.Server;
				// Clearing the reference makes later serializations skip the lookups and reuse the
				// cached values.
				cachedObject = null;
			}

			info.AddValue(LeaseHashCodeName, leaseHashCode);
			info.AddValue(OriginUriName, originUri);
		}

		protected ServerObjRef(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		private MarshalByRefObject cachedObject;
		/// <summary>
		/// Boxed as an object, so it is written as null until the first lookup fills it.
		/// </summary>
		private object leaseHashCode;
		private string originUri;
	}
}
