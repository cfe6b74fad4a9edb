/*
 * Cloud-service helpers for scripts run as actions or conditions. Each public member calls a
 * base-class overload and adds the parent context's target object as the first argument. As a
 * result, tenant lookups, access tokens and Exchange Online connections all follow the object the
 * script runs on.
 */
using System;

using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    public class ExecuteScriptActionConditionCloudServices : ExecuteScriptCloudServicesBase
    {
        internal ExecuteScriptActionConditionCloudServices(
            ExecuteScriptContextActionConditionBase parentContext, IAzureADAuthClient authClient, IM365TenantManager tenantManager)
        : base(parentContext, authClient, tenantManager)
        {
        }

        public AzureTenantInfo AzureTenant
        {
            // Evaluated anew on every read; the cast matches the parent context type that the
            // internal constructor takes.
            get { return GetAzureTenant(((ExecuteScriptContextActionConditionBase)ParentContext).TargetObject); }
        }

        [Obsolete("Use the GetM365Tenant method instead.")]
        public IAdmM365Tenant GetO365Tenant()
        {
            return GetO365Tenant(((ExecuteScriptContextActionConditionBase)ParentContext).TargetObject);
        }

        /// <summary>
        /// A null resourceId is passed on unchanged to the base overload, together with the target
        /// object.
        /// </summary>
        public string GetAzureAuthAccessToken(string resourceId = null)
        {
            return GetAzureAuthAccessToken(((ExecuteScriptContextActionConditionBase)ParentContext).TargetObject, resourceId);
        }

        /// <summary>
        /// Without an argument the connection is made with ConnectExchangeOnlineOptions.None.
        /// </summary>
        public void ConnectExchangeOnline(ConnectExchangeOnlineOptions options = ConnectExchangeOnlineOptions.None)
        {
            ConnectExchangeOnline(((ExecuteScriptContextActionConditionBase)ParentContext).TargetObject, options);
        }
    }
}
