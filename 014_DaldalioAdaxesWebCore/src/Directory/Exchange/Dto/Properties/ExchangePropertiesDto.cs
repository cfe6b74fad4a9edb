using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Exchange properties common to every recipient kind. When written back, a null member is
    /// left unchanged.
    /// </summary>
    public class ExchangePropertiesDto
    {
        public ADM_EXCHANGE_VERSION ExchangeVersion { get; set; }

        public string Alias { get; set; }

        public string SimpleDisplayName { get; set; }

        public bool? HiddenFromAddressList { get; set; }

        public string MailTip { get; set; }

        /// <summary>
        /// Custom attribute values by their index.
        /// </summary>
        public Dictionary<int, string> CustomAttributes { get; set; }

        public ExchangeDirectoryObjectsValueDto GrantSendOnBehalfTo { get; set; }

        public ExchangeDirectoryObjectsValueDto SendAs { get; set; }

        public ExchangeMailFlowParameters MailFlowSettings { get; set; }

        public ExchangeProxyAddressDto[] EmailAddresses { get; set; }

        public bool? EmailAddressPolicyEnabled { get; set; }

        public bool IsEmailAddressPolicyEnabledSupported { get; set; }

        /// <summary>
        /// Why the email address policy switch cannot be set; null when it can.
        /// </summary>
        public string SetEmailAddressPolicyEnabledError { get; set; }

        // Kind-specific properties: the one that matches the recipient is set, the others are null.
        public ExchangeMailboxPropertiesDto AsMailbox { get; set; }

        public ExchangeMailContactPropertiesDto AsContact { get; set; }

        public ExchangeMailGroupPropertiesDto AsGroup { get; set; }

        public ExchangeResourceMailboxPropertiesDto AsResource { get; set; }

        public ExchangeRecipientLocation Location { get; set; }

        /// <summary>
        /// Objects looked up for the properties (UM mailbox policy, dial plans), by the ids that
        /// the properties carry as MetadataId/DialPlanMetadataId; null when nothing was looked up.
        /// </summary>
        public Dictionary<string, object> Metadata { get; set; }
    }
}
