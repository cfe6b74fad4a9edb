/*
 * Reads and writes the web interface type configuration kept as attributes on a directory object,
 * with one static getter and setter pair per setting. Scalar values are read through
 * GetAttributeValue with an explicit default and written through IADs.Put. Each structured
 * settings group goes to DeserializeValue and SerializeValue under its own attribute name, and its
 * getter passes a factory for a new default instance. The class keeps no state: every call acts
 * only on the object it is given, and the pipelined type configuration passes itself in for each
 * property.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// A getter and its setter must name the same attribute, or one attribute would be written
    /// while another is read. Keep both string literals in step when renaming.
    /// </summary>
    internal static class AdmWebUITypeConfigurationHelper
    {
        /// <summary>
        /// Unlike the other getters, this one supplies no default. The object must implement IADs,
        /// and Get must return a byte array, or the cast throws.
        /// </summary>
        public static string GetWebUITypeId(IAdmObject admObject)
        {
            Byte[] id = (Byte[]) ((IADs) admObject).Get("adm-WebUITypeID");
            // new Guid accepts exactly 16 bytes and throws for null or any other length. Its first
            // three fields are read little-endian, so the hex bytes 01 02 03 … 10 become
            // 04030201-0605-0807-090a-0b0c0d0e0f10.
            Guid guid = new Guid(id);
            // Format D gives 36 characters: lowercase hex in 8-4-4-4-12 groups, joined by hyphens,
            // with no braces.
            return guid.ToString("D", CultureInfo.InvariantCulture);
        }

        public static int GetPriority(IAdmObject admObject)
        {
            // 0 is the default value passed to GetAttributeValue, and the generic type int is
            // inferred from it.
            return admObject.GetAttributeValue("adm-Priority", 0);
        }

        /// <summary>
        /// The int goes to Put as it is, with no range check here, so negative values are written
        /// too.
        /// </summary>
        public static void SetPriority(IAdmObject admObject, int value)
        {
            ((IADs) admObject).Put("adm-Priority", value);
        }

        public static string GetDisplayName(IAdmObject admObject)
        {
            return admObject.GetAttributeValue<string>("displayName", string.Empty);
        }

        public static void SetDisplayName(IAdmObject admObject, string value)
        {
            // Empty and null both reach Put as null, so the two are written the same way. On the
            // read side, GetDisplayName supplies string.Empty as its default.
            if (string.IsNullOrEmpty(value))
                value = null;
            ((IADs) admObject).Put("displayName", value);
        }

        public static IAdmWebUIComponentsSettings GetComponentsSettings(IAdmObject admObject)
        {
            // The factory lambda builds a new settings object each time it is invoked, so two
            // callers never share one default instance. Every Get…Settings method below follows
            // the same pattern.
            return admObject.DeserializeValue("adm-WebUIComponents",
                () => { return new AdmWebUIComponentsSettings(); });
        }

        public static void SetComponentsSettings(IAdmObject admObject, IAdmWebUIComponentsSettings value)
        {
            // Writes the whole settings object under the attribute that GetComponentsSettings
            // reads. To change one part, get the object, modify it and set it back.
            admObject.SerializeValue("adm-WebUIComponents", value);
        }

        public static IAdmWebUIBrowsingAccountPasswordStatusSettings GetBrowsingAccountPasswordStatusSettings(
            IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIBrowsingAccountPasswordStatus",
                () => { return new AdmWebUIBrowsingAccountPasswordStatusSettings(); });
        }

        public static void SetBrowsingAccountPasswordStatusSettings(
            IAdmObject admObject, IAdmWebUIBrowsingAccountPasswordStatusSettings value)
        {
            admObject.SerializeValue("adm-WebUIBrowsingAccountPasswordStatus", value);
        }

        public static IAdmWebUIBrowsingUserImagesSettings GetBrowsingUserImagesSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIBrowsingUserImages",
                () => { return new AdmWebUIBrowsingUserImagesSettings(); });
        }

        public static void SetBrowsingUserImagesSettings(
            IAdmObject admObject, IAdmWebUIBrowsingUserImagesSettings value)
        {
            admObject.SerializeValue("adm-WebUIBrowsingUserImages", value);
        }

        public static IAdmWebUIManagementFormsViewsSettings GetManagementFormsViewsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIManagementFormsViews",
                () => { return new AdmWebUIManagementFormsViewsSettings(); });
        }

        public static void SetManagementFormsViewsSettings(
            IAdmObject admObject, IAdmWebUIManagementFormsViewsSettings value)
        {
            admObject.SerializeValue("adm-WebUIManagementFormsViews", value);
        }

        public static IAdmWebUIManagementOperationsSettings GetManagementOperationsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIManagementOperations",
                () => { return new AdmWebUIManagementOperationsSettings(); });
        }

        public static void SetManagementOperationsSettings(
            IAdmObject admObject, IAdmWebUIManagementOperationsSettings value)
        {
            admObject.SerializeValue("adm-WebUIManagementOperations", value);
        }

        public static IAdmWebUIManagementExecutionLogSettings GetManagementExecutionLogSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIManagementExecutionLog",
                () => { return new AdmWebUIManagementExecutionLogSettings(); });
        }

        public static void SetManagementExecutionLogSettings(
            IAdmObject admObject, IAdmWebUIManagementExecutionLogSettings value)
        {
            admObject.SerializeValue("adm-WebUIManagementExecutionLog", value);
        }

        public static bool GetReportsEnabled(IAdmObject admObject)
        {
            // false is the default passed here and in the three other Enabled getters: search,
            // home page and sign-in.
            return admObject.GetAttributeValue("adm-WebUIReportsEnabled", false);
        }

        /// <summary>
        /// Put receives the raw bool, and GetReportsEnabled reads it back with false as its
        /// default.
        /// </summary>
        public static void SetReportsEnabled(IAdmObject admObject, bool value)
        {
            ((IADs) admObject).Put("adm-WebUIReportsEnabled", value);
        }

        public static bool GetSearchEnabled(IAdmObject admObject)
        {
            return admObject.GetAttributeValue("adm-WebUISearchEnabled", false);
        }

        public static void SetSearchEnabled(IAdmObject admObject, bool value)
        {
            ((IADs) admObject).Put("adm-WebUISearchEnabled", value);
        }

        public static bool GetHomePageEnabled(IAdmObject admObject)
        {
            // The home page attributes spell Homepage as one word, although the method names use
            // HomePage. Match the attribute spelling exactly.
            return admObject.GetAttributeValue("adm-WebUIHomepageEnabled", false);
        }

        public static void SetHomePageEnabled(IAdmObject admObject, bool value)
        {
            ((IADs) admObject).Put("adm-WebUIHomepageEnabled", value);
        }

        public static bool GetSignInUseCommonSettingsEnabled(IAdmObject admObject)
        {
            return admObject.GetAttributeValue("adm-WebUISignInUseCommonSettingsEnabled", false);
        }

        public static void SetSignInUseCommonSettingsEnabled(IAdmObject admObject, bool value)
        {
            ((IADs) admObject).Put("adm-WebUISignInUseCommonSettingsEnabled", value);
        }

        public static IAdmWebUIBrowsingColumnsSettings GetBrowsingColumnsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIBrowsingColumns",
                () => { return new AdmWebUIBrowsingColumnsSettings(); });
        }

        public static void SetBrowsingColumnsSettings(IAdmObject admObject, IAdmWebUIBrowsingColumnsSettings value)
        {
            admObject.SerializeValue("adm-WebUIBrowsingColumns", value);
        }

        public static IAdmWebUIBrowsingNavigationSettings GetBrowsingNavigationSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIBrowsingNavigation",
                () => { return new AdmWebUIBrowsingNavigationSettings(); });
        }

        public static void SetBrowsingNavigationSettings(
            IAdmObject admObject, IAdmWebUIBrowsingNavigationSettings value)
        {
            admObject.SerializeValue("adm-WebUIBrowsingNavigation", value);
        }

        public static IAdmWebUIBrowsingFilterOptionsSettings GetBrowsingFilterOptionsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIBrowsingFilterOptions",
                () => { return new AdmWebUIBrowsingFilterOptionsSettings(); });
        }

        public static void SetBrowsingFilterOptionsSettings(
            IAdmObject admObject, IAdmWebUIBrowsingFilterOptionsSettings value)
        {
            admObject.SerializeValue("adm-WebUIBrowsingFilterOptions", value);
        }

        public static IAdmWebUIHomePageHeaderSettings GetHomePageHeaderSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIHomepageHeader",
                () => { return new AdmWebUIHomePageHeaderSettings(); });
        }

        public static void SetHomePageHeaderSettings(IAdmObject admObject, IAdmWebUIHomePageHeaderSettings value)
        {
            admObject.SerializeValue("adm-WebUIHomepageHeader", value);
        }

        public static IAdmWebUIHomePageContentSettings GetHomePageContentSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIHomepageContent",
                () => { return new AdmWebUIHomePageContentSettings(); });
        }

        public static IAdmWebUIHomePageCardsSettings GetHomePageCardsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIHomepageCards",
                () => { return new AdmWebUIHomePageCardsSettings(); });
        }

        /// <summary>
        /// Pairs with GetHomePageContentSettings above, not with the cards getter just before it.
        /// Both use adm-WebUIHomepageContent.
        /// </summary>
        public static void SetHomePageContentSettings(IAdmObject admObject, IAdmWebUIHomePageContentSettings value)
        {
            admObject.SerializeValue("adm-WebUIHomepageContent", value);
        }

        public static void SetHomePageCardsSettings(IAdmObject admObject, IAdmWebUIHomePageCardsSettings value)
        {
            admObject.SerializeValue("adm-WebUIHomepageCards", value);
        }

        public static IAdmWebUIHomePageChartsSettings GetHomePageChartsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIHomepageCharts",
                () => { return new AdmWebUIHomePageChartsSettings(); });
        }

        public static void SetHomePageChartsSettings(
            IAdmObject admObject, IAdmWebUIHomePageChartsSettings value)
        {
            admObject.SerializeValue("adm-WebUIHomepageCharts", value);
        }

        public static IAdmWebUIActionsSettings GetActionsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIActions",
                () => { return new AdmWebUIActionsSettings(); });
        }

        public static void SetActionsSettings(IAdmObject admObject, IAdmWebUIActionsSettings value)
        {
            admObject.SerializeValue("adm-WebUIActions", value);
        }

        public static IAdmWebUISearchSettings GetSearchSettings(IAdmObject admObject)
        {
            // Stored apart from the SearchEnabled flag, just as the reports settings are apart
            // from ReportsEnabled. Writing one of them never changes the other.
            return admObject.DeserializeValue("adm-WebUISearchSettings",
                () => { return new AdmWebUISearchSettings(); });
        }

        public static void SetSearchSettings(IAdmObject admObject, IAdmWebUISearchSettings value)
        {
            admObject.SerializeValue("adm-WebUISearchSettings", value);
        }

        public static IAdmWebUIReportsSettings GetReportsSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIReportsSettings",
                () => { return new AdmWebUIReportsSettings(); });
        }

        public static void SetReportsSettings(IAdmObject admObject, IAdmWebUIReportsSettings value)
        {
            admObject.SerializeValue("adm-WebUIReportsSettings", value);
        }
        
        public static IAdmWebUIMouseoverPopupSettings GetMouseoverPopupSettings(IAdmObject admObject)
        {
            // Unlike every other default factory in this class, this one passes true to the
            // constructor. The default mouseover popup settings therefore differ from a
            // parameterless instance.
            return admObject.DeserializeValue("adm-WebUIMouseoverPopupSettings",
                () => { return new AdmWebUIMouseoverPopupSettings(true); });
        }
        
        public static void SetMouseoverPopupSettings(IAdmObject admObject, IAdmWebUIMouseoverPopupSettings value)
        {
            // Whatever object the caller passes is serialized as it is. The true argument used for
            // the default applies only in the getter's factory.
            admObject.SerializeValue("adm-WebUIMouseoverPopupSettings", value);
        }
        
        public static IAdmWebUIQuickSelectFilterSettings GetQuickSelectFilterSettings(IAdmObject admObject)
        {
            return admObject.DeserializeValue("adm-WebUIQuickSelectFilterSettings",
                () => { return new AdmWebUIQuickSelectFilterSettings(); });
        }
        
        public static void SetQuickSelectFilterSettings(IAdmObject admObject, IAdmWebUIQuickSelectFilterSettings value)
        {
            admObject.SerializeValue("adm-WebUIQuickSelectFilterSettings", value);
        }
    }
}
