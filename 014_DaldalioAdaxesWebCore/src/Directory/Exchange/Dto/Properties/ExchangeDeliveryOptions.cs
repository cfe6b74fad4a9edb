/*
 * Holds mail delivery settings (delivery with forwarding, a forwarding address and a recipient
 * limit) as an update in which each value pairs with a flag recording whether its setter ran.
 * Every setter raises its flag before storing the value, and nothing in the class resets a flag,
 * so a false flag means the property was never assigned. JsonIgnore keeps the flags out of JSON,
 * so only the values are serialized.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeDeliveryOptions
    {
        #region private fields

        private bool deliverToMailboxAndForward;
        private bool deliverToMailboxAndForwardModificationEnabled;

        private DirectoryObjectReferenceDto forwardingAddress;
        private bool forwardingAddressModificationEnabled;

        private int recipientLimits;
        private bool recipientLimitsModificationEnabled;

        #endregion private fields

        #region public properties

        public bool DeliverToMailboxAndForward
        {
            get => deliverToMailboxAndForward;
            set
            {
                deliverToMailboxAndForwardModificationEnabled = true;
                deliverToMailboxAndForward = value;
            }
        }

        [JsonIgnore]
        public bool DeliverToMailboxAndForwardModificationEnabled => deliverToMailboxAndForwardModificationEnabled;

        public DirectoryObjectReferenceDto ForwardingAddress
        {
            get => forwardingAddress;
            set
            {
                forwardingAddressModificationEnabled = true;
                forwardingAddress = value;
            }
        }

        [JsonIgnore]
        public bool ForwardingAddressModificationEnabled => forwardingAddressModificationEnabled;

        /// <summary>
        /// Example: on a new object RecipientLimits reads 0 and its flag reads false; after
        /// assigning 0, the value is unchanged but the flag reads true.
        /// </summary>
        public int RecipientLimits
        {
            get => recipientLimits;
            set
            {
                recipientLimitsModificationEnabled = true;
                recipientLimits = value;
            }
        }

        [JsonIgnore]
        public bool RecipientLimitsModificationEnabled => recipientLimitsModificationEnabled;

        #endregion public properties
    }
}
