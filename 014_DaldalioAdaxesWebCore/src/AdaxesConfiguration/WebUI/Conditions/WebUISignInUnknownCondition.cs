/*
 * Holds only the id from the base class, adds no fields, and always reports the UNDETERMINED
 * condition type.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInUnknownCondition : WebUISignInCondition
    {
        public WebUISignInUnknownCondition(string id)
            : base(id)
        { }

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_UNDETERMINED; }
        }
    }
}
