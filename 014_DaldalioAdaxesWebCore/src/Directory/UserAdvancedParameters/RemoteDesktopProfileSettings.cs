/*
 * Holds a user's remote desktop profile path, home drive, home directory and logon flag. Only
 * HomeDirectory can be reassigned after construction.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class RemoteDesktopProfileSettings(string profilePath, string homeDrive, string homeDirectory, bool allowLogon)
{
    public string ProfilePath { get; } = profilePath;

    public string HomeDrive { get; } = homeDrive;

    public string HomeDirectory { get; set; } = homeDirectory;

    public bool AllowLogon { get; } = allowLogon;
}
