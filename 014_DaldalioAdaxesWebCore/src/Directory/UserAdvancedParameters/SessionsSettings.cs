/*
 * Immutable holder for session limits and actions: integer maximum disconnection, connection and
 * idle times, plus the actions taken on a broken connection and on reconnection. The class applies
 * no unit or range check to the times.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class SessionsSettings(
    int maxDisconnectionTime,
    int maxConnectionTime,
    int maxIdleTime,
    BrokenConnectionAction brokenConnectionAction,
    ReconnectionAction reconnectionAction)
{
    public int MaxDisconnectionTime { get; } = maxDisconnectionTime;

    public int MaxConnectionTime { get; } = maxConnectionTime;

    public int MaxIdleTime { get; } = maxIdleTime;

    public BrokenConnectionAction BrokenConnectionAction { get; } = brokenConnectionAction;

    public ReconnectionAction ReconnectionAction { get; } = reconnectionAction;
}
