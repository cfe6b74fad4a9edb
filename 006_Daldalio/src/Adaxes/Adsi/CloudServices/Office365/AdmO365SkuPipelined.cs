/*
 * COM-visible pipelined view of an Office 365 SKU. Every property getter and setter, and
 * ValidateServices, forwards to AdmO365SkuHelper with this wrapper as the target. Reads and writes
 * of the SKU's identifiers, unit counts, display names, enabled flag and service list all go
 * through that helper.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	[ComVisible(true)]
	public class AdmO365SkuPipelined : AdmContainerPipelined, Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Sku
	{
		public AdmO365SkuPipelined(AdmO365Sku nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		public string SkuId
		{
			get { return AdmO365SkuHelper.GetSkuId(this); }
		}

		public string AccountSkuId
		{
			get { return AdmO365SkuHelper.GetAccountSkuId(this); }
		}

		public string SkuPartNumber
		{
			get { return AdmO365SkuHelper.GetSkuPartNumber(this); }
		}

		public int TotalUnits
		{
			get { return AdmO365SkuHelper.GetTotalUnits(this); }
		}

		public int ConsumedUnits
		{
			get { return AdmO365SkuHelper.GetConsumedUnits(this); }
		}


		public string CustomDisplayName
		{
			get { return AdmO365SkuHelper.GetCustomDisplayName(this); }
			set { AdmO365SkuHelper.SetCustomDisplayName(this, value); }
		}

		public string DefaultDisplayName
		{
			get { return AdmO365SkuHelper.GetDefaultDisplayName(this); }
		}

		public bool Enabled
		{
			get { return AdmO365SkuHelper.GetEnabled(this); }
			set { AdmO365SkuHelper.SetEnabled(this, value); }
		}

		public Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Service[] Services
		{
			get { return AdmO365SkuHelper.GetServices(this); }
			set { AdmO365SkuHelper.SetServices(this, value); }
		}

		/// <summary>
		/// Returns the helper's verdict on the proposed services, with any warning text placed in
		/// warningArg.
		/// </summary>
		public bool ValidateServices(Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365.IAdmO365Service[] servicesArg, out string warningArg)
		{
			return AdmO365SkuHelper.ValidateServices(this, servicesArg, out warningArg);
		}
	}
}
