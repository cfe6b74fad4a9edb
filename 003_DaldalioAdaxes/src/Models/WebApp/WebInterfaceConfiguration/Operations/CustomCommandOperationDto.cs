/*
 * CustomCommand operation tied to a command by id, with its settings and a reset-to-default flag.
 * CustomCommandInfo is carried in JSON under the name "$$customCommandInfo".
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class CustomCommandOperationDto : OperationDtoBase
{
	public override OperationType Type => OperationType.CustomCommand;

	public Guid CustomCommandId { get; set; }

	public CustomCommandSettingsDto Settings { get; set; }

	public bool ResetSettingsToDefault { get; set; }

	[JsonPropertyName("$$customCommandInfo")]
	public CustomCommandDto CustomCommandInfo { get; set; }
}
