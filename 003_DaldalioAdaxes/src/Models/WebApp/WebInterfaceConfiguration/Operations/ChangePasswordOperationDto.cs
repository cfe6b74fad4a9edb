/*
 * ChangePassword operation, adding a configurable custom message and change-password parameters to
 * the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class ChangePasswordOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.ChangePassword;

	public ConfigurableTextDto CustomMessage { get; set; }

	public ChangePasswordSettingsDto Parameters { get; set; }
}
