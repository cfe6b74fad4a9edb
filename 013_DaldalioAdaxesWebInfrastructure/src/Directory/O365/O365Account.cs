/*
 * Adapts an account's Office 365 settings for the web layer. Reads use GetOffice365Properties2
 * when the account supports IAdmO365Account2 and fall back to GetOffice365Properties otherwise,
 * then map licenses and their services into O365LicenseInfo values. Writes fetch that same
 * properties object, apply the requested sign-in, location, license and service changes to it, and
 * pass it back through SetOffice365Properties. Service validation needs IAdmO365Account2 and
 * returns null when the account does not support it.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365;
using Daldalio.Adaxes.Web.Core.Directory.O365;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.O365
{
    /// <summary>
    /// Represents a wrapper for the IAdmO365Account COM interface
    /// </summary>
    [ServiceRegistration(typeof(IO365Account))]
    public class O365Account : BaseAdmTopAdapter<IAdmO365Account>, IO365Account
    {
        public O365Account(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        /// <summary>
        /// The COM read is wrapped in trace logging, and any exception is normalized before it is
        /// rethrown; an empty tenant DN yields null.
        /// </summary>
        public string GetAssociatedTenant()
        {
            var account = base.Adaptee;

            const string operationName = "IAdmO365Account.get_AssociatedTenantDN";
            Context.Logger.Trace($"Enter {operationName}");
            string tenant;
            try
            {
                tenant = account.AssociatedTenantDN;
                Context.Logger.Trace($"Exit {operationName}");
            }
            catch (Exception e)
            {
                Context.Logger.Trace($"Exit {operationName}. Exception {e}");
                throw Context.AdsiConvert.NormalizeException(e);
            }

            if (string.IsNullOrEmpty(tenant))
            {
                return null;
            }

            // Parsing the DN returns only the tenant object's own name, not its full distinguished
            // name.
            return new DN(account.AssociatedTenantDN).GetObjectName();
        }

        public async Task<O365AccountProperties> GetO365AccountPropertiesAsync()
        {
            var account = base.Adaptee;
            // Passing true makes an unsupported interface yield null, so the read below can fall
            // back to the older call.
            var account2 = GetAdapteeAsAccount2(true);

            const string operationName = nameof(IAdmO365Account.GetOffice365Properties);
            Context.Logger.Trace($"Enter {operationName}");
            IAdmO365AccountProperties properties;
            try
            {
                properties = account2?.GetOffice365Properties2() ?? account.GetOffice365Properties();
                Context.Logger.Trace($"Exit {operationName}");
            }
            catch (Exception e)
            {
                Context.Logger.Trace($"Exit {operationName}. Exception {e}");
                throw Context.AdsiConvert.NormalizeException(e);
            }

            // With no licenses this stays null rather than an empty array, and the loop below does
            // not run.
            var licenseInfos = properties.Licenses.Length > 0 ? new O365LicenseInfo[properties.Licenses.Length] : null;

            for (var i = 0; i < properties.Licenses.Length; i++)
            {
                var license = properties.Licenses[i];
                // IsCreated decides whether each service reports its stored assignment or the
                // service's own enabled state.
                licenseInfos[i] = CreateLicenseInfo(license, properties.IsCreated);
            }

            return new O365AccountProperties(
                new SkuAssignmentStatus(
                    properties.LicensesAssignmentStatus.ConsumedUnitsNumber,
                    properties.LicensesAssignmentStatus.TotalUnitsNumber),
                properties.SignInBlocked,
                properties.SignInBlockedModificationEnabled,
                properties.Location,
                properties.LocationModificationEnabled,
                licenseInfos);
        }

        /// <summary>
        /// Returns an empty array for null input and null when the account lacks IAdmO365Account2.
        /// Otherwise it returns one error entry per modification, in input order.
        /// </summary>
        public string[] ValidateServicesAsync(O365LicenseModification[] licenseModifications)
        {
            if (licenseModifications == null)
            {
                return Array.Empty<string>();
            }

            IAdmO365Account2 account2;
            try
            {
                // Passing false makes the unsupported case throw
                // ServiceNotSupportFeatureException, which is caught below.
                account2 = GetAdapteeAsAccount2(false);
            }
            catch (ServiceNotSupportFeatureException)
            {
                return null;
            }

            var errors = new System.Collections.Generic.List<string>();
            foreach (var licenseModification in licenseModifications)
            {
                var services = new System.Collections.Generic.List<IAdmO365Service>();
                foreach (string serviceDN in licenseModification.EnabledServices)
                {
                    // Enabled services are added before disabled ones, and the second constructor
                    // argument carries each service's enabled state.
                    services.Add(new AdmO365Service(serviceDN, true, false));
                }

                foreach (string serviceDN in licenseModification.DisabledServices)
                {
                    services.Add(new AdmO365Service(serviceDN, false, false));
                }

                string error;
                account2.ValidateServices(licenseModification.SkuPartNumber, services.ToArray(), out error);

                // The error text is added even when it is empty, so each result index matches its
                // input modification.
                errors.Add(error);
            }

            return errors.ToArray();
        }

        /// <summary>
        /// Reads the current properties, applies the requested changes to that object, and writes
        /// it back in one call. A null argument throws.
        /// </summary>
        public void SetO365Properties(O365AccountPropertiesModification properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }

            var account = base.Adaptee;
            var account2 = GetAdapteeAsAccount2(true);

            var accountProperties = account2 != null
                ? account2.GetOffice365Properties2()
                : account.GetOffice365Properties();

            accountProperties.SignInBlocked = properties.SignInBlocked;
            // SignInBlocked is always overwritten, while a null LocationName keeps the current
            // location.
            if (properties.LocationName != null)
            {
                accountProperties.Location = properties.LocationName;
            }

            // Service-level edits need IAdmO365License2 casts, so they run only when the account
            // has licenses and supports IAdmO365Account2.
            var modificationEnabled = accountProperties.Licenses.Length != 0 && account2 != null;
            foreach (var license in accountProperties.Licenses)
            {
                // Licenses are matched by SKU part number, and a license without a matching
                // modification is left untouched.
                var licenseModification = properties.GetLicenseModification(license.Sku.SkuPartNumber);
                if (licenseModification == null)
                {
                    continue;
                }

                license.Assigned = licenseModification.Assigned;
                // An unassigned license, or one on an account where modification is disabled,
                // keeps only its Assigned change.
                if (!license.Assigned || !modificationEnabled)
                {
                    continue;
                }

                var servicesAssignments = ((IAdmO365License2)license).Services;
                var modificationServiceStatusChanged = false;
                var defaultServiceAssigned = licenseModification.GetDefaultAssignedValue();
                // An explicit per-service modification wins. If there is none and the license's
                // assignment is modifiable, the license default is applied. Otherwise the service
                // keeps its current value.
                foreach (var servicesAssignment in servicesAssignments)
                {
                    var serviceModificationAssigned =
                        licenseModification.GetServiceAssignedModification(servicesAssignment.Service.ServiceName);
                    if (serviceModificationAssigned.HasValue)
                    {
                        servicesAssignment.Assigned = serviceModificationAssigned.Value;
                    }
                    else if (license.AssignedModificationEnabled)
                    {
                        servicesAssignment.Assigned = defaultServiceAssigned;
                    }

                    // For example, if the license is not modifiable but one of its services is,
                    // the flag is set and the license becomes modifiable after the loop.
                    if (license.AssignedModificationEnabled)
                    {
                        servicesAssignment.AssignedModificationEnabled = true;
                    }
                    else if (servicesAssignment.AssignedModificationEnabled)
                    {
                        modificationServiceStatusChanged = true;
                    }
                }

                if (modificationServiceStatusChanged)
                {
                    license.AssignedModificationEnabled = true;
                }
            }

            // 'signInBlockedModificationEnabled' property should be true while account is being created
            if (string.IsNullOrEmpty(accountProperties.ObjectId) && !accountProperties.ContainsModifications)
            {
                accountProperties.SignInBlockedModificationEnabled = true;
            }

            // The write always goes through the base adaptee, even when the properties came from
            // GetOffice365Properties2.
            account.SetOffice365Properties(accountProperties);
        }

        private static O365LicenseInfo CreateLicenseInfo(IAdmO365License license, bool isCreated)
        {
            // The casts to IAdmO365License2 and IAdmO365Service2 require the license and service
            // objects to implement these interfaces.
            var license2 = (IAdmO365License2)license;
            var services = new System.Collections.Generic.List<O365ServiceInfo>(
                license2.Services.Length);

            foreach (var assignment in license2.Services)
            {
                // Take, for example, a created account whose license is assigned: it shows each
                // service's actual assignment. In every other case the service's Enabled value is
                // shown as the default.
                var assigned = isCreated && license.Assigned
                    ? assignment.Assigned
                    : assignment.Service.Enabled;

                var service2 = (IAdmO365Service2)assignment.Service;
                services.Add(new O365ServiceInfo(
                    assignment.Service.ServiceName,
                    assignment.Service.ServiceDisplayName,
                    assigned,
                    service2.IsAutoAssignable));
            }

            var skuInfo = new O365SkuInfo(license.Sku.SkuPartNumber, license.Sku.DisplayName,
                false, services);

            return new O365LicenseInfo(
                skuInfo,
                license.Assigned,
                license.Sku.ConsumedUnits,
                license.Sku.TotalUnits);
        }

        /// <summary>
        /// This helper is shared by every method here. suppressException decides whether an account
        /// without IAdmO365Account2 yields null or throws.
        /// </summary>
        private IAdmO365Account2 GetAdapteeAsAccount2(bool suppressException)
        {
            return GetAdapteeAs<IAdmO365Account2>(
                x => x.PingIAdmO365Account2(),
                suppressException);
        }
    }
}
