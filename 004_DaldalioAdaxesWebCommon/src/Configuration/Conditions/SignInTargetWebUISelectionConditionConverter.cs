using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Utils.Json;

using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Provides converting of the specified <see cref="WebUISignInCondition"/> object from its json
	/// representation.
	/// </summary>
	public class SignInTargetWebUISelectionConditionConverter
		: AbstractClassConverter<WebUISignInCondition, ADM_WEBUI_CONDITIONTYPE_ENUM>
	{
		/// <summary>
		/// Returns the name of the property that indicates the condition type.
		/// </summary>
		protected override string PropertyName
		{
			// This name has to match the property that carries the condition type in the JSON,
			// which is the ConditionType property every condition class exposes.
			get { return "ConditionType"; }
		}

		/// <summary>
		/// Returns the appropriate <see cref="Type"/> object for <see cref="WebUISignInCondition"/>
		/// instance using the specified value.
		/// </summary>
		/// <param name="typeId">The value used for determining the type.</param>
		/// <returns>The corresponding <see cref="Type"/> object or <c>null</c>.</returns>
		protected override Type TryDetermineType(ADM_WEBUI_CONDITIONTYPE_ENUM typeId)
		{
			// Every enum value that a condition class returns from ConditionType needs a case
			// here, or conditions of that type cannot be read back from JSON.
			switch (typeId)
			{
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_UNKNOWN:
					return typeof(WebUISignInUnknownCondition);
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISMEMBEROF:
					return typeof(WebUISignInGroupMemberCondition);
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_INBUSINESSUNIT:
					return typeof(WebUISignInBusinessUnitCondition);
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISUSER:
					return typeof(WebUISignInIsUserCondition);
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISINLOCATION:
					return typeof(WebUISignInLocationCondition);
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_COMPAREWITHATTR:
					return typeof(WebUISignInAttrOperatorValueCondition);
			}

			// Returning null for any other value leaves the base converter to decide what happens
			// with an unrecognised condition type.
			return null;
		}
	}
}
