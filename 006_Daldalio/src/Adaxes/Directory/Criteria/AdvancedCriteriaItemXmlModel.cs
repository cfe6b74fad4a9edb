/*
 * Exposes an advanced criteria item to XmlSerializer as an advancedItem element. Its ldapFilter
 * attribute reads and writes the wrapped item's filter directly, so the wrapped item and the model
 * never diverge.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [XmlRoot(AdvancedCriteriaItemXmlRoot)]
    public class AdvancedCriteriaItemXmlModel : CriteriaItemXmlModelBase
    {
        public const string AdvancedCriteriaItemXmlRoot = "advancedItem";

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It starts from a fresh item that the
        /// attribute setter then fills.
        /// </summary>
        public AdvancedCriteriaItemXmlModel()
        {
            this.item = new AdvancedCriteriaItem();
        }

        public AdvancedCriteriaItemXmlModel(AdvancedCriteriaItem item)
        {
            this.item = item;
        }

        [XmlAttribute("ldapFilter")]
        public string LdapFilter
        {
            get { return item.LdapFilter; }
            set { item.LdapFilter = value; }
        }

        public override CriteriaItem GetItem()
        {
            return item;
        }

        readonly AdvancedCriteriaItem item;
    }
}
