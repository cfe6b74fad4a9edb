/*
 * Turns a parsed provider path into the provider item it names, through one shared instance whose
 * GetItem can be overridden. Object paths fetch the directory object over a connection. Server
 * paths either read the RootDSE or wrap a managed domain that is not operating. Service paths wrap
 * the located service, and the bare root gives a root item. COM failures while finding the service
 * or reading the directory are rethrown as ItemNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class ProviderItemFactory
    {
        /// <summary>
        /// Created once when the type loads. The constructor is protected, so code outside
        /// subclasses reaches the factory only through Instance.
        /// </summary>
        private static readonly ProviderItemFactory instance = new ProviderItemFactory();

        protected ProviderItemFactory()
        {
        }

        public static ProviderItemFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Picks the most specific item the path allows: an object when there is a DN, then server,
        /// then service, then root. Only Lorverio-rooted paths are handled.
        /// </summary>
        public virtual IProviderItem GetItem(ProviderPath path, ICollection<string> properties,
            IPowerShellProvider provider, NetworkCredential credential)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (path.Root == ProviderRoot.Adaxes)
            {
                if (path.ObjectDN != null)
                {
                    return GetDirectoryObjectProviderItem(path, properties, provider, credential);
                }

                if (path.Server != null)
                {
                    return GetServerRootProviderItem(path, properties, provider, credential);
                }

                if (path.AdaxesService != null)
                {
                    // Locating the service can already throw ItemNotFoundException before the item
                    // is built.
                    return new AdaxesServiceProviderItem(GetAdmService(path.AdaxesService, credential),
                        properties, provider, credential);
                }

                // A path holding only the service root yields the top-level root item.
                return new AdaxesRootProviderItem(provider, credential);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static DirectoryObjectProviderItem GetDirectoryObjectProviderItem(ProviderPath path,
            ICollection<string> properties, IPowerShellProvider provider, NetworkCredential credential)
        {
            // This method is only reached from the service root, so the service is always looked
            // up here.
            IAdmService adaxesService = null;
            if (path.Root == ProviderRoot.Adaxes)
            {
                adaxesService = GetAdmService(path.AdaxesService, credential);
            }
            try
            {
                // The requested properties are passed through, and the fetched entity is cast to
                // ADObject for the item.
                return new DirectoryObjectProviderItem(
                    (ADObject)AdsConnection.CreateConnection(path.Server, credential, adaxesService).
                    FetchDirectoryEntity(path.ObjectDN.ToString(), properties,
                    ADEntityTypeDescriptor.ADObjectTypeDescriptor),
                    adaxesService, provider, credential);
            }
            catch (COMException e)
            {
                // A COM error becomes ItemNotFoundException with the same message.
                throw new ItemNotFoundException(e.Message);
            }
        }

        private static ServerRootProviderItem GetServerRootProviderItem(ProviderPath path,
            ICollection<string> properties, IPowerShellProvider provider, NetworkCredential credential)
        {
            IAdmService adaxesService = null;
            IAdmManagedDomainInfo domainInfo = null;

            if (path.Root == ProviderRoot.Adaxes)
            {
                adaxesService = GetAdmService(path.AdaxesService, credential);
                // Domain names are matched without regard to case, and the first match wins.
                foreach (IAdmManagedDomainInfo di in adaxesService.GetManagedDomains())
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(path.Server, di.Name))
                    {
                        domainInfo = di;
                        break;
                    }
                }
            }

            // A managed domain that is not operating is returned from its stored info alone,
            // without connecting to the server.
            if (domainInfo != null && domainInfo.Status !=
                ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
            {
                ADManagedDomain managedDomain = new ADManagedDomain(domainInfo);
                return new ServerRootProviderItem(path.Server, managedDomain, adaxesService, provider, credential);
            }

            try
            {
                AdsConnection connection =
                    AdsConnection.CreateConnection(path.Server, credential, adaxesService);

                // The wildcard keeps the default attributes alongside any requested properties.
                List<string> requiredProperties = new List<string>();
                requiredProperties.Add("*");
                if (properties != null && properties.Count > 0)
                {
                    requiredProperties.AddRange(properties);
                }

                // RootDSE is read through the root DSE type descriptor, and the result is cast to
                // ADRootDse.
                ADRootDse rootDse = (ADRootDse)connection.FetchDirectoryEntity("RootDSE", requiredProperties,
                    ADEntityTypeDescriptor.ADRootDseTypeDescritpor);

                // Reaching here with domain info means the domain is operating. Its info is then
                // wrapped together with the RootDSE just read.
                if (domainInfo != null)
                {
                    rootDse = new ADManagedDomain(domainInfo, rootDse);
                }

                return new ServerRootProviderItem(path.Server, rootDse, adaxesService, provider, credential);
            }
            catch (COMException e)
            {
                throw new ItemNotFoundException(e.Message);
            }
        }

        /// <summary>
        /// A COM failure during the lookup is rethrown as ItemNotFoundException. The message is
        /// formatted with the host name, and the COM error is kept as the inner exception.
        /// </summary>
        private static IAdmService GetAdmService(string host, NetworkCredential credential)
        {
            try
            {
                return AdmServiceFinder.Instance.FindService(host, credential);
            }
            catch (COMException e)
            {
                throw new ItemNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorNoInstalledAdaxesService, host), e);
            }
        }
    }
}
