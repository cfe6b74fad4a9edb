/*
 * Wraps a tenant object behind IM365Tenant, reading TenantId and reading or writing TenantName
 * straight on the adaptee, and builds license info by adding each of the tenant's SKUs to an
 * M365LicensesInfoDtoBuilder.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Microsoft365
{
	[ServiceRegistration(typeof(IM365Tenant))]
	public class M365Tenant : DirectoryObject<IAdmM365Tenant>, IM365Tenant
	{
		public M365Tenant(IAdmTop adaptee, AdmTopAdapterContext context)
			: base(adaptee, context) { }

		public Guid TenantId => Adaptee.TenantId;

		public string TenantName
		{
			get => Adaptee.TenantName;
			set => Adaptee.TenantName = value;
		}

		public M365LicensesInfoDto GetAllLicensesInfo()
		{
			var builder = new M365LicensesInfoDtoBuilder();
			// Uses the builder's single-argument overload, with no SkipUnitNumbers option.
			foreach (IAdmM365Sku sku in Adaptee.Skus)
				builder.Add(sku);
			return builder.Build();
		}
	}
}
