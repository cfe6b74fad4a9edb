/*
 * Extension methods on IAdmService that work within the current HTTP request. They fetch the
 * backend root DSE, reach the aggregate allowed-operations provider through it, and check whether
 * an Office 365 tenant with Exchange is configured. The root DSE is cached in the request's Items,
 * so the provider lookup and repeated calls within one request share one bound object.
 */
using System;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using IHttpContext = Daldalio.Adaxes.Web.Common.IHttpContext;

namespace Daldalio.Adaxes.Web.Utils
{
    internal static class AdmServiceExtender
    {
        /// <summary>
        /// Key under which the root DSE is stored in the request's Items, so the cache lasts only
        /// as long as one request.
        /// </summary>
        private const string backendRootDseKey = "AdmServiceExtender.BackendRootDse";

        /// <summary>
        /// Gets the backend root dse.
        /// </summary>
        /// <param name="admService">The adm service.</param>
        /// <param name="httpContext">The current http context.</param>
        /// <returns>An <see cref="IAdmTop"/>.</returns>
        public static IAdmTop GetBackendRootDse(this IAdmService admService, IHttpContext httpContext)
        {
            if (admService == null)
                throw new ArgumentNullException("admService");
            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            IAdmTop result;
            // The first call in a request binds with the current user's credential and stores the
            // object. Later calls return that same object, so a request binds only once.
            if (httpContext.Items.Contains(backendRootDseKey))
            {
                result = (IAdmTop)httpContext.Items[backendRootDseKey];
            }
            else
            {
                AdsPath rootDsePath = admService.Backend.GetRootDsePath();

                result = AdmObjectFactory.GetObject<IAdmTop>(rootDsePath, httpContext.CurrentUser.Credential,
                    0, admService);
                httpContext.Items.Add(backendRootDseKey, result);
            }

            return result;
        }

        /// <summary>
        /// Gets the aggregate allowed operations provider for currently selected domain.
        /// </summary>
        /// <param name="admService">The <see cref="IAdmService"/> instance.</param>
        /// <param name="httpContext">The <see cref="HttpContext"/> instance.</param>
        /// <returns>An instance of an <see cref="IAdmAggregateAllowedOperationsProvider"/>.</returns>
        public static IAdmAggregateAllowedOperationsProvider GetAggregateAllowedOperationsProvider(
            this IAdmService admService, IHttpContext httpContext)
        {
            if (admService == null)
                throw new ArgumentNullException("admService");
            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            try
            {
                IAdmTop backendRootDse = AdmServiceExtender.GetBackendRootDse(admService, httpContext);
                // The cast and the ping are both inside the try, as is the root DSE bind. Any
                // failure therefore yields null, and callers must treat null as "no provider
                // available".
                IAdmAggregateAllowedOperationsProvider result = (IAdmAggregateAllowedOperationsProvider)backendRootDse;
                result.PingIAdmAggregateAllowedOperationsProvider();

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks whether any O365 tenant with Exchange or not.
        /// </summary>
        /// <param name="admService">The <see cref="IAdmService"/> instance.</param>
        /// <param name="httpContext">The <see cref="HttpContext"/> instance.</param>
        /// <returns><b>True</b> if any O365 tenant with Exchange.</returns>
        public static bool IsO365TenantWithExchangeExist(this IAdmService admService, IHttpContext httpContext)
        {
            if (admService == null)
                throw new ArgumentNullException("admService");
            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            try
            {
                // Looks up the path of the CloudServicesO365 configuration container and binds to
                // it using the request context.
                string containerPath = admService.Backend.GetConfigurationContainerPath(
                    "CloudServicesO365");

                IAdmO365Container configurationContainer = AdmObjectFactory.GetObject<IAdmO365Container>(containerPath, httpContext,
                        0);

                return configurationContainer.HasTenantsWithExchange();
            }
			catch (ArgumentException)
			{
			    // An ArgumentException from the lookup or bind is reported as "no tenant" rather
			    // than thrown.
			    return false;
			}
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                // ERROR_DS_NO_SUCH_OBJECT
                if (comEx.ErrorCode != ComHresult.FromWin32(8240))
                    throw;

                // Only a missing object is treated as "no tenant"; any other COM error is rethrown
                // to the caller.
                return false;
            }
        }
    }
}
