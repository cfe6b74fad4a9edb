using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Stores Exchange Mailbox Policy feature parameters.</summary>
    public class ExchangeMailboxPolicyFeatureDto : ExchangeMailboxFeatureDto
    {
        /// <summary>Gets or sets the configured mailbox policy for the mailbox.</summary>
        public NullableValueDto<ExchangeConfigObjectIdDto> Policy { get; set; }
    }
}
