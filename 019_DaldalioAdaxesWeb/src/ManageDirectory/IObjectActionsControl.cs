using System.Collections.Generic;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>Represents the view of the control contaning a list of
    /// actions, that can be performed on the target object.</para>
    /// </summary>
    public interface IObjectActionsControl : IViewBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether deleting of definite object is enabled.
        /// </summary>
        /// <value>true if deleting of definite object is enabled; otherwise, false.</value>
        bool DeletingEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the editing of definite object is enabled.
        /// </summary>
        /// <value>true if editing of definite object is enabled; otherwise, false.</value>
        bool EditingEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether favorites trigger is enabled.
        /// </summary>
        /// <value>true if favorites trigger is enabled; otherwise, false.</value>
        bool FavoriteTriggerEnabled { get; set; }

        /// <summary>
        /// Gets or sets the user email.
        /// </summary>
        /// <value>The user email.</value>
        string MailAddress { get; set; }

        /// <summary>
        /// Gets the move tree view roots.
        /// </summary>
        /// <value>The move tree view roots.</value>
        ICollection<BrowseDirectoryRoot> MoveTreeViewRoots { get; }

        /// <summary>
        /// Gets or sets a value indicating whether moving of definite object is enabled or not.
        /// </summary>
        /// <value>true if moving of definite object is accessible; otherwise, false.</value>
        bool MovingEnabled { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether renaming of definite object is enabled.
        /// </summary>
        /// <value>true if renaming of definite object is accessible; otherwise, false.</value>
        bool RenamingEnabled { get; set; }

        /// <summary>
        /// Gets the context of the target object.
        /// </summary>
        DirectoryObjectContext TargetObjectContext { get; }

        /// <summary>
        /// Writes the specified array of bytes out to the output stream.
        /// </summary>
        /// <param name="filename">The name of the file.</param>
        /// <param name="contentType">The content type of the file.</param>
        /// <param name="content">An array of bytes to be written to the output stream.</param>
        void SendFile( string filename, string contentType, byte[] content );

        /// <summary>
        /// Loads the view with the data of the specified object.
        /// </summary>
        /// <param name="objectPath">
        /// ADsPath of the target object to load the view with.
        /// </param>
        void DisplayObject( string objectPath, bool useReadonlyMode );
    }
}
