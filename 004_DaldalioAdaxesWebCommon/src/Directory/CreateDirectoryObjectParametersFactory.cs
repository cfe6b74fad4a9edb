/*
 * Delegate building object parameters from properties to copy and a thumbnail mode.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public delegate CreateDirectoryObjectParameters CreateDirectoryObjectParametersFactory(string[] propertiesToCopy, FetchDirectoryObjectThumbnailMode fetchThumbnailPhotoMode);
}
