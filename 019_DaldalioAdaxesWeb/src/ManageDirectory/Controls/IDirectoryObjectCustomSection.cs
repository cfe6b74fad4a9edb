using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a special section in <see cref="IDirectoryObjectFormView"/>,
	/// that can implement a custom layout and UI. Custom section implementations are used for
	/// object types that require special UI layouts.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectCustomSection
	{
		/// <summary>
		/// Gets a value indicating whether the section contain
		/// any controls that could be edited.
		/// </summary>
		bool ContainsEditableControls { get; }

		/// <summary>
		/// When implemented in a derived class, performs special logic to
		/// initialize the provided object or the embedded
		/// <see cref="DirectoryObjectInfo"/> object's layout.
		/// </summary>
		/// <param name="targetObject">A target object.</param>
		void InitSection(DirectoryObjectInfo targetObject);

		/// <summary>
		/// When implemented in a derived class, updates the provided
		/// modifications map with values that are provided by the section.
		/// </summary>
		/// <param name="modificationMap">A map of attribute names to
		/// attribute values.</param>
		void AddSectionModifications(IDictionary<string, PropertyModification> modificationMap);

		/// <summary>
		/// When implemented in a derived class, binds the controls on the section's
		/// UI to the provided set of property values.
		/// </summary>
		/// <param name="properties">A collection of property values mapped to 
		/// corresponding attribute names.</param>
		void DataBind(Dictionary<string, PropertyInfo> properties);
	}
}
