using Daldalio.Adaxes.Directory.Criteria;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Contains Settings for a criteria control.
    /// </summary>
    public class CriteriaItemSettings
    {
        #region init

        private bool enabled;
        private CompoundCriteriaItem item;

        public CriteriaItemSettings()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.<br/>
        /// Note: If the control is disabled, settings are not displayed.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value defining the query criteria.
        /// </summary>
        [XmlIgnore]
        public CompoundCriteriaItem Item
        {
            get { return item; }
            set { item = value; }
        }

        /// <summary>
        /// Gets or sets a value defining query criteria.
        /// </summary>
        [XmlElement("item", Namespace = AdaxesXml.NamespaceUri)]
        public CompoundCriteriaItemXmlModel ItemInternal
        {
            get
            {
                if (item == null)
                {
                    return null;
                }
                // A new wrapper is built on every read, so changes made to the returned model are
                // not stored back.
                return new CompoundCriteriaItemXmlModel(item);
            }
            set
            {
                item = (CompoundCriteriaItem)(value != null ? value.GetItem() : null);
            }
        }

        public Models.WebApp.WebInterfaceConfiguration.Common.CriteriaItemSettingsDto ToDto()
            => new()
            {
                Enabled = Enabled,
                Item = (Models.Directory.Criteria.CompoundCriteriaItemDto)Item?.ToDto()
            };

        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.CriteriaItemSettingsDto dto)
        {
            Enabled = dto.Enabled;
            // A null dto.Item keeps the current criteria, while an item with no children clears
            // it. An empty group is therefore stored as no criteria at all.
            if (dto.Item != null)
            {
                if (dto.Item.Items.Length != 0)
                {
                    Item ??= new CompoundCriteriaItem();
                    Item.FromDto(dto.Item);
                } else
                {
                    Item = null;
                }
            }
        }
        #endregion
    }
}
