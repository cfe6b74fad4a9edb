/*
 * RestoreDeletedObject operation, adding restore-object parameters to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class RestoreObjectOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.RestoreDeletedObject;

	public RestoreObjectSettingsDto Parameters { get; set; }
}
