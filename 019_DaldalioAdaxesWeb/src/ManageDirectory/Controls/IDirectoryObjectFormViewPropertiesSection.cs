using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a section of a <see cref="IDirectoryObjectFormView"/> control
	/// that allows displaying and editing properties in non-administrative mode.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectFormViewPropertiesSection : IDirectoryObjectSection
	{
		/// <summary>
		/// Gets a collection of property editors embedded into the section.
		/// </summary>
		IPropertyEditorCollection Editors { get; }
	}
}
