/*
 * Immutable holder of three report-scope include settings, filled by ReportScopeDto.Create or from
 * JSON; IncludeAllDescendants there comes from a subtree search scope.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp
{
	public class ReportScopeIncludeOptionsDto
	{
		[JsonConstructor]
		public ReportScopeIncludeOptionsDto(bool includeAllDescendants, bool allowChangeScope, string scopeTitle)
		{
			IncludeAllDescendants = includeAllDescendants;
			AllowChangeScope = allowChangeScope;
			ScopeTitle = scopeTitle;
		}

		public bool IncludeAllDescendants { get; }

		public bool AllowChangeScope { get; }

		public string ScopeTitle { get; }
	}
}
