/*
 * Bundles the four services that column adapters share into one object that every
 * ListViewColumnAdapter takes in its constructor: the service connection, resource provider,
 * directory schema and directory object provider.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    [ServiceRegistration]
    public class ListViewColumnAdapterContext
    {
        public ListViewColumnAdapterContext(
            IAdaxesService adaxesService,
            IResourceProvider resourceProvider,
            IDirectorySchemaOps schema,
            IDirectoryObjectProvider directoryObjectProvider)
        {
            // Each dependency is required, and a null argument throws ArgumentNullException, so
            // adapters use these properties without null checks.
            AdaxesService = adaxesService ?? throw new ArgumentNullException(nameof(adaxesService));
            ResourceProvider = resourceProvider ?? throw new ArgumentNullException(nameof(resourceProvider));
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
            DirectoryObjectProvider = directoryObjectProvider ?? throw new ArgumentNullException(nameof(directoryObjectProvider));
        }

        public IAdaxesService AdaxesService { get; }
        public IResourceProvider ResourceProvider { get; }
        /// <summary>
        /// GetAllClientValues uses this to confirm the column is a schema attribute before
        /// rereading an object.
        /// </summary>
        public IDirectorySchemaOps Schema { get; }
        public IDirectoryObjectProvider DirectoryObjectProvider { get; }
    }
}
