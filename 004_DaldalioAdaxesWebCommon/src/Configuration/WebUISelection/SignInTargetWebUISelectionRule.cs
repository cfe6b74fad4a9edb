using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Web.Common.Configuration.Conditions;

namespace Daldalio.Adaxes.Web.Common.Configuration.WebUISelection
{
	/// <summary>
	/// Selection rule for the target account on the sign-in page.
	/// </summary>
	[Serializable]
	public class SignInTargetWebUISelectionRule
	{
		/// <summary>
		/// The target type is held as a name string, and the constructor does not check it.
		/// </summary>
		private readonly string webUIType;
		private readonly ADM_LOGICALOPERATION_ENUM logicalOperator;
		/// <summary>
		/// The logical operator combines these conditions. A null conditions array becomes an empty
		/// collection, so Conditions is never null.
		/// </summary>
		private ReadOnlyCollection<WebUISignInCondition> conditions;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInTargetWebUISelectionRule"/> class.
		/// </summary>
		/// <param name="webUIType">The type of the WebUI that should be used when selection rule matches.</param>
		/// <param name="logicalOperator">The logical operator that should be applied to select default WebUI type.</param>
		/// <param name="conditions">The conditions to check that should be used to select defauly WebUI type.</param>
		public SignInTargetWebUISelectionRule(string webUIType, ADM_LOGICALOPERATION_ENUM logicalOperator, WebUISignInCondition[] conditions)
		{
			this.webUIType = webUIType;
			this.logicalOperator = logicalOperator;
			// The collection wraps the given array without copying it.
			this.conditions = new ReadOnlyCollection<WebUISignInCondition>(conditions ?? new WebUISignInCondition[0]);
		}

		/// <summary>
		/// Gets the type of the WebUI that should be used when selection rule matches.
		/// </summary>
		/// <value>The type of the WebUI that should be used when selection rule matches.</value>
		public string WebUIType
		{
			get { return webUIType; }
		}

		/// <summary>
		/// Gets the logical operator that should be applied to select default WebUI type.
		/// </summary>
		/// <value>The logical operator that should be applied to select default WebUI type.</value>
		public ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			get { return logicalOperator; }
		}

		/// <summary>
		/// Gets the conditions to check that should be used to select defauly WebUI type.
		/// </summary>
		/// <value>The conditions to check that should be used to select defauly WebUI type.</value>
		public ReadOnlyCollection<WebUISignInCondition> Conditions
		{
			get { return conditions; }
		}
	}
}
