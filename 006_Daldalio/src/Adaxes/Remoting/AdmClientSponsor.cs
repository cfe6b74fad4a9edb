/*
 * Tracks the leases of one client context's remote objects and keeps them registered with one
 * shared sponsor. It also records the first user name seen for each SID. AdmSponsorManager keeps
 * one instance per client cookie and passes active leases to Register. Update drops leases by hash
 * value, and Cleanup or Disconnect unregister all of them. Each Register renews the instance's own
 * lease, and the manager discards the instance once that lease expires.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Lifetime;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// One client <see cref="ISponsor"/> per-proccess handles all leases of the client proccess objects.
	/// </summary>
	public sealed class AdmClientSponsor : MarshalByRefObjectBase, ISponsorKeeper
	{
		/// <summary>
		/// Hash values shared by two or more leases. Each has a counter of how many more times
		/// Update must name that hash before its leases are dropped. A hash is never in this
		/// dictionary and in leases at the same time.
		/// </summary>
		private readonly IDictionary<int, ConflictedLeasesItem> conflictedLeases =
			new Dictionary<int, ConflictedLeasesItem>();
		/// <summary>
		/// Hash values held by exactly one lease. A second lease with the same hash moves both
		/// leases into conflictedLeases.
		/// </summary>
		private readonly IDictionary<int, ILease> leases = new Dictionary<int, ILease>();
		private readonly object leasesSyncRoot = new object();

		private readonly ISponsor sponsor = new DummySponsor(TimeSpan.FromMinutes(1));
		private readonly DateTime whenCreated = DateTime.UtcNow;
		private readonly IDictionary<Sid, string> logons = new ConcurrentDictionary<Sid, string>();

		private ILease selfLease;

		internal LeaseState LeaseState
		{
			get
			{
				// Reports 0 until OnLeaseInitialized has stored this object's own lease.
				LeaseState result = 0;
				if (selfLease != null)
				{
					result = selfLease.CurrentState;
				}
				return result;
			}
		}

		internal TimeSpan LeaseTime
		{
			get
			{
				if (selfLease != null)
				{
					return selfLease.CurrentLeaseTime;
				}

				return TimeSpan.MaxValue;
			}
		}

		internal int CaosCount
		{
			get
			{
				lock (leasesSyncRoot)
				{
					// Counts leases rather than hash values. Before any Update, two unique leases
					// plus one hash shared by three leases give 2 + 3 = 5.
					int count = leases.Count;
					foreach (KeyValuePair<int, ConflictedLeasesItem> conflictedLease in conflictedLeases)
						count += conflictedLease.Value.Count;
					return count;
				}
			}
		}

		internal DateTime WhenCreated => whenCreated;

		protected override void OnLeaseInitialized(ILease currentLease)
		{
			ExceptionHelper.ThrowIfNull(currentLease, "currentLease");

			// The sponsor lives 3 minutes after creation and is renewed for at least 2 minutes
			// after calls and Register.
			currentLease.InitialLeaseTime = TimeSpan.FromMinutes(3);
			currentLease.RenewOnCallTime = TimeSpan.FromMinutes(2);

			selfLease = currentLease;
		}

		public void Update(int[] expiredItems)
		{
			if (expiredItems == null)
			{
				throw new ArgumentNullException("expiredItems");
			}

			var leasesToUnregister = new List<ILease>();

			lock (leasesSyncRoot)
			{
				// Each time a shared hash is named, its counter drops by one. With two leases
				// under hash 42, the first Update([42]) leaves count 1 and unregisters nothing. A
				// second Update([42]) reaches 0 and unregisters both leases.
				foreach (int hashValue in expiredItems)
				{
					ConflictedLeasesItem conflictedItem;
					if (conflictedLeases.TryGetValue(hashValue, out conflictedItem))
					{
						conflictedItem.DecreaseCounter();
						if (conflictedItem.Count == 0)
						{
							conflictedLeases.Remove(hashValue);
							leasesToUnregister.AddRange(conflictedItem.GetLeases());
						}
					}

					ILease lease;
					if (leases.TryGetValue(hashValue, out lease))
					{
						leases.Remove(hashValue);
						leasesToUnregister.Add(lease);
					}
				}
			}

			// Leases are unregistered after the lock is released, so leasesSyncRoot is held only
			// while the dictionaries change.
			foreach (ILease actualLease in leasesToUnregister)
			{
				actualLease.Unregister(sponsor);
			}
		}

		internal void Register(ILease lease, AdmMarshalByRefObject mbr)
		{
			if (selfLease != null)
			{
				// Registering a new object extends this sponsor's own lease by its renew-on-call
				// time.
				selfLease.Renew(selfLease.RenewOnCallTime);
			}
			int hash = lease.GetHashCode();
			// First register, then hold - this way we will not miss a ISponsor.Renewal call
			lease.Register(sponsor);

			lock (leasesSyncRoot)
			{
				ConflictedLeasesItem conflictedItem;
				if (conflictedLeases.TryGetValue(hash, out conflictedItem))
				{
					conflictedItem.AddLease(lease);
				}
				else
				{
					ILease oldLease;
					// A second lease with a hash already in use turns the single entry into a
					// conflicted item holding both, with count 2.
					if (leases.TryGetValue(hash, out oldLease))
					{
						leases.Remove(hash);

						conflictedItem = new ConflictedLeasesItem();

						conflictedItem.AddLease(lease);
						conflictedItem.AddLease(oldLease);

						conflictedLeases.Add(hash, conflictedItem);
					}
					else
					{
						leases.Add(hash, lease);
					}
				}
			}

			var obj = mbr as IAdmObject;
			if (obj != null)
			{
				ClientContext clientContext = obj.ObjectInfo.ClientContext;
				if (clientContext != null)
				{
					Sid userSid = clientContext.AccessToken.UserSid;
					// Checked again under the lock, so only the first user name stored for a SID
					// is kept.
					if (!logons.ContainsKey(userSid))
					{
						IDictionary<Sid, string> d = logons;
						lock (d)
						{
							if (!logons.ContainsKey(userSid))
								logons[userSid] = clientContext.Username;
						}
					}
				}
			}
		}

		internal void Cleanup()
		{
			// Only a sponsor whose own lease has expired may be cleaned up; any other state
			// throws.
			if (LeaseState != LeaseState.Expired)
			{
				throw new InvalidOperationException();
			}

			lock (leasesSyncRoot)
			{
				foreach (KeyValuePair<int, ConflictedLeasesItem> conflictedLease in conflictedLeases)
				{
					foreach (ILease actualLease in conflictedLease.Value.GetLeases())
					{
						actualLease.Unregister(sponsor);
					}
				}
				conflictedLeases.Clear();

				foreach (ILease lease in leases.Values)
				{
					lease.Unregister(sponsor);
				}
				leases.Clear();
			}

			lock (logons)
				logons.Clear();
		}

		internal void Disconnect()
		{
			lock (leasesSyncRoot)
			{
				foreach (KeyValuePair<int, ConflictedLeasesItem> conflictedLease in conflictedLeases)
				{
					foreach (ILease actualLease in conflictedLease.Value.GetLeases())
					{
						actualLease.Unregister(sponsor);
					}
				}
				conflictedLeases.Clear();

				foreach (ILease lease in leases.Values)
				{
					lease.Unregister(sponsor);
				}
				leases.Clear();
			}

			lock (logons)
			{
				logons.Clear();
				// Unlike Cleanup, this works in any lease state. It also disconnects the sponsor
				// from the remoting server while the logons lock is held.
				RemotingServerKeeper.Server.Disconnect(this);
			}
		}

		internal IDictionary<Sid, string> LogonsSnapshot()
		{
			lock (logons)
				return new Dictionary<Sid, string>(logons);
		}

		/// <summary>
		/// Count is the number of added leases minus the DecreaseCounter calls; the lease list
		/// never shrinks.
		/// </summary>
		private class ConflictedLeasesItem
		{
			private readonly List<ILease> leases = new List<ILease>(3);
			private int counter;

			public int Count => counter;

			public void AddLease(ILease lease)
			{
				leases.Add(lease);
				counter++;
			}

			public void DecreaseCounter()
			{
				counter--;
			}

			public ILease[] GetLeases()
			{
				return leases.ToArray();
			}
		}

		private class DummySponsor : ISponsor
		{
			private readonly TimeSpan renewalTime;

			public DummySponsor(TimeSpan renewalTime)
			{
				this.renewalTime = renewalTime;
			}

			public TimeSpan Renewal(ILease lease)
			{
				return renewalTime;
			}
		}
	}
}
