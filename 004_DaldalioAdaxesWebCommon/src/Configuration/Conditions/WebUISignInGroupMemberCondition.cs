using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents self-service selection criteria based on determining whether the user in question is a member of a group.
	/// </summary>
	public class WebUISignInGroupMemberCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInGroupMemberCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		/// <param name="isOperator">Indicates whether the operator is "equal" or "not equal".</param>
		/// <param name="checkDirectMembersOnly"><c>true</c> if only direct members of the group must be checked.</param>
		/// <param name="group">The reference to a group.</param>
		public WebUISignInGroupMemberCondition(string id, ADM_ISOPERATOR_ENUM isOperator, bool checkDirectMembersOnly, DirectoryObjectReference group)
			: base(id)
		{
			// IsOperator chooses between "equal" and "not equal", so the same group can either
			// allow or exclude its members.
			this.isOperator = isOperator;
			// When this is false, membership is not limited to direct members of the group.
			this.checkDirectMembersOnly = checkDirectMembersOnly;
			this.group = group;
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// This value must stay equal to the ISMEMBEROF case in the JSON converter, which maps
			// it back to this class.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISMEMBEROF; }
		}

		/// <summary>
		/// Returns a value that indicates whether the operator is "equal" or "not equal".
		/// </summary>
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
		}

		/// <summary>
		/// Returns a value that indicates whether only direct members of the group must be checked.
		/// </summary>
		public bool CheckDirectMembersOnly
		{
			get { return checkDirectMembersOnly; }
		}

		/// <summary>
		/// Returns the reference to a group.
		/// </summary>
		public DirectoryObjectReference Group
		{
			get { return group; }
		}

		private readonly ADM_ISOPERATOR_ENUM isOperator;
		private readonly bool checkDirectMembersOnly;
		private readonly DirectoryObjectReference group;
	}
}
