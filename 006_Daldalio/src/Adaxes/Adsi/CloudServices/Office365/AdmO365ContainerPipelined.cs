/*
 * COM-visible pipelined counterpart of AdmO365Container. The two tenant checks go to the wrapped
 * non-pipelined container. Registration and the SKU, service and license queries call
 * AdmO365ContainerHelper directly. EnsureCanRegisterTenant and RegisterTenant pass this wrapper as
 * the container, so it must satisfy the helper's IADsContainer cast.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	[ComVisible(true)]
	public class AdmO365ContainerPipelined : AdmContainerPipelined, Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Container2
	{
		public AdmO365ContainerPipelined(AdmO365Container nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#region IAdmO365Container Members

		public bool HasTenants()
		{
			// The cast relies on the wrapped object implementing IAdmO365Container.
			return ((IAdmO365Container)NonPipelinedObject).HasTenants();
		}

		public bool HasTenantsWithExchange()
		{
			return ((IAdmO365Container)NonPipelinedObject).HasTenantsWithExchange();
		}

		public void EnsureCanRegisterTenant()
		{
			AdmO365ContainerHelper.EnsureCanRegisterTenant(this);
		}

		public void EnsurePowerShellModuleInstalled()
		{
		}

		public Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Tenant RegisterTenant(string usernameArg, string passwordArg)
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
}
