/*
 * Checks that ListViewSortParams equality and hashing ignore the case of the column name.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.ListView;
using Xunit;

namespace Security.Tests.WebCore
{
    /// <summary>
    /// 014's list view sort parameters used as hash keys.
    /// </summary>
    public class ListViewSortParamsTests
    {
        [Fact]
        public void SortParams_ColumnsDifferingOnlyInCase_FindEachOtherInAHashSet()
        {
            var set = new HashSet<ListViewSortParams>
            {
                new ListViewSortParams("displayName", ListViewSortDirection.Asc),
            };

            // Contains uses the set's default comparer, so this passes only when both Equals and
            // GetHashCode treat "displayName" and "DisplayName" alike.
            Assert.Contains(new ListViewSortParams("DisplayName", ListViewSortDirection.Asc), set);
        }
    }
}
