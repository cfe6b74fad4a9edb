using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Remoting;
using Daldalio.Remoting.Lifetime;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// Keeps one client sponsor per client context and disconnects the expired ones.
	/// </summary>
	public class AdmSponsorManager : MarshalByRefObjectBase, ISponsorManager
	{
		private static readonly IDictionary<string, AdmClientSponsor> sponsors = new Dictionary<string, AdmClientSponsor>();
		private static readonly TimeSpan TimerPeriod = TimeSpan.FromSeconds(60);
		/// <summary>
		/// The period is 60 seconds; the callback stops the timer while it runs so that runs never
		/// overlap.
		/// </summary>
		private static readonly Timer timer = new Timer(TimerCallback, null, TimerPeriod, TimerPeriod);

		public override object InitializeLifetimeService()
		{
			// No lease for the sponsor manager instance.
			return null;
		}

		/// <summary>
		/// Throws when there is no client context id on the current call.
		/// </summary>
		public ISponsorKeeper SponsorKeeper => AcquireSponsor(ClientContextIdHolder.Get(true).ToString());

		public void NotifyShutdown()
		{
			string clientContextId = ClientContextIdHolder.Get(true).ToString();
			AdmClientSponsor sponsor;

			lock (sponsors)
			{
				if (sponsors.TryGetValue(clientContextId, out sponsor))
				{
					sponsors.Remove(clientContextId);
				}
			}

			// sponsor.Cleanup must not be called under lock on sponsors because of TimerCallback deadlock
			if (sponsor != null)
			{
				sponsor.Cleanup();
			}
		}

		/// <summary>
		/// Acquires and returns client sponsor object.
		/// Creates the object if there is no one with the specified client cookie.
		/// Reinitializes expired client sponsor.
		/// </summary>
		private static AdmClientSponsor AcquireSponsor(string clientCookie)
		{
			AdmClientSponsor sponsor;

			// The dictionary is read under the lock because other threads may write to it
			lock (sponsors)
			{
				if (!sponsors.TryGetValue(clientCookie, out sponsor))
				{
					sponsor = new AdmClientSponsor();

					// Server singleton client sponsor lease is initialized on the first call to the client cookie
					RemotingServerKeeper.Server.Register(sponsor);
					sponsors.Add(clientCookie, sponsor);
				}
			}

			// An expired sponsor is cleaned up and replaced, unless another thread has already put
			// a different sponsor under this key.
			if (sponsor.LeaseState == LeaseState.Expired)
			{
				if (sponsor.CaosCount != 0)
				{
					// Warning: the client sponsor has expired
					Logger.Log(2517, new object[] { clientCookie, sponsor.CaosCount }, (Utils.SystemLog.LogMessageOptions)null, (object)null);
				}

				sponsor.Cleanup();

				lock (sponsors)
				{
					AdmClientSponsor currentSponsor;
					// Replaces it when the key was removed, for example by the timer, or still
					// holds the expired sponsor.
					if (!sponsors.TryGetValue(clientCookie, out currentSponsor) || sponsor == currentSponsor)
					{
						sponsor = new AdmClientSponsor();

						// Server singleton client sponsor lease is initialized on the fist call to the client cookie
						RemotingServerKeeper.Server.Register(sponsor);
						sponsors[clientCookie] = sponsor;
					}
					else
					{
						sponsor = currentSponsor;
					}
				}
			}

			return sponsor;
		}

		internal static void Register(string clientCookie, ILease lease, AdmMarshalByRefObject mbr)
		{
			AdmClientSponsor sponsor = AcquireSponsor(clientCookie);
			sponsor.Register(lease, mbr);
		}

		internal static void Disconnect(object contextToDisconnect)
		{
			if (contextToDisconnect == null)
			{
				throw new ArgumentNullException("contextToDisconnect");
			}

			var sponsorsToDisconnect = new List<AdmClientSponsor>();

			// Matching sponsors are collected under the lock and disconnected after it is
			// released, to avoid holding the lock while disconnecting.
			lock (sponsors)
			{
				var keysToRemove = new List<string>();

				foreach (KeyValuePair<string, AdmClientSponsor> sponsorKvp in sponsors)
				{
					if (ClientContextId.Parse(sponsorKvp.Key).Matches(contextToDisconnect))
					{
						keysToRemove.Add(sponsorKvp.Key);
						sponsorsToDisconnect.Add(sponsorKvp.Value);
					}
				}

				foreach (string key in keysToRemove)
				{
					sponsors.Remove(key);
				}
			}

			foreach (AdmClientSponsor sponsor in sponsorsToDisconnect)
			{
				sponsor.Disconnect();
			}
		}

		internal static IDictionary<string, AdmClientSponsor> GetSnapshot()
		{
			lock (sponsors)
				return new Dictionary<string, AdmClientSponsor>(sponsors);
		}

		private static void TimerCallback(object state)
		{
			// In finally the timer is restarted, so a failing sweep does not stop later sweeps.
			timer.Change(Timeout.Infinite, Timeout.Infinite);

			try
			{
				ProcessExpiredItems();
				BanManager.ClearExpiredBans();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError(ex.ToString());
			}
			finally
			{
				timer.Change(TimerPeriod, TimerPeriod);
			}
		}

		/// <summary>
		/// Disconnects client sponsor objects whose ILease has expired.
		/// </summary>
		private static void ProcessExpiredItems()
		{
			var expiredSponsors = new List<AdmClientSponsor>();

			// Expired sponsors are removed under the lock and disconnected outside it.
			lock (sponsors)
			{
				var keysToRemove = new List<string>();

				foreach (KeyValuePair<string, AdmClientSponsor> sponsorKvp in sponsors)
				{
					if (sponsorKvp.Value.LeaseState == LeaseState.Expired)
					{
						keysToRemove.Add(sponsorKvp.Key);
						expiredSponsors.Add(sponsorKvp.Value);
					}
				}

				foreach (string key in keysToRemove)
				{
					sponsors.Remove(key);
				}
			}

			foreach (AdmClientSponsor sponsor in expiredSponsors)
			{
				sponsor.Disconnect();
			}
		}
	}
}
