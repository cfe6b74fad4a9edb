/*
 * ResetMfa operation, adding reset-MFA parameters to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class ResetMfaOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.ResetMfa;

	public ResetMfaSettingsDto Parameters { get; set; }
}
