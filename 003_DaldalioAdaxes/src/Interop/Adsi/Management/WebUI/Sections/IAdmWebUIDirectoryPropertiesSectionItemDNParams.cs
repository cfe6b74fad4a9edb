/*
 * Declares a dual COM interface for the options of a DN-valued property editor. Enable flags
 * paired with values limit which objects can be picked, such as a base container or an LDAP
 * filter, and further flags pick user, group, contact and computer kinds. It also holds search and
 * column settings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory properties section item DN params.
    /// </summary>
    [ComVisible(true)]
    [Guid("5AFACA12-6C81-509E-9322-4A36AD94E96B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemDNParams
    {
        /// <summary>
        /// Member order fixes the dual interface's vtable slots, so reordering these members or
        /// inserting new ones between them breaks already compiled COM clients.
        /// </summary>
        bool SelectUnderBaseContainerEnabled { get; set; }

        /// <summary>
        /// Stored apart from SelectUnderBaseContainerEnabled, so the container reference keeps its
        /// value while the flag changes.
        /// </summary>
        IAdmObjectReference BaseContainer { get; set; }

        bool SelectSpecifiedObjectTypesEnabled { get; set; }

        bool SelectEnabledUsersEnabled { get; set; }

        bool SelectDisabledUsersEnabled { get; set; }

        bool SelectSecurityGroupsEnabled { get; set; }

        bool SelectDistributionGroupsEnabled { get; set; }

        bool SelectContactsEnabled { get; set; }

        bool SelectComputersEnabled { get; set; }

        string[] ObjectTypes { get; set; }

        /// <summary>
        /// Flag paired with LdapFilter, which holds the filter text itself.
        /// </summary>
        bool LdapFilterEnabled { get; set; }

        string LdapFilter { get; set; }

        bool AutoStartSearchEnabled { get; set; }

        /// <summary>
        /// Same column customization type as IAdmWebUIChildObjectsSection2.ColumnsCustomization.
        /// </summary>
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }

        void PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2();
    }
}
