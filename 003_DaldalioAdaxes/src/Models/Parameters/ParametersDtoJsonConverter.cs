/*
 * Chooses which ParameterValueDto<T> instantiation holds a parameter's value, keyed by the same
 * "Type" discriminator. The element type T decides how the JSON value is bound.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.Parameters;

/// <summary>
/// Converts JSON that represents parameter object to the appropriate instances.
/// </summary>
public class ParametersDtoJsonConverter : AbstractClassConverter<ParameterValueDtoBase, ParameterType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type TryDetermineType(ParameterType typeId)
    {
        // Unlike the parameter-info mapping, the default here returns ParameterValueDto<object>.
        // So this method never returns null, and unknown types still deserialize.
        switch (typeId)
        {
            case ParameterType.Text:
            case ParameterType.PropertyName:
                return typeof(ParameterValueDto<string>);

            case ParameterType.Check:
                return typeof(ParameterValueDto<object>);

            case ParameterType.CheckList:
                return typeof(ParameterValueDto<string[]>);

            case ParameterType.DateTime:
                return typeof(ParameterValueDto<object>);

            case ParameterType.List:
                // List maps to a single string value, while CheckList maps to a string array.
                return typeof(ParameterValueDto<string>);

            case ParameterType.ADObject:
                return typeof(ParameterValueDto<Directory.DirectoryObjectReference.DirectoryObjectReferenceDto[]>);

            default: return typeof(ParameterValueDto<object>);
        }
    }
}
