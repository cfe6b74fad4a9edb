/*
 * Forms the base for Exchange-related connector helpers. Subclasses resolve mailbox and archive
 * databases, recipient details and organization, remote and online mailbox data, linked mailboxes
 * and message sending for a directory object, using the stored connector for directory access. All
 * of them read the Exchange configuration from the static ExchangeConfigurationCache.Instance.
 */
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Directory.Connectors
{
    internal abstract class DirectoryConnectorExchangeOperations<TConnector> : IDirectoryConnectorExchangeOperations
        where TConnector : IDirectoryConnector
    {
        /// <summary>
        /// Set once in the constructor and exposed to subclasses through Connector.
        /// </summary>
        private readonly TConnector connector;

        protected DirectoryConnectorExchangeOperations(TConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Not stored here: each read goes back to the cache instance, so subclasses always see the
        /// configuration the cache currently holds.
        /// </summary>
        protected static ExchangeConfiguration ExchangeConfiguration
        {
            get { return global::Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationCache.Instance.ExchangeConfiguration; }
        }

        protected TConnector Connector
        {
            get { return connector; }
        }

        public abstract ExchangeMailboxDatabase GetMailboxDatabase(Adsi.AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract ExchangeMailboxDatabase GetArchiveMailboxDatabase(Adsi.AdsPath objectPath, DirectoryConnectorOperationContext context);
        
        public abstract ExchangeRecipientInfo GetRecipientInfo(Adsi.AdsPath objectPath, GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context);

        public abstract void UpdateRecipientInfoCache(Adsi.AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract ExchangeOrganization GetRecipientOrganization(Adsi.AdsPath objectPath, ExchangeLocation location, DirectoryConnectorOperationContext context);

        public abstract bool HasRemoteMailbox(Adsi.AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract string GetExchangeOnlineRecipientId(Adsi.AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract AdmSearchResult FindLinkedMailbox(Adsi.AdsPath objectPath, string[] propertiesToLoad, DirectoryConnectorOperationContext context);

        public abstract void SendMessage(Adsi.AdsPath objectPath, ExchangeRecipientMessage message, DirectoryConnectorOperationContext context);
    }
}
