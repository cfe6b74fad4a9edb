/*
 * Exposes the web interface type configuration as COM-visible properties, each of which forwards
 * to a static helper with this object as the target. Reads and writes therefore act directly on
 * this object's attributes. The class holds no fields and caches nothing between calls. The access
 * control property goes through the shared configuration helper, and every other property goes
 * through the type helper. The non-pipelined configuration given to the constructor is passed to
 * the base class, and no property here uses it.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// ComVisible makes this class and its public members part of the surface that COM clients see.
    /// </summary>
    [ComVisible(true)]
    public class AdmWebUITypeConfigurationPipelined : AdmWebUIConfigurationPipelined, IAdmWebUITypeConfiguration2
    {
        /// <summary>
        /// Only passes the non-pipelined object to the base. The properties below act on this
        /// instance, not on that object.
        /// </summary>
        public AdmWebUITypeConfigurationPipelined(AdmWebUITypeConfiguration nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        public string WebUITypeId
        {
            // Read-only, with no setter. The helper throws unless the stored value is a 16-byte
            // array.
            get { return AdmWebUITypeConfigurationHelper.GetWebUITypeId(this); }
        }

        public int Priority
        {
            // Each get reads the attribute again, and the setter writes the same attribute.
            get { return AdmWebUITypeConfigurationHelper.GetPriority(this); }
            set { AdmWebUITypeConfigurationHelper.SetPriority(this, value); }
        }

        public string DisplayName
        {
            get { return AdmWebUITypeConfigurationHelper.GetDisplayName(this); }
            // Setting an empty string writes the same as setting null. The getter supplies
            // string.Empty as its default.
            set { AdmWebUITypeConfigurationHelper.SetDisplayName(this, value); }
        }

        public IAdmWebUIAccessControlSettings AccessControlForUsers
        {
            // Uses the shared configuration helper with false as its flag, unlike the other
            // properties here, which use the type helper.
            get { return AdmWebUIConfigurationHelper.GetAccessControlSettings(this, false); }
            set { AdmWebUIConfigurationHelper.SetAccessControlSettings(this, false, value); }
        }

        public IAdmWebUIComponentsSettings ComponentsSettings
        {
            // Each get calls DeserializeValue again, and the property keeps no copy.
            // SerializeValue is reached only through the setter, so a changed settings object must
            // be assigned back to be written here. The same holds for every settings property
            // below.
            get { return AdmWebUITypeConfigurationHelper.GetComponentsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetComponentsSettings(this, value); }
        }

        public IAdmWebUIBrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingAccountPasswordStatusSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingAccountPasswordStatusSettings(this, value); }
        }

        public IAdmWebUIBrowsingUserImagesSettings BrowsingUserImagesSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingUserImagesSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingUserImagesSettings(this, value); }
        }

        public IAdmWebUIManagementFormsViewsSettings ManagementFormsViewsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementFormsViewsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementFormsViewsSettings(this, value); }
        }

        public IAdmWebUIManagementOperationsSettings ManagementOperationsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementOperationsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementOperationsSettings(this, value); }
        }

        public IAdmWebUIManagementExecutionLogSettings ManagementExecutionLogSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementExecutionLogSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementExecutionLogSettings(this, value); }
        }

        public bool ReportsEnabled
        {
            // Stored apart from ReportsSettings, so toggling this flag leaves those settings
            // untouched.
            get { return AdmWebUITypeConfigurationHelper.GetReportsEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetReportsEnabled(this, value); }
        }

        public IAdmWebUIReportsSettings ReportsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetReportsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetReportsSettings(this, value); }
        }

        public bool SearchEnabled
        {
            // Independent of SearchSettings in the same way.
            get { return AdmWebUITypeConfigurationHelper.GetSearchEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetSearchEnabled(this, value); }
        }

        public IAdmWebUISearchSettings SearchSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetSearchSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetSearchSettings(this, value); }
        }

        public bool HomePageEnabled
        {
            // Separate from the header, content, cards and charts attributes, so disabling the
            // home page leaves them stored.
            get { return AdmWebUITypeConfigurationHelper.GetHomePageEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageEnabled(this, value); }
        }

        public bool SignInUseCommonSettingsEnabled
        {
            get { return AdmWebUITypeConfigurationHelper.GetSignInUseCommonSettingsEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetSignInUseCommonSettingsEnabled(this, value); }
        }

        public IAdmWebUIBrowsingColumnsSettings BrowsingColumnsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingColumnsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingColumnsSettings(this, value); }
        }

        public IAdmWebUIBrowsingNavigationSettings BrowsingNavigationSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingNavigationSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingNavigationSettings(this, value); }
        }

        public IAdmWebUIBrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingFilterOptionsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingFilterOptionsSettings(this, value); }
        }

        public IAdmWebUIHomePageHeaderSettings HomePageHeaderSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageHeaderSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageHeaderSettings(this, value); }
        }

        public IAdmWebUIHomePageContentSettings HomePageContentSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageContentSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageContentSettings(this, value); }
        }

        public IAdmWebUIHomePageCardsSettings HomePageCardsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageCardsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageCardsSettings(this, value); }
        }

        public IAdmWebUIHomePageChartsSettings HomePageChartsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageChartsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageChartsSettings(this, value); }
        }

        public IAdmWebUIActionsSettings ActionsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetActionsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetActionsSettings(this, value); }
        }

        public IAdmWebUIMouseoverPopupSettings MouseoverPopupSettings
        {
            // When the default is used, it is built with true, unlike the other settings defaults.
            get { return AdmWebUITypeConfigurationHelper.GetMouseoverPopupSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetMouseoverPopupSettings(this, value); }
        }

        public IAdmWebUIQuickSelectFilterSettings QuickSelectFilterSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetQuickSelectFilterSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetQuickSelectFilterSettings(this, value); }
        }

        public void PingIAdmWebUITypeConfiguration2()
        {
        }
    }
}
