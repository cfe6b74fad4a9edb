using System;
using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal static class AdmO365TenantHelper
	{
		#region Implementation of IAdmO365Tenant

		public static AdmCollectionBase CreateAssociatedScopeItems(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}

			AdmCollectionSettings collectionSettings = new AdmCollectionSettings(
				admObject,
				"adm-ActivityScopeItems")
				{
					DefaultItemObjectClass = "adm-ActivityScopeItem",
					CanManageItems = true,
					Sorted = false,
				};
			return AdmCollectionBase.Create(collectionSettings);
		}


		/// <summary>
		/// Gets <see cref="AdmO365TenantCompanyInfo"/> instance.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>Single value of information about the company.</returns>
		public static AdmO365TenantCompanyInfo GetCompanyInfo(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// Return a copy of the value.
			string serializedValue = AdsiHelper.GetAttributeValue<string>(admObject, "adm-O365TenantCompanyInfo", null);
			// A null or empty stored value gives an empty info object, never null.
			if (string.IsNullOrEmpty(serializedValue))
			{
				return new AdmO365TenantCompanyInfo();
			}
			// Each call deserializes a fresh object, so changes to the returned object are not
			// stored back.
			return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmO365TenantCompanyInfo>(serializedValue);
		}

		/// <summary>
		/// Sets <see cref="AdmO365TenantCompanyInfo"/> instance.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <param name="companyInfo">Single value of information about the company.</param>
		public static void SetCompanyInfo(IAdmObject admObject, AdmO365TenantCompanyInfo companyInfo)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// A null companyInfo writes null to the attribute.
			string serializedValue = null;
			if (companyInfo != null)
			{
				serializedValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(companyInfo);
			}
			((IADs)admObject).Put("adm-O365TenantCompanyInfo", serializedValue);
		}


		/// <summary>
		/// Gets friendly tenant name.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>Friendly tenant name.</returns>
		public static string GetTenantName(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// Returns an empty string, not null, when the name is missing.
			return AdsiHelper.GetAttributeValue<string>(admObject, "name", string.Empty);
		}
		/// <summary>
		/// Sets value of <see cref="IAdmO365Tenant.TenantName"/> property.
		/// See <see cref="IAdmO365Tenant.TenantName"/> for more information.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <param name="value">String value for property.</param> 
		public static void SetTenantName(IAdmObject admObject, string value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// Tenant names may not be null or empty. The check runs before anything is written.
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
			((IADs)admObject).Put("name", value);
		}

		/// <summary>
		/// Gets priority of synchronization.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>Higher number indicates higher precedence.</returns>
		public static int GetPriority(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// Defaults to 0 when the attribute is missing.
			return AdsiHelper.GetAttributeValue<int>(admObject, "adm-Priority", 0);
		}
		/// <summary>
		/// Sets value of <see cref="IAdmO365Tenant.Priority"/> property.
		/// See <see cref="IAdmO365Tenant.Priority"/> for more information.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <param name="value">Integer value for property.</param> 
		public static void SetPriority(IAdmObject admObject, int value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			((IADs)admObject).Put("adm-Priority", value);
		}


		/// <summary>
		/// Gets sign whether to synchronize passwords of the users.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>True to synchronize, false otherwise.</returns>
		public static bool GetSynchronizePasswords(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-O365TenantSynchronizePasswords", false);
		}
		/// <summary>
		/// Sets value of <see cref="IAdmO365Tenant.SynchronizePasswords"/> property.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <param name="value">Bool value for property.</param> 
		public static void SetSynchronizePasswords(IAdmObject admObject, bool value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			((IADs)admObject).Put("adm-O365TenantSynchronizePasswords", value);
		}


		/// <summary>
		/// Gets user subscribed service plans for the tenant.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>Zero or more <see cref="IAdmO365Sku"/> objects.</returns>
		public static IAdmO365Sku[] GetSkus(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			string[] serviceDNs = AdsiHelper.GetAttributeValues<string>(admObject, "adm-O365TenantSkus");
			// With no SKU references, an empty array is returned, never null.
			if (serviceDNs == null || serviceDNs.Length == 0)
			{
				return new IAdmO365Sku[0];
			}

			string server = BackendInfo.Current.Server;
			// Each stored DN is bound on the current backend server, using the caller's context
			// and the same pipelined mode as the source object.
			ICollection<IAdmObject> boundObjects = AdmObjectBinder.BindToObjects(
				Array.ConvertAll(serviceDNs, serviceDN => new AdsPath(server, serviceDN)),
				admObject.ObjectInfo.ClientContext,
				admObject.Pipelined,
				null);
			List<IAdmO365Sku> result = new List<IAdmO365Sku>(boundObjects.Count);
			foreach (IAdmObject boundObject in boundObjects)
			{
				IAdmO365Sku sku = boundObject as IAdmO365Sku;
				// Bound objects that are not SKUs are dropped silently, so the result can be
				// shorter than the list of stored DNs.
				if (sku != null)
				{
					result.Add(sku);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Gets the username of the global administrator's account that established a connection with this Active Directory user account..
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <returns>The username of the global administrator's account that established a connection with this Active Directory user account.</returns>
		public static string GetUserName(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			O365Tenant tenant = new O365Tenant(admObject);
			if (tenant.Credential == null)
			{
				// Returns null when no credential is set for the tenant.
				return null;
			}
			return tenant.Credential.UserName;
		}
		#endregion // Implementation of IAdmO365Tenant


		#region Implementation of IAdmTenant

		/// <summary>
		/// Gets parameters for the search of all GL1 objects that
		/// are associated with the O365 tenant.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		/// <remarks>Is used in AdmO365Tenant.FindAssociatedObjects method 
		/// implementation.</remarks>
		public static SearchParameters GetFindAssociatedObjectsSearchParams(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}

			// The tenant is read through its pipelined form. The false argument is passed through
			// to GetPipelined as given.
			IAdmObject pipelinedObject = AdsiHelper.GetPipelined<IAdmObject>(admObject, false);
			O365Tenant tenant = new O365Tenant(pipelinedObject);

			IList<O365Tenant> allTenants = O365TenantManager.Instance.GetRegisteredTenants();

			List<ActivityScope.ActivityScope> higherPriorityTenantsScopes = new List<ActivityScope.ActivityScope>();
			ActivityScope.ActivityScope searchScope = tenant.AssociatedObjectsScope;
			// The loop relies on GetRegisteredTenants listing higher-precedence tenants before
			// this one. Every tenant before the match, compared by name, is collected as an
			// exclusion. If no name matches, every tenant's scope is collected.
			foreach (O365Tenant anyTenant in allTenants)
			{
				// break on current tenant
				if (anyTenant.Name == tenant.Name)
					break;

				// otherwise add scope
				higherPriorityTenantsScopes.Add(anyTenant.AssociatedObjectsScope);
			}

			SearchParameters searchParameters = new SearchParameters();

			string filter = FilterBuilder.CreateObjectTypesFilter(new[] { "user", "inetOrgPerson", "group", "contact" });

			// filter everything out and set factory, that will take actual associated objects
			searchParameters.SearchResultSourceFactory = new ScopeAffectedObjectsSearchResultSourceFactory(
				searchScope,
				higherPriorityTenantsScopes,
				filter);
			// The base path is the tenant's own path. The actual candidate objects come from the
			// factory, not from the tenant subtree.
			searchParameters.BaseObjectPath = admObject.ObjectInfo.Path;

			return searchParameters;
		}
		#endregion // Implementation of IAdmTenant


		#region Implementations of IAdmO365Tenant

		/// <summary>
		/// Reloads tenant data from O365.
		/// </summary>
		/// <param name="admObject">The object associated with the provider.</param>
		public static void ReloadData(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			O365TenantManager.Instance.ReloadTenantData(admObject);
		}
		#endregion // Implementation of IAdmO365Tenant

		/// <summary>
		/// Updates tenant credential.
		/// </summary>
		/// <param name="admObject">Tenant object.</param>
		/// <param name="usernameArg">Global admin account user name. Its password won't be changed.</param>
		/// <param name="passwordArg">Global admin account new password.</param>
		/// <param name="checkOnlyArg">Determines whether just to check credentials without saving them.</param>
		public static void SetCredentials(IAdmObject admObject, string usernameArg, string passwordArg, bool checkOnlyArg)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// The username must be non-empty. The password may be empty but not null.
			ExceptionHelper.ThrowIfNullOrEmpty(usernameArg, "usernameArg");
			if (passwordArg == null)
			{
				throw new ArgumentNullException("passwordArg");
			}
			var networkCredential = new NetworkCredential(usernameArg, passwordArg);
			O365TenantManager.Instance.SetTenantCredential(admObject, networkCredential, checkOnlyArg);
		}

		public static bool GetDisplayTemporaryPasswords(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-O365TenantDisplayTemporaryPasswords", false);
		}
		public static void SetDisplayTemporaryPasswords(IAdmObject admObject, bool value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			((IADs)admObject).Put("adm-O365TenantDisplayTemporaryPasswords", value);
		}

		public static string GetTemporaryPasswordsRecipients(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			// Returns an empty string, not null, when the attribute is missing.
			return AdsiHelper.GetAttributeValue(admObject, "adm-O365TenantTemporaryPasswordsRecipients", string.Empty);
		}
		public static void SetTemporaryPasswordsRecipients(IAdmObject admObject, string value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			((IADs)admObject).Put("adm-O365TenantTemporaryPasswordsRecipients", string.IsNullOrEmpty(value) ? null : value);
		}

		public static bool GetEmailTemporaryPasswords(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			return AdsiHelper.GetAttributeValue(admObject, "adm-O365TenantEmailTemporaryPasswords", false);
		}
		public static void SetEmailTemporaryPasswords(IAdmObject admObject, bool value)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			((IADs)admObject).Put("adm-O365TenantEmailTemporaryPasswords", value);
		}

		#region Implementation of IAdmO365Tenant2

		public static bool? GetEnableRemoteMailboxes(IAdmObject admObject)
		{
			// Unlike the other getters, the remote-mailbox and source-anchor helpers do not check
			// admObject for null.
			return AdsiHelper.GetAttributeValue<bool?>(admObject, "adm-O365TenantEnableRemoteMailboxes", null);
		}
		public static void SetEnableRemoteMailboxes(IAdmObject admObject, bool? value)
		{
			// Null clears the attribute, so the getter reports "not set" again.
			if (value.HasValue)
			{
				((IADs)admObject).Put("adm-O365TenantEnableRemoteMailboxes", value.Value);
			}
			else
			{
				((IADs)admObject).Put("adm-O365TenantEnableRemoteMailboxes", null);
			}
		}

		public static string GetRemoteMailboxesRemoteRoutingAddress(IAdmObject admObject)
		{
			return AdsiHelper.GetAttributeValue<string>(admObject, "adm-O365TenantRemoteRoutingAddressTemplate", null);
		}
		public static void SetRemoteMailboxesRemoteRoutingAddress(IAdmObject admObject, string value)
		{
			// Null and empty both clear the template.
			if (string.IsNullOrEmpty(value))
			{
				((IADs)admObject).Put("adm-O365TenantRemoteRoutingAddressTemplate", null);
			}
			else
			{
				((IADs)admObject).Put("adm-O365TenantRemoteRoutingAddressTemplate", value);
			}
		}

		public static bool? GetDisableRemoteMailboxes(IAdmObject admObject)
		{
			return AdsiHelper.GetAttributeValue<bool?>(admObject, "adm-O365TenantDisableRemoteMailboxes", null);
		}
		public static void SetDisableRemoteMailboxes(IAdmObject admObject, bool? value)
		{
			if (value.HasValue)
			{
				((IADs)admObject).Put("adm-O365TenantDisableRemoteMailboxes", value.Value);
			}
			else
			{
				((IADs)admObject).Put("adm-O365TenantDisableRemoteMailboxes", null);
			}
		}
		#endregion // Implementation of IAdmO365Tenant2

		#region Implementation of IAdmO365Tenant3

		public static string GetSourceAnchor(IAdmObject admObject)
		{
			return AdsiHelper.GetAttributeValue<string>(admObject, "adm-O365TenantSourceAnchor", null);
		}
		public static void SetSourceAnchor(IAdmObject admObject, string value)
		{
			// Null and empty both clear the source anchor.
			if (string.IsNullOrEmpty(value))
			{
				((IADs)admObject).Put("adm-O365TenantSourceAnchor", null);
			}
			else
			{
				((IADs)admObject).Put("adm-O365TenantSourceAnchor", value);
			}
		}
		#endregion // Implementation of IAdmO365Tenant3
	}
}
