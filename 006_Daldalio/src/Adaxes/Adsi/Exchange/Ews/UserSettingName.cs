namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// Names of the user settings an Autodiscover GetUserSettings request asks for. Each member's
/// name is the setting name sent in the request and returned in the reply.
/// </summary>
internal enum UserSettingName
{
    /// <summary>
    /// The mailboxes, other than the user's own, that the user's client opens (delegate and
    /// auto-mapped mailboxes).
    /// </summary>
    AlternateMailboxes
}
