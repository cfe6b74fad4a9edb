/*
 * Supplies the base membership filter builder with the settings for listing a group's members. A
 * flag picks between the all-members and the direct-members GUID property. A fixed text template
 * is given for when the member count exceeds the size limit.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
    internal class FetchMembersAsyncFilterBuilder : FetchMembershipItemsAsyncFilterBuilder
    {
        private bool showNestedMembers;

        public FetchMembersAsyncFilterBuilder(bool showNestedMembers, IAdmTop targetGroup, int sizeLimit)
            : base(targetGroup, sizeLimit)
        {
            this.showNestedMembers = showNestedMembers;
        }

        protected override string MembershipPropertyName
        {
            get
            {
                // True selects members at every nesting level, false only direct members.
                if (showNestedMembers)
                {
                    return @"adm-MembersGuid";
                }
                else
                {
                    return @"adm-DirectMembersGuid";
                }
            }
        }

        protected override string SizeLimitExceedsMessage
        {
            get
            {
                // A resource template, unlike the parent-groups builder, which supplies no
                // message.
                return Strings.GroupMemberCountExceedTemplate;
            }
        }
    }
}
