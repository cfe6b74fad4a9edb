/*
 * Finds the Exchange mailbox storage databases for a set of recipients by passing their ADS paths
 * to the wrapped directory object, then wraps each returned object as an IExchangeStorageDatabase.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    [ServiceRegistration(typeof(IExchangeMailboxDatabaseQueries))]
    public class ExchangeMailboxDatabaseQueries : BaseAdmTopAdapter<IAdmTop>, IExchangeMailboxDatabaseQueries
    {
        public ExchangeMailboxDatabaseQueries(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public IExchangeStorageDatabase[] GetMailboxDatabases(Models.DirectoryObjectKey[] recipients)
        {
            IAdmExchangeMailboxDatabaseQueries exchangeMailboxQueries = GetAdapteeAs<IAdmExchangeMailboxDatabaseQueries>();
            // Each recipient key becomes one ADS path string, in the same order as the input
            // array.
            IAdmObjects result = exchangeMailboxQueries.GetMailboxStorageDatabases(Array.ConvertAll(recipients, recipient => recipient.ToAdsPath().ToString()));
            var count = result.Count;
            // The array is sized from the result count, so an empty result gives an empty array.
            var databases = new IExchangeStorageDatabase[count];
            for (int i = 0; i < count; ++i)
            {
                // Every wrapper gets the same Context as this adapter.
                databases[i] = Context.ObjectCreator.Create<IExchangeStorageDatabase>(result.GetObject(i), Context);
            }
            return databases;
        }
    }
}
