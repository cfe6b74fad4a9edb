/*
 * XML-serializable record of a SKU's identifiers and its total and consumed unit counts, each
 * written as an attribute of a skuInfo root element.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	[XmlRoot("skuInfo", Namespace = "http://directory-admin.example/schema")]
	public class AdmO365SkuInfoHolder
	{
		private Guid skuId;
		private string accountSkuId;
		private string skuPartNumber;
		/// <summary>
		/// When an attribute is absent on deserialization, XmlSerializer leaves the field at its
		/// default, so missing unit counts read as zero.
		/// </summary>
		private int totalUnits;
		private int consumedUnits;

		[XmlAttribute("skuId")]
		public Guid SkuId
		{
			get { return skuId; }
			set { skuId = value; }
		}

		[XmlAttribute("accountSkuId")]
		public string AccountSkuId
		{
			get { return accountSkuId; }
			set { accountSkuId = value; }
		}

		[XmlAttribute("skuPartNumber")]
		public string SkuPartNumber
		{
			get { return skuPartNumber; }
			set { skuPartNumber = value; }
		}

		[XmlAttribute("totalUnits")]
		public int TotalUnits
		{
			get { return totalUnits; }
			set { totalUnits = value; }
		}

		[XmlAttribute("consumedUnits")]
		public int ConsumedUnits
		{
			get { return consumedUnits; }
			set { consumedUnits = value; }
		}
	}
}
