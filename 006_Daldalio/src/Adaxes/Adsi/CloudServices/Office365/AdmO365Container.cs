/*
 * Exposes the directory container that holds the Office 365 configuration. It reports whether
 * tenants are registered, registers new tenants from a user name and password, and merges the
 * SKUs, services and licenses of all registered tenants into single lists. The container methods
 * forward to the static AdmO365ContainerHelper, which reads tenants from the shared
 * O365TenantManager.Instance, so results reflect whatever tenants that manager holds at call time.
 * GetAllRegisteredLicenses first merges SKUs by part number, then maps each part number to its
 * services and pairs the two into license objects. ObjectTypeInfo and CreatePipelinedObject tie
 * the container to its AdmO365ContainerPipelined counterpart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;
using System.Net;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	public class AdmO365Container : AdmContainer, Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Container2
	{
		public AdmO365Container()
		{
		}

		public AdmO365Container(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#region ObjectTypeInfo
		/// <summary>
		/// Shared by all instances; pairs the pipelined type with the IAdmO365Container interface
		/// the object is exposed through.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo =
			new AdmObjectTypeInfo(typeof(AdmO365ContainerPipelined),
				typeof(Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Container));

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}
		#endregion

		#region AdmObject

		/// <summary>
		/// Wraps this object in AdmO365ContainerPipelined, which forwards most calls to the same
		/// helper.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmO365ContainerPipelined(this);
		}
		#endregion

		#region IAdmO365Container Members

		public bool HasTenants()
		{
			return O365TenantManager.Instance.HasTenants();
		}

		public bool HasTenantsWithExchange()
		{
			// Returns true at the first tenant that has both a non-empty associated objects scope
			// and an Exchange service. Returns false when no tenant qualifies, including when none
			// are registered.
			IList<O365Tenant> tenantsList = O365TenantManager.Instance.GetRegisteredTenants();
			foreach(O365Tenant tenant in tenantsList)
			{
				if(!tenant.AssociatedObjectsScope.IsEmpty && tenant.HasExchangeService())
				{
					return true;
				}
			}
			return false;
		}

		public void EnsureCanRegisterTenant()
		{
			AdmO365ContainerHelper.EnsureCanRegisterTenant(this);
		}

		public void EnsurePowerShellModuleInstalled()
		{
		}

		public IAdmO365Tenant RegisterTenant(string usernameArg, string passwordArg)
		{
			return AdmO365ContainerHelper.RegisterTenant(this, usernameArg, passwordArg);
		}

		public IAdmO365SkuInfo[] GetRegisteredSkus(bool enabledOnlyArg)
		{
			return AdmO365ContainerHelper.GetRegisteredSkus(enabledOnlyArg);
		}

		public IAdmO365Service[] GetRegisteredServices(bool enabledOnlyArg)
		{
			return AdmO365ContainerHelper.GetRegisteredServices(enabledOnlyArg);
		}

		public IAdmO365License[] GetAllRegisteredLicenses(bool enabledOnlyArg)
		{
			return AdmO365ContainerHelper.GetAllRegisteredLicenses(enabledOnlyArg);
		}

		#endregion

		#region IAdmO365Container2 Members

		public void PingIAdmO365Container2()
		{
		}

		#endregion
	}

	internal static class AdmO365ContainerHelper
	{
		public static void EnsureCanRegisterTenant(IAdmObject admObject)
		{
			if(admObject == null)
				throw new ArgumentNullException("admObject");

			// The cast throws InvalidCastException unless the object implements IADsContainer;
			// both container classes pass themselves.
			O365TenantManager.Instance.EnsureCanRegisterTenant((IADsContainer)admObject);
		}

		public static IAdmO365Tenant RegisterTenant(IAdmObject admObject, string username, string password)
		{
			if(admObject == null)
				throw new ArgumentNullException("admObject");
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			// The username must pass ThrowIfNullOrEmpty, but the password is only checked for
			// null, so an empty password is passed on to the tenant manager.
			if(password == null)
				throw new ArgumentNullException("password");

			IADsContainer container = (IADsContainer)admObject;
			NetworkCredential credential = new NetworkCredential(username, password);
			return O365TenantManager.Instance.RegisterTenant(container, credential);
		}

		public static IAdmO365SkuInfo[] GetRegisteredSkus(bool enabledOnly)
		{
			return GetRegisteredSkus(O365TenantManager.Instance.GetRegisteredTenants(), enabledOnly);
		}

		/// <summary>
		/// Merges the SKUs of the given tenants into one entry per part number, compared
		/// case-insensitively; with enabledOnly, disabled SKUs are skipped. Merged entries carry a
		/// null account SKU id and zero total and consumed units.
		/// </summary>
		public static IAdmO365SkuInfo[] GetRegisteredSkus(IList<O365Tenant> tenants, bool enabledOnly)
		{
			if(tenants == null)
				throw new ArgumentNullException("tenants");

			Dictionary<string, IAdmO365SkuInfo> resultSkus = new Dictionary<string, IAdmO365SkuInfo>(StringComparer.OrdinalIgnoreCase);
			foreach(O365Tenant tenant in tenants)
			{
				foreach(O365Sku sku in tenant.Skus)
				{
					if(!enabledOnly || sku.Enabled)
					{
						IAdmO365SkuInfo other;
						if(resultSkus.TryGetValue(sku.SkuPartNumber, out other))
						{
							// Example: tenant A names part number P "Plan Staff". Tenant B calls
							// it "Plan Faculty", with default "Plan Base". The kept "Plan Staff"
							// matches neither of B's names, so the entry is rebuilt with "Plan
							// Base" and B's SkuId. A later tenant showing "Plan Base" then leaves
							// it unchanged.
							if(other.DisplayName != sku.DisplayName && other.DisplayName != sku.DefaultDisplayName)
							{
								// different tenants may have custom display names for the SKU,
								// also custom display names may equal default display names
								// use the default display name in this case
								other = new AdmO365SkuInfo(sku.SkuId, null, sku.SkuPartNumber, 0, 0, sku.DefaultDisplayName);
								resultSkus[sku.SkuPartNumber] = other;
							}
						}
						else
						{
							// The first tenant that shows a part number supplies its SkuId and
							// current display name.
							other = new AdmO365SkuInfo(sku.SkuId, null, sku.SkuPartNumber, 0, 0, sku.DisplayName);
							resultSkus.Add(sku.SkuPartNumber, other);
						}
					}
				}
			}

			return resultSkus.Values.ToArray();
		}

		public static IAdmO365Service[] GetRegisteredServices(bool enabledOnlyArg)
		{
			// Keeps one entry per service name, case-insensitive, across all tenants and SKUs.
			// When a name repeats, a disabled entry is replaced by an enabled one. This only
			// matters when enabledOnlyArg is false, since otherwise only enabled services get this
			// far.
			Dictionary<string, IAdmO365Service> resultServices = new Dictionary<string, IAdmO365Service>(StringComparer.OrdinalIgnoreCase);
			foreach(O365Tenant tenant in O365TenantManager.Instance.GetRegisteredTenants())
			{
				foreach(O365Sku sku in tenant.Skus)
				{
					if(!enabledOnlyArg || sku.Enabled)
					{
						foreach(AdmO365Service service in sku.Services)
						{
							if(!enabledOnlyArg || service.Enabled)
							{
								IAdmO365Service other;
								if(resultServices.TryGetValue(service.ServiceName, out other))
								{
									if(!other.Enabled && service.Enabled)
									{
										resultServices[service.ServiceName] = service;
									}
								}
								else
								{
									resultServices.Add(service.ServiceName, service);
								}
							}
						}
					}
				}
			}

			return resultServices.Values.ToArray();
		}

		public static Interop.Adsi.CloudServices.Office365.IAdmO365License[] GetAllRegisteredLicenses(bool enabledOnly)
		{
			// Tenants are read once, and the same list feeds both the SKU merge and the service
			// mapping below.
			IList<O365Tenant> tenantsList = O365TenantManager.Instance.GetRegisteredTenants();

			// collect all skus
			IAdmO365SkuInfo[] skus = GetRegisteredSkus(tenantsList, enabledOnly);
			// No SKUs (no tenants, or none enabled when enabledOnly is set) yields an empty array.
			if(skus == null || skus.Length == 0)
			{
				return new IAdmO365License[0];
			}

			// associate service templates with skus
			// one service template can be associated with more than one sku
			// for example:
			// SKU1 => ES1, ES2
			// SKU2 => ES2, ES3
			// this means that User1 can have either SKU1 and SKU2 assigned, or assigned separately
			Dictionary<string, List<string>> skuServices = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			// skuServices lists service names per part number across all tenants. servicesWithIds
			// keeps, per service id from GetServiceId, the service object recorded when that name
			// was first listed for the part number.
			Dictionary<string, AdmO365Service> servicesWithIds = new Dictionary<string, AdmO365Service>(StringComparer.OrdinalIgnoreCase);
			foreach(O365Tenant tenant in tenantsList)
			{
				foreach(O365Sku sku in tenant.Skus)
				{
					if(!enabledOnly || sku.Enabled)
					{
						List<string> skuServiceList;
						if(!skuServices.TryGetValue(sku.SkuPartNumber, out skuServiceList))
						{
							skuServiceList = new List<string>();
							skuServices.Add(sku.SkuPartNumber, skuServiceList);
						}
						foreach(AdmO365Service sku_Service in sku.Services)
						{
							string serviceName = sku_Service.ServiceName;

							// find existing service template in the same tenant
							bool templateUsedInCurrentSKU = false;
							// A name already listed for this part number, by an earlier tenant or
							// SKU, is not added again. The first recorded service stays and can
							// only lose its custom display name.
							foreach(string existingServiceName in skuServiceList)
							{
								if(StringComparer.OrdinalIgnoreCase.Equals(existingServiceName, serviceName))
								{
									templateUsedInCurrentSKU = true;
									string rootServiceId = sku.GetServiceId(existingServiceName);
									AdmO365Service rootService;
									if(servicesWithIds.TryGetValue(rootServiceId, out rootService))
									{
										// one master service template match another user service template,
										// their states differ so can't determine whether they are the same
										if(rootService.ServiceDisplayName != sku_Service.ServiceDisplayName
											&& !String.IsNullOrEmpty(rootService.CustomDisplayName))
										{
											// in this case use the default (original) name for the template
											// to avoid explicit template renaming in GUI when assigning template
											// to object
											rootService.CustomDisplayName = String.Empty;
										}
									}
									break;
								}
							}
							if(!templateUsedInCurrentSKU)
							{
								skuServiceList.Add(serviceName);
								// key: serviceId value: IAdmO365Service
								string serviceCombinedId = sku.GetServiceId(sku_Service.ServiceName);
								servicesWithIds[serviceCombinedId] = sku_Service;
							}
						}
					}
				}
			}

			// Builds one license per merged SKU, in the order GetRegisteredSkus returned them.
			IAdmO365License[] allServicesLicenses = new IAdmO365License[skus.Length];
			for(int i = 0; i < skus.Length; i++)
			{
				AdmO365SkuInfo skuInfo = new AdmO365SkuInfo(skus[i]);

				AdmO365ServiceAssignment[] serviceTemplates;
				List<string> skuServicesList;
				if(skuServices.TryGetValue(skuInfo.SkuPartNumber, out skuServicesList))
				{
					List<AdmO365ServiceAssignment> servicesList = new List<AdmO365ServiceAssignment>(skuServicesList.Count);
					foreach(string serviceName in skuServicesList)
					{
						// Uses the static GetServiceId with the part number and service name; a
						// name whose id is not in servicesWithIds is left out of the license.
						string serviceId = O365Sku.GetServiceId(skuInfo.SkuPartNumber, serviceName);
						AdmO365Service sku_Service;
						if(servicesWithIds.TryGetValue(serviceId, out sku_Service))
						{
							servicesList.Add(new AdmO365ServiceAssignment(sku_Service));
						}
					}
					serviceTemplates = servicesList.ToArray();
				}
				else
				{
					// A part number with no skuServices entry gets a license with an empty service
					// list.
					serviceTemplates = new AdmO365ServiceAssignment[0];
				}
				IAdmO365License skuServicesLicense = new AdmO365License(skuInfo, serviceTemplates);
				allServicesLicenses[i] = skuServicesLicense;
			}

			return allServicesLicenses;
		}
	}
}
