/*
 * Bundles the object provider, the schema operations and the resource provider that
 * parameter-based operations receive. All three are required init properties and must be set when
 * an instance is created.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    [ServiceRegistration]
    public class DirectoryOperationContext
    {
        public required IDirectoryObjectProvider ObjectProvider { get; init; }
        public required IDirectorySchemaOps Schema { get; init; }
        public required IResourceProvider Resources { get; init; }
    }
}
