/*
 * Holds a channel's ref value and its other attributes as settings.
 */
namespace Daldalio.Remoting.Configuration;

public class ChannelElement
{
    public string? Ref { get; set; }

    public Dictionary<string, string> Settings { get; } = new();
}
