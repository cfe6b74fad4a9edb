/*
 * Resolves sign-in redirection condition DTOs from their "Type" value and registers a hand-written
 * reader for the attribute/operator/value condition. The base converter builds its
 * inherited-converter dictionary lazily on first use by calling AddInheritedTypesConverters. When
 * ReadJson is asked for AttrOperatorValueRedirectionConditionDto, it delegates to the nested
 * converter instead of default binding.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>
/// Converts JSON that represents <see cref="RedirectionConditionDtoBase"/> derivatives to the appropriate instances.
/// </summary>
public class RedirectionConditionConverter : AbstractClassConverter<RedirectionConditionDtoBase, RedirectionConditionType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type? TryDetermineType(RedirectionConditionType typeId)
    {
        // Every branch returns a type, so unlisted values read as UnknownRedirectionConditionDto.
        switch (typeId)
        {
            case RedirectionConditionType.Unknown:
                return typeof(UnknownRedirectionConditionDto);
            case RedirectionConditionType.GroupMember:
                return typeof(GroupMemberRedirectionConditionDto);
            case RedirectionConditionType.BusinessUnitMember:
                return typeof(BusinessUnitRedirectionConditionDto);
            case RedirectionConditionType.SpecificUser:
                return typeof(UserRedirectionConditionDto);
            case RedirectionConditionType.Location:
                return typeof(LocationRedirectionConditionDto);
            case RedirectionConditionType.PropertyRelationValue:
                return typeof(AttrOperatorValueRedirectionConditionDto);
            default:
                return typeof(UnknownRedirectionConditionDto);
        }
    }

    /// <inheritdoc />
    protected override void AddInheritedTypesConverters(IDictionary<Type, JsonConverter> result)
    {
        if (result == null)
            throw new ArgumentNullException(nameof(result));


        // The base implementation adds nothing, but calling it keeps any entries it adds ahead of
        // this one.
        base.AddInheritedTypesConverters(result);

        // Dictionary.Add throws on a duplicate key. This runs once per converter instance because
        // the base caches the dictionary in a Lazy.
        result.Add(typeof(AttrOperatorValueRedirectionConditionDto), new AttrOperatorValueRedirectionConditionDtoJsonConverter());
    }

    /// <summary>
    /// Builds the condition field by field from a loaded JObject. existingValueRedirection is
    /// ignored, and a new instance is always returned.
    /// </summary>
    private class AttrOperatorValueRedirectionConditionDtoJsonConverter : DirectoryPropertyValueJsonConverterBase<AttrOperatorValueRedirectionConditionDto>
    {
        public override AttrOperatorValueRedirectionConditionDto? ReadJson(
            JsonReader reader,
            Type objectType,
            AttrOperatorValueRedirectionConditionDto? existingValueRedirection,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // A JSON null yields null before JObject.Load runs, because JObject.Load needs the
            // reader positioned on an object.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);

            var condition = new AttrOperatorValueRedirectionConditionDto();
            condition.Id = ReadPropertyValue<string>(jObject, "id", false, string.Empty);
            condition.AttributeName = ReadPropertyValue<string?>(jObject, "attributeName", true, null);
            condition.Operator = ReadPropertyValue<ADM_COMPARISONOPERATOR_ENUM>(jObject, "operator", true, ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL);
            condition.CaseSensitive = ReadPropertyValue<bool>(jObject, "caseSensitive", false, false);
            // ValueType is read before value because ToDirectoryValue uses condition.ValueType to
            // interpret the token.
            condition.ValueType = ReadPropertyValue<DirectoryValueType>(jObject, "valueType", true, DirectoryValueType.Unknown);

            var valueProperty = jObject.GetValue("value", StringComparison.OrdinalIgnoreCase);
            // A missing value property or a JSON null leaves Value unset rather than converting a
            // null token.
            if (valueProperty != null && valueProperty.Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                condition.Value = ToDirectoryValue(valueProperty, condition.ValueType);
            }

            return condition;
        }
    }
}
