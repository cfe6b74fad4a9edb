/*
 * Create operation settings; AllowSpecificTypesOnly is nullable, so a missing value stays distinct
 * from false. It sits beside the SpecificObjectTypes list and the summary settings.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class CreateOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.Create;

	public bool? AllowSpecificTypesOnly { get; set; }

	public string[] SpecificObjectTypes { get; set; }

	public OperationSummarySettingsDto Summary { get; set; }
}
