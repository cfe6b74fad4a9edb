using System.Collections.Generic;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Profile
{
    /// <summary>
    /// <para>The interface representing the control displaying the contents 
    /// of the basket.</para>
    /// </summary>
    /// <remarks>
    /// <para>This interface differs from <see cref="IFavoritesControl"/>, e.g.
    /// it lacks methods, allowing to display the contents of containers, as 
    /// the basket is a flat list of objects.</para>
    /// </remarks>
    public interface IBasketControl : IDirectoryObjectGrid
    {
        /// <summary>
        /// Whenever returns true the basket will be saved by page view between requests.
        /// </summary>
        bool PersistBasket { get; set; }


        /// <summary>
        /// Gets the collection of names of the object properties to display.
        /// </summary>
        ICollection<string> PropertiesToLoad { get; }

        /// <summary>
        /// Binds specified data to a grid.
        /// </summary>
        /// <param name="dataSource">A collection of <see 
        /// cref="DirectoryObjectInfo">DirectoryObjectInfo</see> objects 
        /// to bind the grid with.</param>
        void DataBind( ICollection<DirectoryObjectInfo> dataSource );
    }
}
