using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents self-service selection criteria based on determining whether the user in question is in a joined container.
	/// </summary>
	public class WebUISignInLocationCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInLocationCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		/// <param name="isOperator">Indicates whether the operator is "equal" or "not equal".</param>
		/// <param name="container">the reference to a container.</param>
		/// <param name="oneLevel">
		/// If <c>true</c> only direct members of the container must be checked
		/// otherwise all objects in the container subtree must be checked.
		/// </param>
		public WebUISignInLocationCondition(string id, ADM_ISOPERATOR_ENUM isOperator, DirectoryObjectReference container, bool oneLevel)
			: base(id)
		{
			// IsOperator chooses between "equal" and "not equal", so the container can either
			// admit or exclude the objects in it.
			this.isOperator = isOperator;
			this.container = container;
			// When this is true only direct children of the container are checked; when it is
			// false the whole subtree is checked.
			this.oneLevel = oneLevel;
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// This value must stay equal to the ISINLOCATION case in the JSON converter, which
			// maps it back to this class.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ISINLOCATION; }
		}

		/// <summary>
		/// Returns a value that indicates whether the operator is "equal" or "not equal".
		/// </summary>
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
		}

		/// <summary>
		/// Returns the reference to a container.
		/// </summary>
		public DirectoryObjectReference Container
		{
			get { return container; }
		}

		/// <summary>
		/// Returns a value that indicates whether only direct members of the container must be checked.
		/// </summary>
		public bool OneLevel
		{
			get { return oneLevel; }
		}

		private readonly ADM_ISOPERATOR_ENUM isOperator;
		private readonly DirectoryObjectReference container;
		private readonly bool oneLevel;
	}
}
