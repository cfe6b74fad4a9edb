/*
 * Carries the filter for a log request: a target object GUID, an initiator GUID, a start and end
 * time and a command sender. Both times pass through EnsureUtcTime whenever they are set, so the
 * stored values are kept in UTC.
 */
using System;

namespace Daldalio.Adaxes.Logging {

    [Serializable]
    public class LogRequestParams {

        public LogRequestParams() { }

        /// <summary>
        /// Assigns through the properties, so both times are normalized to UTC here as well.
        /// </summary>
        public LogRequestParams(Guid targetObjectGuid, Guid initiatorGuid,
            DateTime startDateTime, DateTime endDateTime, String commandSender) {
            TargetObjectGuid = targetObjectGuid;
            InitiatorGuid = initiatorGuid;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            CommandSender = commandSender;
        }

        public Guid TargetObjectGuid {
            get { return targetObjectGuid; }
            set { targetObjectGuid = value; }
        }

        public Guid InitiatorGuid {
            get { return initiatorGuid; }
            set { initiatorGuid = value; }
        }

        public DateTime StartDateTime {
            get { return startDateTimeUtc; }
            set { startDateTimeUtc = EnsureUtcTime(value); }
        }

        public DateTime EndDateTime {
            get { return endDateTimeUtc; }
            set { endDateTimeUtc = EnsureUtcTime(value); }
        }

        public String CommandSender {
            get { return commandSender; }
            set { commandSender = value; }
        }

        /// <summary>
        /// Local values are converted to UTC. Unspecified values are only relabeled as UTC without
        /// shifting, so 10:00 Unspecified stays 10:00 UTC. UTC values come back unchanged.
        /// </summary>
        private static DateTime EnsureUtcTime(DateTime dateTime) {

            if (dateTime.Kind == DateTimeKind.Local)
                return dateTime.ToUniversalTime();

            if (dateTime.Kind == DateTimeKind.Unspecified)
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);

            return dateTime;
        }

        private Guid targetObjectGuid;
        private Guid initiatorGuid;
        private DateTime startDateTimeUtc;
        private DateTime endDateTimeUtc;
        private String commandSender;
    }

} //namespace Daldalio.Adaxes.Logging
