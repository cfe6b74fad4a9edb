using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Mailbox calendar settings.
    /// </summary>
    public class ExchangeMailboxCalendarSettings
    {
        /// <summary>
        /// A value indicating whether mailbox will add new requests tentatively.
        /// </summary>
        private bool addNewRequestsTentatively;
        /// <summary>
        /// Mailbox automate processing.
        /// </summary>
        private ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM automateProcessing;
        /// <summary>
        /// A value indicating whether mailbox will process external meeting messages.
        /// </summary>
        private bool processExternalMeetingMessages;
        /// <summary>
        /// A value indicating whether mailbox will remove forwarded meeting notifications.
        /// </summary>
        private bool removeForwardedMeetingNotifications;
        /// <summary>
        /// A value indicating whether mailbox will remove old meeting messages.
        /// </summary>
        private bool removeOldMeetingMessages;

        /// <summary>
        /// Gets or sets a value indicating whether mailbox will add new requests tentatively.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox will add new requests tentatively.
        /// </value>
        public bool AddNewRequestsTentatively
        {
            // Unlike the other mailbox settings classes, this one keeps no per-setting flags; the
            // whole object is marked as one unit by the parent parameters' CalendarSettings
            // setter.
            get
            {
                return this.addNewRequestsTentatively;
            }

            set
            {
                this.addNewRequestsTentatively = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox automate processing.
        /// </summary>
        /// <value>
        /// Mailbox automate processing.
        /// </value>
        public ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM AutomateProcessing
        {
            get
            {
                return this.automateProcessing;
            }

            set
            {
                // Assigning here marks nothing as modified; only replacing the whole settings
                // object on the parent does that.
                this.automateProcessing = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox will process external meeting messages.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox will process external meeting messages.
        /// </value>
        public bool ProcessExternalMeetingMessages
        {
            get
            {
                return this.processExternalMeetingMessages;
            }

            set
            {
                // Plain assignment; there is no per-field change tracking in this class.
                this.processExternalMeetingMessages = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox will remove forwarded meeting notifications.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox will remove forwarded meeting notifications.
        /// </value>
        public bool RemoveForwardedMeetingNotifications
        {
            get
            {
                return this.removeForwardedMeetingNotifications;
            }

            set
            {
                this.removeForwardedMeetingNotifications = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox will remove old meeting messages.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox will remove old meeting messages.
        /// </value>
        public bool RemoveOldMeetingMessages
        {
            get
            {
                return this.removeOldMeetingMessages;
            }

            set
            {
                this.removeOldMeetingMessages = value;
            }
        }
    }
}
