/*
 * Carries a mailbox forwarding target in two properties: an external address string and a
 * reference to a directory object.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeForwardingAddressDto
    {
        public string ExternalAddress { get; set; }
        public DirectoryObjectReferenceDto Object { get; set; }
    }
}
