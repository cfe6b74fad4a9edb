using Daldalio.Adaxes.Web.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search criterion that includes date and time properties.
    /// </summary>
    public class DateTimePropertyCriterionDto
        : ValuesPropertySearchCriterionDto<DateTimePropertyCriterionValueDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimePropertyCriterionDto"/>
        /// class with the specified property name, logical operator, and values.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">
        /// The logical operator for combining values.
        /// </param>
        /// <param name="values">An array of values to match against the property.</param>
        public DateTimePropertyCriterionDto(string propertyName,
            LogicalOperatorType logicalOperator, DateTimePropertyCriterionValueDto[]? values)
            : base(propertyName, logicalOperator, values)
        { }
        /// <summary>
        /// Gets the type of criterion, which is always <see cref="DateTimeTypeName"/>.
        /// </summary>
        public override string Type => DateTimeTypeName;
    }

    /// <summary>
    /// Represents a value dto of the <see cref="DateTimePropertyCriterionDto"/> object.
    /// </summary>
    public class DateTimePropertyCriterionValueDto
    {
        /// <summary>
        /// Uses the LDAP layer's operator type directly, so the values bound from the request are
        /// the LDAP layer's values.
        /// </summary>
        private Ldap.Filter.PropertyCriteria.DateTimePropertyCriterionOperator @operator;
        private int periodDays;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimePropertyCriterionValueDto"/>
        /// class with the operator and period days.
        /// </summary>
        /// <param name="operator">
        /// The date-time comparison operator.
        /// </param>
        /// <param name="periodDays">
        /// The number of days in the period.
        /// </param>
        public DateTimePropertyCriterionValueDto(
            Ldap.Filter.PropertyCriteria.DateTimePropertyCriterionOperator @operator,
            int periodDays)
        {
            this.@operator = @operator;
            this.periodDays = periodDays;
        }

        /// <summary>
        /// Gets the date-time comparison operator.
        /// </summary>
        public Ldap.Filter.PropertyCriteria.DateTimePropertyCriterionOperator Operator
            => @operator;

        /// <summary>
        /// Gets the number of days in the period.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public int PeriodDays => periodDays;
    }
}
