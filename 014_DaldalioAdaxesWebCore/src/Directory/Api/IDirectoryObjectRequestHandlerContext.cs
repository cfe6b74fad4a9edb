/*
 * Bundles the services a directory object request handler needs: object lookup, schema, host-app
 * restrictions, operation execution, DTO parameter creation and localized resources.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public interface IDirectoryObjectRequestHandlerContext
    {
        IDirectoryObjectProvider DirectoryObjectProvider { get; }

        IDirectorySchemaOps SchemaOps { get; }

        IHostAppOperationsSettings HostAppOperationsSettings { get; }

        IDirectoryOperationExecutor OperationExecutor { get; }

        CreateDirectoryObjectDtoParametersFactory CreateDirectoryObjectDtoParamsFactory { get; }

        IResourceProvider Resources { get; }

        /// <summary>
        /// Two read checks are declared: this one throws for a loaded object, while CanObjectBeRead
        /// answers with a bool for a DTO.
        /// </summary>
        void ThrowIfCanNotBeRead(IDirectoryObject directoryObject);

        bool CanObjectBeRead(DirectoryObjectDto directoryObject);
    }
}
