/*
 * CreateMailbox operation, adding Exchange create-mailbox settings to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class CreateMailboxOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.CreateMailbox;

	public CreateExchangeMailboxSettingsDto CreateMailboxSettings { get; set; }
}
