/*
 * Read-only request data for creating a favorites folder: the parent folder path and the new
 * folder name, fixed at construction with no validation.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    public class FavoritesCreateFolderModel
    {
        private string parentPath;
        private string name;
        public FavoritesCreateFolderModel(string parentPath, string name)
        {
            this.parentPath = parentPath;
            this.name = name;
        }

        public string ParentPath { get { return this.parentPath; } }
        public string Name { get { return this.name; } }
    }
}
