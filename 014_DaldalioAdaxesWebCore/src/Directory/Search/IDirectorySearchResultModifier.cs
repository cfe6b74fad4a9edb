/*
 * Maps a search result object to the object returned in its place.
 */
using Daldalio.Adaxes.Models.Directory;


namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IDirectorySearchResultModifier
    {
        DirectoryObjectDto Modify(DirectoryObjectDto obj);
    }
}
