/*
 * Reads and writes the web interface settings kept as attributes of a directory object. Most
 * settings are objects serialized to XML and stored in one string attribute each; an empty or
 * missing attribute yields a freshly built default object. SerializeValue and DeserializeValue
 * form the common path. Before writing, a settings container gets a context that turns type names
 * into type IDs. After reading, a context turns IDs back into names, builds report arguments and
 * gathers object references, then resolves those references in one batch. Translations use a
 * multi-valued attribute with one XML value per language, checked for missing or duplicate
 * languages and keys.
 */
using Daldalio.Adaxes.Management.WebInterface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Reports;
using System.Xml.Linq;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Management.WebUI
{
    internal static class AdmWebUIConfigurationHelper
    {
        /// <summary>
        /// HRESULT passed with every validation error thrown by SetTranslations; unchecked is
        /// required because the hex literal is above int.MaxValue.
        /// </summary>
        private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

        /// <summary>
        /// Passes true as the fallback value, so an object without the attribute is reported as
        /// enabled.
        /// </summary>
        public static bool GetEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(
                admObject, "adm-Enabled", true);
        }

        public static void SetEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-Enabled", value);
        }

        /// <summary>
        /// Tries, in order: the type configuration's own display name, a built-in name matched by
        /// type ID, then the leaf of the object's DN. Common sign-in objects always get the fixed
        /// built-in name.
        /// </summary>
        public static string BuildDisplayName(IAdmObject admObject)
        {
            if (admObject is Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration)
            {
                string configDisplayName = AdmWebUITypeConfigurationHelper.GetDisplayName(admObject);
                if (!string.IsNullOrEmpty(configDisplayName))
                    return configDisplayName;

                Guid? configId = AdsiHelper.GetGuidAttributeValue(
                    admObject, "adm-WebUITypeID", false);

                // A missing ID is a null Guid?, which compares unequal to all three built-in IDs,
                // so the method falls through to the DN leaf.
                if (configId == WebUIConfigurationConstants.AdminConfigurationId)
                    return BuiltinConfigStrings.WebUIDisplayNameAdministrator;
                if (configId == WebUIConfigurationConstants.HelpDeskConfigurationId)
                    return BuiltinConfigStrings.WebUIDisplayNameHelpDesk;
                if (configId == WebUIConfigurationConstants.SelfServiceConfigurationId)
                    return BuiltinConfigStrings.WebUIDisplayNameSelfService;

                return admObject.ObjectInfo.DN.Leaf.Value;
            }
            else if (admObject is Interop.Adsi.Management.WebUI.IAdmWebUICommonSignInConfiguration)
            {
                return BuiltinConfigStrings.WebUIDisplayNameCommonSignIn;
            }
            else
            {
                return admObject.ObjectInfo.DN.Leaf.Value;
            }
        }

        /// <summary>
        /// The SAML settings live in their own attribute and are attached to the auto-logon object
        /// after it is read, so both attributes are needed to rebuild the full settings.
        /// </summary>
        public static AdmWebUISignInAutoLogonSettings GetSignInAutoLogonSettings(
            IAdmObject admObject)
        {
            AdmWebUISignInAutoLogonSettings autoLogonSettings =
                DeserializeValue(
                    admObject,
                    "adm-WebUISignInAutoLogon",
                    () => { return new AdmWebUISignInAutoLogonSettings(); });

            // The SAML part is replaced on every call, even when the auto-logon XML also contained
            // it, and it defaults to a new object when its attribute is empty.
            autoLogonSettings.SamlSettings = DeserializeValue(
                admObject,
                "adm-WebUISignInSamlSettings",
                () => { return new AdmWebUISignInSamlSettings(); });

            return autoLogonSettings;
        }

        /// <summary>
        /// The auto-logon attribute is always written. The SAML attribute is touched only when the
        /// value also implements the second settings interface; otherwise it keeps its stored
        /// value.
        /// </summary>
        public static void SetCommonSignInAutoLogonSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUISignInAutoLogonSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUISignInAutoLogon",
                value);

            Interop.Adsi.Management.WebUI.IAdmWebUISignInAutoLogonSettings2 ext
                = value as Interop.Adsi.Management.WebUI.IAdmWebUISignInAutoLogonSettings2;
            if (ext != null)
            {
                // With no copy source, the SAML settings are serialized as XML; a null
                // SamlSettings clears the attribute through SerializeValue.
                if (string.IsNullOrEmpty(ext.CopySamlSettingsFrom))
                {
                    SerializeValue(
                        admObject,
                        "adm-WebUISignInSamlSettings",
                        ext.SamlSettings);
                }
                else
                {
                    // With a copy source set, that string itself is stored in the SAML attribute
                    // in place of serialized settings.
                    admObject.Put(
                        "adm-WebUISignInSamlSettings",
                        ext.CopySamlSettingsFrom);
                }
            }
        }

        /// <summary>
        /// Like the other getters, the generic type of DeserializeValue is inferred from the
        /// factory lambda, so the stored XML is read as that concrete class.
        /// </summary>
        public static AdmWebUISignInBruteForceProtectionSettings GetSignInBruteForceProtectionSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUISignInBruteForceProtection",
                () => { return new AdmWebUISignInBruteForceProtectionSettings(); });
        }

        public static void SetSignInBruteForceProtectionSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUISignInBruteForceProtectionSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUISignInBruteForceProtection",
                value);
        }

        public static AdmWebUISignInUsernameSettings GetSignInUsernameSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUISignInUsernameSettings",
                () => { return new AdmWebUISignInUsernameSettings(); });
        }

        public static void SetSignInUsernameSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUISignInUsernameSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUISignInUsernameSettings",
                value);
        }

        /// <summary>
        /// Returns the interface type, but the stored XML is still read as the concrete class that
        /// the factory lambda creates.
        /// </summary>
        public static Interop.Adsi.Management.WebUI.IAdmWebUISignInPageCustomizationSettings GetSignInPageCustomizationSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUISignInPageCustomization",
                () => { return new AdmWebUISignInPageCustomizationSettings(); });
        }

        public static void SetSignInPageCustomizationSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUISignInPageCustomizationSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUISignInPageCustomization",
                value);
        }

        /// <summary>
        /// The flag selects both the attribute and the concrete class. Web-server settings are read
        /// as AdmWebUIAccessControlSettings, and user settings are read as
        /// AdmWebUIAccessControlForUsersSettings.
        /// </summary>
        public static Interop.Adsi.Management.WebUI.IAdmWebUIAccessControlSettings GetAccessControlSettings(
            IAdmObject admObject,
            bool webServersAccessControl)
        {
            if (webServersAccessControl)
            {
                return DeserializeValue(
                    admObject,
                    "adm-WebUIAccessControlForWebServers",
                    () => { return new AdmWebUIAccessControlSettings(); });
            }
            else
            {
                return DeserializeValue(
                    admObject,
                    "adm-WebUIAccessControlForUsers",
                    () => { return new AdmWebUIAccessControlForUsersSettings(); });
            }
        }

        /// <summary>
        /// Chooses the attribute by the same flag the getter uses, so each value written here is
        /// read back from the matching attribute.
        /// </summary>
        public static void SetAccessControlSettings(
            IAdmObject admObject,
            bool webServersAccessControl,
            Interop.Adsi.Management.WebUI.IAdmWebUIAccessControlSettings value)
        {
            string propertyName =
                webServersAccessControl ?
                    "adm-WebUIAccessControlForWebServers" :
                    "adm-WebUIAccessControlForUsers";

            SerializeValue(
                admObject,
                propertyName,
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIPageFooterSettings GetPageFooterSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIPageFooter",
                () => { return new AdmWebUIPageFooterSettings(); });
        }

        public static void SetPageFooterSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIPageFooterSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIPageFooter",
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIPasswordSelfServiceSettings GetPasswordSelfServiceSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIPasswordSelfService",
                () => { return new AdmWebUIPasswordSelfServiceSettings(); });
        }

        public static void SetPasswordSelfServiceSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIPasswordSelfServiceSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIPasswordSelfService",
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIDesignLogoSettings GetDesignLogoSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIDesignLogo",
                () => { return new AdmWebUIDesignLogoSettings(); });
        }

        public static void SetDesignLogoSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIDesignLogoSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIDesignLogo",
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIDesignFaviconSettings GetDesignFaviconSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIDesignFavicon",
                () => { return new AdmWebUIDesignFaviconSettings(); });
        }

        public static void SetDesignFaviconSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIDesignFaviconSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIDesignFavicon",
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIDesignColorsSettings GetDesignColorsSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIDesignColors",
                () => { return new AdmWebUIDesignColorsSettings(); });
        }

        public static void SetDesignColorsSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIDesignColorsSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIDesignColors",
                value);
        }

        public static Interop.Adsi.Management.WebUI.IAdmWebUIHelpSupportLinkSettings GetHelpSupportLinkSettings(
            IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIHelpSupportLink",
                () => { return new AdmWebUIHelpSupportLinkSettings(); });
        }

        public static void SetHelpSupportLinkSettings(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIHelpSupportLinkSettings value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIHelpSupportLink",
                value);
        }

        /// <summary>
        /// The advanced parameters go through the same DeserializeValue path as the other settings
        /// objects, including the container hook when the type is a settings container.
        /// </summary>
        public static AdmWebUIAdvancedParameters GetAdvancedParameters(IAdmObject admObject)
        {
            return DeserializeValue(
                admObject,
                "adm-WebUIAdvancedParameters",
                () => { return new AdmWebUIAdvancedParameters(); });
        }

        public static void SetAdvancedParameters(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUIAdvancedParameters value)
        {
            SerializeValue(
                admObject,
                "adm-WebUIAdvancedParameters",
                value);
        }

        /// <summary>
        /// Returns an empty string when the attribute is absent; otherwise it returns the "D" form,
        /// 32 hex digits in five hyphenated groups such as 8-4-4-4-12.
        /// </summary>
        public static string GetInitialBuiltInConfigurationId(IAdmObject admObject)
        {
            Guid? value = AdsiHelper.GetGuidAttributeValue(
                admObject,
                "adm-BuiltinObjectGuid",
                false);

            if (value == null)
                return string.Empty;

            return value.Value.ToString("D", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty or null string clears the attribute. Any other string must parse as a Guid, or
        /// the Guid constructor throws a FormatException and nothing is written. The GUID is stored
        /// as its 16-byte array, which the getter turns back into text.
        /// </summary>
        public static void SetInitialBuiltInConfigurationId(IAdmObject admObject, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                admObject.Put(
                    "adm-BuiltinObjectGuid", null);
            }
            else
            {
                admObject.Put(
                    "adm-BuiltinObjectGuid",
                    new Guid(value).ToByteArray());
            }
        }

        /// <summary>
        /// Extension method shared by all settings getters. Default objects from the factory skip
        /// AfterDeserialization; only values actually read from XML get the container hook and
        /// reference resolution.
        /// </summary>
        public static T DeserializeValue<T>(
            this IAdmObject admObject, string propertyName, Func<T> defaultValueCreator)
        {
            string serializedValue = AdsiHelper.GetAttributeValue(
                admObject, propertyName, (string)null);
            if (string.IsNullOrEmpty(serializedValue))
                return defaultValueCreator();

            T objectInstance =
                XmlSerializationHelper.DeserializeObjectByXmlSerializer<T>(serializedValue);

            // Runs after the object has been fully read, so the container can see all its fields
            // and also the raw XML through the context.
            AfterDeserialization(admObject, serializedValue, objectInstance);

            return objectInstance;
        }

        /// <summary>
        /// A null value clears the attribute. Any other value first goes through
        /// BeforeSerialization, which runs on the same instance, so changes a container makes to
        /// itself happen before the XML is produced.
        /// </summary>
        public static void SerializeValue(this IAdmObject admObject, string propertyName, object value)
        {
            if (value == null)
            {
                admObject.Put(propertyName, null);
            }
            else
            {
                BeforeSerialization(value);

                string serializedValue =
                    XmlSerializationHelper.SerializeObjectByXmlSerializer(value);

                admObject.Put(propertyName, serializedValue);
            }
        }

        /// <summary>
        /// A missing attribute yields an empty array, not null. Each stored value is deserialized
        /// on its own as AdmWebUITranslation, without the container hooks used by DeserializeValue.
        /// </summary>
        public static Interop.Adsi.Management.WebUI.IAdmWebUITranslation[] GetTranslations(IAdmObject admObject)
        {
            string[] translationSerializedValues = AdsiHelper.GetAttributeValues<string>(
                admObject, "adm-WebUITranslations");

            if (translationSerializedValues == null)
                return new Interop.Adsi.Management.WebUI.IAdmWebUITranslation[0];

            List<Interop.Adsi.Management.WebUI.IAdmWebUITranslation> translations =
                new List<Interop.Adsi.Management.WebUI.IAdmWebUITranslation>(
                    translationSerializedValues.Length);

            foreach (var serializedValue in translationSerializedValues)
            {
                AdmWebUITranslation translation =
                    XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmWebUITranslation>(
                        serializedValue);

                translations.Add(translation);
            }

            return translations.ToArray();
        }

        /// <summary>
        /// Null or empty input clears the attribute. Otherwise every translation is checked before
        /// the single Put at the end, so a validation error leaves the attribute unchanged. Null
        /// entries are skipped, and if all entries are null, an empty array is written.
        /// </summary>
        public static void SetTranslations(
            IAdmObject admObject,
            Interop.Adsi.Management.WebUI.IAdmWebUITranslation[] translations)
        {
            if (translations == null || translations.Length == 0)
            {
                admObject.Put("adm-WebUITranslations", null);
            }
            else
            {
                HashSet<string> usedLanguages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                List<string> serializedValues = new List<string>(translations.Length);

                foreach (var translation in translations)
                {
                    if (translation == null)
                        continue; // Just ignore nulls

                    // Each remaining translation must name a language; an empty string counts as
                    // missing.
                    if (string.IsNullOrEmpty(translation.Language))
                    {
                        throw new DirectoryComException(
                            ManagementStrings.ErrorNoLanguageForTranslation,
                            E_ADS_BAD_PARAMETER);
                    }

                    // Languages are compared case-insensitively, so "en" followed by "EN" is
                    // rejected as a duplicate.
                    if (usedLanguages.Contains(translation.Language))
                    {
                        throw new DirectoryComException(
                            string.Format(CultureInfo.CurrentCulture,
                                ManagementStrings.ErrorMultipleTranslationsForLangTemplate,
                                translation.Language),
                            E_ADS_BAD_PARAMETER);
                    }

                    usedLanguages.Add(translation.Language);

                    if (translation.ResourceItems != null)
                    {
                        // Null resource items are removed from the caller's translation object
                        // itself, before its keys are checked. This change stays even if a later
                        // translation fails validation.
                        FilterNullResourceItems(translation);

                        // Keys need only be unique within one translation and are compared
                        // case-insensitively; the same key may appear in different languages.
                        HashSet<string> resourceKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                        foreach (var resourceItem in translation.ResourceItems)
                        {
                            if (string.IsNullOrEmpty(resourceItem.Key))
                            {
                                throw new DirectoryComException(
                                    string.Format(CultureInfo.CurrentCulture,
                                        ManagementStrings.ErrorResourceItemWithoutKeyTemplate,
                                        translation.Language),
                                    E_ADS_BAD_PARAMETER);
                            }

                            if (resourceKeys.Contains(resourceItem.Key))
                            {
                                throw new DirectoryComException(
                                    string.Format(CultureInfo.CurrentCulture,
                                        ManagementStrings.ErrorMultipleResourcesWithSameKeyTemplate,
                                        resourceItem.Key, translation.Language),
                                    E_ADS_BAD_PARAMETER);
                            }

                            resourceKeys.Add(resourceItem.Key);
                        }
                    }

                    // Each translation becomes its own attribute value, in input order, skipping
                    // the null entries.
                    string serializedValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(translation);
                    serializedValues.Add(serializedValue);
                }

                admObject.Put("adm-WebUITranslations", serializedValues.ToArray());
            }
        }

        /// <summary>
        /// Returns null for an empty report ID. Otherwise it builds arguments with no client
        /// context and a location scope holding one base object, which the scope itself creates.
        /// </summary>
        internal static AdmReportArguments CreateDefaultReportArguments(string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                return null;

            AdmReportArguments reportArguments = new AdmReportArguments(reportId, null);

            AdmReportScope reportScope = new AdmReportScope(
                Interop.Adsi.Reports.ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);
            Interop.Adsi.Reports.IAdmReportPredefinedObject obj = reportScope.CreateBaseObject();
            reportScope.BaseObjects = new Interop.Adsi.Reports.IAdmReportPredefinedObject[] { obj };

            reportArguments.Scope = reportScope;

            return reportArguments;
        }

        /// <summary>
        /// Rebuilds the array only when it holds at least one null. For example, [a, null, b] gets
        /// capacity 3 - 1 = 2 and ends as [a, b].
        /// </summary>
        private static void FilterNullResourceItems(Interop.Adsi.Management.WebUI.IAdmWebUITranslation translation)
        {
            if (translation.ResourceItems == null || translation.ResourceItems.Length == 0)
                return;

            // Returns without allocating when no item is null, leaving the original array in
            // place.
            if (translation.ResourceItems.All(x => x != null))
                return;

            List<Interop.Adsi.Management.WebUI.IAdmWebUITranslationItem> newResourceItems =
                new List<Interop.Adsi.Management.WebUI.IAdmWebUITranslationItem>(
                    translation.ResourceItems.Length - 1);

            foreach (var item in translation.ResourceItems)
            {
                if (item != null)
                {
                    newResourceItems.Add(item);
                }
            }

            translation.ResourceItems = newResourceItems.ToArray();
        }

        /// <summary>
        /// Only settings containers take part. Each call builds a new context, so the type lookup
        /// it holds is loaded at most once per serialized value.
        /// </summary>
        private static void BeforeSerialization(object objectToSerialize)
        {
            if (objectToSerialize == null)
                return;

            AdmWebUIConfigurationSettingsContainer container = objectToSerialize as AdmWebUIConfigurationSettingsContainer;
            if (container == null)
                return;

            BeforeSerializationContext context = new BeforeSerializationContext();
            container.BeforeSerialization(context);
        }

        /// <summary>
        /// The container hook runs first and registers object references on the context. Resolution
        /// then runs once for all of them, so they are looked up in one batch rather than one by
        /// one.
        /// </summary>
        private static void AfterDeserialization(
            IAdmObject admObject, string serializedValue, object deserializedObject)
        {
            if (deserializedObject == null)
                return;

            AdmWebUIConfigurationSettingsContainer container = deserializedObject as AdmWebUIConfigurationSettingsContainer;
            if (container == null)
                return;

            // The context holds the raw XML and the object's client context; CreateReportArguments
            // needs that client context to be non-null.
            AfterDeserializationContext context = new AfterDeserializationContext(
                serializedValue, admObject.ObjectInfo.ClientContext);

            container.AfterDeserialization(context);
            context.ResolveAdmObjectReferences();
        }

        /// <summary>
        /// Maps web interface type IDs to object names and back. Both maps are filled by one
        /// directory search on first use and are never refreshed for the life of the instance.
        /// </summary>
        private class WebUITypesLookup
        {
            private Dictionary<Guid, string> id2NameMap;

            private Dictionary<string, Guid> name2IdMap;

            public Guid? GetWebUITypeId(string name)
            {
                EnsureInitialized();

                Guid id;

                if (!name2IdMap.TryGetValue(name, out id))
                    return null;

                return id;
            }

            public string GetWebUITypeName(Guid id)
            {
                EnsureInitialized();

                string name;

                if (!id2NameMap.TryGetValue(id, out name))
                    return null;

                return name;
            }

            private void EnsureInitialized()
            {
                // Both maps stay null until the first lookup, so constructing a context never
                // touches the directory.
                if (id2NameMap != null && name2IdMap != null)
                    return;

                id2NameMap = new Dictionary<Guid, string>();
                // Names are matched case-insensitively, while IDs are matched by Guid value.
                name2IdMap = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

                // The search runs with a null client context and reads only the type ID attribute
                // of the objects found.
                DirectorySearcher dirSearcher = new DirectorySearcher((ClientContext)null, false);

                dirSearcher.SearchParameters.BaseObjectPath = WebUIConfigurationSettings.Instance.WebUIConfigurationContainerPath;

                dirSearcher.SearchParameters.Filter =
                    Ldap.FilterBuilder.CreateObjectTypeFilter("adm-WebUITypeConfiguration");

                dirSearcher.SearchParameters.PropertiesToLoad.Add("adm-WebUITypeID");
                // Looks only at direct children of the configuration container and never follows
                // referrals.
                dirSearcher.SearchParameters.ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                dirSearcher.SearchParameters.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

                foreach (AdmSearchResult result in dirSearcher)
                {
                    string name = result.Name;

                    // Results without a type ID are skipped, so they can't be found by name or by
                    // ID.
                    if (result.Properties.Contains("adm-WebUITypeID"))
                    {
                        // The value must be a 16-byte array. Any other length makes the Guid
                        // constructor throw, and a value that is not a byte array gives null and
                        // throws as well.
                        Guid id = new Guid((result.Properties["adm-WebUITypeID"].Value as byte[]));

                        // For a duplicate ID, the first result wins. A name already mapped keeps
                        // its first ID, though the second ID still maps back to that name.
                        if (!id2NameMap.ContainsKey(id))
                        {
                            id2NameMap.Add(id, name);

                            if (!name2IdMap.ContainsKey(name))
                            {
                                name2IdMap.Add(name, id);
                            }
                        }
                    }
                }
            }
        }

        private class BeforeSerializationContext : IBeforeSerializationContext
        {
            private WebUITypesLookup webUITypesLookup = new WebUITypesLookup();

            /// <summary>
            /// Turns a type name into its GUID string in "D" form. An empty value or a name not
            /// found is returned unchanged, so a string that is already an ID passes through as it
            /// is.
            /// </summary>
            public string ConvertToWebUITypeId(string nameOrId)
            {
                if (string.IsNullOrEmpty(nameOrId))
                    return nameOrId;

                Guid? id = webUITypesLookup.GetWebUITypeId(nameOrId);
                if (id == null)
                    return nameOrId;

                return id.Value.ToString("D", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Passed to a settings container after it is read. It collects the object references to
        /// resolve and serves ID-to-name conversion and report argument building while the
        /// container's hook runs.
        /// </summary>
        private class AfterDeserializationContext : IAfterDeserializationContext, WebInterface.IReportArgumentsBuilder
        {
            private readonly string serializedValue;
            private readonly ClientContext clientContext;
            private WebUITypesLookup webUITypesLookup = new WebUITypesLookup();
            /// <summary>
            /// Filled through the AddAdmObjectReferencesToResolve overloads during the container
            /// hook, and emptied by ResolveAdmObjectReferences.
            /// </summary>
            private readonly List<AdmObjectReference> admObjectReferencesToResolve = new List<AdmObjectReference>();

            public AfterDeserializationContext(string serializedValue, ClientContext clientContextArg)
            {
                this.serializedValue = serializedValue;
                this.clientContext = clientContextArg;
            }

            public string SerializedValue
            {
                get { return serializedValue; }
            }

            /// <summary>
            /// A null collection is ignored and null entries are skipped, so the resolver only ever
            /// gets non-null references.
            /// </summary>
            public void AddAdmObjectReferencesToResolve(ICollection<AdmObjectReference> items)
            {
                if (items == null)
                    return;

                foreach (AdmObjectReference admObjectReference in items)
                {
                    if (admObjectReference != null)
                    {
                        admObjectReferencesToResolve.Add(admObjectReference);
                    }
                }
            }

            public void AddAdmObjectReferencesToResolve(AdmObjectReference item)
            {
                if (item == null)
                    return;

                admObjectReferencesToResolve.Add(item);
            }

            /// <summary>
            /// Throws ArgumentNullException even for an empty report ID, and
            /// InvalidOperationException when the object gave no client context. An empty or
            /// missing element leaves the arguments at their defaults.
            /// </summary>
            public Interop.Adsi.Reports.IAdmReportArguments CreateReportArguments(string reportId, XElement reportArgumentsElement)
            {
                if (string.IsNullOrEmpty(reportId))
                    throw new ArgumentNullException("reportId");

                if (this.clientContext == null)
                {
                    throw new InvalidOperationException();
                }

                AdmReportArguments reportArguments = new AdmReportArguments(reportId, this.clientContext);

                if (reportArgumentsElement != null && !reportArgumentsElement.IsEmpty)
                {
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        // Save leaves the stream at its end, so the Seek is needed before reading,
                        // or the reader would find no content.
                        reportArgumentsElement.Save(outStream);
                        outStream.Seek(0, SeekOrigin.Begin);

                        // Comments and processing instructions are skipped, so ReadXml sees only
                        // element content.
                        XmlReaderSettings xrs = new XmlReaderSettings();
                        xrs.IgnoreComments = true;
                        xrs.IgnoreProcessingInstructions = true;

                        using (XmlReader reader = XmlReader.Create(outStream, xrs))
                        {
                            // Moves the reader onto the root element, since ReadXml would
                            // otherwise start on the XML declaration written by Save.
                            reader.MoveToContent();
                            reportArguments.ReadXml(reader);
                        }
                    }
                }

                return reportArguments;
            }

            /// <summary>
            /// Inverse of ConvertToWebUITypeId. Strings that do not parse as a GUID, and IDs with
            /// no matching type, are returned unchanged, so a name that was never converted
            /// survives the round trip.
            /// </summary>
            public string ConvertToWebUITypeName(string id)
            {
                if (string.IsNullOrEmpty(id))
                    return id;

                Guid guidValue;
                if (!Guid.TryParse(id, out guidValue))
                    return id;

                string name = webUITypesLookup.GetWebUITypeName(guidValue);
                if (string.IsNullOrEmpty(name))
                    return id;

                return name;
            }

            /// <summary>
            /// Resolves all collected references in a first pass. Any reference still without a
            /// SearchResult is tried again under the business units container path. The list is
            /// then cleared, so a second call resolves nothing again.
            /// </summary>
            public void ResolveAdmObjectReferences()
            {
                if (admObjectReferencesToResolve.Count < 1)
                    return;

                AdmObjectReferenceResolver.Instance.ResolveObjectReferences(admObjectReferencesToResolve);

                List<AdmObjectReference> unresolvedReferences = new List<AdmObjectReference>();

                foreach (AdmObjectReference admObjectReference in admObjectReferencesToResolve)
                {
                    // A null SearchResult after the first pass marks a reference as unresolved,
                    // and only these go to the second lookup.
                    if (admObjectReference.SearchResult == null)
                        unresolvedReferences.Add(admObjectReference);
                }

                if (unresolvedReferences.Count > 0)
                {
                    AdmObjectReferenceResolver.Instance.ResolveObjectReferences(
                        BackendInfo.Current.ReplicatedPartition.BusinessUnitsContainerPath,
                        unresolvedReferences);

                    unresolvedReferences.Clear();
                }

                admObjectReferencesToResolve.Clear();
            }
        }
    }
}
