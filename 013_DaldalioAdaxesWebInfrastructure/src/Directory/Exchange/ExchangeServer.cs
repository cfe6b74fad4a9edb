/*
 * Wraps an Exchange server directory object. It exposes the server's mailbox databases as adapters
 * and builds a server DTO from its GUID, the leaf value of its DN and each database's DTO.
 */
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    /// <inheritdoc cref="IAdmExchangeServer"/>
    [ServiceRegistration(
        typeof(IExchangeServer))]
    public class ExchangeServer : DirectoryObject<IAdmExchangeServer>, IExchangeServer
    {
        public ExchangeServer(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
        {
        }

        public IExchangeStorageDatabase[] GetMailboxDatabases()
        {
            var adsiResult = Adaptee.GetMailboxStorageDatabases();
            var objCount = adsiResult.Count;
            var result = new IExchangeStorageDatabase[objCount];
            for (var i = 0; i < objCount; ++i)
            {
                // Each database adapter is created with this server's context and keeps the
                // service's order.
                result[i] = Context.ObjectCreator.Create<IExchangeStorageDatabase>(adsiResult.GetObject(i), Context);
            }
            return result;
        }

        public ExchangeServerDto ToServerDto()
        {
            var guid = GetObjectGuid();
            // The name is the value of the DN's leaf component.
            var name = new DN(GetObjectDN()).Leaf.Value;

            var result = new ExchangeServerDto(guid, name)
            {
                MailboxStorageDatabases = GetMailboxDatabases().Select(db => db.ToDatabaseDto()).ToArray()
            };
            return result;
        }
    }
}
