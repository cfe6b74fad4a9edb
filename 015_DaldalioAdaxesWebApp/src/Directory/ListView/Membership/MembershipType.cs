/*
 * Kinds of group membership: direct, indirect, or primary.
 */
namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    public enum MembershipType
    {
        Direct,
        Indirect,
        Primary,
    }
}
