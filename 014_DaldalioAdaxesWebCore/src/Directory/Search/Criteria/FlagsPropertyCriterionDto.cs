using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search criterion that is based on LDAP
    /// flags.
    /// </summary>
    public class FlagsPropertyCriterionDto
        : ValuesPropertySearchCriterionDto<FlagsPropertyCriterionValueDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlagsPropertyCriterionDto"/>
        /// class with the specified property name, logical operator, and values.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">
        /// The logical operator for combining values.
        /// </param>
        /// <param name="values">An array of values to match against the property.</param>
        public FlagsPropertyCriterionDto(string propertyName,
            LogicalOperatorType logicalOperator, FlagsPropertyCriterionValueDto[]? values)
            : base(propertyName, logicalOperator, values)
        { }
        /// <summary>
        /// Gets the type of criterion, which is always <see cref="FlagsTypeName"/>.
        /// </summary>
        public override string Type => FlagsTypeName;
    }

    /// <summary>
    /// Represents a value dto of the <see cref="FlagsPropertyCriterionDto"/> object
    /// </summary>
    public class FlagsPropertyCriterionValueDto
    {
        /// <summary>
        /// Mask selects the bits to test and Value gives their expected state; nothing here checks
        /// that Value stays inside Mask.
        /// </summary>
        private int mask;
        private int value;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlagsPropertyCriterionValueDto"/>
        /// class with the specified mask and value.
        /// </summary>
        /// <param name="mask">The mask.</param>
        /// <param name="value">The value.</param>
        public FlagsPropertyCriterionValueDto(int mask, int value)
        {
            this.mask = mask;
            this.value = value;
        }

        /// <summary>
        /// Gets the mask.
        /// </summary>
        public int Mask => mask;

        /// <summary>
        /// Gets the value.
        /// </summary>
        public int Value => value;
    }
}
