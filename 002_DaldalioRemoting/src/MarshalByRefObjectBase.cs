/*
 * Gives remotable objects a lazily created identity string and one shared lease, and builds ObjRef
 * descriptors from a base URI plus that identity. ObjectId and InitializeLifetimeService both use
 * compare-exchange, so threads that race on first use agree on a single value. On the lease path,
 * late callers also block until the winning thread has finished running OnLeaseInitialized.
 * EnsureLeaseActivated goes through InitializeLifetimeService before activating, so activation
 * always acts on that same shared lease.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	/// <summary>
	/// Base class for all classes that should be accessible by reference through remoting.
	/// </summary>
	public abstract class MarshalByRefObjectBase : MarshalByRefObject
	{
		private const int randomIdLength = 24;
		/// <summary>
		/// One static generator shared by all instances, used only to produce random object ids.
		/// </summary>
		private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

		private string? objectId;
		private Lease? lease;
		private bool leaseInitialized;

		internal string ObjectId {
			get {
				var objectId = this.objectId;
				if (objectId is null)
				{
					objectId = GenerateNewObjectId();
					// Only the thread whose exchange still finds null keeps its own generated id.
					// Any other thread drops its id and adopts the stored one, so the getter
					// returns the same id for the object's whole life.
					var objectIdLocal = Interlocked.CompareExchange(ref this.objectId, objectId, null);
					if (objectIdLocal is not null)
						objectId = objectIdLocal;
				}
				return objectId;
			}
			set {
				// A value such as "abc" is stored as "/abc", so set ids join onto a base URI the
				// same way generated ids do.
				if (!value.StartsWith("/", StringComparison.Ordinal))
					value = "/" + value;
				Interlocked.Exchange(ref objectId, value);
			}
		}

		public virtual object InitializeLifetimeService()
		{
			var localLease = this.lease;
			if (localLease == null)
			{
				var newLease = new Lease(Lease.InitialLeaseTimeDefault, Lease.RenewOnCallTimeDefault, this);

				localLease = Interlocked.CompareExchange(ref lease, newLease, null);
				if (localLease == null)
				{
					// The hook runs before leaseInitialized is set, so waiting callers receive the
					// lease only after the hook has completed.
					OnLeaseInitialized(newLease);
					lock (newLease) {
						leaseInitialized = true;
						Monitor.PulseAll(newLease);
					}
					return newLease;
				}
			}
			lock (localLease) {
				// The flag is tested under the same lock that the winner takes to set it. A pulse
				// sent before this thread arrives is therefore not missed, because the flag is
				// already true and Wait is skipped.
				if (!leaseInitialized)
					Monitor.Wait(localLease);
			}
			return localLease;
		}

		public object GetLifetimeService()
		{
			return Interlocked.CompareExchange(ref lease, null, null);
		}

		public virtual ObjRef CreateObjRef(string baseUri)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(baseUri, nameof(baseUri));
			return new ObjRef(this, baseUri);
		}

		protected virtual void OnLeaseInitialized(ILease currentLease)
		{
		}

		/// <summary>
		/// With cloneIdentity false, the clone's id and lease are cleared, so it generates its own
		/// id and creates its own lease on first use.
		/// </summary>
		protected MarshalByRefObjectBase MemberwiseClone(bool cloneIdentity)
		{
			var clonedObject = (MarshalByRefObjectBase)base.MemberwiseClone();

			if (!cloneIdentity)
			{
				clonedObject.objectId = null;
				clonedObject.lease = null;
			}
			return clonedObject;
		}

		internal void EnsureLeaseActivated()
		{
			var lease = (Lease?)InitializeLifetimeService();
			if (lease == null)
				return;
			lease.ActivateLease();
		}

		#region Helpers

		private static string GenerateNewObjectId()
		{
			var objectIdBytes = new byte[randomIdLength];
			random.GetBytes(objectIdBytes);
			// 24 bytes encode to exactly 32 Base64 characters with no padding. Replacing '/' with
			// '_' leaves the leading slash as the only separator, giving "/" + 32 characters +
			// ".rem".
			return "/" + Convert.ToBase64String(objectIdBytes).Replace('/', '_') + ".rem";
		}

		#endregion
	}
}
