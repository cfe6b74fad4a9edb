/*
 * Base class for sign-in conditions. It holds an id, and each subclass reports its condition type
 * through ConditionType.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public abstract class WebUISignInCondition
    {
        private string id;

        public abstract ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType { get; }

        protected WebUISignInCondition(string id)
        {
            this.id = id;
        }

        public string Id
        {
            get { return id; }
        }
    }
}
