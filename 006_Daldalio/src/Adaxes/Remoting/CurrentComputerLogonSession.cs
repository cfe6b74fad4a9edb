/*
 * Identifies the local computer account as the session's client. It reads the computer's domain
 * and NetBIOS name, then finds the account's objectSid in one of two ways: through the
 * managed-domain services when the domain is registered and operating, or otherwise by a direct
 * LDAP search of the domain. The constructor sets clientSid, clientUsername and objectBinder
 * together. BindToObject then hands off to the chosen binder, which binds to the found computer
 * object in the managed case and throws InvalidDomainException in the unmanaged case.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	class CurrentComputerLogonSession : ClientLogonSession
	{
		private Sid clientSid;

		private string clientUsername;
		private CurrentComputerObjectBinder objectBinder;

		public CurrentComputerLogonSession(ADS_AUTHENTICATION_ENUM authOptions)
			: base(authOptions)
		{
			string currentComputerDomainName = SafeNativeMethods.GetComputerDomainName(null);
			// Computer accounts carry a trailing "$", so a computer named WS01 is searched as
			// "WS01$".
			string currentComputerSamAccountName = SafeNativeMethods.GetComputerName(ComputerNameFormat.Netbios) + "$";

			// If the domain is unknown (InvalidDomainException) or is not operating, control falls
			// through to the unmanaged lookup.
			try
			{
				ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomain(currentComputerDomainName);

				if (managedDomain.Status.IsOperating)
				{
					InitFromManagedDomain(managedDomain, currentComputerSamAccountName);
					// Returning here keeps the managed binder from being replaced by the unmanaged
					// one below.
					return;
				}
			}
			catch (InvalidDomainException)
			{
			}

			// The SID and username are still resolved here, so ClientSid and ClientUsername work
			// even though binding to the object will fail.
			InitFromUnmanagedDomain(currentComputerDomainName, currentComputerSamAccountName);
			objectBinder = new UnmanagedDomainObjectBinder(
				currentComputerDomainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
		}

		public override Sid ClientSid
		{
			get { return clientSid; }
		}

		public override string ClientUsername
		{
			get { return clientUsername; }
		}

		public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			return objectBinder.BindToObject(clientContext, pipelined, propertiesToLoad);
		}

		private void InitFromManagedDomain(ManagedDomain managedDomain, string currentComputerSamAccountName)
		{
			DirectorySearcher searcher = new DirectorySearcher(null, false);
			searcher.SearchParameters.BaseObjectPath = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
			searcher.SearchParameters.Filter = FilterBuilder.Create("sAMAccountName", currentComputerSamAccountName);
			searcher.SearchParameters.PropertiesToLoad.AddRange(new string[] { "objectSid" });
			// Referrals are never chased, so only the domain's own default naming context is
			// searched.
			searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			AdmSearchResult[] searchResult;
			using (ISearchResultIterator iterator = searcher.ExecuteSearch())
			{
				searchResult = iterator.FetchAll();
			}

			// A missing account becomes a COM exception for ERROR_DS_NO_SUCH_OBJECT. When several
			// entries match, only the first is used.
			if (searchResult.Length == 0)
			{
				// "Cannot find object"
				throw new ComExceptionBuilder(ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT), null).CreateException();
			}

			AdmSearchResult admSearchResult = searchResult[0];

			// The cast requires the managed domain to be an OnPremiseManagedDomain, and any other
			// type throws InvalidCastException. The name takes the NetBIOS form here, while the
			// unmanaged path uses the Kerberos-style form.
			clientUsername = PrincipalCracker.ToNetbiosName(currentComputerSamAccountName, ((OnPremiseManagedDomain)managedDomain).NetbiosName);
			if (!admSearchResult.Properties.Contains("objectSid"))
			{
				throw new PropertyNotInCacheExceptionBuilder("objectSid").CreateException();
			}
			
			clientSid = new Sid((byte[])admSearchResult.Properties["objectSid"].Value, 0);

			// The binder remembers the ADS path of the found object for later binds.
			objectBinder = new ManagedDomainObjectBinder(admSearchResult.AdsPath);
		}

		private void InitFromUnmanagedDomain(string currentComputerDomainName, string currentComputerSamAccountName)
		{
			NtdsDirectoryIdentifier di = new NtdsDirectoryIdentifier(currentComputerDomainName);
			// The root DSE is read outside the try block, so failures here are not wrapped with
			// the domain name.
			NtdsRootDse rootDse = NtdsRootDse.GetRootDse(di);

			try
			{
				using (LdapConnection conn = new LdapConnection(di))
				{
					conn.Bind();
					conn.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

					LdapSearchHelper searcher = new LdapSearchHelper(conn);
					string filter = "(&" + FilterBuilder.Create("sAMAccountName", currentComputerSamAccountName) + ")";

					SearchResultEntryCollection results = searcher.FetchSubtree(
						rootDse.DefaultNamingContext, filter, true, new string[] { "objectSid" });

					if (results.Count == 0)
					{
						// "Cannot find object"
						throw new ComExceptionBuilder(ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT), null).CreateException();
					}

					// A null value means the entry lacks objectSid, which is reported the same way
					// as in the managed path.
					byte[] objectSid = LdapSearchHelper.GetBinaryValue(results[0], "objectSid", false);
					if (objectSid == null)
					{
						throw new PropertyNotInCacheExceptionBuilder("objectSid").CreateException();
					}

					clientUsername = PrincipalCracker.ToKerberosStyleName(currentComputerSamAccountName, currentComputerDomainName);
					clientSid = new Sid(objectSid, 0);
				}
			}
			catch (DirectoryException e)
			{
				// LDAP failures are rethrown through an exception builder that also carries the
				// domain name.
				throw new DirectoryErrorExceptionBuilder(e, currentComputerDomainName).CreateException();
			}
		}

		/// <summary>
		/// Lets BindToObject stay the same for both lookup outcomes. The subclass is picked once,
		/// in the constructor.
		/// </summary>
		abstract class CurrentComputerObjectBinder
		{
			public abstract IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad);
		}

		class ManagedDomainObjectBinder : CurrentComputerObjectBinder
		{
			private AdsPath currentComputerPath;

			public ManagedDomainObjectBinder(AdsPath currentComputerPath)
			{
				this.currentComputerPath = currentComputerPath;
			}

			public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
			{
				return AdmObjectBinder.BindToObject(
					currentComputerPath, clientContext, pipelined, propertiesToLoad);
			}
		}

		class UnmanagedDomainObjectBinder : CurrentComputerObjectBinder
		{
			private string domainName;
			private ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus;

			public UnmanagedDomainObjectBinder(string domainName, ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus)
			{
				this.domainName = domainName;
				this.domainStatus = domainStatus;
			}

			public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
			{
				// Always throws, because an unmanaged domain has no object that can be bound
				// through the managed-domain binder.
				throw new InvalidDomainException(domainName, domainStatus);
			}
		}
	}
}
