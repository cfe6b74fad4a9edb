/*
 * Chooses between the MemberOf side and the Member side of a membership listing.
 */
namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    public enum MembershipInfoType
    {
        MemberOf,
        Member,
    }
}
