using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Represents a header for generic UI.
    /// </summary>
    public interface IDirectoryObjectHeader : IViewBase
    {
        /// <summary>
        /// Gets or sets the name of the target object.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the context of the target object.
        /// </summary>
        DirectoryObjectContext TargetObjectContext { get; }


        /// <summary>
        /// Loads the view with the data of the specified object.
        /// </summary>
        /// <param name="objectPath">
        /// ADsPath of the target object to load the view with.
        /// </param>
        void DisplayObject( string objectPath );
    }
}
