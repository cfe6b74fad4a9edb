using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// Members of a directory schema that only the assembly's own schema loaders call.
    /// </summary>
    internal interface IDirectorySchemaInternal
    {
        /// <summary>
        /// Rebuilds what serialization leaves out (the syntaxes bound to the service context).
        /// </summary>
        void InitAfterDeserialization(IAdmServiceContext context);
    }
}
