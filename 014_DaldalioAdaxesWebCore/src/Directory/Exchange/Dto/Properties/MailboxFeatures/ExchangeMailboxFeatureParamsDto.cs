namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Base of the parameters that one mailbox feature (OWA, UM, archive, holds, protocols)
    /// carries in <see cref="ExchangeMailboxFeatureDto.Params"/>.
    /// </summary>
    public class ExchangeMailboxFeatureParamsDto
    {
    }
}
