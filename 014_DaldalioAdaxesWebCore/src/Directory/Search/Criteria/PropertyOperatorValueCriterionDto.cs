using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search criterion that includes a common properties.
    /// </summary>
    [JsonConverter(typeof(PropertyOperatorValueCriterionJsonConverter))]
    public class PropertyOperatorValueCriterionDto
        : ValuesPropertySearchCriterionDto<object?>
    {
        private ComparisonOperatorType comparisonOperator;
        private DirectoryPropertyType valueType;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyOperatorValueCriterionDto"/>
        /// class with the specified parameters.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">
        /// The logical operator for combining values.
        /// </param>
        /// <param name="values">An array of values to match against the property.</param>
        /// <param name="valueType">The value type.</param>
        /// <param name="comparisonOperator">The comparison operator.</param>
        public PropertyOperatorValueCriterionDto(string? propertyName,
            LogicalOperatorType logicalOperator, object?[]? values,
            DirectoryPropertyType valueType, ComparisonOperatorType comparisonOperator)
            : base(propertyName, logicalOperator, values)
        {
            this.comparisonOperator = comparisonOperator;
            this.valueType = valueType;
        }

        /// <summary>
        /// Gets the type of criterion, which is always <see cref="PropertyOperatorValueTypeName"/>.
        /// </summary>
        public override string Type => PropertyOperatorValueTypeName;

        /// <inheritdoc/>
        protected override bool AreValuesRequired()
        {
            // Must stay in step with the converter, which skips reading values for these same two
            // operators.
            return comparisonOperator != ComparisonOperatorType.Empty
                && comparisonOperator != ComparisonOperatorType.NotEmpty;
        }

        /// <summary>
        /// Gets the comparison operator.
        /// </summary>
        public ComparisonOperatorType ComparisonOperator => comparisonOperator;

        /// <summary>
        /// Gets the type of values.
        /// </summary>
        public DirectoryPropertyType ValueType => valueType;
    }
}
