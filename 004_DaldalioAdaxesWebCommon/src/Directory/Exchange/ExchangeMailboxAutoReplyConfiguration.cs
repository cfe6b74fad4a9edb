using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Mailbox Auto Reply configuration.
    /// </summary>
    public class ExchangeMailboxAutoReplyConfiguration
    {
        /// <summary>
        /// Mailbox auto reply settings.
        /// </summary>
        private ADM_EXCHANGE_OOFSTATETYPE_ENUM autoReplyState;
        /// <summary>
        /// Mailbox auto reply settings modification availability.
        /// </summary>
        private bool autoReplyStateModificationEnabled;

        /// <summary>
        /// Mailbox auto reply vacations end time.
        /// </summary>
        private DateTime? endTime;
        /// <summary>
        /// Mailbox auto reply vacations start time.
        /// </summary>
        private DateTime? startTime;
        /// <summary>
        /// Mailbox auto reply vacations end time modification availability.
        /// </summary>
        private bool endTimeModificationEnabled;
        /// <summary>
        /// Mailbox auto reply vacations start time modification availability.
        /// </summary>
        private bool startTimeModificationEnabled;

        /// <summary>
        /// Internal out of office message.
        /// </summary>
        private string internalMessage;
        /// <summary>
        /// Internal out of office message modification availability.
        /// </summary>
        private bool internalMessageModificationEnabled;

        /// <summary>
        /// Exteral out of office audience.
        /// </summary>
        private ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM externalAudience;
        /// <summary>
        /// Exteral out of office audience modification availability.
        /// </summary>
        private bool externalAudienceModificationEnabled;

        /// <summary>
        /// Exteral out of office message.
        /// </summary>
        private string externalMessage;
        /// <summary>
        /// Exteral out of office message modification availability.
        /// </summary>
        private bool externalMessageModificationEnabled;

        /// <summary>
        /// Mailbox auto decline new requests indicator.
        /// </summary>
        private bool autoDeclineNewRequests;
        /// <summary>
        /// Mailbox auto decline new requests modification availability.
        /// </summary>
        private bool autoDeclineNewRequestsModificationEnabled;

        /// <summary>
        /// Mailbox cancel meetings indicator.
        /// </summary>
        private bool cancelMeetings;
        /// <summary>
        /// Mailbox cancel meetings message type.
        /// </summary>
        private ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM cancelMeetingsMessageType;
        /// <summary>
        /// Mailbox cancel meetings cancelled message.
        /// </summary>
        private string cancelMeetingsMessage;

        /// <summary>
        /// Mailbox cancel meetings modification availability.
        /// </summary>
        private bool cancelMeetingsModificationEnabled;
        /// <summary>
        /// Mailbox cancel meetings message type modification availability.
        /// </summary>
        private bool cancelMeetingsMessageTypeModificationEnabled;
        /// <summary>
        /// Mailbox cancel meetings message modification availability.
        /// </summary>
        private bool cancelMeetingsMessageModificationEnabled;

        /// <summary>
        /// Mailbox block calender indicator.
        /// </summary>
        private bool blockCalenderEnabled;
        /// <summary>
        /// Mailbox block calender event title.
        /// </summary>
        private string blockCalenderEventTitle;

        /// <summary>
        /// Mailbox block calender modification availability.
        /// </summary>
        private bool blockCalenderModificationEnabled;
        /// <summary>
        /// Mailbox block calender event title message modification availability.
        /// </summary>
        private bool blockCalenderEventTitleModificationEnabled;

        /// <summary>
        /// Gets or sets mailbox auto reply settings.
        /// </summary>
        /// <value>
        /// Mailbox auto reply settings.
        /// </value>
        public ADM_EXCHANGE_OOFSTATETYPE_ENUM AutoReplyState
        {
            // Reading the state never marks it as modified; only the setter does.
            get
            {
                return this.autoReplyState;
            }

            set
            {
                // Any assignment marks the state as modified, even one that repeats the current
                // value, so it is applied on save.
                this.autoReplyStateModificationEnabled = true;
                this.autoReplyState = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox auto reply state is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool AutoReplyStateModificationEnabled
        {
            // The flag starts false and nothing clears it once set, so one instance records every
            // setter call made on it.
            get
            {
                return this.autoReplyStateModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox auto reply vacations end time.
        /// </summary>
        /// <value>
        /// Mailbox auto reply end time.
        /// </value>
        public DateTime? EndTime
        {
            // Null means no end time is set.
            get
            {
                return this.endTime;
            }

            set
            {
                // Setting null still marks the end time as modified, so a null end time is applied
                // rather than skipped.
                this.endTimeModificationEnabled = true;
                this.endTime = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox auto reply vacations end time is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool EndTimeModificationEnabled
        {
            get
            {
                return this.endTimeModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox auto reply vacations start time.
        /// </summary>
        /// <value>
        /// Mailbox auto reply vacations start time.
        /// </value>
        public DateTime? StartTime
        {
            // Null means no start time is set.
            get
            {
                return this.startTime;
            }

            set
            {
                // Setting null still marks the start time as modified, so a null start time is
                // applied rather than skipped.
                this.startTimeModificationEnabled = true;
                this.startTime = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox auto reply vacations start time is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool StartTimeModificationEnabled
        {
            get
            {
                return this.startTimeModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets internal out of office message.
        /// </summary>
        /// <value>
        /// Internal out of office message.
        /// </value>
        public string InternalMessage
        {
            get
            {
                return this.internalMessage;
            }

            set
            {
                // Null and empty strings count as edits too; the flag records the assignment, not
                // a change of value.
                this.internalMessageModificationEnabled = true;
                this.internalMessage = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an internal out of ofiice message is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool InternalMessageModificationEnabled
        {
            get
            {
                return this.internalMessageModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets exteral out of office audience.
        /// </summary>
        /// <value>
        /// Exteral out of office audience.
        /// </value>
        public ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ExternalAudience
        {
            get
            {
                return this.externalAudience;
            }

            set
            {
                // The audience and the external message carry separate flags, so either can be
                // applied without the other.
                this.externalAudienceModificationEnabled = true;
                this.externalAudience = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether exteral out of office audience is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ExternalAudienceModificationEnabled
        {
            get
            {
                return this.externalAudienceModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets exteral out of office message.
        /// </summary>
        /// <value>
        /// Exteral out of office message.
        /// </value>
        public string ExternalMessage
        {
            get
            {
                return this.externalMessage;
            }

            set
            {
                // Null and empty strings still mark the external message as modified.
                this.externalMessageModificationEnabled = true;
                this.externalMessage = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether exteral out of ofiice message is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ExternalMessageModificationEnabled
        {
            get
            {
                return this.externalMessageModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox auto decline new requests.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox auto decline new requests.
        /// </value>
        public bool AutoDeclineNewRequests
        {
            get
            {
                return this.autoDeclineNewRequests;
            }

            set
            {
                // Assigning false still marks the option as modified, so false is applied rather
                // than left at its stored value.
                this.autoDeclineNewRequestsModificationEnabled = true;
                this.autoDeclineNewRequests = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox auto decline new requests is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool AutoDeclineNewRequestsModificationEnabled
        {
            get
            {
                return this.autoDeclineNewRequestsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox has option "Cancel meetings".
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox has option "Cancel meetings".
        /// </value>
        public bool CancelMeetings
        {
            get
            {
                return this.cancelMeetings;
            }

            set
            {
                // Cancel meetings, its message type and its message each have their own flag;
                // setting one leaves the other two unmarked.
                this.cancelMeetingsModificationEnabled = true;
                this.cancelMeetings = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox cancel meetings message type.
        /// </summary>
        /// <value>
        /// Mailbox cancel meetings message type.
        /// </value>
        public ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM CancelMeetingsMessageType
        {
            get
            {
                return this.cancelMeetingsMessageType;
            }

            set
            {
                // Marks only the message type, not the cancel meetings option itself.
                this.cancelMeetingsMessageTypeModificationEnabled = true;
                this.cancelMeetingsMessageType = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox cancel meetings cancelled message.
        /// </summary>
        /// <value>
        /// Mailbox cancel meetings cancelled message.
        /// </value>
        public string CancelMeetingsMessage
        {
            get
            {
                return this.cancelMeetingsMessage;
            }

            set
            {
                // Null and empty strings still mark the cancellation message as modified.
                this.cancelMeetingsMessageModificationEnabled = true;
                this.cancelMeetingsMessage = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox cancel meetings option modification is allowed. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modification is allowed; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool CancelMeetingsModificationEnabled
        {
            // Despite the summary, this is true only after the setter has been called; it is not a
            // permission read from the server.
            get
            {
                return this.cancelMeetingsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox cancel meetings option message type modification is allowed. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modification is allowed; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool CancelMeetingsMessageTypeModificationEnabled
        {
            get
            {
                return this.cancelMeetingsMessageTypeModificationEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox cancel meetings option cancelled message modification is allowed. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modification is allowed; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool CancelMeetingsMessageModificationEnabled
        {
            get
            {
                return this.cancelMeetingsMessageModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox has option "Block calender".
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox has option "Block calender".
        /// </value>
        public bool BlockCalenderEnabled
        {
            get
            {
                return this.blockCalenderEnabled;
            }

            set
            {
                // The block calendar option and its event title carry separate flags and are
                // marked independently.
                this.blockCalenderModificationEnabled = true;
                this.blockCalenderEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox block calender event title.
        /// </summary>
        /// <value>
        /// Mailbox block calender event title.
        /// </value>
        public string BlockCalenderEventTitle
        {
            get
            {
                return this.blockCalenderEventTitle;
            }

            set
            {
                // Null and empty strings still mark the event title as modified.
                this.blockCalenderEventTitleModificationEnabled = true;
                this.blockCalenderEventTitle = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox block calender option modification is allowed. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modification is allowed; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool BlockCalenderModificationEnabled
        {
            // True only after the setter has been called, whatever the summary says about
            // modification being allowed.
            get
            {
                return this.blockCalenderModificationEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox block calender option event title modification is allowed. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modification is allowed; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool BlockCalenderEventTitleModificationEnabled
        {
            get
            {
                return this.blockCalenderEventTitleModificationEnabled;
            }
        }
    }
}
