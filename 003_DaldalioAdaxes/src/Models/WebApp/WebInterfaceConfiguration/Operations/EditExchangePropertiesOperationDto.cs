/*
 * EditExchangeProperties operation, adding an array of recipient-type settings to the common
 * operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class EditExchangePropertiesOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.EditExchangeProperties;

	public ExchangePropertiesSettingsRecipientTypeDto[] RecipientTypeSettings { get; set; }
}
