using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection
{
	/// <summary>
	/// Represents a WebUI selection rule used to determine the WebUI type to sign in to. 
	/// </summary>
	public class SignInTargetWebUISelectionRule
	{

		/// <summary>
		/// Set only in the constructor; each rule names one WebUI type and is never re-targeted
		/// afterwards.
		/// </summary>
		private readonly string webUIType;
		private readonly ADM_LOGICALOPERATION_ENUM logicalOperator;

		/// <summary>
		/// Never null: a null array passed to the constructor becomes an empty collection, so
		/// callers can enumerate it without a check.
		/// </summary>
		private ReadOnlyCollection<WebUISignInCondition> conditions;

		/// <summary>
		/// Initializes a new instance of SignInTargetWebUISelectionRule class.
		/// </summary>
		/// <param name="webUIType">WebUI type (<seealso cref="Interop.Adsi.Management.WebUI.ADM_WEBUI_TYPE_ENUM.AdmWUTypeBegin"/>)</param>
		/// <param name="logicalOperator">Logical operator to be used with <paramref name="conditions"/>.</param>
		/// <param name="conditions">Selection conditions.</param>
		public SignInTargetWebUISelectionRule(string webUIType, ADM_LOGICALOPERATION_ENUM logicalOperator,
			WebUISignInCondition[] conditions)
		{
			this.webUIType = webUIType;
			this.logicalOperator = logicalOperator;
			// The wrapper is a view over the caller's array rather than a copy, so changes to that
			// array after construction show through Conditions.
			this.conditions = new ReadOnlyCollection<WebUISignInCondition>(
				conditions ?? Array.Empty<WebUISignInCondition>());
		}

		/// <summary>
		/// Gets WebUI type.
		/// </summary>
		/// <value>WebUI type (<see cref="ADM_WEBUI_TYPE_ENUM.AdmWUTypeBegin"/>)</value>
		public string WebUIType
		{
			get { return webUIType; }
		}
		/// <summary>
		/// Gets the logical operator used with <see cref="Conditions"/>.
		/// </summary>
		public ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			// Tells how the results of the conditions are combined. With an empty Conditions
			// collection the operator has nothing to combine.
			get { return logicalOperator; }
		}
		/// <summary>
		/// Gets selection conditions.
		/// </summary>
		public ReadOnlyCollection<WebUISignInCondition> Conditions
		{
			get { return conditions; }
		}
	}
}
