using System.Collections;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a collection of invisible property editors.
	/// </summary>
	public interface IInvisiblePropertyEditorCollection : ICollection
	{
		/// <summary>
		/// Adds a new property editor to the collection.
		/// </summary>
		void Add(IPropertyEditor item);

		/// <summary>
		/// Removes all editors from the collection except of "required" ones.
		/// </summary>
		void Clear();

		/// <summary>
		/// Removes a property editor from the collection.
		/// </summary>
		void Remove(IPropertyEditor item);

		/// <summary>
		/// Creates an editor to edit the property with the specified name.
		/// </summary>
		IPropertyEditor CreateEditor(string propertyName);
	}
}
