using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    using Strings = Web.Core.Resources.Strings;

    /// <summary>
    /// Represents a directory search criterion that includes a common properties.
    /// </summary>
    public abstract class ValuesPropertySearchCriterionDto<T>
        : PropertySearchCriterionDto
    {
        private T[] values;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValuesPropertySearchCriterionDto{T}"/>
        /// class with the specified parameters.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">The logical operator for combining values.</param>
        /// <param name="values">An array of values to match against the property.</param>
        protected ValuesPropertySearchCriterionDto(string propertyName,
            LogicalOperatorType logicalOperator, T[]? values)
            : base(propertyName, logicalOperator)
        {
            // Null becomes an empty array, so Validate can read Length without a null check.
            this.values = values ?? [];
        }

        /// <inheritdoc/>
        public override IEnumerable<ValidationResult> Validate(
            ValidationContext validationContext)
        {
            // Only the empty case is checked; null entries inside the array are accepted.
            if (values.Length == 0 && AreValuesRequired())
            {
                yield return new ValidationResult(
                    Strings.ErrorNoValueSpecified, [nameof(Values)]);
            }
        }

        /// <summary>
        /// Gets the values to match against the property.
        /// </summary>
        public T[] Values => values;

        /// <summary>
        /// Returns whether the <see cref="Values"/> property must be specified.
        /// </summary>
        /// <returns>
        /// <see langword="true"/>, if the <see cref="Values"/> property must be specified;
        /// otherwise <see langword="false"/>.
        /// </returns>
        protected virtual bool AreValuesRequired() => true;
    }
}
