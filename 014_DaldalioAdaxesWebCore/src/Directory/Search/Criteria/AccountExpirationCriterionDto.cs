using Daldalio.Adaxes.Web.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search criterion that includes account expiration properties.
    /// </summary>
    public class AccountExpirationCriterionDto
        : ValuesPropertySearchCriterionDto<AccountExpirationCriterionValueDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountExpirationCriterionDto"/>
        /// class with the specified property name, logical operator, and values.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="logicalOperator">
        /// The logical operator for combining values.
        /// </param>
        /// <param name="values">An array of values to match against the property.</param>
        public AccountExpirationCriterionDto(string? propertyName,
            LogicalOperatorType logicalOperator, AccountExpirationCriterionValueDto[]? values)
            : base(propertyName ?? "accountExpires", logicalOperator, values)
        { }
        /// <summary>
        /// Gets the type of criterion, which is always <see cref="AccountExpirationTypeName"/>.
        /// </summary>
        public override string Type => AccountExpirationTypeName;
    }

    /// <summary>
    /// Represents a value dto of the <see cref="AccountExpirationCriterionDto"/> object.
    /// </summary>
    public class AccountExpirationCriterionValueDto
    {
        /// <summary>
        /// Values are fixed at construction; the DTO exposes only getters, so it is read-only after
        /// JSON binding.
        /// </summary>
        private ExpirationOperatorType expirationOperator;
        private PeriodComparisonOperatorType periodOperator;
        private int periodDays;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountExpirationCriterionValueDto"/>
        /// class with the specified expiration operator, period operator, and period days.
        /// </summary>
        /// <param name="expirationOperator">
        /// The expiration operator.
        /// </param>
        /// <param name="periodOperator">
        /// The period comparison operator.
        /// </param>
        /// <param name="periodDays">
        /// The number of days in the period.
        /// </param>
        public AccountExpirationCriterionValueDto(ExpirationOperatorType expirationOperator,
            PeriodComparisonOperatorType periodOperator, int periodDays)
        {
            this.expirationOperator = expirationOperator;
            this.periodOperator = periodOperator;
            this.periodDays = periodDays;
        }

        /// <summary>
        /// Gets the expiration operator.
        /// </summary>
        public ExpirationOperatorType ExpirationOperator => expirationOperator;

        /// <summary>
        /// Gets the period comparison operator.
        /// </summary>
        public PeriodComparisonOperatorType PeriodOperator => periodOperator;

        /// <summary>
        /// Gets the number of days in the period.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public int PeriodDays => periodDays;
    }
}
