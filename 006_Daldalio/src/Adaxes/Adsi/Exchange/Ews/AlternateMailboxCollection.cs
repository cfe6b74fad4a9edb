using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// The value of the AlternateMailboxes user setting, in the order the reply lists them.
/// </summary>
internal sealed class AlternateMailboxCollection
{
    internal AlternateMailboxCollection()
    {
        this.Entries = new List<AlternateMailbox>();
    }

    /// <summary>
    /// Gets the alternate mailboxes.
    /// </summary>
    public List<AlternateMailbox> Entries { get; }
}
