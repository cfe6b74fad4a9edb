/*
 * Search filter carrying object types, property criteria and the logical operator joining them. It
 * is tagged "criteria" in the "$type" JSON property, which sets it apart from other filter kinds.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	public class DirectorySearchCriteriaFilter : DirectorySearchFilter
	{
		public const string TypeName = "criteria";

		private readonly string[] objectTypes;
		private readonly PropertySearchCriterionDto[] criterionItems;
		private readonly LogicalOperatorType logicalOperator;

		public DirectorySearchCriteriaFilter(string[] objectTypes, PropertySearchCriterionDto[] criterionItems, LogicalOperatorType logicalOperator)
		{
			// A null object type list becomes an empty array so readers need no null check; the
			// criteria array is stored as passed and may be null.
			this.objectTypes = objectTypes ?? System.Array.Empty<string>();
			this.criterionItems = criterionItems;
			this.logicalOperator = logicalOperator;
		}

		[JsonProperty("$type")]
		public override string Type
		{
			get { return TypeName; }
		}

		public string[] ObjectTypes
		{
			get { return objectTypes; }
		}

		public PropertySearchCriterionDto[] CriterionItems
		{
			get { return criterionItems; }
		}

		public LogicalOperatorType LogicalOperator
		{
			get { return logicalOperator; }
		}
	}
}
