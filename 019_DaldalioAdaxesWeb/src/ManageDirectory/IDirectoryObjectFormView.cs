using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interfaces representing a generic editing view for editing any directory object.</para>
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public interface IDirectoryObjectFormView : IViewBase
    {
        /// <summary>
        /// Gets the context of the target object. 
        /// </summary>
        DirectoryObjectContext TargetObjectContext { get; }
        /// <summary>
        /// Gets the collection of names of the object properties to display.
        /// </summary>
        ICollection<string> PropertyNames { get; }

        /// <summary>
        /// Gets the collection of property aliases to be used when extracting property values from an array of <see cref="AdmPropertyValue"/> objects.
        /// </summary>
        IDictionary<string, string> Aliases { get; }
        /// <summary>
        /// <para>Binds a dictionary of <see cref="PropertyEditorInfo"/> objects to a property
        /// editors control.</para>
        /// </summary>
        /// <param name="data">
        /// <para>A dictionary of <see cref="PropertyEditorInfo"/> objects to bind the property editors control with.</para>
        /// </param>
        void BindPropertyEditors( IDictionary<string, PropertyEditorInfo> data );
    }
}
