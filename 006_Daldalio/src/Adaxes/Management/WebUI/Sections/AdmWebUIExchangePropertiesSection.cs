/*
 * Describes a section showing Exchange properties, with an editable flag, an older single settings
 * object and a newer array of settings per recipient type. Both forms are serialized as child
 * elements. Callers reach them through interface properties that convert between interface and
 * concrete types. The RecipientTypeSettings getter and setter both copy into new arrays, so
 * replacing entries in an array after a get or set does not change the section.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
    using Daldalio.Adaxes.Management.WebUI.Exchange;

    public class AdmWebUIExchangePropertiesSection :
        AdmWebUIDirectoryObjectViewSection,
        IAdmWebUIExchangePropertiesSection2 {
        /// <summary>
        /// Unlike the directory properties section, this flag defaults to false, including for
        /// deserialized sections that lack the capitalized IsEditable attribute.
        /// </summary>
        private bool isEditable;

        private AdmWebUIExchangePropertiesSettings parameters;

        private AdmWebUIExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

        public AdmWebUIExchangePropertiesSection() {
        }

        public AdmWebUIExchangePropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable)
            : base(title, description, hiddenByDefault) {
            this.isEditable = isEditable;
        }

        [XmlAttribute("IsEditable")]
        public bool IsEditable {
            get { return this.isEditable; }
            set { this.isEditable = value; }
        }

        [XmlIgnore]
        [Obsolete("Property Parameters is deprecated, use IAdmWebUIExchangePropertiesSection2.RecipientTypeSettings instead.")]
        public IAdmWebUIExchangePropertiesSettings Parameters {
            // A missing settings object yields a new empty one that is not stored, so edits made
            // to it are lost unless it is assigned back.
            get { return this.parameters ?? new AdmWebUIExchangePropertiesSettings(); }
            set { this.parameters = (AdmWebUIExchangePropertiesSettings)value; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettings {
            get { return this.GetRecipientTypeSettings(); }
            set { this.SetRecipientTypeSettings(value); }
        }

        public void PingIAdmWebUIExchangePropertiesSection2() {
        }

        public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType {
            get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXCHANGE; }
        }

        [XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUIExchangePropertiesSettings ParametersInternal {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        [XmlArray("recipientTypeSettings", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", Type = typeof(AdmWebUIExchangePropertiesSettingsRecipientType))]
        public AdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettingsInternal {
            get { return this.recipientTypeSettings; }
            set { this.recipientTypeSettings = value; }
        }

        /// <summary>
        /// Returns an empty array rather than null when nothing is set.
        /// </summary>
        private IAdmWebUIExchangePropertiesSettingsRecipientType[] GetRecipientTypeSettings() {
            if (this.recipientTypeSettings == null) {
                return new IAdmWebUIExchangePropertiesSettingsRecipientType[0];
            }

            return this.recipientTypeSettings.Cast<IAdmWebUIExchangePropertiesSettingsRecipientType>().ToArray();
        }

        private void SetRecipientTypeSettings(IAdmWebUIExchangePropertiesSettingsRecipientType[] items) {
            if (items == null) {
                this.recipientTypeSettings = null;
                return;
            }

            // Null entries are dropped. Any entry that is not of the concrete recipient type class
            // makes the cast throw InvalidCastException when ToArray runs, which leaves the
            // previous settings in place.
            this.recipientTypeSettings = items.Where(item => item != null).Cast<AdmWebUIExchangePropertiesSettingsRecipientType>().ToArray();
        }
    }
}
