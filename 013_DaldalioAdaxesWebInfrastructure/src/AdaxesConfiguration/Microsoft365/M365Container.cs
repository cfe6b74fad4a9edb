/*
 * Exposes a container of M365 tenants through IM365Container by forwarding calls to the wrapped
 * adaptee. HasTenants, HasTenantsWithExchange and the IAdmM365Container2 domain call rethrow
 * errors through Context.AdsiConvert.NormalizeException. GetAllAssociatedDomains asks the adaptee
 * directly when it can be obtained as IAdmM365Container2. Otherwise it walks every tenant and
 * turns each tenant's activity scope items into domain names with GetAssignedDomains. Whenever a
 * scope item covers everything, the helper falls back to BuildAllAssignedDomains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Microsoft365
{
	[ServiceRegistration(typeof(IM365Container))]
	public class M365Container : DirectoryObject<IAdmM365Container>, IM365Container
	{
		/// <summary>
		/// Used only by BuildAllAssignedDomains to list on-premises managed domains; the
		/// constructor stores it without a null check.
		/// </summary>
		private readonly IManagedDomainsUtils domainUtils;

		public M365Container(IAdmTop adaptee, AdmTopAdapterContext context, IManagedDomainsUtils domainUtils)
			: base(adaptee, context)
		{
			this.domainUtils = domainUtils;
		}

		public bool HasTenants()
		{
			try
			{
				return Adaptee.HasTenants();
			}
			catch (Exception ex)
			{
				throw Context.AdsiConvert.NormalizeException(ex);
			}
		}

		public bool HasTenantsWithExchange()
		{
			try
			{
				return Adaptee.HasTenantsWithExchange();
			}
			catch (Exception ex)
			{
				throw Context.AdsiConvert.NormalizeException(ex);
			}
		}

		public M365LicensesInfoDto GetAllLicensesInfo()
		{
			var builder = new M365LicensesInfoDtoBuilder();
			// Each registered license adds its SKU and its service identifiers, always with
			// SkipUnitNumbers, unlike the tenant wrapper, which uses the builder's single-argument
			// overload.
			foreach (IAdmM365License license in Adaptee.GetAllRegisteredLicenses(true))
				builder.Add(license.Sku, license.Services.Select(x => x.Service), AddM365SkuOptions.SkipUnitNumbers);
			return builder.Build();
		}

		public string[] GetAllAssociatedDomains()
		{
			// Despite documentation stating that IAdmM365Container2.GetAllAssociatedDomains does not support remote access,
			// it does not work only in setups with on-prem Adaxes and Server Security Settings set to "Elevated security" (the default one).
			// It is still possible to get correct result in that setup though - by enumerating tenants and collecting
			// names of domains assigned to these tenants (as it is implemented in IAdmM365Container2.GetAllAssociatedDomains().
			// That approach requires elevated access.

			if (GetAdapteeAs<IAdmM365Container2>(null, true) is { } m365Container2)
			{
				try { return m365Container2.GetAllAssociatedDomains(); }
				catch (Exception ex) { throw Context.AdsiConvert.NormalizeException(ex); }
			}

			// Case-insensitive, so a domain reported by two tenants with different casing appears
			// once in the result.
			var domains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var tenants = GetAdapteeAs<IADsContainer>(null, false);
			tenants.Hints = new[] { "adm-O365Tenant" };
			// Each enumerated child is cast to IAdmM365Tenant and its domains are merged into the
			// set; with no tenants the method returns an empty array.
			foreach (IAdmM365Tenant tenant in tenants)
			{
				string[] assignedDomains = GetAssignedDomains(tenant.AssociatedScopeItems);
				// NOTE: If at least one tenant is visible for all assigned domains, consider all managed domains as associated with that tenant.
				if (assignedDomains == null) return null;
				domains.UnionWith(assignedDomains);
			}
			return domains.ToArray();
		}

		public M365LicensesInfoDto GetTenantLicensesInfo(DNDirectoryObjectKey tenantId)
		{
			// A null key throws; otherwise the key's distinguished name is passed as a string to
			// the license provider obtained from the adaptee.
			ExceptionHelper.ThrowIfNull(tenantId, nameof(tenantId));

			var licenseProvider = GetAdapteeAs<IM365TenantLicenseProvider>(null, false);
			return licenseProvider.GetTenantLicenses(tenantId.GetDN().ToString());
		}

		/// <summary>
		/// Returns the domain names a tenant is visible for, judged from its scope items. Example:
		/// take the items [include whole directory, exclude a domainDns container for domain A with
		/// subtree scope]. Pass one sets excluded = {A}. In pass two the whole-directory item
		/// returns every on-premises managed domain except A.
		/// </summary>
		private string[] GetAssignedDomains(IAdmCollection scopeItems)
		{
			// Copied into a list because the items are walked twice, once for exclusions and once
			// for inclusions.
			var scopeItemsArray = new List<IAdmActivityScopeItem>(scopeItems.Count);
			foreach (IAdmActivityScopeItem scopeItemRef in scopeItems)
				scopeItemsArray.Add(scopeItemRef);

			// Determining exclusions in advance to be able to return correct result in a single pass.
			HashSet<string> excludedDomains = null;
			foreach (IAdmActivityScopeItem scopeItem in scopeItemsArray)
			{
				// An item whose properties throw is skipped and the loop goes on with the next
				// one.
				try
				{
					if (!scopeItem.Exclude) continue;
					switch (scopeItem.Type)
					{
						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_ALL_DIRECTORY:
							// Nothing is assigned.
							return Array.Empty<string>();

						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER:
							// Only a subtree exclusion of a domainDns object counts as excluding a
							// whole domain. One-level or base exclusions, and exclusions of other
							// containers, have no effect here.
							if (scopeItem.Inheritance != ADS_SCOPEENUM.ADS_SCOPE_SUBTREE) break;
							IAdmTop baseObject = scopeItem.BaseObject;
							if (!StringComparer.OrdinalIgnoreCase.Equals(baseObject.Class, "domainDns")) break;
							string excludedDomain = Transform.ExtractDomainNameFromDN(new DN(BaseAdmTopAdapter<IAdmM365Container>.GetObjectDN(baseObject)));
							(excludedDomains ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase)).Add(excludedDomain);
							break;
					}
				}
				catch (Exception) { }
			}

			var assignedDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (IAdmActivityScopeItem scopeItem in scopeItemsArray)
			{
				try
				{
					if (scopeItem.Exclude) continue;

					switch (scopeItem.Type)
					{
						// The first included item that covers everything ends the scan. Containers
						// already added are then dropped, and later items are never read.
						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_ALL_DIRECTORY:
							return BuildAllAssignedDomains(excludedDomains);

						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONFIGURATION:
							// All descendant tenants considered visible for managed domains of the container.
							return BuildAllAssignedDomains(excludedDomains);

						// Adds the domain taken from the base object's DN, whatever the object's
						// class or the item's inheritance, unless pass one excluded that domain.
						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER:
							{
								IAdmTop baseObject = scopeItem.BaseObject;
								string tenantDomain = Transform.ExtractDomainNameFromDN(new DN(BaseAdmTopAdapter<IAdmM365Container>.GetObjectDN(baseObject)));
								if (excludedDomains?.Contains(tenantDomain) != true) assignedDomains.Add(tenantDomain);
							}
							break;

						// Asks the requirements factory which domains the business unit's object
						// path needs as naming contexts. A null AllowedDomains is treated as no
						// restriction and returns all managed domains minus exclusions.
						case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_BUSINESSUNIT:
							{
								IAdmTop baseObject = scopeItem.BaseObject;
								IAdmDirectoryObjectRequirementsFactory factory = Context.Service.GetDirectoryObjectRequirementsFactory();
								var requirementsArgs = new AdmDirectoryObjectRequirementsArgs
								{
									Target = DirectoryObjectRequirementsTarget.NamingContext,
									ObjectPaths = [new AdsPath(baseObject.ADsPath)]
								};
								IAdmDirectoryObjectRequirements requirements = factory.Create(requirementsArgs);
								if (requirements.AllowedDomains == null) return BuildAllAssignedDomains(excludedDomains);
								assignedDomains.UnionWith(requirements.AllowedDomains.Where(d => excludedDomains?.Contains(d) != true));
							}
							break;
					}
				}
				catch (Exception) { }
			}
			return assignedDomains.ToArray();
		}

		/// <summary>
		/// With no exclusions, names are returned unfiltered. Otherwise names in the
		/// case-insensitive exclusion set are left out, so domain A is removed whatever its casing.
		/// </summary>
		private string[] BuildAllAssignedDomains(HashSet<string> excludedDomains)
		{
			if (excludedDomains == null)
				return domainUtils.GetDomains(DirectoryTypes.OnPremise, true).Select(d => d.Name).ToArray();
			return domainUtils.GetDomains(DirectoryTypes.OnPremise, true).Where(d => !excludedDomains.Contains(d.Name)).Select(d => d.Name).ToArray();
		}
	}
}
