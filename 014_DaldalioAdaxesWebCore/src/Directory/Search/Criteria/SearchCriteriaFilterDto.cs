using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
    /// <summary>
    /// Represents a directory search filter that includes property search criteria.
    /// </summary>
    public class SearchCriteriaFilterDto
    {
        private PropertySearchCriterionDto[] criterionItems;
        private LogicalOperatorType logicalOperator;
        private string[] objectTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchCriteriaFilterDto"/>
        /// class with the specified search criteria and search operator.
        /// </summary>
        /// <param name="criterionItems">The criterion items.</param>
        /// <param name="logicalOperator">The logical operator.</param>
        /// <param name="objectTypes">The object types.</param>
        public SearchCriteriaFilterDto(PropertySearchCriterionDto[]? criterionItems,
            LogicalOperatorType logicalOperator, string[]? objectTypes)
        {
            // Null arrays are replaced with empty ones, so callers never have to check these
            // properties for null.
            this.criterionItems = criterionItems ?? Array.Empty<PropertySearchCriterionDto>();
            this.logicalOperator = logicalOperator;
            this.objectTypes = objectTypes ?? Array.Empty<string>();
        }

        /// <summary>
        /// Gets the search criteria.
        /// </summary>
        public PropertySearchCriterionDto[] CriterionItems => criterionItems;

        /// <summary>
        /// Gets the logical operator.
        /// </summary>
        public LogicalOperatorType LogicalOperator => logicalOperator;

        /// <summary>
        /// Gets the object types.
        /// </summary>
        public string[] ObjectTypes => objectTypes;
    }
}
