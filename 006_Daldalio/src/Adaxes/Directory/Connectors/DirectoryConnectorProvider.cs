/*
 * Chooses which of two directory connectors, on-premises or Azure AD, serves a request, based on a
 * server name, an explicit directory type, or a set of type flags. A static instance built when
 * the type is first used holds one connector of each kind. Lookups return those same connector
 * objects rather than creating new ones, and SetInstance can swap the static instance.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Provides access to <see cref="IDirectoryConnector"/>.
    /// For Directory implementation.
    /// </summary>
    internal class DirectoryConnectorProvider : IDirectoryConnectorProvider
    {
        /// <summary>
        /// Created eagerly on first use of the type, so both connectors exist even if only one kind
        /// of domain is managed.
        /// </summary>
        private static DirectoryConnectorProvider instance = new DirectoryConnectorProvider(new OnPremiseDirectoryConnector(), new AzureADDirectoryConnector(GraphServiceClientProvider.Instance));
        private readonly OnPremiseDirectoryConnector onPremiseConnector;
        private readonly AzureADDirectoryConnector azureADConnector;

        public DirectoryConnectorProvider(OnPremiseDirectoryConnector onPremiseConnector, AzureADDirectoryConnector azureADConnector)
        {
            this.onPremiseConnector = onPremiseConnector;
            this.azureADConnector = azureADConnector;
        }

        /// <see cref="IDirectoryConnectorProvider.GetConnector"/>
        public IDirectoryConnector GetConnector(string server)
        {
            ManagedDomain domain;
            // A server matched to a managed domain whose directory type is Azure AD gets the Azure
            // connector; a managed domain of any other directory type falls back to the
            // on-premises connector.
            if (ManagedDomainServices.TryGetManagedDomain(server, out domain))
            {
                if (domain.DirectoryType == DirectoryType.AzureAD)
                {
                    //note that azureADConnector.GetRawParentDSE could behave wierd since domain settings might not be up-date for moment not-dynamic connector was created
                    return AzureADConnector;
                }
                return OnPremiseConnector;
            }

            // Servers not found among managed domains are treated as on-premises.
            return OnPremiseConnector;
        }

        /// <see cref="IDirectoryConnectorProvider.GetConnector"/>
        public IDirectoryConnector GetConnector(DirectoryType domainType)
        {
            switch (domainType)
            {
                case DirectoryType.OnPremise:
                    return this.onPremiseConnector;
                case DirectoryType.AzureAD:
                    return this.azureADConnector;
                default:
                    // Any value besides OnPremise and AzureAD throws here instead of falling back,
                    // unlike the server-based overload.
                    throw new ArgumentOutOfRangeException("domainType", domainType, null);
            }
        }

        public IList<IDirectoryConnector> GetConnectors(DirectoryTypes directoryTypes)
        {
            var directoryConnectors = new List<IDirectoryConnector>(2);

            // Flags are tested independently, so passing both yields the on-premises connector
            // first and then the Azure one, and passing neither yields an empty list.
            if ((directoryTypes & DirectoryTypes.OnPremise) != 0)
            {
                directoryConnectors.Add(onPremiseConnector);
            }

            if ((directoryTypes & DirectoryTypes.AzureAD) != 0)
            {
                directoryConnectors.Add(azureADConnector);
            }

            return directoryConnectors;
        }

        public static DirectoryConnectorProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Provides access to <see cref="AzureADDirectoryConnector" />
        /// </summary>
        public AzureADDirectoryConnector AzureADConnector
        {
            get { return azureADConnector; }
        }

        /// <summary>
        /// Provides access to <see cref="OnPremiseDirectoryConnector" />
        /// </summary>
        public OnPremiseDirectoryConnector OnPremiseConnector
        {
            get { return onPremiseConnector; }
        }

        /// <summary>
        /// for unit test only
        /// </summary>
        /// <param name="value"></param>
        internal static void SetInstance(DirectoryConnectorProvider value)
        {
            // Replaces the shared instance returned by Instance; callers already holding the
            // previous instance or its connectors keep using those.
            instance = value;
        }
    }
}
