/*
 * Holds whether the application-configured columns are overridden for a query, plus the customized
 * column set, and converts both to and from ColumnsCustomizationDto. CustomizedValue and
 * CustomizedValueInternal share one field: the first gives callers the interface and casts to
 * AdmColumnSettings on write, while the second exposes the concrete type so XmlSerializer can
 * write it as an element. ToDto returns an empty DTO when there is no column set, and FromDto
 * creates one on demand before filling it.
 */
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Columns to display to query.
    /// </summary>
    public class ColumnSettingsCustomization
    {
        private bool overrideDefaults;
        private AdmColumnSettings customizedValue;

        public ColumnSettingsCustomization()
        {
        }

        public ColumnSettingsCustomization(
            bool overrideDefaults,
            IAdmColumnSettings customizedValue)
        {
            this.overrideDefaults = overrideDefaults;
            // The cast passes null through, but throws InvalidCastException for any other
            // IAdmColumnSettings implementation that is not AdmColumnSettings.
            this.customizedValue = (AdmColumnSettings)customizedValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the application-configured columns are customized for the query.
        /// </summary>
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            get { return overrideDefaults; }
            set { overrideDefaults = value; }
        }

        /// <summary>
        /// Gets or sets a value defining the customized columns.
        /// </summary>
        [XmlIgnore]
        public IAdmColumnSettings CustomizedValue
        {
            get { return customizedValue; }
            // Same cast rule as the constructor, so the field always holds the concrete type or
            // null.
            set { customizedValue = (AdmColumnSettings)value; }
        }

        /// <summary>
        /// Gets or sets a value defining the customized query operations.
        /// </summary>
        [XmlElement("customizedValue", Namespace = AdaxesXml.NamespaceUri)]
        public AdmColumnSettings CustomizedValueInternal
        {
            get { return customizedValue; }
            set { customizedValue = value; }
        }

        public Models.WebApp.WebInterfaceConfiguration.Common.ColumnsCustomizationDto ToDto()
        {
            Models.Common.ColumnsDto customizedValue = null;
            if (CustomizedValue != null)
            {
                customizedValue = ((AdmColumnSettings)CustomizedValue).ToDto();
            }
            // With no column set, or if its ToDto yields null, a default DTO is returned and
            // OverrideDefaults is not carried over, even when true.
            if (customizedValue == null)
            {
                return new Models.WebApp.WebInterfaceConfiguration.Common.ColumnsCustomizationDto();
            }
            return new Models.WebApp.WebInterfaceConfiguration.Common.ColumnsCustomizationDto()
            {
                OverrideDefaults = OverrideDefaults,
                CustomizedValue = customizedValue
            };
        }

        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.ColumnsCustomizationDto dto)
        {
            // A null dto leaves every setting unchanged.
            if (dto is null)
            {
                return;
            }
            OverrideDefaults = dto.OverrideDefaults;
            // OverrideDefaults is always copied, but a null CustomizedValue in the dto keeps the
            // current column set instead of clearing it.
            if (dto.CustomizedValue != null)
            {
                // An existing column set is updated in place; a new one is created only when none
                // is held.
                if (CustomizedValue is null)
                {
                    CustomizedValue = new AdmColumnSettings();
                }
                ((AdmColumnSettings)CustomizedValue).FromDto(dto.CustomizedValue);
            }
        }
    }
}
