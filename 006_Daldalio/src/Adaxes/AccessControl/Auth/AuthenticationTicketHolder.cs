/*
 * Keeps the changing state of one authentication ticket in memory, with sliding expiration: each
 * Renew sets the expiry to the current UTC time plus the fixed lifetime. The set of applications
 * sharing the ticket can grow but never shrinks, and Item builds a fresh AuthenticationTicket
 * snapshot from the current state. A lock on the instance guards both the expiry and the
 * application dictionary.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.AccessControl.Auth
{
	/// <summary>
	/// Holds an instance of <see cref="AuthenticationTicket"/>,
	/// inherits its defenition of object lifetime
	/// and implements <see cref="ITempItemHolder"/>.
	/// </summary>
	internal class AuthenticationTicketHolder : ITempItemHolder
	{
		private readonly string id;
		private readonly TimeSpan lifetime;
		private readonly AdmUserInfo userInfo;
		private DateTime expiresAtUtc;
		private readonly AdmLogonSession logonSession;
		private readonly Dictionary<string, AuthTicketApplicationInfo> applications;
		private readonly RSAParameters? signaturePublicKey;

		public AuthenticationTicketHolder(TimeSpan lifetime, AdmUserInfo userInfo, AdmLogonSession logonSession, AuthTicketApplicationInfo appInfo, RSAParameters? signaturePublicKey)
		{
			id = AdsiHelper.GenerateRandomKey(40);
			// Example: with a lifetime of 20 minutes, a holder created at 10:00 UTC expires at
			// 10:20, and a Renew at 10:15 moves the expiry to 10:35.
			expiresAtUtc = DateTime.UtcNow.Add(lifetime);
			this.lifetime = lifetime;
			this.userInfo = userInfo;
			// Application names are compared case-insensitively, so "App" and "app" count as the
			// same application.
			applications = new Dictionary<string, AuthTicketApplicationInfo>(StringComparer.OrdinalIgnoreCase);
			applications.Add(appInfo.Name, appInfo);
			this.logonSession = logonSession;
			this.signaturePublicKey = signaturePublicKey;
		}

		#region ITempItemHolder Members
		public bool IsExpired
		{
			get
			{
				// The comparison is strict, so at the exact expiry instant the ticket is not yet
				// expired.
				lock (this)
					return expiresAtUtc < DateTime.UtcNow;
			}
		}

		public string Key
		{
			get { return id; }
		}

		public AuthenticationTicket Item
		{
			get
			{
				lock (this)
				{
					return new AuthenticationTicket(
						id,
						expiresAtUtc,
						userInfo,
						logonSession,
						applications.Keys.ToArray(),
						signaturePublicKey);
				}
			}
		}
		#endregion

		public AdmLogonSession LogonSession
		{
			get { return logonSession; }
		}

		public AdmUserInfo UserInfo
		{
			get { return userInfo; }
		}

		public RSAParameters? SignaturePublicKey
		{
			get { return signaturePublicKey; }
		}

		public bool HasApplication(string appName)
		{
			lock (this)
				return applications.ContainsKey(appName);
		}

		public AuthTicketApplicationInfo[] GetAllApps()
		{
			lock (this)
				return applications.Values.ToArray();
		}

		public void AddApplication(AuthTicketApplicationInfo application)
		{
			lock (this)
			{
				// The first registration wins, and a later application with the same name in any
				// letter case is ignored.
				if (!applications.ContainsKey(application.Name))
					applications.Add(application.Name, application);
			}
		}

		public void Renew()
		{
			lock (this)
				expiresAtUtc = DateTime.UtcNow.Add(lifetime);
		}
	}
}
