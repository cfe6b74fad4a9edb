/*
 * Holds the web UI settings for managing an object's group memberships: whether groups can be
 * added or removed, whether search starts automatically, and nested objects for
 * indirect-membership display, group filtering and column layout. The interface-typed properties
 * are hidden from XML, and each has an Internal twin of the concrete type that XmlSerializer
 * writes as a child element. Both the public and the Internal property read and write the same
 * field.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable()]
    public class AdmWebUIManageMemberOfSettings : IAdmWebUIManageMemberOfSettings2
    {
        private bool isAddGroupEnabled;
        /// <summary>
        /// Starts as true, so a parameterless instance or XML without this attribute enables
        /// auto-search, unlike the other flags.
        /// </summary>
        private bool addGroupAutoStartSearchEnabled = true;
        private bool isRemoveGroupEnabled;
        private AdmWebUIDisplayCheckboxOptions indirectMembershipOptions;
        private AdmWebUIGroupFilterSettings filterSettings;
        /// <summary>
        /// Created up front so ColumnsCustomization is not null on a new object. The five-argument
        /// constructor does not touch it, so it keeps this empty instance there too.
        /// </summary>
        private AdmWebUIColumnSettingsCustomization columnsCustomization = new AdmWebUIColumnSettingsCustomization();

        /// <summary>
        /// Needed by XmlSerializer, which builds the object this way before filling in properties.
        /// </summary>
        public AdmWebUIManageMemberOfSettings()
        { }

        public AdmWebUIManageMemberOfSettings(
            bool isAddGroupEnabled,
            bool addGroupAutoStartSearchEnabled,
            bool isRemoveGroupEnabled,
            AdmWebUIDisplayCheckboxOptions indirectMembershipOptions,
            AdmWebUIGroupFilterSettings filterSettings)
        {
            this.isAddGroupEnabled = isAddGroupEnabled;
            this.addGroupAutoStartSearchEnabled = addGroupAutoStartSearchEnabled;
            this.isRemoveGroupEnabled = isRemoveGroupEnabled;
            this.indirectMembershipOptions = indirectMembershipOptions;
            this.filterSettings = filterSettings;
        }

        [XmlAttribute("isAddGroupEnabled")]
        public bool IsAddGroupEnabled
        {
            get { return isAddGroupEnabled; }
            set { isAddGroupEnabled = value; }
        }

        [XmlAttribute("addGroupAutoStartSearchEnabled")]
        public bool AddGroupAutoStartSearchEnabled
        {
            get { return addGroupAutoStartSearchEnabled; }
            set { addGroupAutoStartSearchEnabled = value; }
        }

        [XmlAttribute("isRemoveGroupEnabled")]
        public bool IsRemoveGroupEnabled
        {
            get { return isRemoveGroupEnabled; }
            set { isRemoveGroupEnabled = value; }
        }

        [XmlIgnore]
        public IAdmWebUIDisplayCheckboxOptions IndirectMembershipOptions
        {
            // When the field is null, a new, unstored instance is returned each time, so changes
            // made to it are lost unless it is assigned back through the setter.
            get { return indirectMembershipOptions ?? new AdmWebUIDisplayCheckboxOptions(); }
            // The cast throws InvalidCastException for any other implementation of the interface;
            // null is stored as null.
            set { indirectMembershipOptions = (AdmWebUIDisplayCheckboxOptions)value; }
        }

        [XmlIgnore]
        public IAdmWebUIGroupFilterSettings FilterSettings
        {
            // As with IndirectMembershipOptions, a null field gives back a new default object that
            // is not kept.
            get { return filterSettings ?? new AdmWebUIGroupFilterSettings(); }
            set { filterSettings = (AdmWebUIGroupFilterSettings)value; }
        }

        [XmlIgnore]
        public IAdmWebUIColumnSettingsCustomization ColumnsCustomization
        {
            // Unlike the two properties above, this has no fallback, so it returns null if null
            // was assigned.
            get { return columnsCustomization; }
            set { columnsCustomization = (AdmWebUIColumnSettingsCustomization)value; }
        }

        #region Internal Representation Only

        /// <summary>
        /// The Internal properties are the serialized form. They expose the raw fields, so a null
        /// field is simply left out of the XML and reads back as null.
        /// </summary>
        [XmlElement("indirectMembershipOptions",
            Namespace = "http://vendor.example/adaxes")]
        public AdmWebUIDisplayCheckboxOptions IndirectMembershipOptionsInternal
        {
            get { return indirectMembershipOptions; }
            set { indirectMembershipOptions = value; }
        }

        [XmlElement("filterSettings", Namespace = "http://vendor.example/adaxes")]
        public AdmWebUIGroupFilterSettings FilterSettingsInternal
        {
            get { return filterSettings; }
            set { filterSettings = value; }
        }

        [XmlElement("columnsCustomization",
            Namespace = "http://vendor.example/adaxes")]
        public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
        {
            get { return columnsCustomization; }
            set { columnsCustomization = value; }
        }

        #endregion Internal Representation Only
    }
}
