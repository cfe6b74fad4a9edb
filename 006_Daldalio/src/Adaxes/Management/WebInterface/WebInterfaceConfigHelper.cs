/*
 * Reads and writes the settings of a web interface configuration stored as attributes on a
 * directory object passed in by the caller. Each setting has a getter and a setter that use the
 * same attribute name. Simple values (priority, display name and four enabled flags) go straight
 * through GetAttributeValue and Put. Structured settings are handed to
 * WebInterfaceCommonConfigHelper together with a factory for a fresh settings object, and five of
 * those getters also pass on a dictionary of referenced objects. GetType decodes a binary GUID
 * attribute into text.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.Browsing;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Management.WebInterface
{
  /// <summary>
  /// The class has no fields, so calls share no state beyond the object the caller owns and passes
  /// in. Setters only stage values through Put, and no method here commits them, so the caller must
  /// save the object afterwards.
  /// </summary>
  internal static class WebInterfaceConfigHelper
  {
    #region Type

    public static string GetType(IAdmObject admObject)
    {
      // The cast assumes the attribute holds a byte array. Any other value type throws
      // InvalidCastException, and a null value reaches the Guid constructor, which throws
      // ArgumentNullException.
      byte[] binaryGuid = (byte[])admObject.Get("adm-WebUITypeID");
      // The Guid constructor needs exactly 16 bytes and reads the first three groups
      // little-endian. For example, bytes 01 02 03 04 05 06 07 08 and so on give text that starts
      // with 04030201-0605-0807.
      Guid guid = new Guid(binaryGuid);
      // Format "D" gives 36 characters: 32 lowercase hex digits in 8-4-4-4-12 groups joined by
      // hyphens. The invariant culture keeps the result independent of the thread culture.
      return guid.ToString("D", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Priority

    public static int GetPriority(IAdmObject admObject)
    {
      // The fallback 0 also fixes the generic type argument as int, so the attribute is read as an
      // integer.
      return admObject.GetAttributeValue("adm-Priority", 0);
    }

    public static void SetPriority(IAdmObject admObject, int value)
    {
      // No range check is made, so zero and negative priorities are written just as they are
      // passed in.
      admObject.Put("adm-Priority", value);
    }

    #endregion
    #region Display name

    public static string GetDisplayName(IAdmObject admObject)
    {
      // The fallback string.Empty lets callers get a non-null string whenever the fallback is the
      // value returned.
      return admObject.GetAttributeValue<string>("displayName", string.Empty);
    }

    public static void SetDisplayName(IAdmObject admObject, string value)
    {
      // attribute syntax is DirectoryString
      // value cannot be a string.Empty
      if (string.IsNullOrEmpty(value)) value = null;
      // Both null and empty input reach Put as null here; any other string, including whitespace,
      // is written unchanged.
      admObject.Put("displayName", value);
    }

    #endregion

    #region Components

    public static ComponentsSettings GetComponents(IAdmObject admObject)
    {
      // The factory builds a new ComponentsSettings on each invocation, so no default instance is
      // shared between callers who may change it.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIComponents",
        () => { return new ComponentsSettings(); });
    }

    public static void SetComponents(IAdmObject admObject, ComponentsSettings value)
    {
      // This must stay the same attribute name as in GetComponents, or reads and writes would land
      // on two different attributes.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIComponents", value);
    }

    #endregion

    #region Account and password statuses

    public static AccountAndPasswordStatusesSettings GetAccountAndPasswordStatuses(IAdmObject admObject)
    {
      // The attribute name carries a Browsing prefix that the method name leaves out; keep this
      // string in step with the setter below.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIBrowsingAccountPasswordStatus",
        () => { return new AccountAndPasswordStatusesSettings(); });
    }

    public static void SetAccountAndPasswordStatuses(IAdmObject admObject, AccountAndPasswordStatusesSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIBrowsingAccountPasswordStatus", value);
    }

    #endregion

    #region User images

    public static UserImagesSettings GetUserImages(IAdmObject admObject)
    {
      // Like the account and password statuses, this setting is stored under a Browsing-prefixed
      // attribute name.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIBrowsingUserImages",
        () => { return new UserImagesSettings(); });
    }

    public static void SetUserImages(IAdmObject admObject, UserImagesSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIBrowsingUserImages", value);
    }

    #endregion

    #region Forms and views

    /// <summary>
    /// The dictionary is optional here and defaults to null, but GetOperations, GetNavigation,
    /// GetHomePageContent and GetActions require it. These five are the only getters that forward
    /// such a dictionary.
    /// </summary>
    public static FormsAndViewsSettings GetFormsAndViews(
      IAdmObject admObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects = null)
    {
      // The dictionary is passed on unchanged as the last argument; this class neither reads nor
      // fills it.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIManagementFormsViews",
        () => { return new FormsAndViewsSettings(); }, referencedObjects);
    }

    public static void SetFormsAndViews(IAdmObject admObject, FormsAndViewsSettings value)
    {
      // The setter takes no dictionary, so only the settings object itself is handed to the
      // serializer.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIManagementFormsViews", value);
    }

    #endregion

    #region Operations

    public static OperationsSettings GetOperations(
      IAdmObject admObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
    {
      // Callers must name the dictionary argument here, though nothing stops them from passing
      // null explicitly.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIManagementOperations",
        () => { return new OperationsSettings(); }, referencedObjects);
    }

    public static void SetOperations(IAdmObject admObject, OperationsSettings value)
    {
      // The attribute name has a Management prefix, as do the forms and views and the execution
      // log attributes.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIManagementOperations", value);
    }

    #endregion

    #region Execution Log

    public static ExecutionLogSettings GetExecutionLog(IAdmObject admObject)
    {
      // The execution log getter takes no referenced-objects dictionary, unlike the operations
      // getter above.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIManagementExecutionLog",
        () => { return new ExecutionLogSettings(); });
    }

    public static void SetExecutionLog(IAdmObject admObject, ExecutionLogSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIManagementExecutionLog", value);
    }

    #endregion


    #region Reports enabled

    public static bool GetReportsEnabled(IAdmObject admObject)
    {
      // The fallback false makes the flag read as bool; the same pattern holds for the search,
      // home page and common sign-in flags.
      return admObject.GetAttributeValue("adm-WebUIReportsEnabled", false);
    }

    public static void SetReportsEnabled(IAdmObject admObject, bool value)
    {
      // The flag is written as a bool; this class never writes it in any other form.
      admObject.Put("adm-WebUIReportsEnabled", value);
    }

    #endregion

    #region Search enabled

    public static bool GetSearchEnabled(IAdmObject admObject)
    {
      // This flag is separate from the search settings stored by SetSearch, and changing one does
      // not touch the other.
      return admObject.GetAttributeValue("adm-WebUISearchEnabled", false);
    }

    public static void SetSearchEnabled(IAdmObject admObject, bool value)
    {
      admObject.Put("adm-WebUISearchEnabled", value);
    }

    #endregion

    #region Home page enabled

    public static bool GetHomePageEnabled(IAdmObject admObject)
    {
      // This flag is separate from the header, content, cards and charts attributes, which each
      // have their own accessors below.
      return admObject.GetAttributeValue("adm-WebUIHomepageEnabled", false);
    }

    public static void SetHomePageEnabled(IAdmObject admObject, bool value)
    {
      // Setting this flag leaves the home page header, content, cards and charts attributes as
      // they are.
      admObject.Put("adm-WebUIHomepageEnabled", value);
    }

    #endregion

    #region Use common sign in settings

    public static bool GetUseCommonSignInSettings(IAdmObject admObject)
    {
      // The attribute name ends in Enabled, but the methods drop that word.
      return admObject.GetAttributeValue("adm-WebUISignInUseCommonSettingsEnabled", false);
    }

    public static void SetUseCommonSignInSettings(IAdmObject admObject, bool value)
    {
      // This only stores the flag; no other sign-in attribute is read or written by this class.
      admObject.Put("adm-WebUISignInUseCommonSettingsEnabled", value);
    }

    #endregion

    #region Browsing Columns

    public static BrowsingColumnsSettings GetColumns(IAdmObject admObject)
    {
      // The methods are named Columns, while the type and attribute name say browsing columns.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIBrowsingColumns",
        () => { return new BrowsingColumnsSettings(); });
    }

    public static void SetColumns(IAdmObject admObject, BrowsingColumnsSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIBrowsingColumns", value);
    }

    #endregion

    #region Browsing Navigation

    public static NavigationSettings GetNavigation(
      IAdmObject admObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
    {
      // Navigation is one of the settings that need the referenced-objects dictionary when read.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIBrowsingNavigation",
        () => { return new NavigationSettings(); }, referencedObjects);
    }

    public static void SetNavigation(IAdmObject admObject, NavigationSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIBrowsingNavigation", value);
    }

    #endregion

    #region Browsing Filter Options

    public static BrowsingFilterSettings GetBrowsingFilter(IAdmObject admObject)
    {
      // The attribute name ends in FilterOptions, while the type is named BrowsingFilterSettings.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIBrowsingFilterOptions",
        () => { return new BrowsingFilterSettings(); });
    }

    public static void SetBrowsingFilter(IAdmObject admObject, BrowsingFilterSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIBrowsingFilterOptions", value);
    }

    #endregion

    #region Home page header

    public static HomePageHeaderSettings GetHomePageHeader(IAdmObject admObject)
    {
      // The header getter takes no dictionary, unlike GetHomePageContent below.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIHomepageHeader",
        () => { return new HomePageHeaderSettings(); });
    }

    public static void SetHomePageHeader(IAdmObject admObject, HomePageHeaderSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIHomepageHeader", value);
    }

    #endregion

    #region Home page content

    public static HomePageContentSettings GetHomePageContent(
      IAdmObject admObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
    {
      // Home page content needs the referenced-objects dictionary, unlike the header, cards and
      // charts.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIHomepageContent",
        () => { return new HomePageContentSettings(); }, referencedObjects);
    }

    public static void SetHomePageContent(IAdmObject admObject, HomePageContentSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIHomepageContent", value);
    }

    #endregion

    #region Home page cards

    public static HomePageCardsSettings GetHomePageCards(IAdmObject admObject)
    {
      // Cards are stored in their own attribute, apart from the content and charts.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIHomepageCards",
        () => { return new HomePageCardsSettings(); });
    }

    public static void SetHomePageCards(IAdmObject admObject, HomePageCardsSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIHomepageCards", value);
    }

    #endregion

    #region Home page charts

    public static HomePageChartsSettings GetHomePageCharts(IAdmObject admObject)
    {
      // Charts are stored in their own attribute, apart from the cards and content.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIHomepageCharts",
        () => { return new HomePageChartsSettings(); });
    }

    public static void SetHomePageCharts(IAdmObject admObject, HomePageChartsSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIHomepageCharts", value);
    }

    #endregion

    #region Actions

    public static ActionsSettings GetActions(
      IAdmObject admObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
    {
      // Actions are the last of the five settings read with the referenced-objects dictionary.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIActions",
        () => { return new ActionsSettings(); }, referencedObjects);
    }

    public static void SetActions(IAdmObject admObject, ActionsSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIActions", value);
    }

    #endregion

    #region Search

    public static SearchSettings GetSearch(IAdmObject admObject)
    {
      // The attribute name ends in Settings, unlike the flag read by GetSearchEnabled.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUISearchSettings",
        () => { return new SearchSettings(); });
    }

    public static void SetSearch(IAdmObject admObject, SearchSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUISearchSettings", value);
    }

    #endregion

    #region Reports

    public static ReportsSettings GetReports(IAdmObject admObject)
    {
      // These settings are stored apart from the flag read by GetReportsEnabled.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIReportsSettings",
        () => { return new ReportsSettings(); });
    }

    public static void SetReports(IAdmObject admObject, ReportsSettings value)
    {
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIReportsSettings", value);
    }

    #endregion

    /// <summary>
    /// Gets the mouseover popup settings in the given Adaxes web interface configuration.
    /// </summary>
    public static MouseoverPopupSettings GetMouseoverPopups(IAdmObject admObject)
    {
      // Here the default object is built with the constructor argument true, unlike most factories
      // in this class, which call a parameterless constructor.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIMouseoverPopupSettings",
        () => { return new MouseoverPopupSettings(true); });
    }

    /// <summary>
    /// Sets the mouseover popup settings in the given Adaxes web interface configuration.
    /// </summary>
    public static void SetMouseoverPopups(IAdmObject admObject, MouseoverPopupSettings value)
    {
      // The same attribute name as in GetMouseoverPopups must be kept here.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIMouseoverPopupSettings", value);
    }

    /// <summary>
    /// Gets the quick select and filter settings in the given Adaxes web interface configuration.
    /// </summary>
    public static QuickSelectFilterSettings GetQuickSelectAndFilter(IAdmObject admObject)
    {
      // The factory uses the parameterless constructor, unlike the mouseover popup and theme
      // defaults.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIQuickSelectFilterSettings", () => { return new QuickSelectFilterSettings(); });
    }

    /// <summary>
    /// Sets the quick select and filter settings in the given Adaxes web interface configuration.
    /// </summary>
    public static void SetQuickSelectAndFilter(IAdmObject admObject, QuickSelectFilterSettings value)
    {
      // The same attribute name as in GetQuickSelectAndFilter must be kept here.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIQuickSelectFilterSettings", value);
    }


    /// <summary>
    /// Gets the design theme settings in the given Adaxes web interface configuration.
    /// </summary>
    public static ThemeSettings GetDesignThemeSettings(IAdmObject admObject)
    {
      // As with the mouseover popups, the default ThemeSettings is constructed with the argument
      // true.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        admObject, "adm-WebUIDesignThemeSettings", () => { return new ThemeSettings(true); });
    }

    /// <summary>
    /// Sets the design theme settings in the given Adaxes web interface configuration.
    /// </summary>
    public static void SetDesignThemeSettings(IAdmObject admObject, ThemeSettings value)
    {
      // The same attribute name as in GetDesignThemeSettings must be kept here.
      WebInterfaceCommonConfigHelper.SerializeValue(
        admObject, "adm-WebUIDesignThemeSettings", value);
    }

    /// <summary>
    /// Gets the idle sign out settings in the given Adaxes web interface configuration.
    /// </summary>
    public static IdleSignOutSettings GetIdleSignOut(IAdmObject obj)
    {
      // Apart from the parameter being named obj, this getter follows the same pattern as the
      // others.
      return WebInterfaceCommonConfigHelper.DeserializeValue(
        obj, "adm-WebUIIdleSignOut", () => { return new IdleSignOutSettings(); });
    }

    /// <summary>
    /// Sets the idle sign out settings in the given Adaxes web interface configuration.
    /// </summary>
    public static void SetIdleSignOut(IAdmObject obj, IdleSignOutSettings value)
    {
      // The same attribute name as in GetIdleSignOut must be kept here.
      WebInterfaceCommonConfigHelper.SerializeValue(
        obj, "adm-WebUIIdleSignOut", value);
    }
  }
}
