/*
 * Start pages a user can pick; the explicit values at MyAccount and BusinessUnits leave 4, 5 and
 * 13 without a member.
 */
namespace Daldalio.Adaxes.Web.App.MySettings.Dto;

public enum AppStartPage
{
    Default,

    Home,

    Search,

    Reports,

    MyAccount = 6,

    MyTeam,

    MyDepartment,

    MyManagedObjects,

    MyApprovals,

    MyRequests,

    Directory,

    BusinessUnits = 14,

    AllRequests,

    Overview,
}
