/*
 * Search parameters that add a settable array of SearchCriteria to the root, object types and
 * operator that SearchParams already holds.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    public class AdvancedSearchParams : SearchParams
    {
        private SearchCriteria[] searchCriterias;

        public SearchCriteria[] SearchCriterias
        {
            get { return searchCriterias; }
            set { searchCriterias = value; }
        }
    }
}
