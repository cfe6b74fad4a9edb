/*
 * AddMembers operation, adding criteria settings to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class AddMembersOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.AddMembers;

	public CriteriaSettingsDto CriteriaSettings { get; set; }
}
