using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Utils
{
	/// <summary>
	/// Represents the method that will be called by property editor framework just before data rebinding.
	/// </summary>
	public delegate void InitPropertyEditorCallback(PropertyEditor editor);
}
