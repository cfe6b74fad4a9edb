using System.Collections.Generic;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interface implemented by the grid control of the 
    /// main content area. 
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>A grid control performs a very simple
    /// function, namely, it display a grid. Any logic related to
    /// working with directory objects must reside in a class 
    /// implementing the work interface of the page.</para>
    /// </remarks>
    public interface IDirectoryObjectGrid : IGridControl
    {
        /// <summary>
        /// Returns a collection of <see cref="DirectoryObjectInfo"/> objects contained in the marked rows of the grid.
        /// </summary>
        /// <returns>
        /// A collection of <see cref="DirectoryObjectInfo"/> objects.
        /// </returns>
        ICollection<DirectoryObjectInfo> FetchSelectedObjects();
        /// <summary>
        /// Writes the specified array of bytes out to the output stream.
        /// </summary>
        /// <param name="filename">The name of the file.</param>
        /// <param name="contentType">The content type of the file.</param>
        /// <param name="content">An array of bytes to be written to the output stream.</param>
        void SendFile( string filename, string contentType, byte[] content );
    }
}
