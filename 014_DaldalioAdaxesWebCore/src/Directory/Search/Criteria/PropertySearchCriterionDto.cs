using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search criterion that includes the property name and a
    /// logical operator.
    /// </summary>
    public abstract class PropertySearchCriterionDto : IValidatableObject
    {
        /// <summary>
        /// Gets a type name of accounts expiration criterion.
        /// </summary>
        public const string AccountExpirationTypeName = "AccountExpiration";
        /// <summary>
        /// Gets a type name of date type criterion.
        /// </summary>
        public const string DateTimeTypeName = "DateTime";
        /// <summary>
        /// Gets a type name of flags criterion.
        /// </summary>
        public const string FlagsTypeName = "Flags";
        /// <summary>
        /// Gets a type name of group type criterion.
        /// </summary>
        public const string GroupTypeTypeName = "GroupType";
        /// <summary>
        /// Gets a type name of property-operator-value criterion.
        /// </summary>
        public const string PropertyOperatorValueTypeName = "PropertyOperatorValue";

        /// <summary>
        /// Can be null when a subclass passes one through; the Required attribute reports that only
        /// during validation.
        /// </summary>
        private string propertyName;
        private LogicalOperatorType logicalOperator;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySearchCriterionDto"/>
        /// class with the specified property name and logical operator.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">The logical operator.</param>
        protected PropertySearchCriterionDto(string propertyName,
            LogicalOperatorType logicalOperator)
        {
            this.propertyName = propertyName;
            this.logicalOperator = logicalOperator;
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        [Required]
        public string PropertyName => propertyName;

        /// <summary>
        /// Gets the logical operator.
        /// </summary>
        public LogicalOperatorType LogicalOperator => logicalOperator;

        /// <inheritdoc/>
        public abstract IEnumerable<ValidationResult> Validate(
            ValidationContext validationContext);

        /// <summary>
        /// Gets the type of the criterion.
        /// </summary>
        [JsonProperty("$type")]
        public abstract string Type { get; }
    }
}
