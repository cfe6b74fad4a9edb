/*
 * Builds the chain of containers leading to the current directory object and binds it to the view,
 * ordered from the top down to the object itself. The walk climbs parent DNs from the object and
 * stops at the domain's default naming context, at any naming context listed on the server's
 * RootDSE, or at one of several backend configuration containers. A missing context or a DN-form
 * or namespace-root path yields an empty chain.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class BrowseDirectorySubmenuPresenter : PresenterBase<IBrowseDirectorySubmenu>
	{
		/// <summary>
		/// ADSI error for a property missing from the cache; it is tolerated when RootDSE does not
		/// expose one of the requested attributes.
		/// </summary>
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

		public BrowseDirectorySubmenuPresenter(IBrowseDirectorySubmenu view) : base(view)
		{
		}

		public override void Load()
		{
			base.Load();

			View.BindObjectPathObjects(GetPathObjects());
		}

		private DirectoryObjectInfo[] GetPathObjects()
		{
			if (View.CurrentObjectContext == null)
			{
				return new DirectoryObjectInfo[0];
			}

			AdsPath objAdsPath = new AdsPath(View.CurrentObjectContext.Snapshot.AdsPath);

			if (objAdsPath.PathType == AdsPathType.DN ||
			(objAdsPath.PathType == AdsPathType.NamespaceRoot))
			{
				return new DirectoryObjectInfo[0];
			}

			DN objDn;
			if (objAdsPath.PathType == AdsPathType.DN)
			{
				objDn = new DN(objAdsPath.DN);
			}
			else
			{
				objDn = new DN((string)View.CurrentObjectContext.DirectoryObject.Get("distinguishedName"));
			}

			AdsPath rootDsePath = new AdsPath(objAdsPath.Server, "RootDSE");
			IAdmTop rootDse;

			rootDse =
				AdmObjectFactory.GetObject<IAdmTop>(
					rootDsePath,
					View.ExecutionContext.CurrentUser.Identity.Credential,
					default(ADS_AUTHENTICATION_ENUM)
				);

			// load attributes
			rootDse.GetInfoEx(new object[] { "namingContexts", "defaultNamingContext" }, 0);

			DN defaultNamingContext = null;
			// If the server has no default naming context, this stays null and only the root set
			// below can stop the walk.
			try
			{
				string defaultNamingContextDN = (string)rootDse.Get("defaultNamingContext");
				defaultNamingContext = new DN(defaultNamingContextDN);
			}
			catch (COMException e)
			{
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
			}
			
			Dictionary<DN, bool> rootObjectDNs = CreateRootObjectDNs(rootDse);

			List<DirectoryObjectInfo> result = new List<DirectoryObjectInfo>();

			// For example, CN=User1,OU=Sales,DC=example,DC=com with the default context
			// DC=example,DC=com adds the user, then OU=Sales, then the domain, and stops there.
			// After Reverse the order is domain, OU=Sales, user. The loop also ends when no RDNs
			// remain.
			for (DN curDN = objDn; curDN.Rdns.Count > 0; curDN = curDN.Parent)
			{
				AdsPath curPath = new AdsPath(objAdsPath.Server, curDN.ToString());
				if (defaultNamingContext != null && defaultNamingContext.Equals(curDN))
				{
					result.Add(new DirectoryObjectInfo(curPath, null));
					break;
				}
				else
				{
					result.Add(new DirectoryObjectInfo(curPath, null));
					if (rootObjectDNs.ContainsKey(curDN))
					{
						break;
					}
				}
			}
			result.Reverse();
			return result.ToArray();
		}

		private Dictionary<DN, bool> CreateRootObjectDNs(IAdmTop rootDse)
		{
			// Used as a set of stopping DNs; the bool values are never read.
			Dictionary<DN, bool> rootObjectDNs = new Dictionary<DN, bool>();
			
			try
			{
				object[] namingContexts = (object[])rootDse.GetEx("namingContexts");
				for (int i = 0; i < namingContexts.Length; i++)
				{
					rootObjectDNs.Add(new DN((string) namingContexts[i]), false);
				}
			}
			catch (COMException e)
			{
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
			}

			rootObjectDNs.Add(GetWellknownBackendObjectDN("AccessControlRoles"), false);
			rootObjectDNs.Add(GetWellknownBackendObjectDN("BusinessUnits"), false);
			rootObjectDNs.Add(GetWellknownBackendObjectDN("BusinessRules"), false);
			rootObjectDNs.Add(GetWellknownBackendObjectDN("PropertyPatterns"), false);
			rootObjectDNs.Add(GetWellknownBackendObjectDN("ManagedDomains"), false);

			return rootObjectDNs;
		}

		private DN GetWellknownBackendObjectDN(string alias)
		{
			// Resolves the alias to a container path through the nearest service's backend and
			// keeps only its DN part, for comparison with ancestor DNs.
			AdsPath rootPath = new AdsPath(View.ExecutionContext.NearestService.Backend.GetConfigurationContainerPath(alias));
			return new DN(rootPath.DN);
		}
	}
}
