using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Resources;


namespace Daldalio.Adaxes.Management
{
	/// <summary>
	///	Represents the collection of sessions.
	/// </summary>
	[ComVisible(true)]
	public class AdmServiceSessions : Adaxes.Remoting.AdmMarshalByRefObject, IAdmServiceSessions
	{
		#region IAdmServiceSessions Members

		/// <summary>
		/// Gets the number of sessions currently logged on.
		/// </summary>
		/// <value>The session count.</value>
		public int Count
		{
			get
			{
				EnsureInitialized();
				return sessions.Count;
			}
		}

		/// <summary>
		/// Gets the UTC date and time when the session list was taken.
		/// </summary>
		public DateTime AsOfDate
		{
			get
			{
				EnsureInitialized();
				return dateTime;
			}
		}

		/// <summary>
		/// Gets the <see cref="IAdmServiceSession"/> at the specified index.
		/// </summary>
		/// <value>The session currently logged on at the specified index.</value>
		public IAdmServiceSession GetItem(Int32 indx)
		{
			EnsureInitialized();
			return sessions[indx];
		}

		/// <summary>
		/// Disconnects a currently logged on user, forcing the user to log off.
		/// </summary>
		/// <param name="session">The session.</param>
		public void Disconnect(object session)
		{
			// An AdmServiceSession is unwrapped to its client context. Any other object goes to
			// the sponsor manager as given.
			AdmServiceSession asSession = session as AdmServiceSession;
			if (asSession != null)
			{
				session = asSession.ClientContex;
			}
			Remoting.AdmSponsorManager.Disconnect(session);
		}

		/// <summary>
		/// Prevents DNS host from logging in to Adaxes.
		/// </summary>
		/// <param name="dnsHostnameArg">DNS-compatible name of host.</param>
		/// <param name="banDurationSeconds">Ban duration in seconds.</param>
		public void Ban(String dnsHostnameArg, int banDurationSeconds)
		{
			// Existing sessions from the host are dropped first. The ban then keeps the host from
			// logging in for banDurationSeconds.
			Remoting.ClientContextId ccontextId = new Remoting.ClientContextId(dnsHostnameArg, null, 0, 0);
			Remoting.AdmSponsorManager.Disconnect(ccontextId);
			Remoting.BanManager.BanHost(dnsHostnameArg, TimeSpan.FromSeconds(banDurationSeconds));
		}

		#endregion //IAdmServiceSessions Members

		#region IEnumerable Members

		/// <summary>
		/// Returns an instance of a class that can enumerate items of the collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			EnsureInitialized();
			return sessions.GetEnumerator();
		}

		#endregion //IEnumerable Members

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceSessions"/> class.
		/// </summary>
		public AdmServiceSessions(string dnsHostname, IAdmServiceSessionLogon sessionLogon)
		{
			if (sessionLogon == null)
			{
				throw new ArgumentNullException("sessionLogon");
			}
			this.dnsHostname = dnsHostname;
			this.sessionLogon = sessionLogon;
		}
		#endregion

		#region Fields

		private readonly string dnsHostname;
		private IList<IAdmServiceSession> sessions;
		private DateTime dateTime;
		private readonly IAdmServiceSessionLogon sessionLogon;
		private readonly object syncRoot = new object();

		#endregion

		#region Initiolization

		internal IAdmServiceSessionLogon SessionLogon
		{
			get { return sessionLogon; }
		}

		private void EnsureInitialized()
		{
			// This is a double-checked lock: the snapshot is built once per instance and never
			// refreshed. Count, items and AsOfDate therefore all describe the same moment.
			if (sessions == null)
			{
				lock (syncRoot)
				{
					if (sessions == null)
					{
						Initialize();
					}
				}
			}
		}

		private void Initialize()
		{
			List<IAdmServiceSession> ses = new List<IAdmServiceSession>();
			foreach (KeyValuePair<string, Remoting.AdmClientSponsor> pair in Remoting.AdmSponsorManager.GetSnapshot())
			{
				// Sessions whose lease has expired are left out of the snapshot.
				if (pair.Value.LeaseState != Daldalio.Remoting.Lifetime.LeaseState.Expired)
				{
					Remoting.AdmClientSponsor sponsor = pair.Value;
					// This gives whole seconds since creation, truncated; for example, 90.7 s
					// gives 90.
					int duration = (int)(DateTime.UtcNow - sponsor.WhenCreated).TotalSeconds;
					AdsCollection logons = new AdsCollection();
					foreach (KeyValuePair<Sid, string> pair2 in sponsor.LogonsSnapshot())
					{
						IAdmServiceSessionLogon logon = new AdmServiceSessionLogon(pair2.Value, pair2.Key);
						logons.Add(logon.UserName, logon);
					}
					IAdmServiceSession session = new AdmServiceSession(pair.Key, logons, sponsor.CaosCount, duration);
					// A null or empty dnsHostname keeps every session. Otherwise host names must
					// match case-insensitively.
					if (String.IsNullOrEmpty(dnsHostname) ||
						StringComparer.OrdinalIgnoreCase.Equals(session.DnsHostName, dnsHostname))
					{
						ses.Add(session);
					}
				}
			}
			dateTime = DateTime.UtcNow;
			// sessions is assigned last, so a non-null list, which is what ends the check in
			// EnsureInitialized, implies dateTime is already set.
			sessions = ses;
		}
		#endregion
	}
}
