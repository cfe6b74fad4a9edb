/*
 * RemoveFromGroup operation, adding a single criteria item setting to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class RemoveFromGroupOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.RemoveFromGroup;

	public CriteriaItemSettingsDto Criteria { get; set; }
}
