/*
 * Finds Adaxes services through an ADSI namespace object and wraps the results with injected
 * factory delegates. GetRegisteredServices lists the services registered for a server, traces
 * their host names when trace logging is on, and rethrows ADSI failures in normalized form.
 * GetService first tries discovery in the current computer's domain. If that throws for any
 * reason, it contacts the named server directly, and it returns null only when both attempts fail.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Linq;
using System.Text;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration(typeof(Core.Common.IAdaxesServiceLookup))]
    public class AdaxesServiceLookup : BaseAdsiAdapter<IAdmNamespace>, IAdaxesServiceLookup
    {
        /// <summary>
        /// Wraps a single discovered ADSI service; it is called only after one of the two discovery
        /// paths has produced a service.
        /// </summary>
        private readonly Func<IAdmService, AdaxesService> serviceCreator;
        private readonly Func<IAdmServices, IAdaxesServiceCollection> servicesCreator;
        private readonly IEnvironmentUtils environmentUtils;

        public AdaxesServiceLookup(
            IAdmNamespace adaptee, 
            AdsiAdapterContext context, 
            Func<IAdmService, AdaxesService> serviceCreator, 
            Func<IAdmServices, IAdaxesServiceCollection> servicesCreator,
            IEnvironmentUtils environmentUtils) : base(adaptee, context)
        {
            if (serviceCreator is null)
                throw new ArgumentNullException(nameof(serviceCreator));
            if (servicesCreator is null)
                throw new ArgumentNullException(nameof(servicesCreator));

            this.serviceCreator = serviceCreator;
            this.servicesCreator = servicesCreator;
            this.environmentUtils = environmentUtils;
        }

        #region IAdaxesServiceLookup

        public IAdaxesServiceCollection GetRegisteredServices(string server)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(server, nameof(server));

            IAdmServices services;

            try
            {
                services = Adaptee.GetServicesForDomain(server, null, null);
            }
            catch (Exception ex)
            {
                // Any failure from the lookup is passed through NormalizeException, so callers get
                // the converted exception rather than the raw one.
                throw Context.AdsiConvert.NormalizeException(ex);
            }

            // The check skips building the host-name list when tracing is off, because building it
            // reads every service object in the collection.
            if (Context.Logger.IsTraceEnabled)
            {
                AddTraceFoundServices(server, services);
            }

            return servicesCreator(services);
        }

        public IAdaxesService GetService(string serverName)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(serverName, nameof(serverName));

            Context.Logger.Trace(LogStrings.ServiceDiscoveryStartTemplate, serverName);

            IAdmService service;
            // try to use GetService locally (SCP discover)
            try
            {
                // Reading the domain sits inside the try, so a failure to get the computer's
                // domain also sends the lookup to the direct path.
                string domain = environmentUtils.GetCurrentComputerDomain();
                service = Adaptee.GetService(serverName, domain, null, null);

                Context.Logger.Trace(LogStrings.ServiceDiscoveryViaScpSuccessTemplate, domain);
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ServiceDiscoveryViaScpErrorTemplate, ex.Message);

                // try to use GetServiceDirectly (non-SCP discover)
                try
                {
                    // This path is reached for any exception from the first attempt, not only for
                    // a service that was not found.
                    service = Adaptee.GetServiceDirectly(serverName);

                    Context.Logger.Trace(LogStrings.ServiceDiscoveryDirectlySuccess);
                }
                catch (Exception ex2)
                {
                    Context.Logger.Trace(LogStrings.ServiceDiscoveryDirectlyErrorTemplate, ex2);

                    // Null, not an exception, signals that neither path found the service, so
                    // callers must check for it.
                    return null;
                }
            }

            return serviceCreator(service);
        }

        #endregion


        /// <summary>
        /// Logs a comma-separated list of DNS host names: two services on hosts a and b give "a,b".
        /// An empty collection logs "None" instead.
        /// </summary>
        private void AddTraceFoundServices(string server, IAdmServices services)
        {
            if (services.Count == 0)
            {
                Context.Logger.Trace(LogStrings.SelectServiceFoundServicesTemplate, server, "None");
                return;
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < services.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(services.GetObject(i).DnsHostName);
            }

            Context.Logger.Trace(LogStrings.SelectServiceFoundServicesTemplate, server, builder.ToString());
        }
    }
}
