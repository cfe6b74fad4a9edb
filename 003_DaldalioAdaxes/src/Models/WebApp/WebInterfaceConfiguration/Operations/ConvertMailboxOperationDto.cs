/*
 * ConvertMailbox operation, adding Exchange convert-mailbox settings to the common operation
 * fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class ConvertMailboxOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.ConvertMailbox;

	public ConvertMailboxSettingsDto Settings { get; set; }
}
