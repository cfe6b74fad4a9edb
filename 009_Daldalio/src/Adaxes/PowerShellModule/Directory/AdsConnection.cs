/*
 * Models a connection to a directory server with optional credentials, through which objects are
 * opened, searches created and membership managers obtained. CreateConnection picks the concrete
 * kind: an AdmConnection when a service is supplied, otherwise an AdsLdapConnection. RootDse and
 * DefaultNamingContext are fetched on first use and cached per instance, and reading the naming
 * context loads RootDse first. Every entity fetch runs a base-scope search on the given path and
 * turns the single result into an entity through the type descriptor's factory.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal abstract class AdsConnection
	{
		private readonly System.Net.NetworkCredential credential;
		private readonly string server;
		private ADRootDse rootDse;
		private ADObject defaultNamingContext;

		protected AdsConnection(string server, System.Net.NetworkCredential credential)
		{
			this.server = server;
			this.credential = credential;
		}

		public abstract AdsConnection CreateConnectionToAnotherServer(string anotherServer);

		public System.Net.NetworkCredential Credential
		{
			get { return credential; }
		}

		public string Server
		{
			get { return server; }
		}

		public bool IsServerGlobalCatalog
		{
			get
			{
				// The check rests only on the server string ending with an exact ordinal match on
				// port 3268 or 3269, so "dc1:3268" gives true while "dc1" with no port gives
				// false.
				return server.EndsWith(":" + 3268, StringComparison.Ordinal) ||
					server.EndsWith(":" + 3269, StringComparison.Ordinal);
			}
		}

		public virtual AdsSchema Schema
		{
			get { return AdsSchema.Instance; }
		}

		public ADRootDse RootDse
		{
			get
			{
				// A null fetch result is not cached, so the next access searches again.
				if (rootDse == null)
					rootDse = FetchRootDse(new string[] {"*"});
				return rootDse;
			}
		}

		public ADObject DefaultNamingContext
		{
			get
			{
				if (defaultNamingContext == null)
					defaultNamingContext = (ADObject)FetchDirectoryEntity(
						RootDse.DefaultNamingContext, new string[] {"*"},
						ADEntityTypeDescriptor.ADObjectTypeDescriptor);
				return defaultNamingContext;
			}
		}

		public static AdsConnection CreateConnection(string server, System.Net.NetworkCredential credential,
			IAdmService adaxesService)
		{
			if (adaxesService != null)
			{
				return new AdmConnection(server, credential, adaxesService);
			}
			return new AdsLdapConnection(server, credential);
		}

		public AdsObjectAdapter OpenObject(string objectPath)
		{
			// With no flags given, objects are opened with secure authentication.
			return OpenObject(objectPath, (int)Adaxes.Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
		}

		public abstract AdsObjectAdapter OpenObject(string objectPath, int flags);

		public abstract Daldalio.Adaxes.Interop.Adsi.IADs OpenAdsObject(string objectPath, int flags);

		public abstract DirectoryObjectSearcher CreateSearcher(string baseObjectPath);

		public abstract AdsMembershipManager CreateMembershipManager();

		public ADRootDse FetchRootDse(ICollection<string> propertiesToFetch)
		{
			return (ADRootDse) FetchDirectoryEntity("RootDSE", propertiesToFetch, ADEntityTypeDescriptor.ADRootDseTypeDescritpor);
		}

		public ADEntity FetchDirectoryEntity(string objectPath, ICollection<string> propertiesToFetch,
			ADEntityTypeDescriptor typeDescriptor)
		{
			DirectoryObjectSearcher searcher = CreateSearcher(objectPath);
			// Base scope limits the search to the object named by objectPath itself.
			searcher.Settings.SearchScope = ADSearchScope.Base;
			string[] requestedProperties = typeDescriptor.ConvertToDirectoryProperties(propertiesToFetch);
			searcher.Settings.PropertiesToLoad.AddRange(requestedProperties);
			searcher.Settings.ChaseReferrals = true;
			AdmSearchResult searchResult = searcher.ExecuteSearchForSingleObject();
			// A missing object yields null rather than an exception; otherwise the factory
			// receives the requested property names and this connection.
			if (searchResult == null)
				return null;
			return typeDescriptor.ObjectFactory.Create(searchResult, new CreateADEntityContext(propertiesToFetch, this));
		}
	}
}
