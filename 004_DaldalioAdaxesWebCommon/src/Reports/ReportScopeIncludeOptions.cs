/*
 * Holds scope settings for a report: whether all descendants are included, whether the scope may
 * be changed, and a scope title.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportScopeIncludeOptions
    {
        private bool includeAllDescendants;
        private bool allowChangeScope;
        private string scopeTitle;

        /// <summary>
        /// JsonConstructor makes Json.NET build instances through this constructor, matching JSON
        /// properties to its parameter names, since the fields have no setters.
        /// </summary>
        [JsonConstructor]
        public ReportScopeIncludeOptions(bool includeAllDescendants, bool allowChangeScope, string scopeTitle)
        {
            this.includeAllDescendants = includeAllDescendants;
            this.allowChangeScope = allowChangeScope;
            this.scopeTitle = scopeTitle;
        }

        public bool IncludeAllDescendants
        {
            get { return includeAllDescendants; }
        }

        public bool AllowChangeScope
        {
            get { return allowChangeScope; }
        }

        public string ScopeTitle
        {
            get { return scopeTitle; }
        }
    }
}
