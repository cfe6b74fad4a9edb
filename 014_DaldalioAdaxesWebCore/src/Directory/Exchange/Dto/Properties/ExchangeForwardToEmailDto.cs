/*
 * Forwarding to an external email address instead of a directory object.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeForwardToEmailDto : ExchangeForwardToDto
    {
        public string Email { get; set; }
    }
}
