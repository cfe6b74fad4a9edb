/*
 * Holds the services that directory request handlers reach through their context, and the shared
 * rule for whether an object may be shown: its type must be readable under the host app operation
 * settings.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// Every property is required and init-only, so a derived instance can only be created with an
    /// object initializer that sets all six.
    /// </summary>
    public abstract class DirectoryObjectRequestHandlerContext
        : IDirectoryObjectRequestHandlerContext
    {
        public required IDirectoryObjectProvider DirectoryObjectProvider { get; init; }

        public required IDirectorySchemaOps SchemaOps { get; init; }

        public required IHostAppOperationsSettings HostAppOperationsSettings { get; init; }

        public required OperationExecution.IDirectoryOperationExecutor OperationExecutor { get; init; }

        public required CreateDirectoryObjectDtoParametersFactory CreateDirectoryObjectDtoParamsFactory { get; init; }

        public required IResourceProvider Resources { get; init; }

        public virtual void ThrowIfCanNotBeRead(IDirectoryObject directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException(nameof(directoryObject));
            }

            // An unreadable type gets the same "does not exist" message as a missing object, so
            // callers cannot tell the two cases apart.
            if (!HostAppOperationsSettings.IsObjectTypeReadable(directoryObject.Class))
            {
                throw new ItemNotFoundException(Resources.GetString("Directory.ErrorObjectDoesNotExist"));
            }
        }

        public virtual bool CanObjectBeRead(Models.Directory.DirectoryObjectDto directoryObject)
        {
            if (directoryObject is null)
                throw new ArgumentNullException(nameof(directoryObject));

            // Same rule as ThrowIfCanNotBeRead, but applied to a DTO's ObjectType and returned as
            // a bool instead of thrown.
            return HostAppOperationsSettings.IsObjectTypeReadable(directoryObject.ObjectType);
        }
    }
}
