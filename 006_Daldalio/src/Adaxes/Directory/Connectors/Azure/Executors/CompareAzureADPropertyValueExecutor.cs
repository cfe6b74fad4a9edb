/*
 * Compares a directory property value by passing it to a backend store built for the operation's
 * domain. Only objectPath is null-checked here; propertyName and value pass through unchanged.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors;

internal class CompareAzureADPropertyValueExecutor
{
    public static bool Execute(AdsPath objectPath, string? propertyName, object? value, 
        AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
    {
        ExceptionHelper.ThrowIfNull(objectPath, nameof(objectPath));

        AzureADOperationData data = new(objectPath, connector, context);
        AzureADObjectBackendStore store = new(data.Domain);
        return store.ComparePropertyValue(data.ObjectPath, propertyName, value);
    }
}
