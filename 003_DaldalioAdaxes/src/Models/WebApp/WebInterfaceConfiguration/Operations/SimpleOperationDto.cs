/*
 * Operation with no extra fields, whose kind is fixed by its constructor argument.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class SimpleOperationDto : OperationDtoBase
{
	public SimpleOperationDto(OperationType type)
	{
		Type = type;
	}

	public override OperationType Type { get; }
}
