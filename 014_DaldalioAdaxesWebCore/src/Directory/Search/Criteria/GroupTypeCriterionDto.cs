using Daldalio.Adaxes.Web.Core.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    using Strings = Web.Core.Resources.Strings;
    using GroupScopes = Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.GroupScopes;
    using GroupType = Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.GroupType;

    /// <summary>
    /// Represents a directory search criterion that includes group type.
    /// </summary>
    public class GroupTypeCriterionDto
        : ValuesPropertySearchCriterionDto<GroupTypeCriterionValueDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTypeCriterionDto"/> class
        /// with the specified property name, logical operator, and values.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">
        /// The logical operator for combining values.
        /// </param>
        /// <param name="values">An array of values to match against the property.</param>
        public GroupTypeCriterionDto(string? propertyName, LogicalOperatorType logicalOperator,
            GroupTypeCriterionValueDto[]? values)
            : base(propertyName ?? "groupType", logicalOperator, values)
        { }
        /// <summary>
        /// Gets the type of criterion, which is always <see cref="GroupTypeTypeName"/>.
        /// </summary>
        public override string Type => GroupTypeTypeName;
    }

    /// <summary>
    /// Represents a value dto of the <see cref="GroupTypeCriterionDto"/> object.
    /// </summary>
    public class GroupTypeCriterionValueDto : IValidatableObject
    {
        private GroupType? groupType;
        private GroupScopes? groupScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTypeCriterionValueDto"/>
        /// class with the specified group type and scope.
        /// </summary>
        /// <param name="groupType">The group type.</param>
        /// <param name="groupScope">The group scope.</param>
        public GroupTypeCriterionValueDto(GroupType? groupType, GroupScopes? groupScope)
        {
            this.groupType = groupType;
            this.groupScope = groupScope;
        }

        /// <inheritdoc/>
        public IEnumerable<ValidationResult> Validate(
            ValidationContext validationContext)
        {
            // At least one of type or scope is required, since a value with neither would match
            // nothing specific; one of them alone is enough.
            if (!groupType.HasValue && !groupScope.HasValue)
            {
                string message = String.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorNeitherArgSpecifiedTemplate, nameof(GroupType), nameof(GroupScope));
                // The error is attached to both members so that a client can show it on either
                // field.
                yield return new ValidationResult(message,
                    [nameof(GroupType), nameof(GroupScope)]);
            }
        }

        /// <summary>
        /// Gets the group type.
        /// </summary>
        public GroupType? GroupType => groupType;

        /// <summary>
        /// Gets the group scope.
        /// </summary>
        public GroupScopes? GroupScope => groupScope;
    }

    /// <summary>
    /// Represents the <see cref="Newtonsoft.Json.JsonConverter"/> converter for objects of
    /// the <see cref="PropertyOperatorValueCriterionDto"/> class.
    /// </summary>
    public class PropertyOperatorValueCriterionJsonConverter
        : Web.Core.Utils.Json.DirectoryPropertyBaseConverter<PropertyOperatorValueCriterionDto>
    {
        /// <inheritdoc/>
        public override bool CanWrite => false;

        /// <inheritdoc/>
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer,
            PropertyOperatorValueCriterionDto? value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // This converter only reads; CanWrite is false, so normal serialization never reaches
            // this method.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override PropertyOperatorValueCriterionDto? ReadJson(
            Newtonsoft.Json.JsonReader reader, Type objectType,
            PropertyOperatorValueCriterionDto? existingValue, bool hasExistingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // A JSON null gives a null criterion instead of an exception.
            if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
                return null;

            var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);

            string propertyName = GetPropertyName(jObject, "propertyName");

            // When missing, comparison defaults to Equal and combining defaults to Or.
            var comparisonOperator = ComparisonOperatorType.Equal;
            if (jObject.TryGetValue("comparisonOperator", out var comparisonToken))
            {
                comparisonOperator = comparisonToken.ToObject<ComparisonOperatorType>();
            }

            var logicalOperator = LogicalOperatorType.Or;
            if (jObject.TryGetValue("logicalOperator", out var logicalToken))
            {
                logicalOperator = logicalToken.ToObject<LogicalOperatorType>();
            }

            DirectoryPropertyType valueType;
            object?[] values;
            // Empty and NotEmpty take no operands, so valueType and values are not read even if
            // they are present; the null values become an empty array in the base constructor.
            if (comparisonOperator == ComparisonOperatorType.Empty
                || comparisonOperator == ComparisonOperatorType.NotEmpty)
            {
                valueType = DirectoryPropertyType.Unknown;
                values = null!;
            }
            else
            {
                // The value type is read first because each value token is converted to the CLR
                // type that valueType selects.
                valueType = GetPropertyType(jObject, "valueType");

                values = GetPropertyValues(jObject, valueType, "values").ToArray();
            }

            return new PropertyOperatorValueCriterionDto(propertyName,
                logicalOperator, values, valueType, comparisonOperator);
        }

        /// <inheritdoc/>
        protected override void AddValues<TValue>(List<object?> values,
            Newtonsoft.Json.Linq.JToken valuesToken)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            if (valuesToken is null)
                throw new ArgumentNullException(nameof(valuesToken));

            // Each child is converted on its own, so one token that cannot convert makes the whole
            // read fail.
            foreach (var token in valuesToken.Children())
            {
                values.Add(token.ToObject<TValue>());
            }
        }
    }
}
