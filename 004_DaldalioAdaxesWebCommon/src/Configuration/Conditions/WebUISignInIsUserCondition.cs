using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents self-service selection criteria based on determining the specified directory object is a user in question.
	/// </summary>
	public class WebUISignInIsUserCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInIsUserCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		/// <param name="isOperator">Indicates whether the operator is "equal" or "not equal".</param>
		/// <param name="user">The reference to a user.</param>
		public WebUISignInIsUserCondition(string id, ADM_ISOPERATOR_ENUM isOperator, DirectoryObjectReference user)
			: base(id)
		{
			// IsOperator chooses between "equal" and "not equal", so one user can be either the
			// only match or the one excluded.
			this.isOperator = isOperator;
			this.user = user;
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// This value must stay equal to the ISUSER case in the JSON converter, which maps it
			// back to this class.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISUSER; }
		}

		/// <summary>
		/// Returns a value that indicates whether the operator is "equal" or "not equal".
		/// </summary>
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
		}

		/// <summary>
		/// Returns the reference to a user.
		/// </summary>
		public DirectoryObjectReference User
		{
			get { return user; }
		}

		private ADM_ISOPERATOR_ENUM isOperator;
		private DirectoryObjectReference user;
	}
}
