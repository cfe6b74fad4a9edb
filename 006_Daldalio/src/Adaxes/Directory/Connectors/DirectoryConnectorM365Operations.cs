using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Code snippet to move common M365 functionality from the on-premise and cloud connectors into 
    /// a common location for more commonization and to save on code entrophy.
    /// </summary>
    /// <typeparam name="TConnector">
    /// The connector type the M365 code is for.
    /// </typeparam>
    internal abstract class DirectoryConnectorM365Operations<TConnector>
        : IDirectoryConnectorM365Operations
        where TConnector : IDirectoryConnector
    {
        /// <summary>
        /// Win32 code reported as the HRESULT of every configuration-level failure in this class,
        /// so callers can treat a rejected M365 change the same way as a directory that refuses the
        /// operation.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        private readonly TConnector connector;
        private readonly IM365ApiFactory apiFactory;
        private readonly IMailerFactory mailerFactory;

        /// <see cref="IDirectoryConnectorM365Operations.GetM365ObjectId(AdsPath, Func{bool, M365Tenant}, DirectoryConnectorOperationContext)" />
        public abstract Guid? GetM365ObjectId(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context);
        /// <see cref="IDirectoryConnectorM365Operations.RevokeM365SignInSessions(AdsPath, Func{bool, M365Tenant}, DirectoryConnectorOperationContext)" />
        public abstract void RevokeM365SignInSessions(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context);
        /// <see cref="IDirectoryConnectorM365Operations.ResetM365Mfa(AdsPath, Func{bool, M365Tenant}, DirectoryConnectorOperationContext)" />
        public abstract void ResetM365Mfa(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context);

        /// <summary>
        /// Implements the abstract <see cref="IDirectoryConnectorM365Operations.GetAccountInfo(AdsPath, M365Tenant, DirectoryConnectorOperationContext)"/> method,
        /// retrieving the M365 account info for the specified object, applying the recent modifications (if any) via <see cref="M365AccountPropertyRecentModificationCache.ApplyModifications"/>.
        /// </summary>
        /// <param name="objectPath">
        /// The AD path of the object to get M365 properties for.
        /// </param>
        /// <param name="tenant">
        /// Tenant that is associated with the object.
        /// </param>
        /// <param name="context">
        /// The <see cref="DirectoryConnectorOperationContext" /> to use during the operation. Must not be null.
        /// </param>
        /// <returns>
        /// Retrieved M365 account info.
        /// </returns>
        /// <exception cref="Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException">
        /// Thrown on any errors preventing M365 account data retrieval.
        /// </exception>
        public M365AccountInfo GetAccountInfo(
            AdsPath objectPath, M365Tenant tenant, DirectoryConnectorOperationContext context)
        {
            // Derived connectors may return null when the object has no M365 account; the
            // recent-modification overlay is then skipped and null is passed through.
            M365AccountInfo info = GetAccountInfoCore(objectPath, tenant, context);
            if (info != null)
            {
                // M365 has eventual consistency, i.e. some time may pass until modifications
                // are visible in the GET request. To avoid failures caused by stale data caching,
                // apply the recent modifications, if any.
                info = M365AccountPropertyRecentModificationCache.Instance.ApplyModifications(info);
            }
            return info;
        }

        /// <summary>
        /// Implements the abstract <see cref="IDirectoryConnectorM365Operations.SetProperties(AdsPath, AdmM365AccountProperties, M365Tenant, DirectoryConnectorOperationContext)"/> method,
        /// setting the M365 account properties of the given object, saving the request as a recent
        /// modification (for the next <see cref="GetAccountInfo"/> call(s)).
        /// </summary>
        /// <param name="objectPath">
        /// The AD path of the object to get M365 properties for.
        /// </param>
        /// <param name="properties">
        /// New properties values to set.
        /// </param>
        /// <param name="tenant">
        /// Tenant that is associated with the object.
        /// </param>
        /// <param name="context">
        /// The <see cref="DirectoryConnectorOperationContext" /> to use during the operation. Must not be null.
        /// </param>
        /// <returns>
        /// Indicates whether the license and/or service assignments changed.
        /// </returns>
        /// <exception cref="Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException">
        /// Thrown on any errors preventing setting the M365 properties.
        /// </exception>
        public SetM365AccountPropertiesResult SetProperties(
            AdsPath objectPath,
            AdmM365AccountProperties properties,
            M365Tenant tenant,
            DirectoryConnectorOperationContext context)
        {
            // The result must carry the object id, because the cache entry saved next is keyed by
            // it, not by the AD path.
            SetM365AccountPropertiesResult setResult = SetPropertiesCore(objectPath, properties, tenant, context);
            // Remember the modification for some time, to apply to further GetAccountInfo results,
            // because the GET request may still return stale data immediately after the modification
            M365AccountPropertyRecentModificationCache.Instance.SaveModification(
                setResult.ObjectId, properties, tenant, setResult.AreLicensesChanged);
            return setResult;
        }

        protected abstract M365AccountInfo GetAccountInfoCore(
            AdsPath objectPath, M365Tenant tenant, DirectoryConnectorOperationContext context);

        /// <summary>
        /// The abstract implementation of the <see cref="IDirectoryConnectorM365Operations.SetProperties" /> method,
        /// implemented in the derived connectors to save the actual M365 properties.
        /// </summary>
        /// <param name="objectPath">
        /// The AD path of the object to get M365 properties for.
        /// </param>
        /// <param name="properties">
        /// New properties values to set.
        /// </param>
        /// <param name="tenant">
        /// Tenant that is associated with the object.
        /// </param>
        /// <param name="context">
        /// The <see cref="DirectoryConnectorOperationContext" /> to use during the operation. Must not be null.
        /// </param>
        /// <returns>
        /// Indicates whether the license and/or service assignments changed.
        /// </returns>
        protected abstract SetM365AccountPropertiesResult SetPropertiesCore(
            AdsPath objectPath,
            AdmM365AccountProperties properties,
            M365Tenant tenant,
            DirectoryConnectorOperationContext context);

        /// <summary>Initializes the base connector operations instance.</summary>
        /// <param name="connector">
        /// The connector.  Will be saved in the Connector field.
        /// </param>
        /// <param name="apiFactory">
        /// The IM365API factory.  Will be saved in the ApiFactory field.
        /// </param>
        /// <param name="mailerFactory">
        /// The mail factory.  Will be saved in the MailerFactory field.
        /// </param>
        protected DirectoryConnectorM365Operations(
            TConnector connector, IM365ApiFactory apiFactory, IMailerFactory mailerFactory)
        {
            this.connector = connector;
            this.apiFactory = apiFactory;
            this.mailerFactory = mailerFactory;
        }

        /// <summary>The connector these operations are for.</summary>
        protected TConnector Connector
        {
            get { return connector; }
        }

        protected IM365ApiFactory ApiFactory
        {
            get { return apiFactory; }
        }

        protected IMailerFactory MailerFactory
        {
            get { return mailerFactory; }
        }

        /// <summary>
        ///   Modifies an M365 user account by applying property modifications.
        /// </summary>
        /// <param name="objectPath">
        ///   The AD path for the object being modified.
        /// </param>
        /// <param name="accountInfo">
        ///   Account information about the M365 user account being modified.
        /// </param>
        /// <param name="properties">
        ///   Full collection of license modifications.
        /// </param>
        /// <param name="tenant">
        ///   The M365 tenant that is associated with the object being modified.
        /// </param>
        /// <param name="context">
        /// The <see cref="DirectoryConnectorOperationContext" /> to use during the operation. Must not be null.
        /// </param>
        /// <param name="areLicensesChanged">
        /// Indicates whether licenses or services were also modified.
        /// </param>
        protected void ModifyM365User(
            AdsPath objectPath,
            M365AccountInfo accountInfo,
            AdmM365AccountProperties properties,
            M365Tenant tenant,
            DirectoryConnectorOperationContext context,
            out bool areLicensesChanged)
        {
            // Must run before the account and license updates below, because it rewrites
            // properties.LicenseList and clears RevokeAllLicenses in place, and
            // CreateSkuModifications reads that rewritten list.
            DirectoryConnectorM365Operations<TConnector>.NormalizeLicenseModifications(properties, accountInfo);

            // Account properties
            var accountProperties = CreateUpdateM365UserAccountProperties(objectPath, accountInfo, properties, tenant, context);
            var api = CreateM365Api(tenant);
            using (api)
            {
                try
                {
                    // Account properties are sent before licenses, so a rejected account update
                    // throws before any license is touched.
                    api.UpdateUserAccount(accountInfo.ObjectId, accountProperties);
                }
                catch (M365Exception ex)
                {
                    // Some errors, such as mail nickname duplication, are returned in the form of 400 HTTP code.
                    // Throw an error that will be detected by HandleM365ConfigurationException
                    // and converted into a descriptive error message.
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Microsoft365Strings.ErrorModifyO365AccountTemplate,
                            ex.Message),
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }

                // Licenses and services
                var skuModifications = DirectoryConnectorM365Operations<TConnector>.CreateSkuModifications(tenant, accountInfo.Licenses, properties.Licenses);
                // areLicensesChanged is assigned only on this path; any exception above leaves the
                // out value unset for the caller.
                areLicensesChanged = api.SetUserAccountLicenses(
                    accountInfo.ObjectId, skuModifications);
            }
        }

        /// <summary>
        ///   Creates a <see cref="UpdateM365UserAccountProperties"/> instance from an <see cref="AdmM365AccountProperties"/>
        ///   instance.
        /// </summary>
        /// <param name="objectPath">
        /// The AD path for the object that's being created/modified.
        /// </param>
        /// <param name="accountInfo">
        /// Account info for the object being modified, or <c>null</c> if this is a creation operation.
        /// </param>
        /// <param name="properties">
        /// The properties that are being set.
        /// </param>
        /// <param name="tenant">
        /// The tenant whose settings will be used to create the Api.
        /// </param>
        /// <param name="context">
        /// The <see cref="DirectoryConnectorOperationContext" /> to use during the operation. Must not be null.
        /// </param>
        /// <returns>
        /// New <see cref="UpdateM365UserAccountProperties"/> instance for use in M365 API calls.
        /// </returns>
        protected virtual UpdateM365UserAccountProperties CreateUpdateM365UserAccountProperties(
            AdsPath objectPath,
            M365AccountInfo accountInfo,
            AdmM365AccountProperties properties,
            M365Tenant tenant,
            DirectoryConnectorOperationContext context)
        {
            UpdateM365UserAccountProperties updateProperties = new UpdateM365UserAccountProperties();

            // Only fields whose modification flag is set are copied; unset fields stay null so the
            // update request leaves them alone.
            if (properties.LocationModificationEnabled)
            {
                updateProperties.Location = properties.Location;
            }
            if (properties.SignInBlockedModificationEnabled)
            {
                updateProperties.SignInBlocked = properties.SignInBlocked;
            }

            return updateProperties;
        }

        /// <summary>
        /// Creates an M365 API with parameters from the specified tenant.
        /// </summary>
        /// <param name="tenant">
        /// The tenant whose settings will be used.
        /// </param>
        /// <returns>
        /// New M365 API using the settings from the specified tenant.
        /// </returns>
        protected virtual IM365Api CreateM365Api(M365Tenant tenant)
        {
            return ApiFactory.CreateApi(tenant.GetApiParameters());
        }

        /// <summary>
        /// Builds an array of M365 SKU license assignment modifications by applying modifications from M365 properties.
        /// </summary>
        /// <param name="associatedTenant">
        ///   The tenant that is associated with the object being modified.
        /// </param>
        /// <param name="currentlyAssignedLicenses">
        /// Licenses that are currently assigned to the user.
        /// </param>
        /// <param name="admLicenses">
        ///   The SKU license collection after modifications.
        /// </param>
        /// <returns>
        /// The array of SKU license modifications.
        /// </returns>
        protected static M365LicenseAssignmentModification[] CreateSkuModifications(
            M365Tenant associatedTenant,
            IList<M365UserLicense> currentlyAssignedLicenses,
            IAdmM365License[] admLicenses)
        {
            // Create the list of SKUs, initialized with assigned licenses
            var skuDictionary = new Dictionary<string, M365LicenseAssignmentModification>();
            // Every tenant SKU gets an entry, keyed by part number with an ordinal, case-sensitive
            // comparer; a duplicate part number keeps the first SKU seen.
            foreach (var sku in associatedTenant.Skus)
            {
                if (!skuDictionary.ContainsKey(sku.SkuPartNumber))
                {
                    // Add to the dictionary
                    var licenseAssignment = new M365LicenseAssignmentModification(sku);
                    skuDictionary.Add(sku.SkuPartNumber, licenseAssignment);
                }
            }
            // Mark the licenses that the user has assigned
            if (currentlyAssignedLicenses != null)
            {
                foreach (var assigned in currentlyAssignedLicenses)
                {
                    M365LicenseAssignmentModification license;
                    // Assigned licenses whose SKU is no longer in the tenant are ignored rather
                    // than reported.
                    if (skuDictionary.TryGetValue(assigned.SkuPartNumber, out license))
                    {
                        license.IsAssigned = true;
                    }
                }
            }

            // Unlike currentlyAssignedLicenses, admLicenses must not be null here.
            foreach (var admLicense in admLicenses)
            {
                if (admLicense.AssignedModificationEnabled)
                {
                    M365LicenseAssignmentModification licenseAssignment;
                    // Requesting a change to a SKU the tenant lacks fails the whole call, even if
                    // other licenses in the list were valid.
                    if (!skuDictionary.TryGetValue(admLicense.Sku.SkuPartNumber, out licenseAssignment))
                    {
                        // The tenant no longer has the license, so not much to do
                        throw new DirectoryComException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Microsoft365Strings.ErrorAssignRevokeLicensePlanNotAvailableTemplate,
                                admLicense.Sku.DisplayName),
                            ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                    }
                    if (!licenseAssignment.Sku.Enabled)
                    {
                        // The license was disabled since schema was loaded into Adaxes.
                        throw new DirectoryComException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Microsoft365Strings.ErrorAssignRevokeLicensePlanDisabledTemplate,
                                licenseAssignment.Sku.DisplayName),
                            ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                    }
                    // Entries never touched by a request keep IsBeingAssigned unset, which
                    // AreLicensesModsApplies treats as nothing to verify.
                    licenseAssignment.IsBeingAssigned = admLicense.Assigned;
                    if (admLicense.Assigned && ServiceModificationsExist(admLicense))
                    {
                        // Have to create a clone of the SKU beucase we're modifying the service assignments below.
                        licenseAssignment.Sku = new M365Sku(licenseAssignment.Sku);

                        ApplyServiceModifications(licenseAssignment, admLicense, currentlyAssignedLicenses);
                    }
                }
            }

            // The array contains every tenant SKU, not only the changed ones; callers tell changes
            // apart by IsBeingAssigned.
            return skuDictionary.Values.ToArray();
        }

        /// <summary>
        /// Ensures proper marking of licenses of <paramref name="properties"/> for assigning
        /// according to Microsoft guidelines.
        /// </summary>
        /// <param name="properties">
        /// Modified properties as they currently are in the console.
        /// </param>
        /// <param name="accountInfo">
        /// Current account info.
        /// </param>
        private static void NormalizeLicenseModifications(
            AdmM365AccountProperties properties,
            M365AccountInfo accountInfo)
        {
            // Fast exit: with no revoke-all and no flagged license, the list is left untouched,
            // including unflagged entries.
            if (properties.RevokeAllLicenses == false)
            {
                if (properties.LicenseList.All(x => !x.AssignedModificationEnabled))
                {
                    return;
                }
            }

            // Convert AdmM365AccountProperties to licenseModifications which is used for Graph API calls
            var currentLicensesDictionary = new Dictionary<string, M365UserLicense>(StringComparer.OrdinalIgnoreCase);
            // Case-insensitive keys; a repeated part number in the account data keeps the last
            // license.
            foreach (M365UserLicense license in accountInfo.Licenses)
            {
                currentLicensesDictionary[license.SkuPartNumber] = license;
            }

            // Revoke-all only revokes licenses that both appear in LicenseList and are currently
            // assigned; assigned licenses missing from LicenseList are not revoked.
            if (properties.RevokeAllLicenses)
            {
                var licenseList = new List<AdmM365License>(currentLicensesDictionary.Count);
                foreach (var license in properties.LicenseList)
                {
                    if (currentLicensesDictionary.ContainsKey(license.Sku.SkuPartNumber))
                    {
                        var newLicense = new AdmM365License(license);
                        newLicense.Assigned = false;
                        newLicense.AssignedModificationEnabled = true;
                        licenseList.Add(newLicense);
                    }
                }
                properties.LicenseList = licenseList;
                // Cleared so the flag is not applied twice by later steps that see the already
                // expanded list.
                properties.RevokeAllLicenses = false;
            }
            else
            {
                var licenseList = new List<AdmM365License>(currentLicensesDictionary.Count);
                foreach (AdmM365License license in properties.LicenseList)
                {
                    if (license.AssignedModificationEnabled == false)
                    {
                        continue;
                    }

                    // Used to drop no-op requests, e.g. assigning an already assigned license with
                    // no service changes.
                    bool isCurrentlyAssigned = currentLicensesDictionary.ContainsKey(license.Sku.SkuPartNumber);


                    if (license.Assigned)
                    {
                        Dictionary<string, IAdmM365ServiceAssignment> assignedServices = null;
                        foreach (var assignment in license.Services)
                        {
                            if (assignment.AssignedModificationEnabled)
                            {
                                assignedServices = assignedServices ?? new Dictionary<string, IAdmM365ServiceAssignment>(StringComparer.OrdinalIgnoreCase);
                                assignedServices[assignment.Service.ServiceName] = assignment;
                            }
                        }


                        // An already assigned license is kept only when some service plan is being
                        // changed; otherwise it is dropped as a no-op.
                        if (isCurrentlyAssigned != license.Assigned || assignedServices != null)
                        {
                            var newLicense = new AdmM365License(license);
                            newLicense.Assigned = true;
                            newLicense.AssignedModificationEnabled = true;

                            if (assignedServices != null)
                            {
                                // These flags are written to the original license's service
                                // objects rather than to newLicense, so this relies on the copy
                                // sharing those service objects with the original.
                                foreach (var assignment in license.Services)
                                {
                                    IAdmM365ServiceAssignment newAssignment;
                                    if (assignedServices.TryGetValue(assignment.Service.ServiceName, out newAssignment))
                                    {
                                        assignment.Assigned = newAssignment.Assigned;
                                        assignment.AssignedModificationEnabled = true;
                                    }
                                    else
                                    {
                                        assignment.AssignedModificationEnabled = false;
                                    }
                                }
                            }
                            licenseList.Add(newLicense);

                        }

                    }
                    else
                    {
                        // Unassigning a license the user does not have is dropped rather than
                        // sent.
                        if (isCurrentlyAssigned)
                        {
                            // Unassign the license and its assigned services.
                            var newLicense = new AdmM365License(license);
                            newLicense.Assigned = false;
                            newLicense.AssignedModificationEnabled = true;
                            licenseList.Add(newLicense);
                        }

                    }
                }

                // The rebuilt list contains only effective changes; unflagged and no-op entries
                // are discarded.
                properties.LicenseList = licenseList;
                properties.RevokeAllLicenses = false;
            }

        }

        /// <summary>
        /// True when at least one service plan of the license carries a modification flag; a null
        /// license or empty service list counts as none.
        /// </summary>
        static bool ServiceModificationsExist(IAdmM365License license)
        {
            if (license == null)
            {
                return false;
            }
            var services = license.Services;
            if (services == null || services.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < services.Length; i++)
            {
                var service = services[i];
                if (service.AssignedModificationEnabled)
                {
                    return true;
                }
            }
            return false;
        }

        private static void ApplyServiceModifications(
            M365LicenseAssignmentModification modification,
            IAdmM365License license,
            IList<M365UserLicense> currentlyAssignedLicenses)
        {
            // Note that it takes modiations not from modification.Sku.Services, but from admLicense.Services (the same license one get from IAdmM365Account).
            Dictionary<string, bool> assignedServices = null;
            foreach (var assignment in license.Services)
            {
                if (assignment.AssignedModificationEnabled)
                {
                    assignedServices = assignedServices ?? new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    assignedServices[assignment.Service.ServiceName] = assignment.Assigned;
                }
            }

            // Filled lazily, only when some service in the SKU has no explicit request, and only
            // from the matching currently assigned license.
            Dictionary<string, bool> currentAssignments = null;

            foreach (var service in modification.Sku.Services)
            {
                bool isAssigned;
                // An explicit request wins, e.g. requesting a plan off turns it off even if it is
                // currently on.
                if (assignedServices != null && assignedServices.TryGetValue(service.ServiceName, out isAssigned))
                {
                    service.Enabled = isAssigned;
                }
                else
                {
                    // The services that are not modified should keep their current state.
                    // The services that are included in properties.Sku.Services, but not in admLicense.Services,
                    // are not modified and should be kept on their current state.

                    if (currentAssignments == null && currentlyAssignedLicenses != null)
                    {
                        currentAssignments = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                        foreach (var currentLicense in currentlyAssignedLicenses)
                        {
                            if (string.Equals(currentLicense.SkuPartNumber, license.Sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (var serviceAssignment in currentLicense.Services)
                                {
                                    currentAssignments[serviceAssignment.ServiceName] = serviceAssignment.Enabled;
                                }
                                break;
                            }
                        }
                    }
                    // A plan with no request and no current record keeps the Enabled value of the
                    // cloned tenant SKU.
                    if (currentAssignments != null && currentAssignments.TryGetValue(service.ServiceName, out isAssigned))
                    {
                        service.Enabled = isAssigned;
                    }
                }
            }
        }

        /// <summary>
        /// Null means the account could not be read, which differs from false, where it was read
        /// but still shows the old values.
        /// </summary>
        private static bool? AreAccountPropsModsApplied(string objectId, UpdateM365UserAccountProperties mods, IM365Api api)
        {
            var acc = api.GetUserAccountByObjectId(objectId, GetUserAccountOptions.SkipLicenses);
            if (acc == null)
            {
                return null;
            }
            // Location is compared case-insensitively, so a change in letter case alone counts as
            // applied.
            if (mods.Location != null && !StringComparer.OrdinalIgnoreCase.Equals(mods.Location, acc.Location))
            {
                return false;
            }
            if (mods.SignInBlocked.HasValue && mods.SignInBlocked.Value != acc.Blocked)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only if every requested assign or unassign and every service-plan state in
        /// the clones is already visible; any mismatch returns false so the caller can read again
        /// later.
        /// </summary>
        protected bool? AreLicensesModsApplies(string objectId, M365LicenseAssignmentModification[] mods, IM365Api api)
        {
            IList<M365UserLicense> currentLicenses = api.GetUserAccountLicenses(objectId);
            foreach (var modification in mods)
            {
                if (modification.IsBeingAssigned.HasValue)
                {
                    var currentLicense = currentLicenses.FirstOrDefault(x => x.SkuPartNumber.Equals(modification.Sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase));
                    if (currentLicense == null)
                    {
                        if (modification.IsBeingAssigned.Value)
                        {
                            // License is to be assigned, but is not assigned => refetch 
                            return false;
                        }
                        else
                        {
                            // License is to be unassigned, and is not (yet) assigned
                            continue;
                        }
                    }
                    else if (!modification.IsBeingAssigned.Value)
                    {
                        // License is to be unassigned, but is already assigned => refetch
                        return false;
                    }
                    // Checks every plan of the SKU, including plans that were not requested but
                    // were copied from the current state.
                    foreach (var serviceFromMod in modification.Sku.Services)
                    {
                        var currentService = currentLicense.Services.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ServiceName, serviceFromMod.ServiceName));
                        if (currentService == null || serviceFromMod.Enabled != currentService.Enabled)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
