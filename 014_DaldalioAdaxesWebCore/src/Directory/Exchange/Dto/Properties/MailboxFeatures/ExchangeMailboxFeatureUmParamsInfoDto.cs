/*
 * Shown in ExchangeMailboxFeatureUmParamsDto.Info, next to the editable policy, PIN and
 * extensions.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// The read-only part of the unified messaging parameters.
    /// </summary>
    public class ExchangeMailboxFeatureUmParamsInfoDto
    {
        /// <summary>
        /// The lockout state is an interop enum, not a yes/no flag.
        /// </summary>
        public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut { get; set; }

        public string DialPlan { get; set; }

        public string SipResourceId { get; set; }

        public string E164Address { get; set; }

        public string ExtensionNumber { get; set; }
    }
}
