/*
 * Immutable record of a remote-desktop profile: profile path, home drive, home directory and
 * whether logon is allowed. The strings are stored unchanged, so null or empty values pass
 * straight through to the properties.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class RemoteDesktopProfileSettings
	{
		private string profilePath;
		private string homeDrive;
		private string homeDirectory;
		private bool allowLogon;

		public RemoteDesktopProfileSettings(
			string profilePath,
			string homeDrive,
			string homeDirectory,
			bool allowLogon )
		{
			this.profilePath = profilePath;
			this.homeDrive = homeDrive;
			this.homeDirectory = homeDirectory;
			this.allowLogon = allowLogon;
		}

		public string ProfilePath
		{
			get
			{
				return this.profilePath;
			}
		}

		public string HomeDrive
		{
			get
			{
				return this.homeDrive;
			}
		}

		public string HomeDirectory
		{
			get
			{
				return this.homeDirectory;
			}
		}

		public bool AllowLogon
		{
			get
			{
				return this.allowLogon;
			}
		}
	}
}
