using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Dto
{
    /// <summary>
    /// Represents a set of exchange recipient-specific directory object data.
    /// </summary>
    public class ExchangeRecipientInfoRestApiDto
    {
        /// <summary>
        /// Gets or sets the recipient type.
        /// </summary>
        public ExchangeRecipientTypeRestApi RecipientType { get; set; }

        /// <summary>
        /// Gets or sets the recipient location: on-prem or cloud.
        /// </summary>
        public ExchangeRecipientLocation RecipientLocation { get; set; }

        /// <summary>
        /// Gets or sets the Exchange version.
        /// </summary>
        public ExchangeVersion ExchangeVersion { get; set; }

        /// <summary>
        /// Gets or sets the mailbox type.
        /// </summary>
        public ExchangeMailboxType MailboxType { get; set; }

        /// <summary>
        /// Collapses the detailed recipient type into None, MailEnabled or MailboxEnabled so
        /// clients need not know every Exchange variant.
        /// </summary>
        public ExchangeRecipientInfoRestApiDto(ExchangeRecipientInfoDto prototype)
        {
            switch (prototype.RecipientType)
            {
                case ExchangeRecipientType.None:
                    RecipientType = ExchangeRecipientTypeRestApi.None;
                    break;

                // Mail-enabled objects route mail but own no mailbox here.
                case ExchangeRecipientType.MailUser:
                case ExchangeRecipientType.MailContact:
                case ExchangeRecipientType.DynamicDL:
                case ExchangeRecipientType.MailGroup:
                    RecipientType = ExchangeRecipientTypeRestApi.MailEnabled;
                    break;

                // Every mailbox-backed variant, including linked and plan entries, is reported as
                // mailbox-enabled.
                case ExchangeRecipientType.SharedMailbox:
                case ExchangeRecipientType.RoomMailbox:
                case ExchangeRecipientType.LinkedMailbox:
                case ExchangeRecipientType.EquipmentMailbox:
                case ExchangeRecipientType.MailboxPlan:
                case ExchangeRecipientType.UserMailbox:
                    RecipientType = ExchangeRecipientTypeRestApi.MailboxEnabled;
                    break;

                // Values not listed above, including any added later, become Unknown rather than
                // failing.
                default:
                    RecipientType = ExchangeRecipientTypeRestApi.Unknown;
                    break;
            }

            // The remaining fields are copied unchanged from the source DTO.
            RecipientLocation = prototype.RecipientLocation;
            ExchangeVersion = prototype.ExchangeVersion;
            MailboxType = prototype.MailboxType;
        }
    }
}
