namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies a visual representation mode of a boolean value editor.
	/// </summary>
	public enum BooleanEditorMode
	{
		/// <summary>
		/// Specifies that the editor displays a list of two predefined values
		/// (True and False).
		/// </summary>
		DropDown = 1,

		/// <summary>
		/// Specifies that the editor displays a checkbox.
		/// </summary>
		SimpleCheckbox = 2,

		/// <summary>
		/// Specifies that the editor displays a checkbox with three possible states.
		/// </summary>
		TristateCheckbox = 3,

		/// <summary>
		/// Specifies that a viewer shows a true value as a tick image (other values as their label).
		/// </summary>
		StaticImageOrLabel = 4,

		/// <summary>
		/// Specifies that a viewer shows a true value as a tick image (the other image mode).
		/// </summary>
		StaticImageOrEmpty = 5,
	}
}
