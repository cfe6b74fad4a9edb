/*
 * Maps the condition-type value of a sign-in condition to the concrete condition class, for the
 * generic class converter it derives from. The discriminator is named ConditionType, and
 * TryDetermineType turns its enum value into a System.Type. There is one case per condition class,
 * from the unknown condition to the attribute-operator-value condition.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class SignInTargetWebUISelectionConditionConverter : AbstractClassConverter<WebUISignInCondition, ADM_WEBUI_CONDITIONTYPE_ENUM>
    {
        /// <summary>
        /// Matches the ConditionType property that the condition classes override. For example, the
        /// attribute-operator-value condition returns ADM_WEBUI_COND_TYPE_ATTR_OPERATOR_VALUE,
        /// which the last case maps back to that class.
        /// </summary>
        protected override string PropertyName
        {
            get { return "ConditionType"; }
        }

        protected override System.Type TryDetermineType(ADM_WEBUI_CONDITIONTYPE_ENUM typeId)
        {
            switch (typeId)
            {
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_UNKNOWN:
                    return typeof(WebUISignInUnknownCondition);
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_GROUP_MEMBER:
                    return typeof(WebUISignInGroupMemberCondition);
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_BUSINESSUNIT:
                    return typeof(WebUISignInBusinessUnitCondition);
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_IS_USER_TO_SIGN_IN_AS:
                    return typeof(WebUISignInIsUserCondition);
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_LOCATION:
                    return typeof (WebUISignInLocationCondition);
                case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_ATTR_OPERATOR_VALUE:
                    return typeof (WebUISignInAttrOperatorValueCondition);
            }
            // Any enum value without a case here yields null rather than an exception, including
            // an integer cast to the enum that names no member.
            return null;
        }
    }
}
