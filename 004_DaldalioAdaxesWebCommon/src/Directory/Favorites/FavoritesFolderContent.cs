/*
 * Holds one favorites folder's listing: the names of its subfolders and the directory objects it
 * contains. Both are returned as the same arrays passed in, so callers share them and can change
 * their elements.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    public class FavoritesFolderContent
    {
        private string[] folderNames;
        private DirectoryObject[] directoryObjects;
        public FavoritesFolderContent(string[] folderNames, DirectoryObject[] directoryObjects)
        {
            this.folderNames = folderNames;
            this.directoryObjects = directoryObjects;
        }

        public string[] FolderNames { get { return this.folderNames; } }
        public DirectoryObject[] DirectoryObjects { get { return this.directoryObjects; } }
    }
}
