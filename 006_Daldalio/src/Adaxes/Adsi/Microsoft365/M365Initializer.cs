/*
 * Starts the Microsoft 365 part of the service. It makes sure the cloud container exists, starts
 * the tenant credential manager, prepares stamping task objects for cached tenants, triggers a
 * tenant data reload, and registers the periodic tenant-update task and the Exchange property
 * maintenance client. A shutdown handler unregisters the periodic task and stops the credential
 * manager.
 */
using System;
using System.Globalization;
using System.Resources;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal static class M365Initializer
    {
        public static void Init(InitializationContext context)
        {
            // The shutdown handler is attached before any step that can throw, so it stays in
            // place even if initialization fails later.
            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;

            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("CloudServicesO365"),
                    "adm-O365Container",
                    BackendStrings.Office365ContainerDescription,
                    "CloudServicesO365");
            }
            catch (Exception ex)
            {
                // Any container failure becomes an InitializationException that names the
                // container and keeps the original exception as its inner exception.
                throw new InitializationException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateContainerTemplate, FormattedMessageUtils.EncloseConfigObjectName("CN=Office 365")), ex);
            }

            TenantCredentialManager.Instance.Startup(context);

            foreach (var tenant in M365TenantManager.Instance.Cache.GetTenants())
            {
                tenant.EnsureStampingTaskObjectCreated();
            }

            // Init does not wait on this call's result and moves straight on to task registration.
            M365TenantManager.Instance.ReloadTenantsDataAsync();

            TaskManager.Instance.RegisterPeriodicalTask(updateTenantInfoTask, M365ConfigurationSettings.Instance.UpdateTenantDataPeriod);

            // This client gets a fixed two-minute interval, unlike the tenant update task, whose
            // period comes from configuration.
            var finalizeExchangeStampingTask = new MaintainM365ExchangePropertiesTaskManagerClient(M365TenantManager.Instance, TimeSpan.FromMinutes(2));
            TaskManager.Instance.RegisterClient(finalizeExchangeStampingTask);
        }

        private static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
        {
            TaskManager.Instance.UnregisterPeriodicalTask(updateTenantInfoTask);

            TenantCredentialManager.Instance.Shutdown();
        }

        private static readonly UpdateM365TenantInfoTask updateTenantInfoTask = new UpdateM365TenantInfoTask();
    }
}
