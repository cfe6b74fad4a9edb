/*
 * A sign-in condition on location: an is-operator, a container reference and a one-level flag,
 * with the id held by the base class. ConditionType always returns the LOCATION value.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInLocationCondition : WebUISignInCondition
    {
        private readonly ADM_ISOPERATOR_ENUM isOperator;
        private readonly DirectoryObjectReference container;
        private readonly bool oneLevel;

        public WebUISignInLocationCondition(
            string id,
            ADM_ISOPERATOR_ENUM isOperator,
            DirectoryObjectReference container,
            bool oneLevel)
            : base(id)
        {
            this.isOperator = isOperator;
            this.container = container;
            // Each value is stored as given, and a null container is not rejected.
            this.oneLevel = oneLevel;
        }

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION; }
        }

        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
        }

        public DirectoryObjectReference Container
        {
            get { return this.container; }
        }

        public bool OneLevel
        {
            get { return this.oneLevel; }
        }
    }
}
