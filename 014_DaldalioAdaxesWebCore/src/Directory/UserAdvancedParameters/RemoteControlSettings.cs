/*
 * Immutable holder for remote control settings: whether remote control is enabled, whether user
 * permission is required, and the control level.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class RemoteControlSettings(bool enabled, bool requiredUserPermission, RemoteControlLevel level)
{
    public bool Enabled { get; } = enabled;

    public bool RequiredUserPermission { get; } = requiredUserPermission;

    public RemoteControlLevel Level { get; } = level;
}
