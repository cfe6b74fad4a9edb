/*
 * Holds seven on/off flags for automatic-reply options. Each flag is read and written through the
 * base container's GetSettings and SetSettings under its own string key. The parameterless
 * constructor sets none of the flags, while the JSON constructor sets all seven. A merge ORs each
 * flag with the other instance's, so any flag that is on in either instance ends up on.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeAutomaticRepliesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Each key equals the name of the matching JSON constructor parameter. Two properties
        /// sharing one key would read and write the same stored value, so every key must stay
        /// distinct.
        /// </summary>
        private const string automaticRepliesSwitchEnabledKey = "automaticRepliesSwitchEnabled";
        private const string timePeriodEnabledKey = "timePeriodEnabled";
        private const string insideMyOrganizationEnabledKey = "insideMyOrganizationEnabled";
        private const string outsideMyOrganizationEnabledKey = "outsideMyOrganizationEnabled";
        private const string blockCalendarEnabledKey = "blockCalendarEnabled";
        private const string autoDeclineNewInvitationsEnabledKey = "autoDeclineNewInvitationsEnabled";
        private const string declineAllMeetingsEnabledKey = "declineAllMeetingsEnabled";

        public ExchangeAutomaticRepliesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Json.NET fills each parameter from the JSON property of the same name, and a property
        /// missing from the JSON arrives as false. The parameter order differs from the key order
        /// above, which matters only to callers that pass arguments by position.
        /// </summary>
        [JsonConstructor]
        public ExchangeAutomaticRepliesSettings(
            bool automaticRepliesSwitchEnabled,
            bool insideMyOrganizationEnabled,
            bool outsideMyOrganizationEnabled,
            bool timePeriodEnabled,
            bool blockCalendarEnabled,
            bool autoDeclineNewInvitationsEnabled,
            bool declineAllMeetingsEnabled
        )
            : base(true)
        {
            AutomaticRepliesSwitchEnabled = automaticRepliesSwitchEnabled;
            InsideMyOrganizationEnabled = insideMyOrganizationEnabled;
            OutsideMyOrganizationEnabled = outsideMyOrganizationEnabled;
            TimePeriodEnabled = timePeriodEnabled;
            BlockCalendarEnabled = blockCalendarEnabled;
            AutoDeclineNewInvitationsEnabled = autoDeclineNewInvitationsEnabled;
            DeclineAllMeetingsEnabled = declineAllMeetingsEnabled;
        }

        /// <summary>
        /// Merging can only switch flags on. Each line is this |= other, so true with false gives
        /// true, false with true gives true, and only false with false stays false. No merge ever
        /// turns a flag off.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A direct cast, so a container of any other type throws InvalidCastException and no
            // flag is changed.
            ExchangeAutomaticRepliesSettings targetInstance = (ExchangeAutomaticRepliesSettings)instance;

            AutomaticRepliesSwitchEnabled |= targetInstance.AutomaticRepliesSwitchEnabled;
            InsideMyOrganizationEnabled |= targetInstance.InsideMyOrganizationEnabled;
            OutsideMyOrganizationEnabled |= targetInstance.OutsideMyOrganizationEnabled;
            TimePeriodEnabled |= targetInstance.TimePeriodEnabled;
            BlockCalendarEnabled |= targetInstance.BlockCalendarEnabled;
            AutoDeclineNewInvitationsEnabled |= targetInstance.AutoDeclineNewInvitationsEnabled;
            DeclineAllMeetingsEnabled |= targetInstance.DeclineAllMeetingsEnabled;
        }

        /// <summary>
        /// The private setters mean a flag changes only through the JSON constructor or a merge.
        /// </summary>
        public bool AutomaticRepliesSwitchEnabled
        {
            get
            {
                return GetSettings(automaticRepliesSwitchEnabledKey);
            }
            private set
            {
                SetSettings(automaticRepliesSwitchEnabledKey, value);
            }
        }

        public bool TimePeriodEnabled
        {
            get
            {
                return GetSettings(timePeriodEnabledKey);
            }
            private set
            {
                SetSettings(timePeriodEnabledKey, value);
            }
        }

        public bool InsideMyOrganizationEnabled
        {
            get
            {
                return GetSettings(insideMyOrganizationEnabledKey);
            }
            private set
            {
                SetSettings(insideMyOrganizationEnabledKey, value);
            }
        }

        public bool OutsideMyOrganizationEnabled
        {
            get
            {
                return GetSettings(outsideMyOrganizationEnabledKey);
            }
            private set
            {
                SetSettings(outsideMyOrganizationEnabledKey, value);
            }
        }

        public bool BlockCalendarEnabled
        {
            get
            {
                return GetSettings(blockCalendarEnabledKey);
            }
            private set
            {
                SetSettings(blockCalendarEnabledKey, value);
            }
        }

        public bool AutoDeclineNewInvitationsEnabled
        {
            get
            {
                return GetSettings(autoDeclineNewInvitationsEnabledKey);
            }
            private set
            {
                SetSettings(autoDeclineNewInvitationsEnabledKey, value);
            }
        }

        public bool DeclineAllMeetingsEnabled
        {
            get
            {
                return GetSettings(declineAllMeetingsEnabledKey);
            }
            private set
            {
                SetSettings(declineAllMeetingsEnabledKey, value);
            }
        }
    }
}
