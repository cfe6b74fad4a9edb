using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// The property editors of a form view properties section, kept as rows of its table.
	/// </summary>
	public class PropertyEditorCollection : PropertyTableRowCollection<PropertyEditor>, IPropertyEditorCollection
	{
		public PropertyEditorCollection(Table table)
			: base(table)
		{
		}

		void IPropertyEditorCollection.Add(IPropertyEditor item)
		{
			Add((PropertyEditor)item);
		}

		IPropertyEditor IPropertyEditorCollection.CreateEditor(string propertyName, bool forceUseSmartEditor)
		{
			return PropertyEditor.Create(propertyName, forceUseSmartEditor);
		}
	}
}
