/*
 * Defines the concrete view-section DTOs that derive from DirectoryObjectViewSectionDtoBase,
 * covering Exchange properties, Microsoft 365 properties, member-of, membership type, members and
 * an unknown fallback. Each class reports a fixed SectionType through a read-only Type override
 * and adds its own settings object or flags. All reference-typed settings start null until
 * assigned.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews {
    public class ExchangePropertiesSectionDto : DirectoryObjectViewSectionDtoBase {
        /// <summary>
        /// Returns a constant, so the section kind is fixed by the class and cannot be set.
        /// </summary>
        public override SectionType Type
        {
            get
            {
                return SectionType.ExchangeProperties;
            }
        }
        /// <summary>
        /// Plain flag with no link to the per-recipient-type settings below.
        /// </summary>
        public bool Editable { get; set; }
        /// <summary>
        /// Array of per-recipient-type settings; null until assigned, and nothing here checks its
        /// contents.
        /// </summary>
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesSettingsRecipientTypeDto[] RecipientTypeSettings { get; set; }
    }

    public class M365PropertiesSectionDto : DirectoryObjectViewSectionDtoBase {
        public override SectionType Type
        {
            get
            {
                return SectionType.M365Properties;
            }
        }
        public bool Editable { get; set; }
        /// <summary>
        /// The Microsoft 365 settings object for this section; null until assigned.
        /// </summary>
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365.M365PropertiesSettingsDto Parameters { get; set; }
    }
    public class MemberOfSectionDto : DirectoryObjectViewSectionDtoBase {
        public override SectionType Type
        {
            get
            {
                return SectionType.MemberOf;
            }
        }
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.ManageMemberOfSettingsDto ManageMemberOfSettings { get; set; }
    }
    public class MembershipTypeSectionDto : DirectoryObjectViewSectionDtoBase {
        public override SectionType Type
        {
            get
            {
                return SectionType.MembershipType;
            }
        }
        public bool Editable { get; set; }
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.MembershipTypeSettingsDto MembershipTypeSettings { get; set; }
        /// <summary>
        /// Set independently of MembershipTypeSettings; nothing here requires one when the other is
        /// present.
        /// </summary>
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.UpdateScheduleSettingsDto UpdateScheduleSettings { get; set; }
    }

    public class MembersSectionDto : DirectoryObjectViewSectionDtoBase {
        public override SectionType Type
        {
            get
            {
                return SectionType.Members;
            }
        }
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.ManageGroupMembersSettingsDto MemberManagement { get; set; }
    }

    /// <summary>
    /// Reports SectionType.Unknown and carries no settings of its own.
    /// </summary>
    public class UnknownDirectoryObjectViewSectionDto : DirectoryObjectViewSectionDtoBase {
        public override SectionType Type
        {
            get
            {
                return SectionType.Unknown;
            }
        }
    }
}
