/*
 * Specializes the smart property editor only in the panel type it creates for each value. The
 * nested panel just forwards its constructor arguments to the base panel.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using IntControls = Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{

	public class DNPropertyEditor : SmartPropertyEditor
	{
		#region Value Editor Panel

			private class DNEditorValueEditorPanel : SmartPropertyEditor.ValueEditorPanel
			{
				public DNEditorValueEditorPanel(int index, SmartPropertyEditor parentEditor)
					: base(index, parentEditor)
				{
				}
			}

		#endregion

		#region Overrides
			/// <summary>
			/// Called with each value's index, and the new panel is tied back to this editor.
			/// </summary>
			internal override SmartPropertyEditor.ValueEditorPanel CreateValueEditorPanel(int index)
			{
				return new DNEditorValueEditorPanel(index, this);
			}
		#endregion

	}
}
