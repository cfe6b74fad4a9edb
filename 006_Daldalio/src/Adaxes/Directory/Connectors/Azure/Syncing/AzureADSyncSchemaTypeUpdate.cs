using System.Text;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Azure AD attributes by Azure AD object type to update when synchronizing an Azure AD object.
/// </summary>
internal class AzureADSyncSchemaTypeUpdate
{
    private const char objectTypeSeparator = '=';
    private const char propertySeparator = ',';

    /// <summary>
    /// Azure AD object type.
    /// </summary>
    public AzureADResource Resource { get; }

    /// <summary>
    /// Properties that should be loaded and saved (via <see cref="AzureADObjectBackendStore"/>)
    /// when synchronizing an <see cref="Resource"/>.
    /// </summary>
    public string[] Properties { get; }

    public AzureADSyncSchemaTypeUpdate(AzureADResource resource, params IEnumerable<string> properties)
    {
        Resource = resource;
        Properties = properties.ToArray();
    }

    public override string ToString()
    {
        StringBuilder buffer = new();
        // The "D" format writes the enum's number, and TryParse accepts numbers as well as names.
        buffer.Append(Resource.ToString("D"));
        buffer.Append(objectTypeSeparator);
        for (int i = 0; i < Properties.Length; ++i) {
            buffer.Append(Properties[i]);
            // No separator after the last property; an empty list gives just "Resource=".
            if (i < Properties.Length - 1)
                buffer.Append(propertySeparator);
        }
        return buffer.ToString();
    }

    public static bool TryParse(string str, out AzureADSyncSchemaTypeUpdate result)
    {
        result = null;

        if (string.IsNullOrEmpty(str))
            return false;

        string[] parts = str.Split(objectTypeSeparator);
        // Exactly one '=' is required; a property name containing '=' cannot round-trip.
        if (parts.Length != 2)
            return false;

        string typeName = parts[0];
        // Enum.TryParse also accepts numbers not defined in AzureADResource, and they are kept as
        // they are.
        if (string.IsNullOrEmpty(typeName) || !Enum.TryParse(typeName, out AzureADResource objectType))
            return false;

        // An empty property part becomes one empty string, not an empty array.
        string[] propertyNames = parts[1].Split(propertySeparator);
        result = new AzureADSyncSchemaTypeUpdate(objectType, propertyNames);
        return true;
    }
}
