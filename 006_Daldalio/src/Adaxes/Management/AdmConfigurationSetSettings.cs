using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Licensing;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Represents the configuration set settings object.
    /// </summary>
    public class AdmConfigurationSetSettings : AdmContainer, IAdmConfigurationSetSettings3, IAdmUnmanagedAccountsInfo, IAdmAttributeAliasesOps, IAdmAttributeFriendlyNamesOps, IConfigurationSetAdminManager, IAdmConfigObjectJson
    {
        #region Public Instance Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmConfigurationSetSettings"/> class.
        /// </summary>
        public AdmConfigurationSetSettings()
        {
        }

        /// <summary>
        /// Builds the object from already fetched directory data instead of binding to it later.
        /// </summary>
        public AdmConfigurationSetSettings(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        #endregion // Public Instance Constructors

        private AdmConfigurationSetAdmistratorManager adminManager;

        public IAdmConfigurationSetAdministratorManager AdministratorManager
        {
            // Created on first access and reused for the lifetime of this object; the lazy
            // assignment is not synchronized, so concurrent first calls may each build a manager.
            get { return adminManager ?? (adminManager = new AdmConfigurationSetAdmistratorManager(this)); }
        }

        #region Public Instance Methods

        /// <summary>
        /// Returns array of DNS host names for servers that are hosting Adaxes services.
        /// </summary>
        /// <returns>Array of DNS host names.</returns>
        /// <remarks>
        /// IMPORTANT NOTE to implementation of the .NET-based version of the method:
        /// this method is not supposed to be a part of framework as it uses
        /// internal objects. Coded here to preserve existing functionality
        /// </remarks>
        public string[] GetServicesDnsHostNames()
        {
            // Static lookup that does not depend on this instance's data.
            return AdmConfigurationSetSettingsHelper.GetServicesDnsHostNames();
        }

        /// <summary>
        /// IAdmConfigurationSetSettings2 interface.
        /// </summary>
        /// <remarks>Used to check if the core library version supports this interface.</remarks>
        public void PingIAdmConfigurationSetSettings2()
        {
        }

        /// <summary>
        /// Gets a flag indicating whether Adaxes configuration is licensed.
        /// </summary>
        public bool IsLicenseActivated
        {
            get
            {
                // Evaluated on each access; the property caches nothing itself.
                return AdmConfigurationSetSettingsHelper.IsLicenseActivated(this);
            }
        }

        public void SetLicense(object licenseArg)
        {
            byte[] licenseInfo;
            if (licenseArg == null)
            {
                // A null argument is stored as a one-byte blob rather than cleared, so the
                // attribute always holds a value after this call; the byte's content is not
                // otherwise set and stays zero.
                licenseInfo = new byte[1]; // not %NULL, but even one byte blob
            }
            else
            {
                // Any non-null argument that is not a byte array is rejected; no conversion from
                // other types is attempted.
                licenseInfo = licenseArg as byte[];
                if (licenseInfo == null)
                {
                    throw new InvalidCastException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorInvalidCastTemplate,
                            licenseArg.GetType(),
                            typeof(byte[])));
                }
            }

            // Steps are ordered: the blob is written and committed before the cached licence state
            // is reset and listeners are notified, so anything re-reading the licence after the
            // notification sees the new value.
            Put("adm-LicenseInfo", licenseInfo);
            // Only the licence attribute is committed here, so other pending property changes on
            // this object are not flushed by this call.
            SetInfoEx(new[] { "adm-LicenseInfo" });
            // Cached licence state is cleared so the next check reads the newly stored blob
            // instead of the previous result.
            AdmProductInfo.ResetLicenseState();
            LicenseVerifier.OnLicenseChanged();
        }

        public void PingIAdmConfigurationSetSettings3()
        {
        }

        /// <summary>
        /// Adds an administrator to this configuration set.
        /// </summary>
        /// <param name="trusteeSid">The SID of the trustee to add.</param>
        public void AddAdministrator(byte[] trusteeSid)
        {
            // The SID is checked only for null; its length and format are passed to the directory
            // unvalidated.
            if (trusteeSid == null)
            {
                throw new ArgumentNullException(nameof(trusteeSid));
            }

            var connector = GetDirectoryConnector();

            // Appending modifies only the administrators attribute and leaves existing values in
            // place, so callers add one SID without rewriting the whole list.
            var modification = new PropertyModification(
                "adm-ConfigurationSetAdministratorsSid",
                ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                new object[] { trusteeSid });

            var operationContext = CreateConnectorOperationContext();

            // The change goes straight through the directory connector for this object's path, not
            // through Put/SetInfo, so it bypasses this object's property cache and the cache
            // resets done in ModifyObject.
            connector.ModifyObject(ObjectInfo.Path, new[] { modification }, operationContext);
        }

        /// <summary>
        /// Removes an administrator from this configuration set.
        /// </summary>
        /// <param name="trusteeSid">The SID of the trustee to remove.</param>
        public void RemoveAdministrator(byte[] trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException(nameof(trusteeSid));
            }

            var connector = GetDirectoryConnector();

            // Delete removes just this SID value from the administrators attribute; other values
            // are kept.
            var modification = new PropertyModification(
                "adm-ConfigurationSetAdministratorsSid",
                ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                new object[] { trusteeSid });

            var operationContext = CreateConnectorOperationContext();

            // Like AddAdministrator, this writes directly through the connector and does not
            // refresh this object's cached properties.
            connector.ModifyObject(ObjectInfo.Path, new[] { modification }, operationContext);
        }

        #endregion

        #region Implementation of IAdmUnmanagedAccountsInfo

        /// <summary>
        /// Determines whether the specified account SID is in list of unmanaged accounts.
        /// </summary>
        /// <param name="accountSidArg">The account SID to check, as an SID string in binary or SDDL format.</param>
        /// <returns><c>true</c> if SID is in the list of unmanaged accounts; otherwise, <c>false</c>.</returns>
        /// <feature status="obsolete"/>
        /// <remarks>
        /// <para>
        /// This method is obsolete. Consider using <see cref="IAdmSecurity.IsUnmanagedAccount2"/> instead.
        /// The method accepts a user SID as string in binary (such as "0x01020304...") or SDDL format (such as "S-1-4-56-7890") format;
        /// throws <see cref="ArgumentException"/> if the specified SID is neither in binary nor SDDL format.
        /// </para>
        /// </remarks>
        /// <seealso cref="IAdmSecurity.IsUnmanagedAccount2"/>
        public bool IsUnmanagedAccount(string accountSidArg)
        {
            return AdmConfigurationSetSettingsHelper.IsUnmanagedAccount(this, accountSidArg);
        }

        /// <summary>
        /// Retrieves list of unmanaged accounts.
        /// </summary>
        /// <param name="propertiesToFetchArg">The properties to fetch, or null to fetch all properties.</param>
        /// <returns>Returns list of unmanaged accounts.</returns>
        /// <feature status="obsolete"/>
        /// <remarks>
        /// <para>
        /// This method is obsolete, use <see cref="IAdmConfigurationSetSettings.GetUnmanagedAccounts2"/> instead.
        /// </para>
        /// </remarks>
        /// <seealso cref="IAdmConfigurationSetSettings.GetUnmanagedAccounts2"/>
        public IAdmKeyValuePair[] GetUnmanagedAccounts(string[] propertiesToFetchArg)
        {
            return AdmConfigurationSetSettingsHelper.GetUnmanagedAccounts(this, propertiesToFetchArg);
        }

        /// <summary>
        /// Sets list of unmanaged accounts.
        /// </summary>
        /// <param name="unmanagedAccountSidsArg">Specifies array of unmanaged accounts.</param>
        /// <feature status="obsolete"/>
        /// <remarks>
        /// <para>
        /// This method is obsolete. Consider using <see cref="IAdmConfigurationSetSettings.SetUnmanagedAccounts2(string[], ADM_GETNAMETYPE_ENUM?, bool?)" /> instead.
        /// The method accepts user SID as a string in one of the following formats: binary (such as "0x01020304...") or SDDL (such as "S-1-4-56-7890");
        /// throws ArgumentException if the specified SID is neither in binary nor SDDL format.
        /// </para>
        /// If any of the SIDs is invalid or could not be resolved to the security identifier, throws
        /// AdmUnresolvedAccountSidException which contains the account name of the unresolved SID.
        /// </remarks>
        /// <seealso cref="IAdmConfigurationSetSettings.SetUnmanagedAccounts2(string[], ADM_GETNAMETYPE_ENUM?, bool?)"/>
        public void SetUnmanagedAccounts(string[] unmanagedAccountSidsArg)
        {
            AdmConfigurationSetSettingsHelper.SetUnmanagedAccounts(this, unmanagedAccountSidsArg);
        }

        /// <summary>
        /// IAdmUnmanagedAccountsInfo interface.
        /// </summary>
        /// <remarks>Used to check if the core library version supports this interface.</remarks>
        public void PingIAdmUnmanagedAccountsInfo()
        {
        }

        #endregion // Implementation of IAdmUnmanagedAccountsInfo

        #region Implementation of IAdmAttributeAliasesOps

        /// <summary>
        /// Retrieves the list of attribute aliases.
        /// </summary>
        /// <param name="modeArg">The retrieval mode.</param>
        /// <returns>Returns the list of attribute aliases.</returns>
        public IAdmAttributeAlias[] GetAliases(ADM_GETATTRALIASMODE_ENUM modeArg)
        {
            return AdmConfigurationSetSettingsHelper.GetAliases(this, modeArg);
        }

        /// <summary>
        /// Sets the list of attribute aliases.
        /// </summary>
        /// <param name="userDefinedAliasesArg">The list of attribute aliases.</param>
        public void SetAliases(IAdmAttributeAlias[] userDefinedAliasesArg)
        {
            AdmConfigurationSetSettingsHelper.SetAliases(this, userDefinedAliasesArg);
        }

        /// <summary>
        /// IAdmAttributeAliasesOps interface.
        /// </summary>
        /// <remarks>Used to check if the core library version supports this interface.</remarks>
        public void PingIAdmAttributeAliasesOps()
        {
        }

        #endregion // Implementation of IAdmAttributeAliasesOps

        #region Implementation of IAdmAttributeFriendlyNamesOps

        /// <summary>
        /// Retrieves the languages supported by friendly names feature.
        /// </summary>
        /// <returns>Returns the array of language codes.</returns>
        public String[] GetLanguages()
        {
            return AdmConfigurationSetSettingsHelper.GetLanguages(this);
        }

        /// <summary>
        /// Retrieves attribute's friendly names and descriptions.
        /// </summary>
        /// <param name="languageArg">Language code to retrieve friendly names and descriptions on.</param>
        /// <param name="modeArg">The retrieval mode.</param>
        /// <returns>Returns the attribute's friendly names and descriptions.</returns>
        public IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(String languageArg, ADM_GETATTRFRIENDLYNAMESMODE_ENUM modeArg)
        {
            // The language is validated before any read, so an unsupported code fails before the
            // directory is touched.
            AdmConfigurationSetSettingsHelper.ValidateFriendlyNamesLanguage(languageArg);
            return AdmConfigurationSetSettingsHelper.GetAttributeFriendlyNames(this, languageArg, modeArg);
        }

        /// <summary>
        /// Sets attribute's friendly names and descriptions.
        /// </summary>
        /// <param name="languageArg">Language code to set friendly names and descriptions on.</param>
        /// <param name="userDefAttributeFriendlyNamesArg">Array of user-defined pairs of attribute name and friendly name.</param>
        public void SetAttributeFriendlyNames(String languageArg, IAdmAttributeFriendlyNames[] userDefAttributeFriendlyNamesArg)
        {
            // Validated before writing so friendly names are never stored under an unsupported
            // language code.
            AdmConfigurationSetSettingsHelper.ValidateFriendlyNamesLanguage(languageArg);
            AdmConfigurationSetSettingsHelper.SetAttributeFriendlyNames(this, languageArg, userDefAttributeFriendlyNamesArg);
        }

        /// <summary>
        /// IAdmAttributeFriendlyNamesOps interface.
        /// </summary>
        /// <remarks>Used to check if the core library version supports this interface.</remarks>
        public void PingIAdmAttributeFriendlyNamesOps()
        {
        }

        #endregion // Implementation of IAdmAttributeFriendlyNamesOps

        #region Implementation of IAdmConfigObjectJson

        /// <summary>
        /// Returns a JSON string from this object's attributes.
        /// </summary>
        /// <param name="paramsJsonArg">Optional parameters specifying rules of
        /// message generation as JSON string.</param>
        /// <returns>Returns a JSON string with specified object's attributes.</returns>
        public string ToJson(string paramsJsonArg)
        {
            return AdmConfigurationSetSettingsHelper.ToJson(this, paramsJsonArg);
        }

        /// <summary>
        /// Stores object attributes based on the specified JSON string.
        /// </summary>
        /// <param name="paramsJsonArg">Optional JSON parameters string that
        /// specifies rules of storing object's attributes.</param>
        /// <param name="dataJsonArg">JSON string with the source data.</param>
        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            AdmConfigurationSetSettingsHelper.FromJson(this, paramsJsonArg, dataJsonArg);
        }

        #endregion // Implementation of IAdmConfigObjectJson

        #region Properties

        internal static AdsPath ConfigurationSetSettingsPath
        {
            get { return configurationSetSettingsPath.Value; }
        }
        /// <summary>
        /// Resolved once, on first use, from the replicated partition path; later changes to
        /// backend info do not affect the cached path.
        /// </summary>
        private static readonly Lazy<AdsPath> configurationSetSettingsPath =
            new Lazy<AdsPath>(
                delegate { return BackendInfo.Instance.ReplicatedPartition.PartitionPath.CreateChildPath("CN=ConfigurationSetSettings"); });

        internal static AdsPath MailSettingsObjectPath
        {
            get { return mailSettingsObjectPath.Value; }
        }
        /// <summary>
        /// Derived from the settings path, so the first access also resolves the settings path.
        /// </summary>
        private static readonly Lazy<AdsPath> mailSettingsObjectPath =
            new Lazy<AdsPath>(
                delegate { return ConfigurationSetSettingsPath.CreateChildPath("CN=Mail Settings"); });


        #endregion

        #region Protected Instance Methods

        /// <summary>
        /// Writes for this object run through the settings-specific pipelined object.
        /// </summary>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmConfigurationSetSettingsPipelined(this);
        }

        /// <summary>
        /// Invalidates process-wide caches after a successful base write whenever aliases or
        /// friendly names were among the properties written.
        /// </summary>
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            if (writePropertiesContext == null)
            {
                throw new ArgumentNullException(nameof(writePropertiesContext));
            }

            // The base write runs first; if it throws, the caches below are left intact because
            // nothing was stored.
            base.ModifyObject(writePropertiesContext);

            // The original set of properties to write is checked, so the cache is reset whenever
            // the caller asked to write aliases, whatever the pipeline did to that set afterwards.
            if (writePropertiesContext.OriginalPropertiesToWrite.ContainsKey("adm-AttributeAliases"))
            {
                AttributeAliasCache.Instance.ResetCache();
            }

            // Friendly names have their own cache, reset independently of the alias cache.
            if (writePropertiesContext.OriginalPropertiesToWrite.ContainsKey("adm-AttributeFriendlyNames"))
            {
                AttributeFriendlyNamesCache.Instance.ResetCache();
            }
        }

        #endregion // Protected Instance Methods

        #region Private Static Fields

        /// <summary>
        /// Shared by all instances; pairs the pipelined implementation type with the settings
        /// interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo
            = new AdmObjectTypeInfo(
                typeof(AdmConfigurationSetSettingsPipelined),
                typeof(IAdmConfigurationSetSettings));

        #endregion // Private Static Fields

        #region Overridden Methods


        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return AdmConfigurationSetSettings.objectTypeInfo;
            }
        }


        #endregion // Overridden Methods
    }
}
