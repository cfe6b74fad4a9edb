/*
 * Thumbnail fetch modes, implicitly 0 to 2; None is the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum FetchDirectoryObjectThumbnailMode
    {
        None, Normal, HighQuality
    }
}
