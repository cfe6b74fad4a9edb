using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents self-service selection criteria based on determining whether the user in question is a member of a business unit.
	/// </summary>
	public class WebUISignInBusinessUnitCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInBusinessUnitCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		/// <param name="isOperator">Indicates whether the operator is "equal" or "not equal".</param>
		/// <param name="businessUnit">The reference to a business unit.</param>
		public WebUISignInBusinessUnitCondition(string id, ADM_ISOPERATOR_ENUM isOperator, DirectoryObjectReference businessUnit)
			: base(id)
		{
			// IsOperator chooses between "equal" and "not equal", so the same business unit
			// reference can either allow or exclude its members.
			this.isOperator = isOperator;
			this.businessUnit = businessUnit;
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// This value must stay equal to the INBUSINESSUNIT case in the JSON converter, which
			// maps it back to this class.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_INBUSINESSUNIT; }
		}

		/// <summary>
		/// Returns a value that indicates whether the operator is "equal" or "not equal".
		/// </summary>
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
		}

		/// <summary>
		/// Returns the reference to a business unit.
		/// </summary>
		public DirectoryObjectReference BusinessUnit
		{
			get { return businessUnit; }
		}

		private readonly ADM_ISOPERATOR_ENUM isOperator;
		/// <summary>
		/// Unlike the other field, this one is not readonly, although nothing in this class assigns
		/// it after the constructor.
		/// </summary>
		private DirectoryObjectReference businessUnit;
	}
}
