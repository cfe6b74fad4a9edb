/*
 * Starts the Office 365 support when the service starts. It makes sure the Office 365 container
 * exists, starts tenant credential handling, prepares and reloads tenant data, and registers the
 * password synchronizer, the periodic tenant update task and the Exchange property maintenance
 * client. The shutdown handler is subscribed first, so it is in place even if a later step throws;
 * it unregisters the periodic task and shuts credential handling down.
 */
using System;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal static class O365Initializer
    {
        public static void Init()
        {
            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;

            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(O365ConfigurationSettings.Instance.TopContainerPath,
                    "adm-O365Container",
                    Resources.BackendStrings.Office365ContainerDescription,
                    "CloudServicesO365");
            }
            catch (Exception exc)
            {
                // A failure to create or register the container stops initialization with an
                // InitializationException that wraps the cause.
                throw new InitializationException(Resources.Office365Strings.ErrorCreateOffice365Container, exc);
            }

            TenantCredentialManager.Instance.Startup();

            foreach (var tenant in O365TenantManager.Instance.Cache.GetTenants())
            {
                // Each cached tenant gets its stamping task object ensured before tenant data is
                // reloaded.
                tenant.EnsureStampingTaskObjectCreated();
            }

            O365TenantManager.Instance.ReloadTenantsDataAsync();

            AdmUserPasswordManager.RegisterExternalPasswordSynchronizer(new O365PasswordSynchronizer());
            
            TaskManager.Instance.RegisterPeriodicalTask(updateTenantInfoTask, O365ConfigurationSettings.Instance.UpdateTenantDataPeriod);

            var propertySynchronizerClient = new MaintainO365ExchangePropertiesTaskManagerClient(O365TenantManager.Instance, TimeSpan.FromMinutes(2));

            TaskManager.Instance.RegisterClient(propertySynchronizerClient);
        }

        private static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
        {
            TaskManager.Instance.UnregisterPeriodicalTask(updateTenantInfoTask);

            TenantCredentialManager.Instance.Shutdown();
        }

        /// <summary>
        /// One shared task instance, so the object unregistered at shutdown is the same one
        /// registered in Init.
        /// </summary>
        private static UpdateO365TenantInfoTask updateTenantInfoTask = new UpdateO365TenantInfoTask();
    }
}
