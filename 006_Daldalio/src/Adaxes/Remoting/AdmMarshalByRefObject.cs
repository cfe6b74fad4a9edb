/*
 * Base class for server objects. Each object counts its creation, gives its lease a 2-minute
 * initial time and a 1-minute renew-on-call time, and, when it was created under a client context,
 * registers that lease with the client's sponsor the first time it becomes active.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Lifetime;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// Base class for all Adaxes remotable server objects.
	/// Registers the object lease with the client sponsor once the lease becomes active.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class AdmMarshalByRefObject : MarshalByRefObjectBase
	{
		private static readonly TimeSpan initialLeaseTime = TimeSpan.FromMinutes(2);
		private static readonly TimeSpan renewOnCallTime = TimeSpan.FromMinutes(1);
		private ClientContextId clientContextId;

		protected AdmMarshalByRefObject()
		{
			PerformanceCounters.IncrementCounter(PerformanceCounters.RemoteObjectsCreated);
			PerformanceCounters.IncrementCounter(PerformanceCounters.RemoteObjectsCreatedPerSecond);
			// Passing false means this is null outside a client call, and the lease is then never
			// handed to a sponsor.
			clientContextId = ClientContextIdHolder.Get(false);
		}

		public override ObjRef CreateObjRef(string baseUri)
		{
			return new ServerObjRef(this, baseUri);
		}

		protected override void OnLeaseInitialized(ILease lease)
		{
			ExceptionHelper.ThrowIfNull(lease, "lease");

			base.OnLeaseInitialized(lease);

			lease.InitialLeaseTime = initialLeaseTime;
			lease.RenewOnCallTime = renewOnCallTime;
			if (clientContextId != null)
				lease.StateChange += OnLeaseStateChange;
		}

		private void OnLeaseStateChange(object source, LeaseStateChangeEventArgs args)
		{
			if (args.NewState == LeaseState.Active)
			{
				var lease = (ILease)source;
				AdmSponsorManager.Register(clientContextId.ToString(), lease, this);
				// The handler is detached after the first Active state, so the lease is registered
				// only once.
				lease.StateChange -= OnLeaseStateChange;
			}
		}
	}
}
