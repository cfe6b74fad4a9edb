/*
 * Pairs a message name with an untyped payload; the predefined name marks an online mailbox
 * conversion.
 */
namespace Daldalio.Adaxes.Adsi.Exchange;

internal class ExchangeRecipientMessage
{
    public const string MessageOnlineMailboxConverted = "online mailbox converted";

    public string Name { get; }
    public object Payload { get; }

    public ExchangeRecipientMessage(string name, object payload)
    {
        Name = name;
        Payload = payload;
    }
}
