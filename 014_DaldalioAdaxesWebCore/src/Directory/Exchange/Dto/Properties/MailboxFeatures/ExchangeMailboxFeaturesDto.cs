/*
 * Gathers a mailbox's per-feature state into one object: access protocols, archive, the retention
 * and litigation holds, the mobile device policy and the device list. Each feature member holds
 * its own DTO, so a caller reads or sets features independently.
 */
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// The features of a mailbox, one member a feature; a feature the mailbox lacks is null.
    /// </summary>
    public class ExchangeMailboxFeaturesDto
    {
        public ExchangeMailboxFeatureDto Owa { get; set; }

        public ExchangeMailboxFeatureDto ActiveSync { get; set; }

        public ExchangeMailboxFeatureDto OutlookApp { get; set; }

        public ExchangeMailboxFeatureDto Um { get; set; }

        public ExchangeMailboxFeatureDto Mapi { get; set; }

        public ExchangeMailboxFeatureDto Pop3 { get; set; }

        public ExchangeMailboxFeatureDto Imap { get; set; }

        public ExchangeMailboxFeatureDto Archive { get; set; }

        public ExchangeMailboxFeatureDto RetentionHold { get; set; }

        public ExchangeMailboxFeatureDto LitigationHold { get; set; }

        /// <summary>
        /// The policy is wrapped in NullableValueDto rather than held as a feature DTO like the
        /// members above.
        /// </summary>
        public NullableValueDto<ExchangeConfigObjectIdDto> MobileDevicesPolicy { get; set; }

        /// <summary>
        /// The devices are kept apart from the policy assignment, as an array of per-device DTOs.
        /// </summary>
        public ExchangeMobileDeviceModsDto[] MobileDevices { get; set; }
    }
}
