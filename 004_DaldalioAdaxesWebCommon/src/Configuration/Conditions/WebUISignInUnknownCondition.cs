using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents a WebUI sign-in selection condition of an unknown type.
	/// </summary>
	public class WebUISignInUnknownCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInUnknownCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		public WebUISignInUnknownCondition(string id)
			: base(id)
		{
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// The JSON converter maps the UNKNOWN type here, so a condition of that type can still
			// be read and keeps its ID.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_UNKNOWN; }
		}
	}
}
