/*
 * Immutable record of remote-control settings: whether remote control is enabled, whether the
 * user's permission is required, and the control level. All three are stored as passed to the
 * constructor and exposed through read-only properties.
 */
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class RemoteControlSettings
	{
		private bool enabled;
		private bool requiredUserPermission;
		private RemoteControlLevel level;

		public RemoteControlSettings(
			bool enabled,
			bool requiredUserPermission,
			RemoteControlLevel level )
		{
			this.enabled = enabled;
			this.requiredUserPermission = requiredUserPermission;
			this.level = level;
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
		}

		public bool RequiredUserPermission
		{
			get
			{
				return this.requiredUserPermission;
			}
		}

		public RemoteControlLevel Level
		{
			get
			{
				return this.level;
			}
		}
	}
}
