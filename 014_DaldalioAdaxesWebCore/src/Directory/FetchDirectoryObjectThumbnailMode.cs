/*
 * Whether to fetch a directory object's thumbnail, and at what quality.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
    public enum FetchDirectoryObjectThumbnailMode
    {
        None,
        Normal,
        HighQuality
    }
}
