/*
 * Boolean editor modes: DropDown 0, Check 1, CheckThreeState 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public enum BooleanEditorMode // ADM_BOOLEAN_EDITORMODE_ENUM
	{
		DropDown = 0,
		Check,
		CheckThreeState
	}
}
