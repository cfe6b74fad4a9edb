/*
 * Groups a user's advanced settings into five sections: environment, sessions, remote control,
 * remote desktop profile and dial-in. Each section object is stored as given and returned
 * unchanged. None is checked for null, so any section may be absent and callers must test before
 * use.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{

    public class UserAdvancedParametersModel
    {

        private EnvironmentSettings environment;
        private SessionsSettings sessions;
        private RemoteControlSettings remoteControl;
        private RemoteDesktopProfileSettings remoteDesktopProfile;
        private DialInSettings dialIn;
        public UserAdvancedParametersModel(EnvironmentSettings environment, SessionsSettings sessions,
            RemoteControlSettings remoteControl, RemoteDesktopProfileSettings remoteDesktopProfile,
            DialInSettings dialIn)
        {
            this.environment = environment;
            this.sessions = sessions;
            this.remoteControl = remoteControl;
            this.remoteDesktopProfile = remoteDesktopProfile;
            this.dialIn = dialIn;
        }

        public EnvironmentSettings Environment { get { return this.environment; } }
        public SessionsSettings Sessions { get { return this.sessions; } }
        public RemoteControlSettings RemoteControl { get { return this.remoteControl; } }
        public RemoteDesktopProfileSettings RemoteDesktopProfile { get { return this.remoteDesktopProfile; } }
        public DialInSettings DialIn { get { return this.dialIn; } }
    }
}
