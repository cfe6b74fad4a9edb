/*
 * Parameter set for a boolean property item: editor mode, custom texts for the true and false
 * values, and checkbox label placement.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemBoolParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.Boolean;

	public BooleanEditorMode EditorMode { get; set; }

	public string CustomTextForTrue { get; set; }

	public string CustomTextForFalse { get; set; }

	public bool LabelAfterCheckbox { get; set; }
}
