namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// The service's directory schema: the merged schema of all managed forests, extended with the
    /// attributes and object classes of Azure AD.
    /// </summary>
    public interface IServiceDirectorySchema : IDirectorySchema
    {
        IDirectorySchemaQueries GetQueries(string forestName);

        bool IsKnownAzureADAttribute(string nameOrOid);

        bool IsKnownAzureADObjectClass(string nameOrOid);
    }
}
