using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Azure AD synchronization schema update, consisting of the schema version,
/// supported Adaxes service version and AD schema attributes to load and
/// save when synchronizing an Azure AD object.
/// </summary>
internal class AzureADSyncSchemaUpdate
{
    /// <summary>
    /// Schema version.
    /// </summary>
    public int Version { get; }

    /// <summary>
    /// The Adaxes service version that supports this schema version.
    /// </summary>
    public Version SupportFrom { get; }

    /// <summary>
    /// Azure AD attribute updates by Azure AD object type.
    /// </summary>
    public AzureADSyncSchemaTypeUpdate[] TypeUpdates { get; }

    public AzureADSyncSchemaUpdate(
        int version,
        Version supportFrom,
        IEnumerable<AzureADSyncSchemaTypeUpdate> typeUpdates)
    {
        Version = version;
        SupportFrom = supportFrom;
        TypeUpdates = typeUpdates.ToArray();
    }

    /// <summary>
    /// Save this schema update to the specified Adaxes service configuration object (<see cref="ADM_GlobalConfiguration"/>).
    /// </summary>
    public void SaveTo(IAdmObject obj)
    {
        // These three attributes must be the ones TryLoadFrom reads back.
        obj.Put("adm-AzureSyncSchemaVersion", Version);
        obj.Put("adm-AdaxesServiceVersion", SupportFrom.ToString());
        // Each type update becomes one "Resource=prop1,prop2" string in a multi-valued attribute.
        obj.Put(
            "adm-AzureProperties",
            Array.ConvertAll(
                TypeUpdates,
                x => x.ToString()));
    }

    /// <summary>
    /// Attempt to load Azure AD synchronization schema update data from the specified
    /// Adaxes service configuration object (<see cref="ADM_GlobalConfiguration"/>).
    /// </summary>
    public static bool TryLoadFrom(AdmSearchResult searchResult, out AzureADSyncSchemaUpdate result)
    {
        result = null;

        int? version = searchResult.GetValue<int?>("adm-AzureSyncSchemaVersion");
        // No version means no saved schema update.
        if (version == null)
            return false;

        string supportFromValue = searchResult.GetValue<string>("adm-AdaxesServiceVersion");
        // A missing or unparsable service version rejects the whole record.
        if (string.IsNullOrEmpty(supportFromValue) || !System.Version.TryParse(supportFromValue, out Version supportFrom))
            return false;

        // A missing attribute counts as an empty list.
        string[] serializedTypeUpdates = searchResult.GetValues<string>("adm-AzureProperties") ?? [];
        List<AzureADSyncSchemaTypeUpdate> typeUpdates = new(serializedTypeUpdates.Length);
        foreach (string serializedTypeUpdate in serializedTypeUpdates) {
            // Malformed entries are skipped rather than failing the load.
            if (AzureADSyncSchemaTypeUpdate.TryParse(serializedTypeUpdate, out AzureADSyncSchemaTypeUpdate typeUpdate))
                typeUpdates.Add(typeUpdate);
        }

        result = new AzureADSyncSchemaUpdate(version.Value, supportFrom, typeUpdates);
        return true;
    }
}
