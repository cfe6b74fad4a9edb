/*
 * Routes mediator requests for Exchange mailboxes. Create, delete, move and convert requests are
 * passed to the operation executor with a matching operation type. Storage and database queries
 * are answered directly. Storage lookups load the directory object, require it to have a mailbox,
 * and read the primary and archive database links from the object itself (on-premise) or from its
 * linked mailbox (external). Round-robin database selection and usage notification are delegated
 * to the injected Exchange queries, scoped by the object named in the request.
 */
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;
using Autofac.Features.AttributeFilters;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api
{
    /// <summary>
    /// Handles requests relating to Exchange mailboxes.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<CreateMailboxRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<DeleteMailboxRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<MoveMailboxRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<GetStoragesRequest, ExchangeMailboxStorages>))]
    [ServiceRegistration(typeof(IRequestHandler<GetNextMailboxDatabaseRequest, MailboxDatabaseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<NotifyMailboxDatabaseIsUsedRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<ConvertMailboxRequest, OperationResult>))]
    public class ExchangeMailboxRequestHandler : DirectoryObjectRequestHandlerBase, 
        IRequestHandler<CreateMailboxRequest, OperationResult>,
        IRequestHandler<DeleteMailboxRequest, OperationResult>,
        IRequestHandler<MoveMailboxRequest, OperationResult>,
        IRequestHandler<GetStoragesRequest, ExchangeMailboxStorages>,
        IRequestHandler<GetNextMailboxDatabaseRequest, MailboxDatabaseDto>,
        IRequestHandler<NotifyMailboxDatabaseIsUsedRequest>,
        IRequestHandler<ConvertMailboxRequest, OperationResult>
    {
        /// <summary>
        /// Exchange query service used to pick the next mailbox database and to record that a
        /// database was used; assigned once in the constructor.
        /// </summary>
        private readonly IExchangeQueries exchangeQueries;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeMailboxRequestHandler"/> class
        /// with a handler context.
        /// </summary>
        /// <param name="context">A handler context.</param>
        public ExchangeMailboxRequestHandler(IDirectoryObjectRequestHandlerContext context,
            IExchangeQueries exchangeQueries) 
            : base(context)
        {
            this.exchangeQueries = exchangeQueries;
        }

        /// <inheritdoc/>
        public async Task<OperationResult> Handle(CreateMailboxRequest request, CancellationToken cancellationToken)
        {
            // The type pair maps the request to the operation class that performs it, and the
            // executor's OperationResult is returned as is; the delete, move and convert handlers
            // follow the same pattern.
            return await Context.OperationExecutor.ExecuteOperationAsync<CreateMailboxRequest, CreateMailboxOperation>(request);
        }

        /// <inheritdoc/>
        public async Task<OperationResult> Handle(DeleteMailboxRequest request, CancellationToken cancellationToken)
        {
            return await Context.OperationExecutor.ExecuteOperationAsync<DeleteMailboxRequest, DeleteMailboxOperation>(request);
        }

        /// <inheritdoc/>
        public async Task<OperationResult> Handle(MoveMailboxRequest request, CancellationToken cancellationToken)
        {
            return await Context.OperationExecutor.ExecuteOperationAsync<MoveMailboxRequest, MoveMailboxOperation>(request);
        }

        /// <inheritdoc/>
        public async Task<ExchangeMailboxStorages> Handle(GetStoragesRequest request,
            CancellationToken cancellationToken)
        {
            // Resolves the request's object reference through the base class, then views it as an
            // Exchange recipient to read its mailbox state and location.
            IDirectoryObject obj = await GetDirectoryObjectAsync(request.DirectoryObject);
            var exchangeObj = obj.As<IExchangeRecipientOps>();

            // An object without a mailbox is rejected with a localized error instead of getting an
            // empty result.
            if (!exchangeObj.HasMailbox)
            {
                throw new InappropriateDirectoryObjectException(Context.Resources.GetString("Webui.UserHasNoMailbox_Srv"));
            }

            ExchangeRecipientLocation recipientLocation = exchangeObj.RecipientLocation;
            // On-premise mailboxes hold their database links on the object itself.
            if (recipientLocation == ExchangeRecipientLocation.OnPremise)
            {
                return await GetMailboxStorages(obj);
            }

            if (recipientLocation == ExchangeRecipientLocation.External)
            {
                // For an external recipient the databases belong to the linked mailbox, whose key
                // is read from the object's own properties.
                var linkedMailboxKey = (await exchangeObj.GetPropertiesAsync()).GetLinkedMailboxKey();

                try
                {
                    IDirectoryObject linkedMailbox = await Context.DirectoryObjectProvider.GetObjectAsync(linkedMailboxKey);
                    return await GetMailboxStorages(linkedMailbox);
                }
                // Linked mailboxes can be deleted externally.
                catch (DirectoryObjectNotFoundException)
                {
                    return new ExchangeMailboxStorages(null, null);
                }
            }

            // Any location other than on-premise or external yields no storage information, with
            // both entries null.
            return new ExchangeMailboxStorages(null, null);
        }

        /// <inheritdoc/>
        public async Task<MailboxDatabaseDto?> Handle(
            GetNextMailboxDatabaseRequest request, CancellationToken cancellationToken)
        {
            // The object named in the request is passed as the scope for database selection.
            IDirectoryObject admTop = await GetDirectoryObjectAsync(request.DirectoryObject);

            try
            {
                // The selection type is fixed to round-robin here, and any exception from the
                // selection is turned into a null result. As a result, callers cannot tell a
                // failure apart from no database being chosen.
                return await exchangeQueries.GetNextMailboxStorageDatabase(
                    AdaxesConfiguration.PropertyPatterns.MailboxDatabaseSelectionType.RoundRobin,
                    request.AllowedDatabases,
                    admTop);    
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public async Task Handle(NotifyMailboxDatabaseIsUsedRequest request, CancellationToken cancellationToken)
        {
            // Both objects are resolved before the notification, so if either lookup throws,
            // nothing is recorded.
            IDirectoryObject admTop = await GetDirectoryObjectAsync(request.DirectoryObject);
            IDirectoryObject database = await Context.DirectoryObjectProvider.GetObjectAsync(request.Database);
            // Uses the same round-robin type and the same kind of allowed-database list as the
            // selection handler, so the recorded use applies to the same rotation.
            exchangeQueries.NotifyMailBoxStorageDataBaseIsUsed(
                AdaxesConfiguration.PropertyPatterns.MailboxDatabaseSelectionType.RoundRobin,
                request.AllowedDatabases,
                admTop,
                database);
        }

        /// <inheritdoc/>
        public async Task<OperationResult> Handle(ConvertMailboxRequest request, CancellationToken cancellationToken)
        {
            return await Context.OperationExecutor.ExecuteOperationAsync<ConvertMailboxRequest, ConvertMailboxOperation>(
                request);
        }

        /// <summary>
        /// Returns mailbox storages for a directory object.
        /// </summary>
        private async Task<ExchangeMailboxStorages> GetMailboxStorages(IDirectoryObject obj)
        {
            // Requests only the two link properties this method reads.
            DirectoryPropertyCollection properties = await obj.GetPropertiesAsync(
                ["homeMDB",
                "msExchArchiveDatabaseLink"]);

            MailboxDatabaseDto? primaryDatabase = null;
            // If homeMDB is absent, the primary entry stays null. When present, its first value is
            // treated as a distinguished name by GetDatabase.
            if (properties.TryGetFirstValue("homeMDB", out string? homeMdb))
            {
                primaryDatabase = await GetDatabase(homeMdb);
            }

            MailboxDatabaseDto? archiveDatabase = null;
            // The archive link is handled independently of the primary one. For example, a mailbox
            // with no archive returns (primary, null).
            if (properties.TryGetFirstValue("msExchArchiveDatabaseLink", out string? msExchArchiveDatabaseLink))
            {
                archiveDatabase = await GetDatabase(msExchArchiveDatabaseLink);
            }

            return new ExchangeMailboxStorages(primaryDatabase, archiveDatabase);
        }

        /// <summary>
        /// Loads the database by distinguished name as a storage database. A link pointing to a
        /// database that no longer exists gives null instead of failing the whole storage request.
        /// </summary>
        private async Task<MailboxDatabaseDto?> GetDatabase(string key)
        {
            IExchangeStorageDatabase database;
            try
            {
                database = await Context.DirectoryObjectProvider.GetObjectAsync<IExchangeStorageDatabase>(new DNDirectoryObjectKey(key));
            }
            catch (DirectoryObjectNotFoundException)
            {
                return null;
            }

            // Only a database that was found reaches the DTO conversion.
            return database.ToDatabaseDto();
        }
    }
}
