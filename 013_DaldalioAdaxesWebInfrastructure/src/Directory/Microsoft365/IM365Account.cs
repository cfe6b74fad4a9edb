/*
 * Wraps a COM-backed Microsoft 365 account object behind the web core account interface, covering
 * the tenant name, account properties, service validation and property updates. Getters log entry
 * and exit through Context.Logger and rethrow failures after passing them through
 * Context.AdsiConvert.NormalizeException. GetM365AccountPropertiesAsync moves the blocking COM
 * read onto the delegate Begin/End pattern, then maps licenses and services into web models with
 * CreateLicenseInfo. SetM365Properties reads the current properties object, changes it in place,
 * and writes the whole object back with one call.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Autofac.Features.AttributeFilters;

using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;


namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Microsoft365
{
    /// <summary>
    /// The fully qualified interface name is needed because this class has the same simple name as
    /// the interface it is registered for.
    /// </summary>
    [ServiceRegistration(typeof(Daldalio.Adaxes.Web.Core.Directory.Microsoft365.IM365Account))]
    public class IM365Account : BaseAdmTopAdapter<IAdmM365Account>, Daldalio.Adaxes.Web.Core.Directory.Microsoft365.IM365Account
    {
        /// <summary>
        /// Captured once in the constructor; GetAssociatedTenant uses it to turn the tenant DN into
        /// a display name.
        /// </summary>
        private readonly IAdmServiceContext serviceContext;

        public IM365Account(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
            // The base constructor has already received context, but this check must come before
            // context.Service is dereferenced on the next line.
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            serviceContext = context.Service.ServiceContext;
        }

        ///<inheritdoc/>
        public string GetAssociatedTenant()
        {
            IAdmM365Account adaptee = Adaptee;

            const string propertyName = nameof(IAdmM365Account.AssociatedTenantDN);

            Context.Logger.Trace("Enter {0}", $"IAdmM365Account.get_{propertyName}");

            string associatedTenantDN;
            try
            {
                associatedTenantDN = adaptee.AssociatedTenantDN;

                Context.Logger.Trace("Exit {0}", $"IAdmM365Account.get_{propertyName}");
            }
            catch (Exception x)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", $"IAdmM365Account.get_{propertyName}", x);
                throw Context.AdsiConvert.NormalizeException(x);
            }

            // A null or empty DN yields null rather than a name; otherwise only the name part of
            // the DN is returned, resolved through serviceContext.
            return string.IsNullOrEmpty(associatedTenantDN) ? null : DisplayNameBuilder.GetNameOnly(adaptee.AssociatedTenantDN, serviceContext);
        }

        ///<inheritdoc/>
        public async Task<M365AccountProperties> GetM365AccountPropertiesAsync()
        {
            IAdmM365Account adaptee = Adaptee;

            Context.Logger.Trace("Enter {0}", "IAdmM365Account.GetMicrosoft365Properties");

            IAdmM365AccountProperties m365AccountProperties;
            try
            {
                // Binding the method to a delegate lets FromAsync run the synchronous COM call
                // through BeginInvoke/EndInvoke and await it without blocking the caller.
                Func<IAdmM365AccountProperties> getM365AccountPropertiesDelegate = adaptee.GetMicrosoft365Properties;
                m365AccountProperties = await Task<IAdmM365AccountProperties>.Factory.FromAsync(
                    getM365AccountPropertiesDelegate.BeginInvoke, getM365AccountPropertiesDelegate.EndInvoke, null);

                Context.Logger.Trace("Exit {0}", "IAdmM365Account.GetMicrosoft365Properties");
            }
            catch (System.Runtime.InteropServices.COMException x)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmM365Account.GetMicrosoft365Properties", x);
                throw Context.AdsiConvert.NormalizeException(x);
            }

            // A non-empty ObjectId marks an account that already exists in Microsoft 365, for
            // example "abc" gives true and "" gives false; this flag decides which service state
            // CreateLicenseInfo reports.
            bool isCreated = !string.IsNullOrEmpty(m365AccountProperties.ObjectId);
            DateTime? lastDirSyncTimeUtc = m365AccountProperties.LastDirSyncTimeUtc;
            var licenses = new System.Collections.Generic.List<M365LicenseInfo>(m365AccountProperties.Licenses.Length);
            foreach (var userLicense in m365AccountProperties.Licenses)
            {
                licenses.Add(CreateLicenseInfo(userLicense, isCreated));
            }

            return new M365AccountProperties(
                m365AccountProperties.Location,
                licenses,
                m365AccountProperties.SignInBlocked,
                isCreated,
                lastDirSyncTimeUtc);
        }

        ///<inheritdoc/>
        public string[] ValidateServicesAsync(M365LicenseModification[] licenseModifications)
        {
            // A null request is answered with an empty result instead of an exception.
            if (licenseModifications == null)
            {
                return Array.Empty<string>();
            }

            IAdmM365Account adaptee = Adaptee;
            var isValidServiceArray = new System.Collections.Generic.List<string>();
            // Each modification produces exactly one entry, so results line up by index with the
            // input array.
            foreach (var m365UserLicenseModification in licenseModifications)
            {
                var m365UserServices = new System.Collections.Generic.List<IAdmM365Service>();
                foreach (string serviceId in m365UserLicenseModification.EnabledServices)
                {
                    // Enabled services are added before disabled ones, and each is marked as not
                    // auto-assignable.
                    m365UserServices.Add(new AdmM365Service(serviceId, isEnabled: true, isAutoAssignable: false));
                }

                foreach (string serviceId in m365UserLicenseModification.DisabledServices)
                {
                    m365UserServices.Add(new AdmM365Service(serviceId, isEnabled: false, isAutoAssignable: false));
                }

                // The validation result for this SKU comes back through the out string and is
                // stored unchanged.
                adaptee.ValidateServices(m365UserLicenseModification.SkuPartNumber, m365UserServices.ToArray(), out string isValidService);
                isValidServiceArray.Add(isValidService);
            }

            return isValidServiceArray.ToArray();
        }

        ///<inheritdoc/>
        public void SetM365Properties(M365AccountPropertiesModification properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }

            IAdmM365Account adaptee = Adaptee;
            // A synchronous fetch of the current state; the edits below change this object in
            // place before it is written back at the end.
            IAdmM365AccountProperties m365Properties = adaptee.GetMicrosoft365Properties();

            m365Properties.SignInBlocked = properties.SignInBlocked;

            // A null LocationName keeps the current location, whereas SignInBlocked above is
            // always overwritten.
            if (properties.LocationName != null)
            {
                m365Properties.Location = properties.LocationName;
            }

            bool hasLicenses = m365Properties.Licenses.Length > 0;
            foreach (var license in m365Properties.Licenses)
            {
                // Licenses with no matching modification, looked up by SKU part number, are left
                // exactly as fetched.
                var licenseModification = properties.GetLicenseModification(license.Sku.SkuPartNumber);
                if (licenseModification == null)
                {
                    continue;
                }

                // Services are changed only when the license ends up assigned; unassigning leaves
                // their flags untouched.
                license.Assigned = licenseModification.Assigned;

                if (license.Assigned && hasLicenses)
                {
                    var services = license.Services;
                    bool shouldEnableM365UserAssignedModification = false;
                    bool defaultIsAssigned = licenseModification.GetDefaultAssignedValue();

                    foreach (var service in services)
                    {
                        // An explicit per-service value wins; without one, the default is applied
                        // only when the license already allows assignment changes.
                        bool? serviceAssignedModification = licenseModification.GetServiceAssignedModification(service.Service.ServiceName);

                        if (serviceAssignedModification != null)
                        {
                            service.Assigned = serviceAssignedModification.Value;
                        }
                        else if (license.AssignedModificationEnabled)
                        {
                            service.Assigned = defaultIsAssigned;
                        }

                        // When the license flag is off, service flags are left alone, but one
                        // service whose flag is already on turns the license flag on after the
                        // loop. Example: flag off, service A flag on, service B flag off, change A
                        // to false: A.Assigned becomes false, B is unchanged, and the license flag
                        // becomes true.
                        if (!license.AssignedModificationEnabled)
                        {
                            if (service.AssignedModificationEnabled)
                            {
                                shouldEnableM365UserAssignedModification = true;
                            }

                            continue;
                        }

                        service.AssignedModificationEnabled = true;
                    }

                    if (!shouldEnableM365UserAssignedModification)
                    {
                        continue;
                    }

                    license.AssignedModificationEnabled = true;
                }
            }

            // Workaround for the case when none of the modifications apply to the new account,
            // see AD-43603.
            // Not needed for existing M365Users since modifications do apply to it.
            if (string.IsNullOrEmpty(m365Properties.ObjectId)
                && !m365Properties.ContainsModifications)
            {
                m365Properties.SignInBlockedModificationEnabled = true;
            }

            // Sends the whole modified properties object back in a single write.
            adaptee.SetMicrosoft365Properties(m365Properties);
        }

        private static M365LicenseInfo CreateLicenseInfo(
            IAdmM365License license, bool isCreated)
        {
            var services = new
                    System.Collections.Generic.List<M365ServiceInfo>(license.Services.Length);

            foreach (var service in license.Services)
            {
                // For an existing account with this license assigned, the user's own service
                // assignment is reported; otherwise the service's general Enabled value is used.
                // Example: isCreated false gives Service.Enabled even if service.Assigned is true.
                var serviceEnabled = isCreated && license.Assigned
                    ? service.Assigned : service.Service.Enabled;

                services.Add(new M365ServiceInfo(
                    service.Service.ServiceName,
                    service.Service.ServiceDisplayName,
                    serviceEnabled,
                    service.Service.AutoAssignable));
            }

            // Usage counts come from the SKU, so ConsumedUnits and TotalUnits are tenant-wide
            // figures, not this user's.
            var licenseInfo = new M365LicenseInfo(
                new M365SkuInfo(
                    license.Sku.SkuPartNumber,
                    license.Sku.DisplayName,
                    false,
                    services),
                license.Assigned,
                license.Sku.ConsumedUnits,
                license.Sku.TotalUnits);

            return licenseInfo;
        }
    }
}
