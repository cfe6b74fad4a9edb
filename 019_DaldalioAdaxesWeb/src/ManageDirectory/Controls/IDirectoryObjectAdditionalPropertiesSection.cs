using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a section of the directory object form view control which allows editing
	/// custom properties.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectAdditionalPropertiesSection : IDirectoryObjectFormViewPropertiesSection
	{
		/// <summary>
		/// Occurs when a user closes an editor using the <i>remove</i> operation.
		/// </summary>
		[Category("Action")]
		event EventHandler<DirectoryPropertyEventArgs> RemoveEditor;

		/// <summary>
		/// Gets an embedded object that encapsulates the "Add property" button,
		/// related panels and controls.
		/// </summary>
		[Category("Container")]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		IAddPropertyRollupButton AddPropertyRollupButton { get; }

		/// <summary>
		/// Creates an editor to edit a property with the specified name.
		/// </summary>
		IPropertyEditor CreateAndAddEditorForProperty(string propertyName);
	}
}
