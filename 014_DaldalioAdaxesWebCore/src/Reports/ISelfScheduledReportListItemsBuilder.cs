using System.Threading.Tasks;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Reports
{
    /// <summary>
    /// Represents an object that generates a list of items for SelfSheduledReports(in directory) viewing.
    /// </summary>
    public interface ISelfScheduledReportListItemsBuilder
    {
        /// <summary>
        /// Generates a list of items for SelfSheduledReports(in directory) viewing.
        /// </summary>
        /// <returns>The result of generation.</returns>
        Task<IListItems> BuildListItems();
    }
}
