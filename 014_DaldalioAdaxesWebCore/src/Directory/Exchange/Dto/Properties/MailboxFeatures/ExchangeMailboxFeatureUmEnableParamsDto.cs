/*
 * Input for turning unified messaging on: the UM mailbox policy, addressing (E.164 address, SIP
 * resource id, extension) and the initial PIN settings.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters for enabling unified messaging on a mailbox.
    /// </summary>
    public class ExchangeMailboxFeatureUmEnableParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public ExchangeConfigObjectIdDto Policy { get; set; }

        public string E164Address { get; set; }

        public string SipResourceId { get; set; }

        public string Extension { get; set; }

        /// <summary>
        /// This is the same PIN type that ExchangeMailboxFeatureUmParamsDto uses for an enabled
        /// mailbox.
        /// </summary>
        public ExchangeMailboxFeatureUmPinParamsDto Pin { get; set; }
    }
}
