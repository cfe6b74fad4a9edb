/*
 * Describes a mailbox's automatic-reply settings as an update in which an assigned value can be
 * told apart from one merely left at its default. Every setter raises a private flag before
 * storing its value, so a flag reads true once its property has been assigned, even with null or
 * the type default, and nothing in the class clears it. Newtonsoft.Json calls setters only for
 * members it finds in the input, so after deserialization the flags mark which settings a request
 * supplied. JsonIgnore keeps the flags themselves out of JSON, and reading a value never changes a
 * flag.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeMailboxAutoReplyConfiguration
    {
        #region private fields

        private ADM_EXCHANGE_OOFSTATETYPE_ENUM autoReplyState;
        /// <summary>
        /// Each flag is false until its paired setter first runs; no other member writes to it.
        /// </summary>
        private bool autoReplyStateModificationEnabled;

        /// <summary>
        /// Nullable so that a missing start or end time can be stored; the class does not check
        /// that startTime comes before endTime.
        /// </summary>
        private DateTime? endTime;
        private DateTime? startTime;
        /// <summary>
        /// Start and end have separate flags, so assigning only EndTime leaves
        /// StartTimeModificationEnabled false.
        /// </summary>
        private bool endTimeModificationEnabled;
        private bool startTimeModificationEnabled;

        private string internalMessage;
        private bool internalMessageModificationEnabled;

        private ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM externalAudience;
        private bool externalAudienceModificationEnabled;
        private string externalMessage;
        private bool externalMessageModificationEnabled;

        private bool autoDeclineNewRequests;
        private bool autoDeclineNewRequestsModificationEnabled;

        private bool cancelMeetings;
        private ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM cancelMeetingsMessageType;
        private string cancelMeetingsMessage;

        /// <summary>
        /// The cancel-meetings switch, message type and message each have their own flag, so a
        /// request can change one of the three without marking the others.
        /// </summary>
        private bool cancelMeetingsModificationEnabled;
        private bool cancelMeetingsMessageTypeModificationEnabled;
        private bool cancelMeetingsMessageModificationEnabled;

        private bool blockCalenderEnabled;
        private string blockCalenderEventTitle;

        /// <summary>
        /// BlockCalenderEnabled and BlockCalenderEventTitle are tracked by separate flags in the
        /// same way.
        /// </summary>
        private bool blockCalenderModificationEnabled;
        private bool blockCalenderEventTitleModificationEnabled;

        #endregion private fields

        #region public properties

        public ADM_EXCHANGE_OOFSTATETYPE_ENUM AutoReplyState
        {
            get => autoReplyState;
            set
            {
                autoReplyStateModificationEnabled = true;
                autoReplyState = value;
            }
        }

        [JsonIgnore]
        public bool AutoReplyStateModificationEnabled => autoReplyStateModificationEnabled;

        /// <summary>
        /// Example: assigning EndTime = null sets endTimeModificationEnabled to true while EndTime
        /// still reads null, so a request that clears the end time differs from one that omits it.
        /// </summary>
        public DateTime? EndTime
        {
            get => endTime;
            set
            {
                endTimeModificationEnabled = true;
                endTime = value;
            }
        }

        [JsonIgnore]
        public bool EndTimeModificationEnabled => endTimeModificationEnabled;

        public DateTime? StartTime
        {
            get => startTime;
            set
            {
                startTimeModificationEnabled = true;
                startTime = value;
            }
        }

        [JsonIgnore]
        public bool StartTimeModificationEnabled => startTimeModificationEnabled;

        /// <summary>
        /// Assigning an empty string or null still raises the flag; the text is neither checked nor
        /// trimmed.
        /// </summary>
        public string InternalMessage
        {
            get => internalMessage;
            set
            {
                internalMessageModificationEnabled = true;
                internalMessage = value;
            }
        }

        [JsonIgnore]
        public bool InternalMessageModificationEnabled => internalMessageModificationEnabled;

        /// <summary>
        /// The external audience and external message are independent, so setting ExternalMessage
        /// does not flag ExternalAudience.
        /// </summary>
        public ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ExternalAudience
        {
            get => externalAudience;
            set
            {
                externalAudienceModificationEnabled = true;
                externalAudience = value;
            }
        }

        [JsonIgnore]
        public bool ExternalAudienceModificationEnabled => externalAudienceModificationEnabled;

        public string ExternalMessage
        {
            get => externalMessage;
            set
            {
                externalMessageModificationEnabled = true;
                externalMessage = value;
            }
        }

        [JsonIgnore]
        public bool ExternalMessageModificationEnabled => externalMessageModificationEnabled;

        public bool AutoDeclineNewRequests
        {
            get => autoDeclineNewRequests;
            set
            {
                autoDeclineNewRequestsModificationEnabled = true;
                autoDeclineNewRequests = value;
            }
        }

        [JsonIgnore]
        public bool AutoDeclineNewRequestsModificationEnabled => autoDeclineNewRequestsModificationEnabled;

        public bool CancelMeetings
        {
            get => cancelMeetings;
            set
            {
                cancelMeetingsModificationEnabled = true;
                cancelMeetings = value;
            }
        }

        /// <summary>
        /// The enum value is stored without checking that it is a defined member.
        /// </summary>
        public ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM CancelMeetingsMessageType
        {
            get => cancelMeetingsMessageType;
            set
            {
                cancelMeetingsMessageTypeModificationEnabled = true;
                cancelMeetingsMessageType = value;
            }
        }

        public string CancelMeetingsMessage
        {
            get => cancelMeetingsMessage;
            set
            {
                cancelMeetingsMessageModificationEnabled = true;
                cancelMeetingsMessage = value;
            }
        }

        [JsonIgnore]
        public bool CancelMeetingsModificationEnabled => cancelMeetingsModificationEnabled;

        [JsonIgnore]
        public bool CancelMeetingsMessageTypeModificationEnabled => cancelMeetingsMessageTypeModificationEnabled;

        [JsonIgnore]
        public bool CancelMeetingsMessageModificationEnabled => cancelMeetingsMessageModificationEnabled;

        /// <summary>
        /// Setting BlockCalenderEnabled raises blockCalenderModificationEnabled, a flag whose name
        /// drops the word Enabled from the property name.
        /// </summary>
        public bool BlockCalenderEnabled
        {
            get => blockCalenderEnabled;
            set
            {
                blockCalenderModificationEnabled = true;
                blockCalenderEnabled = value;
            }
        }

        public string BlockCalenderEventTitle
        {
            get => blockCalenderEventTitle;
            set
            {
                blockCalenderEventTitleModificationEnabled = true;
                blockCalenderEventTitle = value;
            }
        }

        /// <summary>
        /// These are get-only and marked JsonIgnore, so they are left out of both serialized output
        /// and input.
        /// </summary>
        [JsonIgnore]
        public bool BlockCalenderModificationEnabled => blockCalenderModificationEnabled;

        [JsonIgnore]
        public bool BlockCalenderEventTitleModificationEnabled => blockCalenderEventTitleModificationEnabled;

        #endregion public properties
    }
}
