/*
 * Bundles the actions configuration of the web interface: the actions, their groups and the
 * required 'My approvals'/'My requests' settings. All three are fixed at construction and exposed
 * through getters.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[System.Serializable]
	public class ActionsSettings
	{
		#region Private variables

		private ReadOnlyCollection<WebUIAction> actions;

		private ReadOnlyCollection<ActionGroup> groups;

		private MyApprovalsRequestsSettings myApprovalsRequestsSettings;

		#endregion

		public ActionsSettings(
				WebUIAction[] actions,
				ActionGroup[] groups,
				MyApprovalsRequestsSettings myApprovalsRequestsSettings)
		{
			// The approvals settings are mandatory and are checked before anything is assigned, so
			// a failing call builds no object; the two arrays, by contrast, may be null.
			if (myApprovalsRequestsSettings == null)
			{
				throw new ArgumentNullException("myApprovalsRequestsSettings");
			}

			// Null arrays turn into empty collections, e.g. passing null for groups gives
			// Groups.Count == 0.
			this.actions = new ReadOnlyCollection<WebUIAction>(actions ?? new WebUIAction[0]);
			this.groups = new ReadOnlyCollection<ActionGroup>(groups ?? new ActionGroup[0]);
			this.myApprovalsRequestsSettings = myApprovalsRequestsSettings;
		}

		public ReadOnlyCollection<WebUIAction> Actions
		{
			get
			{
				return this.actions;
			}
		}

		public ReadOnlyCollection<ActionGroup> Groups
		{
			get
			{
				return this.groups;
			}
		}

		/// <summary>
		/// Gets the configuration settings for 'My approvals' and 'My requests'.
		/// </summary>
		/// <value>The settings.</value>
		public MyApprovalsRequestsSettings MyApprovalsRequestsSettings
		{
			get
			{
				return this.myApprovalsRequestsSettings;
			}
		}
	}
}
