/*
 * Refreshes stored tenant data from Office 365 through O365TenantManager.ReloadTenantData. It does
 * this either for one given tenant or, when built without one, for every registered tenant that
 * has a credential. Start and finish are logged, and one tenant's failure is logged without
 * stopping the rest.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal class UpdateO365TenantInfoTask: Task
    {
        #region Private Constants

        private const string TaskName = "UpdateO365TenantInfoTask";

        #endregion

        #region Private Objects

        private O365Tenant tenant;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves tenant null, which makes Execute process all registered tenants.
        /// </summary>
        public UpdateO365TenantInfoTask()
        {}

        public UpdateO365TenantInfoTask(O365Tenant tenant)
        {
            this.tenant = tenant;
        }

        #endregion
        
        #region Public Methods

        public override TaskExecutionMode ExecutionMode
        {
            get { return TaskExecutionMode.ThreadPool; }
        }

        public override void Execute()
        {
            Logger.Log(MessageType.Information, string.Format(CultureInfo.CurrentCulture, Office365Strings.TaskStartedTemplate, "Update Office 365 Tenant Info"));

            if (tenant == null)
            {
                var tenants = O365TenantManager.Instance.GetRegisteredTenants();

                foreach (O365Tenant registeredTenant in tenants)
                {
                    if (registeredTenant.Credential != null)
                        UpdateTenantInfo(registeredTenant);
                }
            }
            else
            {
                // There is no credential check here. ReloadTenantFromCloud throws if the stored
                // tenant has none, and UpdateTenantInfo logs that error.
                UpdateTenantInfo(tenant);                    
            }

            Logger.Log(MessageType.Information, string.Format(CultureInfo.CurrentCulture, Office365Strings.TaskFinishedTemplate, "Update Office 365 Tenant Info"));
        }

        public override string ToString()
        {
            return TaskName;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Binds the tenant's directory object by path and lets the manager reload and save it; any
        /// exception is logged with the tenant name.
        /// </summary>
        private static void UpdateTenantInfo(O365Tenant tenant)
        {
            try
            {
                IAdmObject tenantDirEntry = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject(), (ClientContext)null, false, (string[])null);
                O365TenantManager.Instance.ReloadTenantData(tenantDirEntry);
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorUpdateTenantInfoTemplate, tenant.Name);
                Logger.Log(MessageType.Error, errorMessage, ex);
            }
        }

        #endregion
    }
}
