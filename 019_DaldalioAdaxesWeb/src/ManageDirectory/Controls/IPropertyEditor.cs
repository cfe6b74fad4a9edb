using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Provides methods for initial binding and modification retrieval
	/// for property editors.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IPropertyEditor
	{
		/// <summary>
		/// Binds the control to the specified property data source.
		/// </summary>
		/// <param name="data">The data to bind to.</param>
		void DataBind(IDictionary<string, PropertyInfo> data);

		/// <summary>
		/// Gets a list of affected property names.
		/// </summary>
		IList<string> AffectedPropertyNames { get; }

		/// <summary>
		/// Returns a property modification collection built using the editor.
		/// </summary>
		PropertyModification[] GetModifications();

		/// <summary>
		/// Returns a value indicating whether the embedded controls
		/// can be edited.
		/// </summary>
		bool ContainsEditableControls { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the editor allows closing
		/// using the <i>remove</i> option.
		/// </summary>
		bool CanEditorBeRemoved { get; set; }

		/// <summary>
		/// Resets the input controls to their defaut values.
		/// </summary>
		void ResetValues();

		/// <summary>
		/// Gets or sets a value indicating whether the editor is visible.
		/// </summary>
		bool Visible { get; set; }

		/// <summary>
		/// Gets and sets the ID attribute of an editor.
		/// </summary>
		string ID { get; set; }
	}
}
