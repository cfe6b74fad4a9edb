/*
 * Bundles the Web UI action list, the action groups and the MyApprovalsRequestsSettings object
 * into one read-only holder whose values are set once in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class ActionsSettings
	{
		private ReadOnlyCollection<WebUIAction> actions;

		private ReadOnlyCollection<ActionGroup> groups;

		private MyApprovalsRequestsSettings myApprovalsRequestsSettings;

		public ReadOnlyCollection<WebUIAction> Actions
		{
			get
			{
				return actions;
			}
		}

		public ReadOnlyCollection<ActionGroup> Groups
		{
			get
			{
				return groups;
			}
		}

		
		public MyApprovalsRequestsSettings MyApprovalsRequestsSettings
		{
			get
			{
				return myApprovalsRequestsSettings;
			}
		}

		public ActionsSettings(WebUIAction[] actions, ActionGroup[] groups, MyApprovalsRequestsSettings myApprovalsRequestsSettings)
		{
			// Only the approvals and requests settings are mandatory and throw
			// ArgumentNullException when null. Null action or group arrays are accepted and turned
			// into empty collections below.
			if (myApprovalsRequestsSettings == null)
			{
				throw new ArgumentNullException("myApprovalsRequestsSettings");
			}
			this.actions = new ReadOnlyCollection<WebUIAction>(actions ?? Array.Empty<WebUIAction>());
			this.groups = new ReadOnlyCollection<ActionGroup>(groups ?? Array.Empty<ActionGroup>());
			this.myApprovalsRequestsSettings = myApprovalsRequestsSettings;
		}
	}
}
