#nullable enable
namespace Daldalio.Adaxes.CommandPipeline;

/// <summary>
/// Tells whether a command came from a client or from the service itself.
/// </summary>
public enum CommandSender
{
    Client,
    Service,
    // A command sent under the service's internal trustee account.
    InternalTrustee = 2
}
