using System.Collections;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// The property editors of a form view section, in display order.
	/// </summary>
	public interface IPropertyEditorCollection : IEnumerable
	{
		void Add(IPropertyEditor item);

		void Clear();

		/// <summary>
		/// Creates an editor for the property; the caller adds it to the collection.
		/// </summary>
		IPropertyEditor CreateEditor(string propertyName, bool forceUseSmartEditor);
	}
}
