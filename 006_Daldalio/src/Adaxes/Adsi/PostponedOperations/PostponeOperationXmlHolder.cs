/*
 * Root element `operation` wraps a postponed operation for XmlSerializer, and each concrete
 * operation type is mapped to an element name.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

namespace Daldalio.Adaxes.Adsi.PostponedOperations;

[XmlRoot("operation")]
public class PostponeOperationXmlHolder
{
    private PostponedOperation operation;

    /// <summary>
    /// XmlSerializer can only read or write the derived types listed here.
    /// </summary>
    [XmlElement("syncSendAsToExchangeOnline", typeof(SynchronizeSendAsWithExchangeOnlinePostponedOperation))]
    public PostponedOperation Operation
    {
        get => operation;
        set => operation = value;
    }
}
