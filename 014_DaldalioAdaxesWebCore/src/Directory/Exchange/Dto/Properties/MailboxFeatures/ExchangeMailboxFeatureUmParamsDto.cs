using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters of an enabled unified messaging feature, as 013's ExchangeConvert reads and
    /// writes them.
    /// </summary>
    public class ExchangeMailboxFeatureUmParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public ExchangeMailboxFeatureUmParamsInfoDto Info { get; set; }

        public ExchangeConfigObjectIdDto Policy { get; set; }

        public ExchangeMailboxFeatureUmPinParamsDto Pin { get; set; }

        public string OperatorExtension { get; set; }

        public ExchangeProxyAddressUMDto[] Extensions { get; set; }

        public ExchangeMailboxFeatureUmOptions Options { get; set; }
    }
}
