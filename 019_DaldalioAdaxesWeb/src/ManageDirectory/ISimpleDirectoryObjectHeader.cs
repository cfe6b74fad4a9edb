using System.Web;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Represents a header for a generic UI to the standard directory object.
    /// </summary>
    public interface ISimpleDirectoryObjectHeader : IDirectoryObjectHeader
    {
        /// <summary>
        /// Gets or sets the description of the target object.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Gets the URI of an object icon to be displayed when
        /// an object is of an unrecognized type.
        /// </summary>
        string UnknownObjectIcon { get; }

        /// <summary>
        /// Sets the information relating the file to the Web server for generating the URL of the icon.
        /// </summary>
        /// <param name="iconFileName">Name of the icon file.</param>
        /// <param name="altText">The string to display 
        /// when the icon is unavailable or not rendered.</param>
        void SetObjectIconInfo( string iconFileName, string altText );
    }
}
