/*
 * Serves as the root settings object for one web interface type: a read-only id, a priority and a
 * display name, followed by settings groups. The groups cover access control, components,
 * browsing, management, reports, search, home page and actions. Each group is a read-write
 * reference, so a caller can swap a whole group at once. Some groups also have a separate enable
 * flag, such as ReportsEnabled beside ReportsSettings and SearchEnabled beside SearchSettings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface type configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("CBB9E565-60C3-52AB-AD1C-96892B471EC6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITypeConfiguration : IAdmWebUIConfiguration
    {
        /// <summary>
        /// Getter-only, so the id cannot be changed through this interface.
        /// </summary>
        string WebUITypeId { get; }

        /// <summary>
        /// A plain int with no range set by the interface; the interface does not say how
        /// priorities order types or settle ties.
        /// </summary>
        int Priority { get; set; }

        string DisplayName { get; set; }

        IAdmWebUIAccessControlSettings AccessControlForUsers { get; set; }

        IAdmWebUIComponentsSettings ComponentsSettings { get; set; }

        IAdmWebUIBrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings { get; set; }

        IAdmWebUIBrowsingUserImagesSettings BrowsingUserImagesSettings { get; set; }

        IAdmWebUIManagementFormsViewsSettings ManagementFormsViewsSettings { get; set; }

        IAdmWebUIManagementOperationsSettings ManagementOperationsSettings { get; set; }

        IAdmWebUIManagementExecutionLogSettings ManagementExecutionLogSettings { get; set; }

        bool ReportsEnabled { get; set; }

        IAdmWebUIReportsSettings ReportsSettings { get; set; }

        bool SearchEnabled { get; set; }

        IAdmWebUISearchSettings SearchSettings { get; set; }

        bool HomePageEnabled { get; set; }

        bool SignInUseCommonSettingsEnabled { get; set; }

        IAdmWebUIBrowsingColumnsSettings BrowsingColumnsSettings { get; set; }

        IAdmWebUIBrowsingNavigationSettings BrowsingNavigationSettings { get; set; }

        IAdmWebUIBrowsingFilterOptionsSettings BrowsingFilterOptionsSettings { get; set; }

        IAdmWebUIHomePageHeaderSettings HomePageHeaderSettings { get; set; }

        IAdmWebUIHomePageContentSettings HomePageContentSettings { get; set; }

        IAdmWebUIHomePageCardsSettings HomePageCardsSettings { get; set; }

        IAdmWebUIHomePageChartsSettings HomePageChartsSettings { get; set; }

        IAdmWebUIActionsSettings ActionsSettings { get; set; }
    }
}
