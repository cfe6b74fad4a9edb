/*
 * Supplies the base membership filter builder with the settings for listing the groups an object
 * belongs to. A flag picks between the all-groups and the direct-groups GUID property. No
 * size-limit message is given.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
    internal class FetchParentGroupsAsyncFilterBuilder : FetchMembershipItemsAsyncFilterBuilder
    {
        private bool showIndirectGroups;

        public FetchParentGroupsAsyncFilterBuilder(bool showIndirectGroups, IAdmTop targetObject, int sizeLimit)
            : base(targetObject, sizeLimit)
        {
            this.showIndirectGroups = showIndirectGroups;
        }

        protected override string MembershipPropertyName
        {
            get
            {
                // True includes groups reached through nesting, false only groups the object is
                // directly in.
                if (showIndirectGroups)
                {
                    return @"adm-MemberOfGuid";
                }
                else
                {
                    return @"adm-DirectMemberOfGuid";
                }
            }
        }

        protected override string SizeLimitExceedsMessage
        {
            get
            {
                // No text is provided for the size-limit case.
                return null;
            }
        }
    }
}
