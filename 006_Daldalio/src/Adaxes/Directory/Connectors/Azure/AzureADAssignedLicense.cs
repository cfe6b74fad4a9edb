namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    using System;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// The extension of the default AssignedLicense adapting the system's logic for the Azure AD.
    /// </summary>
    [XmlRoot("assignedLicense")]
    public class AzureADAssignedLicense
    {
        /// <summary>
        /// Gets or sets the identifier representing a specific license product plan from a particular tenant. 
        /// It is used to reference the license product being assigned or removed from a user account.
        /// </summary>
        [XmlAttribute("skuId")]
        public Guid SkuId { get; set; }

        /// <summary>
        /// Gets or sets the array of identifiers representing disabled plans included in this license product.
        /// </summary>
        [XmlElement("disabledPlans")]
        public Guid[] DisabledPlans { get; set; }

        /// <summary>
        /// The shared serialization helper produces the license as XML, using the skuId attribute
        /// and disabledPlans element names declared above.
        /// </summary>
        internal string ToXml()
        {
            return XmlSerializationHelper.SerializeObjectByXmlSerializer(this, true, true);
        }

        internal static AzureADAssignedLicense FromXml(string xml)
        {
            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AzureADAssignedLicense>(xml);
        }
    }
}
