using System.Collections.Generic;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>Represents the view for editing any directory objects.</para>
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public interface IDirectoryObjectEditor : IViewBase
    {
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

        /// <summary>
        /// Gets the values of an object properties.
        /// </summary>
        /// <returns>
        /// A dictionary of property names and assigned values of the target object.
        /// </returns>
        IDictionary<string, object[]> GetObjectPropertyValues();

        /// <summary>
        /// Gets the access rights masks for the target object properties.
        /// </summary>
        /// <returns>
        /// A dictionary of property names and assigned masks of the target object.
        /// </returns>
        IDictionary<string, int> GetObjectPropertyMasks();
    }
}
