/*
 * Exposes a generated report's raw arguments and list items holder, along with checks that take
 * item IDs and filter out those that are unreadable.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    public interface IGenerateReportResultInternal
    {
        IAdmReportArguments RawReportArguments { get; }

        AdmListItemsSyncHolder ListItemsHolder { get; }

        bool HasRestrictedItems(int[] itemIds);

        int[] RemoveUnreadableItemIds(int[] itemIds);
    }
}
