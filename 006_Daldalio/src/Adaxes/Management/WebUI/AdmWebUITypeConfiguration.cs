/*
 * Represents one Web interface type configuration as a directory object whose properties are read
 * and written through static helper classes, passing this instance along. Object creation and
 * modification are intercepted to check the object's name. Creation also supplies two values the
 * caller did not set: a new GUID as the type id, and a priority one step past the largest priority
 * found among the sibling type configurations. That largest priority comes from a one-level
 * directory search under the Web UI configuration container, sorted by adm-Priority in descending
 * order. Both changes are made to the queued property modifications before the base class writes
 * them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using IAbstractAdmWebUIConfiguration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUIConfiguration;
using AdmWebUITypeConfigurationPipelined = Daldalio.Adaxes.Management.WebUI.AdmWebUITypeConfigurationPipelined;

namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// Represents the configuration of a Web interface type.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Daldalio.Adaxes.Adsi.DirectoryComException.#ctor(System.String,System.Int32)", Justification = "Error strings handled by the store property in admin web UI.")]
    public class AdmWebUITypeConfiguration : AdmWebUIConfiguration, IAdmWebUITypeConfiguration2
    {
        #region Constants.

        /// <summary>
        /// Gap added to the largest existing priority when a new configuration is created without a
        /// usable priority. For example, if the siblings hold 10, 20 and 30, the new object gets
        /// 40.
        /// </summary>
        internal const int PriorityStep = 10;

        /// <summary>
        /// HRESULT attached to every DirectoryComException thrown by EnsureNameIsValid. The
        /// unchecked cast is needed because the literal is larger than int.MaxValue, so it is
        /// stored as a negative int.
        /// </summary>
        private const int InvalidCharacterErrorCode = unchecked((int)0x80005007);

        #endregion

        #region Creation.

        /// <summary>
        /// Initializes a new instance of the <see creg="AdmWebUITypeConfiguration"/> class.
        /// </summary>
        public AdmWebUITypeConfiguration()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see creg="AdmWebUITypeConfiguration"/> class
        /// from existing <see creg="AdmObjectInfo"/> and search result.
        /// </summary>
        /// <param name="objectInfo">The object info to create new instance from.</param>
        /// <param name="entry">A search result row to create new instance from.</param>
        public AdmWebUITypeConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see creg="AdmWebUITypeConfiguration"/> class
        /// from existing <see creg="AdmObjectInfo"/> and search result.
        /// </summary>
        /// <param name="objectInfo">The object info to create new instance from.</param>
        /// <param name="entry">A search result row to create new instance from.</param>
        /// <param name="isBuiltInConfiguration">Indicates is this instance relates to built-in configuration.</param>
        internal AdmWebUITypeConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry, bool isBuiltInConfiguration)
            : base(objectInfo, entry, isBuiltInConfiguration)
        {
        }

        #endregion

        #region IAdmWebUITypeConfiguration2 Members

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.WebUITypeId"/> property.
        /// </summary>
        public string WebUITypeId
        {
            // There is no setter. CreateObject writes the id once, when the object is first saved
            // and no id is queued yet.
            get { return AdmWebUITypeConfigurationHelper.GetWebUITypeId(this); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.Priority"/> property.
        /// </summary>
        public int Priority
        {
            get { return AdmWebUITypeConfigurationHelper.GetPriority(this); }
            set { AdmWebUITypeConfigurationHelper.SetPriority(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.DisplayName"/> property.
        /// </summary>
        public string DisplayName
        {
            get { return AdmWebUITypeConfigurationHelper.GetDisplayName(this); }
            set { AdmWebUITypeConfigurationHelper.SetDisplayName(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.AccessControlForUsers"/> property.
        /// </summary>
        public IAdmWebUIAccessControlSettings AccessControlForUsers
        {
            // The false flag is passed to the shared AdmWebUIConfigurationHelper by both the
            // getter and the setter, so they read and write the same access-control variant.
            get { return AdmWebUIConfigurationHelper.GetAccessControlSettings(this, false); }
            set { AdmWebUIConfigurationHelper.SetAccessControlSettings(this, false, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ComponentsSettings"/> property.
        /// </summary>
        public IAdmWebUIComponentsSettings ComponentsSettings
        {
            // Like the settings properties that follow, this one keeps no state in the class.
            // Every get and set goes straight to AdmWebUITypeConfigurationHelper with this
            // instance.
            get { return AdmWebUITypeConfigurationHelper.GetComponentsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetComponentsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.BrowsingAccountPasswordStatusSettings"/> property.
        /// </summary>
        public IAdmWebUIBrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingAccountPasswordStatusSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingAccountPasswordStatusSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.BrowsingUserImagesSettings"/> property.
        /// </summary>
        public IAdmWebUIBrowsingUserImagesSettings BrowsingUserImagesSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingUserImagesSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingUserImagesSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ManagementFormsViewsSettings"/> property.
        /// </summary>
        public IAdmWebUIManagementFormsViewsSettings ManagementFormsViewsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementFormsViewsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementFormsViewsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ManagementOperationsSettings"/> property.
        /// </summary>
        public IAdmWebUIManagementOperationsSettings ManagementOperationsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementOperationsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementOperationsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ManagementExecutionLogSettings"/> property.
        /// </summary>
        public IAdmWebUIManagementExecutionLogSettings ManagementExecutionLogSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetManagementExecutionLogSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetManagementExecutionLogSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ReportsEnabled"/> property.
        /// </summary>
        public bool ReportsEnabled
        {
            get { return AdmWebUITypeConfigurationHelper.GetReportsEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetReportsEnabled(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ReportsSettings"/> property.
        /// </summary>
        public IAdmWebUIReportsSettings ReportsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetReportsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetReportsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.SearchEnabled"/> property.
        /// </summary>
        public bool SearchEnabled
        {
            get { return AdmWebUITypeConfigurationHelper.GetSearchEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetSearchEnabled(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.SearchSettings"/> property.
        /// </summary>
        public IAdmWebUISearchSettings SearchSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetSearchSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetSearchSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.HomePageEnabled"/> property.
        /// </summary>
        public bool HomePageEnabled
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageEnabled(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.SignInUseCommonSettingsEnabled"/> property.
        /// </summary>
        public bool SignInUseCommonSettingsEnabled
        {
            get { return AdmWebUITypeConfigurationHelper.GetSignInUseCommonSettingsEnabled(this); }
            set { AdmWebUITypeConfigurationHelper.SetSignInUseCommonSettingsEnabled(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.BrowsingColumnsSettings"/> property.
        /// </summary>
        public IAdmWebUIBrowsingColumnsSettings BrowsingColumnsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingColumnsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingColumnsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.BrowsingNavigationSettings"/> property.
        /// </summary>
        public IAdmWebUIBrowsingNavigationSettings BrowsingNavigationSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingNavigationSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingNavigationSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.BrowsingFilterOptionsSettings"/> property.
        /// </summary>
        public IAdmWebUIBrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetBrowsingFilterOptionsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetBrowsingFilterOptionsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.HomePageHeaderSettings"/> property.
        /// </summary>
        public IAdmWebUIHomePageHeaderSettings HomePageHeaderSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageHeaderSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageHeaderSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.HomePageContentSettings"/> property.
        /// </summary>
        public IAdmWebUIHomePageContentSettings HomePageContentSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageContentSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageContentSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.HomePageCardsSettings"/> property.
        /// </summary>
        public IAdmWebUIHomePageCardsSettings HomePageCardsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageCardsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageCardsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.HomePageChartsSettings"/> property.
        /// </summary>
        public IAdmWebUIHomePageChartsSettings HomePageChartsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetHomePageChartsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetHomePageChartsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.ActionsSettings"/> property.
        /// </summary>
        public IAdmWebUIActionsSettings ActionsSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetActionsSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetActionsSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.MouseoverPopupSettings"/> property.
        /// </summary>
        public IAdmWebUIMouseoverPopupSettings MouseoverPopupSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetMouseoverPopupSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetMouseoverPopupSettings(this, value); }
        }

        /// <summary>
        /// See <see cref="IAdmWebUITypeConfiguration.QuickSelectFilterSettings"/> property.
        /// </summary>
        public IAdmWebUIQuickSelectFilterSettings QuickSelectFilterSettings
        {
            get { return AdmWebUITypeConfigurationHelper.GetQuickSelectFilterSettings(this); }
            set { AdmWebUITypeConfigurationHelper.SetQuickSelectFilterSettings(this, value); }
        }

        /// <summary>
        /// Validates that object implements <see cref="IAdmWebUITypeConfiguration2"/>.
        /// </summary>
        public void PingIAdmWebUITypeConfiguration2()
        {
        }
        #endregion

        /// <summary>
        /// Gets information about the type of this object.
        /// </summary>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            // All instances share the same static type information object.
            get { return AdmWebUITypeConfiguration.objectTypeInfo; }
        }

        /// <summary>
        /// Creates a pipelined object that this AdmObject represents in the management shell pipeline.
        /// </summary>
        /// <returns></returns>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // Wraps this instance for the management shell pipeline, using the pipelined type that
            // is also registered in objectTypeInfo.
            return new AdmWebUITypeConfigurationPipelined(this);
        }

        /// <summary>
        /// Creates an object in the directory using the specified <see cref="WritePropertiesContext"/>
        /// of modified object properties.
        /// </summary>
        /// <param name="writePropertiesContext">The <see cref="WritePropertiesContext"/>
        /// to create an object from.</param>
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            #region Argument Check

            if (writePropertiesContext == null)
                throw new ArgumentNullException("writePropertiesContext");
            #endregion

            // On creation the name comes from the leaf value of the object's DN, not from a queued
            // "name" property. It is checked before any property is added, so an invalid name
            // stops the create before a type id or priority is generated.
            EnsureNameIsValid(ObjectInfo.DN.Leaf.Value);

            //fill WebUITypeId
            if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-WebUITypeID"))
            {
                // A type id the caller already queued is kept. Otherwise a fresh GUID is written
                // as a 16-byte octet string, so each new configuration created without an explicit
                // id gets a distinct one.
                PropertyModification pm = new PropertyModification(
                    "adm-WebUITypeID",
                    ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { Guid.NewGuid().ToByteArray() });
                writePropertiesContext.PropertiesToWrite.Add("adm-WebUITypeID", pm);
            }

            //fill Priority
            bool priorityEmpty = false;

            // A priority counts as empty when it is not queued at all, or when it is queued with
            // the value -1.
            if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-Priority"))
            {
                priorityEmpty = true;
            }
            else
            {
                PropertyModification priority =
                    writePropertiesContext.PropertiesToWrite["adm-Priority"];

                try
                {
                    // If the queued value cannot be read as an int, the cast exception is
                    // swallowed. priorityEmpty then stays false and the queued value is written
                    // unchanged.
                    if (priority.GetValue<int>() == -1)
                    {
                        priorityEmpty = true;
                    }
                }
                catch (InvalidCastException)
                {
                }
            }

            if (priorityEmpty)
            {
                // For example, if the largest sibling priority is 25, the value written is 35. If
                // there are no siblings, it is 0 + 10 = 10.
                int priority = GetLowerestPriority();

                PropertyModification pm = new PropertyModification(
                    "adm-Priority",
                    ADSTYPEENUM.ADSTYPE_INTEGER,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { priority + PriorityStep });

                // The indexer is used instead of Add because the key may already hold the -1
                // modification, and Add would throw on a duplicate key.
                writePropertiesContext.PropertiesToWrite["adm-Priority"] = pm;
            }

            // Creates the object with the completed set of modifications, including any generated
            // id and priority.
            base.CreateObject(writePropertiesContext);
        }

        /// <summary>
        /// Modifies an object in the directory using the specified <see cref="WritePropertiesContext"/>
        /// of modified object properties.
        /// </summary>
        /// <param name="writePropertiesContext">The <see cref="WritePropertiesContext"/>
        /// to modify an object from.</param>
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            #region Argument Check

            if (writePropertiesContext == null)
                throw new ArgumentNullException("writePropertiesContext");
            #endregion

            PropertyModification nameProperty;

            // Only the caller's original modifications are inspected. A name is checked only when
            // it is an update carrying at least one value, so clearing or other operations on
            // "name" skip validation.
            if (writePropertiesContext.OriginalPropertiesToWrite.TryGetValue("name", out nameProperty)
                && (nameProperty.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                && (nameProperty.Values.Count > 0))
            {
                // Only the first value is validated, and it must be a string or the cast throws.
                EnsureNameIsValid((string)nameProperty.Values[0]);
            }

            base.ModifyObject(writePropertiesContext);
        }

        private static void EnsureNameIsValid(string value)
        {
            // Null and empty names are not rejected by this check.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // A leading or trailing dot is rejected. ".Sales" and "Sales." throw, while "Sal.es"
            // passes.
            if ((value[0] == '.') || (value[value.Length - 1] == '.'))
            {
                throw new DirectoryComException(ManagementStrings.WebUINameCannotStartWithDot, InvalidCharacterErrorCode);
            }

            // Each of these characters is rejected anywhere in the name. For example, "HR/IT" and
            // "A+B" both throw with the same error code.
            const string invalidChars = "\\/&?#%<>+";

            for (int i = 0; i < value.Length; ++i)
            {
                char ch = value[i];
                if (invalidChars.IndexOf(ch) != -1)
                {
                    throw new DirectoryComException(ManagementStrings.WebUINameCannotHaveInvalidChars, InvalidCharacterErrorCode);
                }
            }
        }

        private static int GetLowerestPriority()
        {
            // Returns the largest adm-Priority among the type configurations directly under the
            // configured container, or 0 when none can be read.
            DirectorySearcher searcher = new DirectorySearcher(null, false);

            searcher.SearchParameters.BaseObjectPath =
                WebUIConfigurationSettings.Instance.WebUIConfigurationContainerPath;
            searcher.SearchParameters.Filter = FilterBuilder.CreateObjectTypesFilter(
                new string[] { "adm-WebUITypeConfiguration" });
            // With a limit of one result and a descending sort on adm-Priority, only the entry
            // with the largest priority is returned.
            searcher.SearchParameters.SizeLimit = 1;
            searcher.SearchParameters.PropertiesToLoad.Add("adm-Priority");
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            // The one-level scope restricts the search to direct children of the container, so
            // nested objects do not affect the result.
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            searcher.SearchParameters.Sort = new AdmSortOption(
                "adm-Priority", AdmSortDirection.Descending);

            try
            {
                foreach (AdmSearchResult sr in searcher)
                {
                    // If the top entry has no adm-Priority value, 0 is returned and the new object
                    // gets priority 10.
                    if (!sr.Properties.Contains("adm-Priority"))
                    {
                        return 0;
                    }

                    // The first result is returned immediately. For siblings with priorities 10,
                    // 20 and 30, the sorted search yields 30.
                    return (int)sr.Properties["adm-Priority"].Value;
                }

                // An empty container yields 0, so the first type configuration created there gets
                // priority 10.
                return 0;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure during the search is turned into 0, so creation continues with
                // priority 10 instead of failing.
                return 0;
            }
        }

        #region Data members.

        /// <summary>
        /// Pairs the pipelined wrapper type with IAdmWebUITypeConfiguration as this object's type
        /// information. The result is returned by ObjectTypeInfo for every instance.
        /// </summary>
        private static AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmWebUITypeConfigurationPipelined),
            typeof(IAdmWebUITypeConfiguration));

        #endregion
    }
}
