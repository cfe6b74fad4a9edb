/*
 * Applies one PropertyModification to the managed-by list of the object at an AdsPath, under an
 * operation context.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorManagedByOperations
{
    void SetManagedByList(AdsPath objectPath, PropertyModification modification, DirectoryConnectorOperationContext context);
}
