/*
 * A sign-in condition on group membership: an is-operator, a direct-members-only flag and a group,
 * with the id passed to the base class. ConditionType always returns the GROUPMEMBER value.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInGroupMemberCondition : WebUISignInCondition
    {
        private readonly ADM_ISOPERATOR_ENUM isOperator;
        private readonly bool checkDirectMembersOnly;
        private readonly DirectoryObjectReference group;

        public WebUISignInGroupMemberCondition(
            string id,
            ADM_ISOPERATOR_ENUM isOperator,
            bool checkDirectMembersOnly,
            DirectoryObjectReference group)
            : base(id)
        {
            // Each value is stored as given, and a null group is not rejected.
            this.isOperator = isOperator;
            this.checkDirectMembersOnly = checkDirectMembersOnly;
            this.group = group;
        }

        /// <summary>
        /// The returned value is a constant for the class, so it never depends on the stored
        /// fields.
        /// </summary>
        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUPMEMBER; }
        }

        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
        }

        public bool CheckDirectMembersOnly
        {
            get { return this.checkDirectMembersOnly; }
        }

        public DirectoryObjectReference Group
        {
            get { return this.group; }
        }
    }
}
