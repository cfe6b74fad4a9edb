using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365
{
	/// <summary>
	/// Represents settings about the SKU.
	/// </summary>
	public class O365SkuSettings
	{
		private readonly string skuPartNumber;
		private ReadOnlyCollection<O365ServiceSettings> services;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.O365SkuSettings"/> class with
		/// the specified the SKU name, and the list of the services for this SKU.
		/// </summary>
		public O365SkuSettings(string skuPartNumber, O365ServiceSettings[] services)
		{
			// An empty part number is rejected as well as null, and both throw
			// ArgumentNullException.
			if (string.IsNullOrEmpty(skuPartNumber))
			{
				throw new ArgumentNullException("skuPartNumber");
			}
			// Unlike the collections in O365LicensesSettings, a null services array is not
			// replaced by an empty one. An empty array is accepted.
			if (services == null)
			{
				throw new ArgumentNullException("services");
			}

			this.skuPartNumber = skuPartNumber;
			this.services = new ReadOnlyCollection<O365ServiceSettings>(services);
		}

		/// <summary>
		/// Gets the SKU name.
		/// </summary>
		public string SkuPartNumber
		{
			get { return this.skuPartNumber; }
		}

		/// <summary>
		/// Gets the service list.
		/// </summary>
		public ReadOnlyCollection<O365ServiceSettings> Services
		{
			get { return this.services; }
		}

	}
}
