/*
 * Membership nesting kinds: Direct is 0, Indirect is 1, Primary is 2.
 */
namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    public enum MembershipNestingType : int
    {
        Direct,
        Indirect,
        Primary
    }
}
