using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

/// <summary>
/// Converts JSON that represents a operation instructions to the appropriate instances.
/// </summary>
public class OperationConfigurationDtoJsonConverter : AbstractClassConverter<OperationDtoBase, OperationType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type? TryDetermineType(OperationType typeId)
    {
        // A null result here makes DetermineType throw with the value and position.
        return Operations.OperationTypeConverter.Convert(typeId);
    }
}
