/*
 * Supplies the settings for a membership control that lists an object's members: the Member info
 * type, the group-members grid usage, and a MemberInfoPresenter bound to this control, which the
 * base control creates on first use.
 */
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class DirectoryObjectMembersControl : MembershipInfoControl
    {
        protected override MembershipInfoType InfoType
        {
            get { return MembershipInfoType.Member; }
        }

        protected override DirectoryGridViewUsage GridViewUsage
        {
            get { return DirectoryGridViewUsage.GroupMembersSection; }
        }

        protected override MembershipInfoPresenter CreatePresenter()
        {
            return new MemberInfoPresenter(this);
        }
    }
}
