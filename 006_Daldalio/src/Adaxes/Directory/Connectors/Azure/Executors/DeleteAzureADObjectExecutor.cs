using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    /// <summary>
    /// Executor for the DeleteObject operation of the Microsoft Entra ID connector; the reverse of
    /// <see cref="RestoreDeletedAzureADObjectExecutor"/>.
    /// </summary>
    internal class DeleteAzureADObjectExecutor
    {
        private readonly AzureADDirectoryConnector connector;
        private readonly DirectoryConnectorOperationContext context;

        public DeleteAzureADObjectExecutor(AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            ExceptionHelper.ThrowIfNull(connector, "connector");
            ExceptionHelper.ThrowIfNull(context, "context");

            this.connector = connector;
            this.context = context;
        }

        /// <summary>
        /// Organizational units exist only in the backend store, so only the store moves them to
        /// its deleted objects container (where the restore executor takes them back from).
        /// Every other object is deleted in Graph first, which keeps it among the deleted items
        /// the restore reads, and then moved to the store's deleted objects container.
        /// </summary>
        public void Execute(AdsPath objectPath)
        {
            ExceptionHelper.ThrowIfNull(objectPath, nameof(objectPath));

            var data = new AzureADOperationData(objectPath, connector, context);
            if (!data.Object.Class.Equals("organizationalUnit", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    data.Client.DirectoryObjects[data.ObjectId].DeleteAsync().ExecuteSync();
                }
                catch (Exception e)
                {
                    throw AzureADExceptionHelper.ToComException(e);
                }
            }

            var store = new AzureADObjectBackendStore(data.Domain);
            store.MoveToDeletedObjects(data.ObjectPath);
        }
    }
}
