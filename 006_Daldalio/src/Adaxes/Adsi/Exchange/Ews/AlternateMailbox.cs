namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// One entry of the AlternateMailboxes user setting: a mailbox, other than the user's own, that
/// the user's client opens.
/// </summary>
internal sealed class AlternateMailbox
{
    internal AlternateMailbox(string smtpAddress)
    {
        this.SmtpAddress = smtpAddress;
    }

    /// <summary>
    /// Gets the primary SMTP address of the mailbox, or null when the reply names none.
    /// </summary>
    public string SmtpAddress { get; }
}
