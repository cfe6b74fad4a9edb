using System.Collections.Generic;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Profile
{
    /// <summary>
    /// <para>The interface implemented by the favorites control.</para>
    /// </summary>
    public interface IFavoritesControl : IDirectoryObjectGrid
    {
        /// <summary>
        /// Gets the path to the container which contents are displayed in the grid.
        /// </summary>
        /// <value>The path to the current container.</value>
        IList<string> CurrentContainerPath { get; }
        
        /// <summary>
        /// Gets or sets the name of the current container.
        /// </summary>
        /// <value>The name of the current container.</value>
        string CurrentContainerName { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether to display grid columns with action links, e.g. "Move".
        /// </summary>
        /// <value>
        /// <c>true</c> if display the link columns; otherwise, <c>false</c>.
        /// </value>
        bool DisplayActionLinks { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the container list box should be visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if display container list box; otherwise, <c>false</c>.
        /// </value>
        bool DisplayCreateNewPanel { get; set; }
        /// <summary>
        /// Gets the collection of names of the object properties to display.
        /// </summary>
        ICollection<string> PropertiesToLoad { get; }

        /// <summary>
        /// Binds the specified data source.
        /// </summary>
        /// <param name="dataSource">The favorites list.</param>
        void DataBind( ICollection<DirectoryObjectInfo> dataSource );
        /// <summary>
        /// Displays the container at the position its path points to.
        /// </summary>
        /// <param name="containerPath">The path of the container to display.</param>
        void DisplayContainer( IList<string> containerPath );
    }
}
