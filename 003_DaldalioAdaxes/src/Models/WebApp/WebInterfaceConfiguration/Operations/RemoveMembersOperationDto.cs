/*
 * RemoveMembers operation, adding criteria settings to the common operation fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class RemoveMembersOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.RemoveMembers;

	public CriteriaSettingsDto CriteriaSettings { get; set; }
}
