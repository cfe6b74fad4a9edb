/*
 * ResetPassword operation, adding reset-password parameters and a configurable custom message to
 * the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class ResetPasswordOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.ResetPassword;

	public ResetPasswordSettingsDto Parameters { get; set; }

	public ConfigurableTextDto CustomMessage { get; set; }
}
