/*
 * Picks the concrete parameter-description DTO for a JSON object from its "Type" value, working
 * through the base converter. Values with no case here make TryDetermineType return null, so
 * deserialization fails with a JsonException.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.Parameters;

/// <summary>
/// Converts JSON that represents action object to the appropriate instances.
/// </summary>
public class ParameterInfoDtoJsonConverter : AbstractClassConverter<ParameterInfoDtoBase, ParameterType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type? TryDetermineType(ParameterType typeId)
    {
        // Example: a "Type" that converts to ParameterType.Check yields ParameterCheckBoxInfoDto,
        // while an integer with no named member reaches the default and returns null.
        switch (typeId)
        {
            case ParameterType.Text: return typeof(ParameterTextInfoDto);
            case ParameterType.Check: return typeof(ParameterCheckBoxInfoDto);
            case ParameterType.CheckList: return typeof(ParameterCheckListInfoDto);
            case ParameterType.DateTime: return typeof(ParameterDateTimeInfoDto);
            case ParameterType.List: return typeof(ParameterListInfoDto);
            case ParameterType.ADObject: return typeof(ParameterDirectoryObjectInfoDto);
            case ParameterType.PropertyName: return typeof(ParameterPropertyNameInfoDto);
            default: return null;
        }
    }
}
