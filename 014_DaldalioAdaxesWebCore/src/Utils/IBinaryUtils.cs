using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObject;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Provides operations with binary data.
    /// </summary>
    public interface IBinaryUtils
    {
        /// <summary>
        /// Resizes source image.
        /// </summary>
        /// <param name="source">
        /// The source image.
        /// </param>
        /// <param name="width">
        /// The target width in pixels.
        /// </param>
        /// <param name="height">
        /// The target height in pixels.
        /// </param>
        byte[] Resize(byte[] source, int width, int height);

        /// <summary>
        /// Creates blob presentation from blob bytes.
        /// </summary>
        /// <param name="value">
        /// The source blob .
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="propertyName">
        /// The propert name.
        /// </param>
        BinaryBlobPreviewDto CreateBlobPreview(byte[] value, DirectoryObjectKey key, string propertyName);
    }
}
