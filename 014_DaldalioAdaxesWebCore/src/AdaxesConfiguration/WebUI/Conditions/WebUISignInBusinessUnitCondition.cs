/*
 * A sign-in condition that tests against a business unit. It pairs an ADM_ISOPERATOR_ENUM operator
 * with a reference to the unit, and both are set once through the constructor.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInBusinessUnitCondition : WebUISignInCondition
    {
        private readonly ADM_ISOPERATOR_ENUM isOperator;
        /// <summary>
        /// Unlike isOperator, this field is not readonly, but only the constructor assigns it in
        /// this class.
        /// </summary>
        private DirectoryObjectReference businessUnit;
        
        /// <summary>
        /// Both arguments are stored unchecked, so businessUnit may be null.
        /// </summary>
        public WebUISignInBusinessUnitCondition(string id, ADM_ISOPERATOR_ENUM isOperator, DirectoryObjectReference businessUnit)
            : base(id)
        {
            this.isOperator = isOperator;
            this.businessUnit = businessUnit;
        }

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get
            {
                return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_BUSINESSUNIT;
            }
        }

        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get
            {
                return isOperator;
            }
        }

        public DirectoryObjectReference BusinessUnit
        {
            get
            {
                return businessUnit;
            }
        }
    }
}
