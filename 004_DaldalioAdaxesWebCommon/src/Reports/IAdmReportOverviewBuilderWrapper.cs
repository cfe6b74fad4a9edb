/*
 * Creates item builders for an overview's main section and its sidebar, each chosen by an integer
 * item index.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportOverviewBuilderWrapper
    {
        IAdmReportOverviewItemBuilderWrapper CreateMainSectionItemBuilder(int itemIndexArg);
        IAdmReportOverviewItemBuilderWrapper CreateSidebarItemBuilder(int itemIndexArg);
    }
}
