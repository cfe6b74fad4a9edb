using System;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Encapsulates the common blob lifecycle management mechanism.
    /// </summary>
    public interface IBlobStorage
    {
        /// <summary>
        /// Saves the specified blob into the registry.
        /// </summary>
        /// <param name="blob">
        /// The blob.
        /// </param>
        /// <returns>
        /// Returns the ID of the specified blob.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="blob"/> is null.
        /// </exception>
        string SaveBlob(byte[] blob);

        /// <summary>
        /// Retrieves the previously uploaded file with the specified ID from the blob registry.
        /// </summary>
        /// <param name="id">
        /// The unique identifier of the blob to retrieve.
        /// </param>
        /// <returns>
        /// A byte array containing the contents of the specified blob.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="id"/> is null, or empty string.
        /// </exception>
        /// <exception cref="BlobStorageItemNotFoundException">
        /// <paramref name="id"/> is not found in the registry.
        /// </exception>
        byte[] LoadBlob(string id);

        /// <summary>
        /// Removes blob with the specified ID from the registry.
        /// </summary>
        /// <param name="id">
        /// The unique identifier of the blob to remove.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="id"/> is null, or empty string.
        /// </exception>
        void RemoveBlob(string id);
    }
}
