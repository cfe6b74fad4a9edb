/*
 * XML-serializable holder for one SKU's id, account SKU id, part number and unit counts.
 * XmlSerializer writes each property as an attribute on a "skuInfo" root element, and
 * AdmM365SkuHelper stores that text in "adm-O365SkuInfo". An attribute missing from the XML leaves
 * its field at the default value: Guid.Empty, null or 0.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    [XmlRoot("skuInfo", Namespace = "http://vendor.example/adaxes")]
    public class AdmM365SkuInfoHolder
    {
        private Guid skuId;
        private string accountSkuId;
        private string skuPartNumber;
        private int totalUnits;
        private int consumedUnits;

        [XmlAttribute("skuId")]
        public Guid SkuId
        {
            get { return this.skuId; }
            set { this.skuId = value; }
        }

        [XmlAttribute("accountSkuId")]
        public string AccountSkuId
        {
            get { return this.accountSkuId; }
            set { this.accountSkuId = value; }
        }

        [XmlAttribute("skuPartNumber")]
        public string SkuPartNumber
        {
            get { return this.skuPartNumber; }
            set { this.skuPartNumber = value; }
        }

        [XmlAttribute("totalUnits")]
        public int TotalUnits
        {
            get { return this.totalUnits; }
            set { this.totalUnits = value; }
        }

        [XmlAttribute("consumedUnits")]
        public int ConsumedUnits
        {
            get { return this.consumedUnits; }
            set { this.consumedUnits = value; }
        }
    }
}
