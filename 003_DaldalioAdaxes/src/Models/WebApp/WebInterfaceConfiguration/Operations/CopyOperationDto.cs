/*
 * Copy operation, adding copy-object settings and operation summary settings to the common
 * operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class CopyOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.Copy;

	public CopyObjectSettingsDto CopyObjectSettings { get; set; }

	public OperationSummarySettingsDto Summary { get; set; }
}
