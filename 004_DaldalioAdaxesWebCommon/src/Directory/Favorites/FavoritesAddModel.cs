/*
 * Immutable input for adding an item to favorites: an id, a name and a destination path, all set
 * once through the constructor and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class FavoritesAddModel
    {
        private Guid id;
        private string name;
        private string destinationPath;
        public FavoritesAddModel(Guid id, string name, string destinationPath)
        {
            this.id = id;
            this.name = name;
            this.destinationPath = destinationPath;
        }

        public Guid Id { get { return this.id; } }
        /// <summary>
        /// Required sits on a get-only property, so validators that honor data annotations reject a
        /// null or empty name.
        /// </summary>
        [Required]
        public string Name { get { return this.name; } }
        public string DestinationPath { get { return this.destinationPath; } }
    }
}
