using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters of the Outlook on the web feature.
    /// </summary>
    public class ExchangeMailboxFeatureOutlookOnWebParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public ExchangeConfigObjectIdDto Policy { get; set; }
    }
}
