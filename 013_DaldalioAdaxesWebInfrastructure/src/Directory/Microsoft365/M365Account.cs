/*
 * Adapts an ADSI Microsoft 365 account object to IM365Account and registers it as that service.
 * Each read calls the adaptee between enter and exit trace entries and rethrows failures through
 * AdsiConvert.NormalizeException. Reads map the ADSI property object into M365AccountProperties,
 * or return null when there is no object id. SetM365Properties fetches the current property
 * object, changes only the parts the modification supplies, and writes the whole object back. The
 * service context is captured at construction and used only to turn the tenant DN into a name.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Microsoft365
{
    [ServiceRegistration(typeof(IM365Account))]
    public class M365Account : BaseAdmTopAdapter<IAdmM365Account>, IM365Account
    {
        /// <summary>
        /// Taken from context.Service once in the constructor and used only by GetAssociatedTenant
        /// to resolve the tenant name.
        /// </summary>
        private readonly Interop.Adsi.PersistentObjects.IAdmServiceContext serviceContext;
        public M365Account(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
            // Checked here because the next line dereferences context.
            ExceptionHelper.ThrowIfNull(context, nameof(context));
            serviceContext = context.Service.ServiceContext;
        }
       
        
        /// <summary>
        /// Returns null when the tenant DN is null or empty; otherwise returns only the name part,
        /// built by DisplayNameBuilder with the captured service context.
        /// </summary>
        public string? GetAssociatedTenant()
        {
            var adaptee = this.Adaptee;
            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmM365Account.get_AssociatedTenantDN");
            string associatedTenantDn;
            try
            {
                associatedTenantDn = adaptee.AssociatedTenantDN;
                this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmM365Account.get_AssociatedTenantDN");
            }
            catch (Exception ex)
            {
                this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmM365Account.get_AssociatedTenantDN", ex);
                // The original exception is traced first, then replaced by its normalized form.
                throw this.Context.AdsiConvert.NormalizeException(ex);
            }
            if (string.IsNullOrEmpty(associatedTenantDn))
                return null;
            return DisplayNameBuilder.GetNameOnly(adaptee.AssociatedTenantDN, serviceContext);
        }

        /// <summary>
        /// Returns the adaptee's M365ObjectId as is, with the same trace and exception handling as
        /// the tenant getter.
        /// </summary>
        public Guid GetM365ObjectId()
        {
            var adaptee = this.Adaptee;
            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmM365Account.get_AssociatedTenantDN");
            try
            {
                var objectId = adaptee.M365ObjectId;
                this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmM365Account.get_AssociatedTenantDN");
                return objectId;
            }
            catch (Exception ex)
            {
                this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmM365Account.get_AssociatedTenantDN", ex);
                throw this.Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// All work runs synchronously; the result is wrapped in an already completed task.
        /// </summary>
        public Task<M365AccountProperties?> GetM365PropertiesAsync()
        {
            var adaptee = this.Adaptee;

            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmM365Account.GetMicrosoft365Properties");

            IAdmM365AccountProperties m365Props;
            try
            {
                m365Props = adaptee.GetMicrosoft365Properties();
                this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmM365Account.GetMicrosoft365Properties");
            }
            catch (COMException ex)
            {
                // Only COMException is caught here; other exception types propagate without this
                // trace entry.
                this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmM365Account.GetMicrosoft365Properties", ex);
                throw this.Context.AdsiConvert.NormalizeException(ex);
            }

            // An empty ObjectId is treated as "no Microsoft 365 object", so the caller gets null
            // rather than partly filled properties.
            if (string.IsNullOrEmpty(m365Props.ObjectId))
                return Task.FromResult<M365AccountProperties?>(null);

            // new Guid(string) throws FormatException if ObjectId is not in a GUID format.
            var props = new M365AccountProperties
            {
                ObjectId = new Guid(m365Props.ObjectId),
                Location = m365Props.Location,
                SignInBlocked = m365Props.SignInBlocked,
                Licenses = M365LicensesValueDto.Create(m365Props.Licenses),
            };
            // DateTime.MinValue means no sync time, so LastDirSyncTimeUtc keeps its default in
            // that case.
            if (m365Props.LastDirSyncTimeUtc != DateTime.MinValue)
            {
                props.LastDirSyncTimeUtc = m365Props.LastDirSyncTimeUtc;
            }
            return Task.FromResult<M365AccountProperties?>(props);
        }

        public void SetM365Properties(M365AccountPropertiesModification modification)
        {
            ArgumentNullException.ThrowIfNull(modification);

            // Starting from the current properties means any field the modification leaves null
            // keeps its existing value when written back.
            var adsiM365Props = this.Adaptee.GetMicrosoft365Properties();

            if (modification.Location != null)
            {
                adsiM365Props.Location = modification.Location;
            }
            if (modification.Licenses != null)
            {
                // Every license on the account is set from this case-insensitive set, and a null
                // list counts as empty. For example, with {"ENTERPRISEPACK"}, a license whose SKU
                // is "enterprisepack" becomes assigned and every other license becomes unassigned.
                var skuPartNumbers = new HashSet<string>(modification.Licenses.Licenses ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
                // Null Apps leaves service assignments untouched; a non-null list sets each
                // service of every assigned license.
                HashSet<string>? appsServiceNames = null;
                if (modification.Licenses.Apps != null)
                    appsServiceNames = new HashSet<string>(modification.Licenses.Apps, StringComparer.OrdinalIgnoreCase);

                for (int i = 0; i < adsiM365Props.Licenses.Length; i++)
                {
                    var license = adsiM365Props.Licenses[i];
                    license.Assigned = skuPartNumbers.Contains(license.Sku.SkuPartNumber);
                    if (license.Assigned && appsServiceNames != null)
                    {
                        var assignedModified = false;
                        for (int j = 0; j < license.Services.Length; j++)
                        {
                            var serviceAssignment = license.Services[j];
                            serviceAssignment.Assigned = appsServiceNames.Contains(serviceAssignment.Service.ServiceName);
                            // When the license itself is open for modification, each of its
                            // services is opened too.
                            if (license.AssignedModificationEnabled)
                            {
                                serviceAssignment.AssignedModificationEnabled = true;
                            }
                            assignedModified |= serviceAssignment.AssignedModificationEnabled;
                        }
                        // If any service ended up open for modification, the license is flagged as
                        // well.
                        if (assignedModified)
                        {
                            license.AssignedModificationEnabled = true;
                        }
                    }
                }
            }
#pragma warning disable CS0618 // Type or member is obsolete
            else if (modification.LicensesLegacy != null)
            {
                // The legacy form is applied only when the newer Licenses value is null.
                SetLicensesLegacyModification(modification.LicensesLegacy, adsiM365Props);
            }
#pragma warning restore CS0618 // Type or member is obsolete
            if (modification.SignInBlocked.HasValue)
            {
                adsiM365Props.SignInBlocked = modification.SignInBlocked.Value;
            }
            // With no object id, the sign-in flag is marked for modification whether or not
            // SignInBlocked was supplied.
            if (string.IsNullOrEmpty(adsiM365Props.ObjectId))
            {
                adsiM365Props.SignInBlockedModificationEnabled = true;
            }
            // The whole property object is written back, including the assignments recomputed
            // above.
            this.Adaptee.SetMicrosoft365Properties(adsiM365Props);
        }

        /// <summary>
        /// Unlike the newer path, licenses with no matching SKU entry are left unchanged; only
        /// matched licenses get their Assigned value replaced.
        /// </summary>
        [Obsolete]
        private void SetLicensesLegacyModification(M365LicenseModificationLegacy[] modifications, IAdmM365AccountProperties admAccountProperties)
        {
            foreach (var license in admAccountProperties.Licenses)
            {
                var licenseModification = Array.Find(modifications, m => StringComparer.OrdinalIgnoreCase.Equals(m.SkuPartNumber, license.Sku.SkuPartNumber));
                if (licenseModification != null)
                {
                    license.Assigned = licenseModification.Assigned;
                    if (license.Assigned)
                    {
                        var admAppsAssignments = license.Services;
                        bool appsAssignmentModified = false;
                        // This default covers services without an explicit entry, and it is used
                        // only when the license is open for modification.
                        bool assignedForCreateMode = licenseModification.GetDefaultAssignedValue();
                        foreach (var admAppAssignment in admAppsAssignments)
                        {
                            // An explicit per-service value always overrides the default.
                            var restrictedPropertyVal = licenseModification.GetServiceAssignedModification(admAppAssignment.Service.ServiceName);
                            if(restrictedPropertyVal != null)
                            {
                                admAppAssignment.Assigned = restrictedPropertyVal.Value;
                            }
                            else if (license.AssignedModificationEnabled)
                            {
                                admAppAssignment.Assigned = assignedForCreateMode;
                            }
                            if (license.AssignedModificationEnabled)
                            {
                                admAppAssignment.AssignedModificationEnabled = true;
                            }
                            else if (admAppAssignment.AssignedModificationEnabled)
                            {
                                appsAssignmentModified = true;
                            }
                        }
                        if (appsAssignmentModified)
                        {
                            license.AssignedModificationEnabled = true;
                        }
                    }
                }
            }
        }
    }
}
