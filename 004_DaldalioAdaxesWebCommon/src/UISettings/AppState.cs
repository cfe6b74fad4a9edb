/*
 * Named states of the application, numbered explicitly from 0 (Default) to 13, so reordering the
 * members does not change their values.
 */
namespace Daldalio.Adaxes.Web.Common.UISettings
{
    public enum AppState
    {
        Default = 0,
        Home = 1,
        Search = 2,
        Reports = 3,
        Basket = 4,
        MyFavorites = 5,
        MyProperties = 6,
        MyTeam = 7,
        MyDepartment = 8,
        MyManagedObjects = 9,
        MyApprovals = 10,
        MyRequests = 11,
        ActiveDirectory = 12,
        MySettins = 13,
    }
}
