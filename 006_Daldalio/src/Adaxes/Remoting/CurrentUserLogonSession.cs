/*
 * Session for the caller's own Windows identity. The SID comes from the identity, and the name is
 * parsed once at construction into a ClientUserData. An NTLM-style name whose domain matches an
 * on-premises managed domain's NetBIOS name is rewritten in Kerberos style with that domain's
 * name; other names are kept as given. BindToObject binds by SID within the matched domain and
 * turns one specific error for unmatched domains into InvalidDomainException.
 */
using System;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal class CurrentUserLogonSession : ClientLogonSession
	{
		public override Sid ClientSid => clientSid;
		public override string ClientUsername => clientUserData.Username;

		private readonly Sid clientSid;
		private readonly ClientUserData clientUserData;

		public CurrentUserLogonSession(
			WindowsIdentity identity, ADS_AUTHENTICATION_ENUM authOptions) : base(authOptions)
		{
			clientSid = new Sid(identity.User);

			clientUserData = CreateClientUserData(identity.Name);
		}

		public override IAdmObject BindToObject(
			ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			// ManagedDomain is null when no domain matched, so the path then has no domain name.
			AdsPath userPath = new AdsPath(
				"Adaxes", clientUserData.ManagedDomain?.Name, clientSid);

			try
			{
				return AdmObjectBinder.BindToObject(userPath, clientContext, pipelined, propertiesToLoad);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// The error becomes an unregistered-domain InvalidDomainException only when three
				// things hold: the bind fails with this code, no managed domain matched, and the
				// identity had a domain name. Any other COM error is rethrown unchanged.
				if (e.ErrorCode == ComHresult.FromWin32(8240) &&
				    clientUserData.ManagedDomain == null && !string.IsNullOrEmpty(clientUserData.IdentityDomainName))
				{
					throw new InvalidDomainException(
						clientUserData.IdentityDomainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
				}

				throw;
			}
		}

		private static ClientUserData CreateClientUserData(string identityName)
		{
			PrincipalCracker cracker;
			try
			{
				cracker = new PrincipalCracker(identityName);
				// A non-NTLM name keeps its parsed domain and the raw identity name, with no
				// managed domain. A name that fails to parse keeps no domain at all.
				if (cracker.Style != PrincipalStyle.Ntlm)
				{
					return new ClientUserData(cracker.Domain, null, identityName);
				}
			}
			catch (FormatException)
			{
				return new ClientUserData(null, null, identityName);
			}

			ManagedDomain managedDomain = null;
			// Takes the first on-premises domain whose NetBIOS name equals the parsed domain,
			// ignoring case. When nothing matches, the raw identity name is kept.
			foreach (ManagedDomain domain in ManagedDomainServices.AllManagedDomains)
			{
				if (domain.DirectoryType == Directory.DirectoryType.OnPremise)
				{
					OnPremiseManagedDomain onPremiseDomain = (OnPremiseManagedDomain)domain;
					if (StringComparer.OrdinalIgnoreCase.Equals(onPremiseDomain.NetbiosName, cracker.Domain))
					{
						managedDomain = domain;
						break;
					}
				}
			}

			if (managedDomain == null) {
				return new ClientUserData(cracker.Domain, null, identityName);
			}

			return new ClientUserData(cracker.Domain, managedDomain,
				PrincipalCracker.ToKerberosStyleName(cracker.Username, managedDomain.Name));
		}

		private class ClientUserData
		{
			private readonly string identityDomainName;
			private readonly ManagedDomain managedDomain;
			private readonly string username;

			public ClientUserData(string identityDomainName, ManagedDomain managedDomain, string username)
			{
				this.identityDomainName = identityDomainName;
				this.managedDomain = managedDomain;
				this.username = username;
			}

			public string IdentityDomainName => identityDomainName;

			public ManagedDomain ManagedDomain => managedDomain;

			public string Username => username;
		}
	}
}
