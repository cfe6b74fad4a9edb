using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Custom logic on directory properties before returning them to the client.
    /// </summary>
    public interface IDirectoryPropertiesClientPreparer
    {
        /// <summary>
        /// Prepares the specified directory properties before returning them to the client.
        /// </summary>
        /// <param name="context">Context for preparing properties for the client.</param>
        void Prepare(DirectoryPropertyCollection properties, DirectoryPropertiesClientPrepareContext context);
    }
}
