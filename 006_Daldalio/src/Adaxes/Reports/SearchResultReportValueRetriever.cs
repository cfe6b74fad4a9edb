using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Value retriever supposed to be used in search result reader for reports on schema objects. 
    /// </summary>
    class SearchResultReportValueRetriever : ReportReferencesValueRetriever
    {
        private IAdmSearchResult searchResult;

        public SearchResultReportValueRetriever(IAdmReportArguments args)
            : base(args)
        {
        }

        /// <summary>
        /// Overrides <see cref="ReportReferencesValueRetriever.GetPropertyValues"/>. 
        /// </summary>
        /// <param name="propertyName"><see cref="ReportReferencesValueRetriever.GetPropertyValues"/>. </param>
        /// <returns><see cref="ReportReferencesValueRetriever.GetPropertyValues"/>. </returns>
        public override object[] GetPropertyValues(string propertyName)
        {
            // A null or empty name throws before any lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            if (this.SearchResult == null)
            {
                // Without a search result, null is returned and the report references are not
                // consulted.
                return null;
            }
            if (this.SearchResult.ContainsProperty(propertyName))
            {
                // Values that are not an object array come back as null rather than falling
                // through to the base lookup.
                return this.SearchResult.GetPropertyByName(propertyName).Values as object[];
            }
            return base.GetPropertyValues(propertyName);
        }

        /// <summary>
        /// Gets or sets search result, where property values should be found. 
        /// </summary>
        public IAdmSearchResult SearchResult
        {
            get { return this.searchResult; }
            set { this.searchResult = value; }
        }
    }
}
