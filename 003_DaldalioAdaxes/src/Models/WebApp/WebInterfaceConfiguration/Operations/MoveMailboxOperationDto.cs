/*
 * MoveMailbox operation, adding Exchange move-mailbox settings to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class MoveMailboxOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.MoveMailbox;

	public MoveExchangeMailboxSettingsDto MoveMailboxSettings { get; set; }
}
