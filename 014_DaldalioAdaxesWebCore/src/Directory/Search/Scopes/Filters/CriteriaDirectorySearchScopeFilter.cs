/*
 * Immutable include-only filter holding property criteria, the operator joining them, and the
 * object types they apply to. Null arrays become empty ones, so consumers can test Length without
 * a null check. An empty ObjectTypes array means no explicit type list, and the handler then falls
 * back to the readable types.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    public class CriteriaDirectorySearchScopeFilter : DirectorySearchScopeFilter
    {
        public const string TypeName = "Criteria";

        private PropertySearchCriterionDto[] criterionItems;
        private LogicalOperatorType logicalOperator;
        private string[] objectTypes;

        public CriteriaDirectorySearchScopeFilter(PropertySearchCriterionDto[] criterionItems,
                                                  LogicalOperatorType logicalOperator, string[] objectTypes)
        {
            // The empty arrays returned by Array.Empty are shared instances, so every filter built
            // with null input holds the same object.
            this.criterionItems = criterionItems ?? Array.Empty<PropertySearchCriterionDto>();
            this.logicalOperator = logicalOperator;
            this.objectTypes = objectTypes ?? Array.Empty<string>();
        }
        
        public PropertySearchCriterionDto[] CriterionItems
        {
            get { return criterionItems; }
        }
        public LogicalOperatorType LogicalOperator
        {
            get { return logicalOperator; }
        }
        public string[] ObjectTypes
        {
            get { return objectTypes; }
        }
    }
}
