/*
 * Abstract base for operation settings, serialized via OperationJsonConvertor. It holds the
 * enabled flag, display customizations and reason and result view settings that every operation
 * shares.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

[JsonConverter(typeof(OperationJsonConvertor))]
public abstract class OperationDtoBase
{
	public abstract OperationType Type { get; }

	public bool Enabled { get; set; }

	public OperationObjectTypeCustomizationDto[] ObjectTypeCustomizations { get; set; }

	public OperationGridViewCustomizationDto[] GridViewCustomizations { get; set; }

	public OperationReasonViewSettingsDto Reason { get; set; }

	public OperationResultViewSettingsDto Result { get; set; }

	public OperationDtoBase ReplaceCustomizations(
		OperationObjectTypeCustomizationDto[] objectTypeVisibility,
		OperationGridViewCustomizationDto[] gridViewVisibility,
		bool enabled)
	{
		// Shallow copy of the runtime subclass. The original keeps its own values, but nested
		// objects such as Reason stay shared with the copy.
		var clone = (OperationDtoBase)MemberwiseClone();

		clone.Enabled = enabled;
		// Null inputs become empty arrays, so the copy never holds a null customization array.
		clone.ObjectTypeCustomizations = objectTypeVisibility ?? Array.Empty<OperationObjectTypeCustomizationDto>();
		clone.GridViewCustomizations = gridViewVisibility ?? Array.Empty<OperationGridViewCustomizationDto>();

		return clone;
	}
}
