/*
 * Holds three checkbox option sets for the Copy Object control (copying group members, group
 * membership and M365 licenses), serialized to XML as elements and mapped to and from
 * CopyObjectSettingsDto. Each set has an XmlIgnore property for code and an Internal property for
 * the serializer over the same field. The members and licenses getters create a default on first
 * read, while membership gets its default from the constructors. The Internal getters return the
 * raw field, so a set that was never assigned or read is left out of the XML.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Defines settings of the Copy Object control.
    /// </summary>
    public class CopyObjectSettings
    {

        #region init

        private DisplayCheckboxOptions copyGroupMembersOptions;
        private DisplayCheckboxOptions copyGroupMembershipOptions;
        private DisplayCheckboxOptionsM365 m365LicensesOptions;

        public CopyObjectSettings()
        {
            // XmlSerializer calls this constructor and only assigns elements that are present, so
            // a document without copyGroupMembershipOptions keeps this default.
            copyGroupMembershipOptions = new DisplayCheckboxOptions(true, false, false);
        }

        public CopyObjectSettings(
            DisplayCheckboxOptions copyGroupMembersOptions,
            DisplayCheckboxOptions copyGroupMembershipOptions,
            DisplayCheckboxOptionsM365 m365LicensesOptions)
        {
            this.copyGroupMembersOptions = copyGroupMembersOptions;
            // A null membership argument gets the same default as the parameterless constructor;
            // the other two arguments are stored as given, even if null, and filled on first read.
            this.copyGroupMembershipOptions = copyGroupMembershipOptions
                ?? new DisplayCheckboxOptions(true, false, false);
            this.m365LicensesOptions = m365LicensesOptions;
        }

        /// <summary>
        /// Gets the use group members copy options.
        /// </summary>
        [XmlIgnore]
        public DisplayCheckboxOptions CopyGroupMembersOptions
        {
            get
            {
                // Reading this property stores a new instance, so after any read
                // CopyGroupMembersOptionsInternal is no longer null and the element is serialized.
                if (copyGroupMembersOptions == null)
                {
                    copyGroupMembersOptions = new DisplayCheckboxOptions();
                }
                return copyGroupMembersOptions;
            }
            set
            {
                copyGroupMembersOptions = value;
            }
        }
        
        /// <summary>
        /// Gets the copy group membership copy options.
        /// </summary>
        [XmlIgnore]
        public DisplayCheckboxOptions CopyGroupMembershipOptions
        {
            // No lazy default here; this returns whatever the field holds.
            get { return copyGroupMembershipOptions; }
            set { copyGroupMembershipOptions = value; }
        }

        /// <summary>
        /// Gets the use copy group members options.
        /// </summary>
        [XmlElement("copyGroupMembersOptions", Namespace = AdaxesXml.NamespaceUri)]
        public DisplayCheckboxOptions CopyGroupMembersOptionsInternal
        {
            // The raw field is returned so the serializer omits the element while it is null.
            get { return copyGroupMembersOptions; }
            set { copyGroupMembersOptions = value; }
        }

        /// <summary>
        /// Gets the use copy group membership options.
        /// </summary>
        [XmlElement("copyGroupMembershipOptions", Namespace = AdaxesXml.NamespaceUri)]
        public DisplayCheckboxOptions CopyGroupMembershipOptionsInternal
        {
            get { return copyGroupMembershipOptions; }
            set { copyGroupMembershipOptions = value; }
        }
        
        /// <summary>
        /// Gets the M365 paid licenses options.
        /// </summary>
        [XmlIgnore]
        public DisplayCheckboxOptionsM365 M365LicensesOptions
        {
            get
            {
                // Same lazy creation as the members options, with the same effect on
                // serialization.
                if (m365LicensesOptions == null)
                {
                    m365LicensesOptions = new DisplayCheckboxOptionsM365();
                }
                return m365LicensesOptions;
            }
            set
            {
                m365LicensesOptions = value;
            }
        }

        /// <summary>
        /// Gets the use copy M365 paid licenses membership.
        /// </summary>
        [XmlElement("m365LicensesOptions", Namespace = AdaxesXml.NamespaceUri)]
        public DisplayCheckboxOptionsM365 M365LicensesOptionsInternal
        {
            get { return m365LicensesOptions; }
            set { m365LicensesOptions = value; }
        }
        #endregion

        /// <summary>
        /// Goes through the lazy getters, so calling it stores default members and license options
        /// on this instance.
        /// </summary>
        public CopyObjectSettingsDto ToDto()
            => new()
            {
                GroupMembers = CopyGroupMembersOptions.ToDto(),
                GroupMembership = CopyGroupMembershipOptions.ToDto(),
                M365Licenses = M365LicensesOptions.ToDto()
            };

        /// <summary>
        /// Each part is updated in place only when the dto carries it; a null part keeps current
        /// values. Missing members or license options are first created by their getters.
        /// </summary>
        public void FromDto(CopyObjectSettingsDto dto)
        {
            if (dto.GroupMembers != null)
            {
                CopyGroupMembersOptions.FromDto(dto.GroupMembers);
            }
            if (dto.GroupMembership != null)
            {
                CopyGroupMembershipOptions.FromDto(dto.GroupMembership);
            }
            if (dto.M365Licenses != null)
            {
                M365LicensesOptions.FromDto(dto.M365Licenses);
            }
        }
    }
}
