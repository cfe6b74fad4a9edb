/*
 * Points to an operation by its required type and an optional custom command id.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class OperationRefDto
{
	[JsonRequired]
	public OperationType OperationType { get; set; }

	public Guid? CustomCommandId { get; set; }
}
