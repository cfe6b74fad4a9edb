using System;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Represents the Boolean property editor.
	/// </summary>
	public class BooleanPropertyEditor : SmartPropertyEditor
	{
		private const string EditorCssClass = "booleanPropertyEditor";
		
		#region SmartPropertyEditor overridden methods
		/// <summary>
		/// Creates <see cref="ValueEditorPanel"/>.
		/// </summary>
		/// <param name="index">Initial item index.</param>
		/// <returns>New <see cref="ValueEditorPanel"/> instance.</returns>
		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
			// Each value row gets its own panel, so the index passed here is the row's starting
			// position within the parent editor.
			return new BooleanEditorValueEditorPanel(index, this);
		}

		protected override string ClientSideTypeName
		{
			get
			{
				return "Daldalio.Adaxes.BooleanPropertyEditor";
			}
		}
		#endregion


		#region BooleanEditorValueEditorPanel class
		/// <summary>
		/// Value editor panel that is used with <see cref="BooleanPropertyEditor"/>.
		/// </summary>
		private class BooleanEditorValueEditorPanel : ValueEditorPanel
		{
			#region BooleanEditorValueEditorPanel constructor
			/// <summary>
			/// Initializes a new instance of the BooleanEditorValueEditorPanel class.
			/// </summary>
			/// <param name="index">Initial item index.</param>
			/// <param name="parentEditor">Parent SmartPropertyEditor control.</param>
			public BooleanEditorValueEditorPanel(int index, SmartPropertyEditor parentEditor)
				: base(index, parentEditor)
			{
			}
			#endregion


			#region BooleanEditorValueEditorPanel public methods
			/// <summary>
			/// Creates value editor control.
			/// </summary>
			/// <returns>New control instance.</returns>
			protected override System.Web.UI.WebControls.WebControl CreateValueProcessorControl()
			{
				System.Web.UI.WebControls.WebControl editor = base.CreateValueProcessorControl();

				BooleanEditor booleanEditor = editor as BooleanEditor;
				// Non-boolean editors are returned untouched, so the display name, CSS class and
				// required flag are applied only to a BooleanEditor.
				if(booleanEditor == null)return editor;

				// Copied before the adapted-mode check, because that check blanks the parent's
				// display name; reversing these two steps would hand the editor an empty name.
				booleanEditor.PropertyDisplayName = ParentEditor.PropertyDisplayName;

				editor.CssClass = Web.Utils.HtmlUtils.AddCssClass(editor.CssClass, EditorCssClass);

				if(booleanEditor.EditorMode == Daldalio.Adaxes.Web.ManageDirectory.BooleanEditorMode.SimpleCheckbox ||
                    booleanEditor.EditorMode == Daldalio.Adaxes.Web.ManageDirectory.BooleanEditorMode.TristateCheckbox)
                {
                    // In the adapted modes the editor shows the name itself, so the parent's label
                    // is cleared to avoid showing it twice. This changes the parent editor's state
                    // for every later panel, not just this one.
                    ParentEditor.PropertyDisplayName = string.Empty;
                }
                booleanEditor.PropertyRequired = ParentEditor.Required;

                return booleanEditor;
            }
            #endregion
        }
        #endregion
    }
}
