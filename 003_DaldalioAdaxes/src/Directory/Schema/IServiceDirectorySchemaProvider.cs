namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// The service's remote object (ServiceSchema.rem) that hands out its directory schema; clients
    /// compare ModifyTimestampHash to decide whether their cached copy is still current.
    /// </summary>
    public interface IServiceDirectorySchemaProvider
    {
        int ModifyTimestampHash { get; }

        string ContextId { get; }

        IServiceDirectorySchema GetSchema();

        IDirectorySchema GetBackendSchema();
    }
}
