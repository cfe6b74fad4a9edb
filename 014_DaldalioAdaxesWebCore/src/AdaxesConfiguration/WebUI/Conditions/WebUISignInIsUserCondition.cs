/*
 * A sign-in condition that names one user with an is-operator. The id goes to the base class, and
 * ConditionType always returns ISUSER.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInIsUserCondition : WebUISignInCondition
    {
        /// <summary>
        /// These two fields are not readonly, but only the constructor assigns them.
        /// </summary>
        private ADM_ISOPERATOR_ENUM isOperator;
        private DirectoryObjectReference user;

        public WebUISignInIsUserCondition(string id, ADM_ISOPERATOR_ENUM isOperator, DirectoryObjectReference user)
            : base(id)
        {
            this.isOperator = isOperator;
            this.user = user;
        }

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISUSER; }
        }

        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
        }

        public DirectoryObjectReference User
        {
            get { return this.user; }
        }
    }
}
