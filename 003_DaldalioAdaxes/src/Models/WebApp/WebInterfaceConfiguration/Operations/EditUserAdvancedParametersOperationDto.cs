/*
 * AdvancedParameters operation and its nested settings object. The settings either mark all
 * sections through AllSections or list specific section types.
 */
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class EditUserAdvancedParametersOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.AdvancedParameters;

	public EditUserAdvancedParametersSettingsDto Settings { get; set; }
}

public class EditUserAdvancedParametersSettingsDto
{
	/// <summary>
	/// Means all sections should be enabled.
	/// </summary>
	public bool AllSections { get; set; }
	public EditUserAdvancedParametersSectionType[] SpecificSections { get; set; }
}
