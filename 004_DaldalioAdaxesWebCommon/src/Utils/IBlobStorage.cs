using System.IO;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    /// <summary>
    /// Binary large object (BLOB or blob) is a storage that provides saving of the binary data and returns a name of the BLOB.
    /// This name can be used to get binary data from the storage.
    /// </summary>
    public interface IBlobStorage
    {
        /// <summary>
        /// Saves the BLOB.
        /// </summary>
        /// <param name="blob">The BLOB.</param>
        /// <returns>The BLOB id (name).</returns>
        string SaveBlob(byte[] blob);

        /// <summary>
        /// Asynchronoulsy loads the BLOB.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The BLOB data.</returns>
        Task<MemoryStream> LoadBlobAsync(string id);

        /// <summary>
        /// Removes the BLOB with the given id from the storage.
        /// </summary>
        Task RemoveBlobAsync(string id);
    }
}
