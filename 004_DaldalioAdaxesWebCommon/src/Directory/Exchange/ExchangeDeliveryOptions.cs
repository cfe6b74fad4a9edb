using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Exchange delivery options parameters
    /// </summary>
    public class ExchangeDeliveryOptions
    {
        /// <summary>
        /// Mailbox deliver to mailbox and forward setting.
        /// </summary>
        private bool deliverToMailboxAndForward;
        /// <summary>
        /// Mailbox deliver to mailbox and forward configuration modification availability.
        /// </summary>
        private bool deliverToMailboxAndForwardModificationEnabled;

        /// <summary>
        /// Mailbox forwarding address.
        /// </summary>
        private DirectoryObjectReference forwardingAddress;
        /// <summary>
        /// Mailbox forwarding address modification availability.
        /// </summary>
        private bool forwardingAddressModificationEnabled;

        /// <summary>
        /// Recipient limits.
        /// </summary>
        private int recipientLimits;
        /// <summary>
        /// Recipient limits modification availability.
        /// </summary>
        private bool recipientLimitsModificationEnabled;

        /// <summary>
        /// Gets or sets mailbox deliver to mailbox and forward setting.
        /// </summary>
        /// <value>
        /// Mailbox deliver to mailbox and forward setting.
        /// </value>
        public bool DeliverToMailboxAndForward
        {
            // Reading the option never marks it as modified; only the setter does.
            get
            {
                return this.deliverToMailboxAndForward;
            }

            set
            {
                // Any assignment marks the option as modified, including one that repeats the
                // current value.
                this.deliverToMailboxAndForwardModificationEnabled = true;
                this.deliverToMailboxAndForward = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox deliver to mailbox and forward configuration is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool DeliverToMailboxAndForwardModificationEnabled
        {
            get
            {
                return this.deliverToMailboxAndForwardModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets Mailbox forwarding address.
        /// </summary>
        /// <value>
        /// Mailbox forwarding address.
        /// </value>
        public DirectoryObjectReference ForwardingAddress
        {
            get
            {
                return this.forwardingAddress;
            }

            set
            {
                // Setting null still marks the forwarding address as modified, so a null address
                // is applied rather than skipped.
                this.forwardingAddressModificationEnabled = true;
                this.forwardingAddress = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox forwarding address is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ForwardingAddressModificationEnabled
        {
            get
            {
                return this.forwardingAddressModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets receipient limits of the mailbox.
        /// </summary>
        /// <value>
        /// Recipient limits.
        /// </value>
        public int RecipientLimits
        {
            get
            {
                return this.recipientLimits;
            }

            set
            {
                // Any int is stored as given, with no range check; zero or negative values still
                // mark the limit as modified.
                this.recipientLimitsModificationEnabled = true;
                this.recipientLimits = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether recipients limit of the mailbox are modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool RecipientLimitsModificationEnabled
        {
            // The flag is not serialized, so after a JSON round trip it is true only for
            // properties that were present in the JSON.
            get
            {
                return this.recipientLimitsModificationEnabled;
            }
        }
    }
}
