using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores a group of Web UI actions.</summary>	
	[Serializable]
	public class ActionGroup
	{
		/// <summary>
		/// Applies to the group as a whole; each contained action also has its own enabled flag.
		/// </summary>
		private readonly bool enabled;
		private readonly string displayName;
		private ReadOnlyCollection<WebUIAction> actions;

		/// <summary>Initializes a new instance of the <see cref="ActionGroup"/> class.</summary>
		/// <param name="enabled">Determines whether the actions group is enabled and visible in 
		/// Management Console or is hidden.</param>
		/// <param name="displayName">Display name of the actions group.</param>
		/// <param name="actions">Collection of actions.</param>
		public ActionGroup(bool enabled, string displayName, WebUIAction[] actions)
		{
			this.enabled = enabled;
			this.displayName = displayName;
			// A null array becomes an empty collection, so Actions is never null. The wrapper
			// keeps a reference to the array passed in rather than a copy.
			this.actions = new ReadOnlyCollection<WebUIAction>(actions ?? new WebUIAction[]{});
		}

		/// <summary>Gets a value indicating whether the actions group is enabled and visible in Management Console or is hidden.</summary>
		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>Gets display name of the actions group.</summary>
		public string DisplayName
		{
			get { return displayName; }
		}

		/// <summary>Gets collection of actions.</summary>
		public ReadOnlyCollection<WebUIAction> Actions
		{
			get { return actions; }
		}
	}
}
