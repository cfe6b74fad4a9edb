using System.Collections.Generic;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>Represents the view for creating new objects in any container.</para>
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public interface IDirectoryObjectCreator : IViewBase
    {
        /// <summary>
        /// Gets or sets the context of the target object.
        /// </summary>
        DirectoryObjectContext NewObjectContext { get; set; }
        /// <summary>
        /// Gets the type of the target object.
        /// </summary>
        string NewObjectType { get;  }
        /// <summary>
        /// Gets the context of the parent object.
        /// </summary>
        DirectoryObjectContext ParentObjectContext { get; }

        /// <summary>
        /// Gets the values of the new object properties.
        /// </summary>
        /// <returns>
        /// A dictionary of property names and assigned values of the new object.
        /// </returns>
        IDictionary<string, object[]> GetNewObjectPropertyValues();
        /// <summary>
        /// Gets the access rights masks for the new object properties.
        /// </summary>
        /// <returns>
        /// A dictionary of property names and assigned masks of the new object.
        /// </returns>
        IDictionary<string, int> GetNewObjectPropertyMasks();

        /// <summary>
        /// Loads the view with the data of the specified object. The creator exposes this alongside
        /// the new object's context, so after creation the view can switch to the object at the
        /// given ADsPath instead of staying on the creation form.
        /// </summary>
        void DisplayObject( string objectPath );
    }
}
