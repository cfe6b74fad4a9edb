/*
 * Top-level immutable aggregate of a user's advanced parameters. It gathers the environment,
 * sessions, remote control, remote desktop profile and dial-in setting groups into one object.
 * Each group is passed once to the constructor and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class UserAdvancedParameterSettings(
    EnvironmentSettings environment,
    SessionsSettings sessions,
    RemoteControlSettings remoteControl,
    RemoteDesktopProfileSettings remoteDesktopProfile,
    DialInSettings dialIn)
{
    public EnvironmentSettings Environment { get; } = environment;

    public SessionsSettings Sessions { get; } = sessions;

    public RemoteControlSettings RemoteControl { get; } = remoteControl;

    public RemoteDesktopProfileSettings RemoteDesktopProfile { get; } = remoteDesktopProfile;

    public DialInSettings DialIn { get; } = dialIn;
}
