using System.Collections.Generic;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	/// <summary>
	/// Contains list of configured Web Interface actions.
	/// </summary>
	public class ActionsSettingsDto
	{
		/// <summary>
		/// Gets or sets the Array of actions.
		/// </summary>
		public ActionDtoBase[] Actions { get; set; }

		/// <summary>
		/// Gets or sets Array of action groups.
		/// </summary>
		public ActionGroupDto[] Groups { get; set; }

        /// <summary>
        /// Gets or sets the approval request settings for the My Approvals page.
        /// </summary>
        public MyApprovalsRequestsSettingsDto ApprovalsSettings { get; set; }
	}

    /// <summary>
    /// Set of helpers to work with <see cref="ActionsSettingsDto"/>.
    /// </summary>
    public static class ActionsSettingsDtoExtensions
	{
		/// <summary>
		/// Returns the enumerator of actions from <see cref="ActionsSettingsDto"/>.
		/// </summary>
		/// <param name="settings">Actions settings from which actions will be get.</param>
		/// <param name="enabledOnly">Return only enabled actions.</param>
		/// <returns>Enumerator of the settings configured actions.</returns>
		public static IEnumerable<ActionDtoBase> GetActions(this ActionsSettingsDto settings, bool enabledOnly)
		{
			// The check runs on the first MoveNext, not at the call, because this is an iterator
			// method.
			ExceptionHelper.ThrowIfNull(settings, nameof(settings));
			// Ungrouped actions are yielded first, then grouped ones in group order.
			if (settings.Actions != null)
			{
				foreach (var action in settings.Actions)
				{
					// A null entry in Actions throws here when filtering by enabled state, but is
					// yielded as null when enabledOnly is false.
					if (!enabledOnly || action.Enabled) { yield return action; }
				}
			}
			if (settings.Groups != null)
			{
				foreach (var group in settings.Groups)
				{
					// A disabled group hides all its actions when enabledOnly is true, even ones
					// that are themselves enabled.
					if (!enabledOnly || group.Enabled)
					{
						if (group.Actions != null)
						{
							foreach (var action in group.Actions)
							{
								if (!enabledOnly || action.Enabled) { yield return action; }
							}
						}
					}
				}
			}
		}
	}
}
