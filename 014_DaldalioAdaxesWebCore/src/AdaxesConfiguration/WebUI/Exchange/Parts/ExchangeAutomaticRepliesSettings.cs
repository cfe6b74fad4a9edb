namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeAutomaticRepliesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Each key must be distinct within this class, or two properties would share one
        /// dictionary entry.
        /// </summary>
        private const string automaticRepliesSwitchEnabledKey = "automaticRepliesSwitchEnabled";
        private const string timePeriodEnabledKey = "timePeriodEnabled";
        private const string insideMyOrganizationEnabledKey = "insideMyOrganizationEnabled";
        private const string outsideMyOrganizationEnabledKey = "outsideMyOrganizationEnabled";
        private const string blockCalendarEnabledKey = "blockCalendarEnabled";
        private const string autoDeclineNewInvitationsEnabledKey = "autoDeclineNewInvitationsEnabled";
        private const string declineAllMeetingsEnabledKey = "declineAllMeetingsEnabled";

        /// <summary>
        /// Starts writable with no entries, so every property reads false and
        /// isAtLeastOneSettingsEnabled returns false until a merge writes keys.
        /// </summary>
        public ExchangeAutomaticRepliesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json calls this when deserializing and matches parameters to JSON properties
        /// by name, so the order of the parameters does not matter. The instance is read-only from
        /// base(true), but the private setters still write because SetSettings ignores that flag.
        /// As a result all seven keys exist afterwards, and MergeWith on this instance throws
        /// InvalidOperationException.
        /// </summary>
        [JsonConstructor]
        public ExchangeAutomaticRepliesSettings(bool automaticRepliesSwitchEnabled,
            bool insideMyOrganizationEnabled,
            bool outsideMyOrganizationEnabled,
            bool timePeriodEnabled,
            bool blockCalendarEnabled,
            bool autoDeclineNewInvitationsEnabled,
            bool declineAllMeetingsEnabled)
            : base(true)
        {
            this.AutomaticRepliesSwitchEnabled = automaticRepliesSwitchEnabled;
            this.InsideMyOrganizationEnabled = insideMyOrganizationEnabled;
            this.OutsideMyOrganizationEnabled = outsideMyOrganizationEnabled;
            this.TimePeriodEnabled = timePeriodEnabled;
            this.BlockCalendarEnabled = blockCalendarEnabled;
            this.AutoDeclineNewInvitationsEnabled = autoDeclineNewInvitationsEnabled;
            this.DeclineAllMeetingsEnabled = declineAllMeetingsEnabled;
        }

        /// <summary>
        /// Reached through MergeWith after the read-only check. A null argument throws
        /// ArgumentNullException, and a container of another derived type throws
        /// InvalidCastException at the cast.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeAutomaticRepliesSettings otherSettings = (ExchangeAutomaticRepliesSettings) instance;

            // Each |= reads through GetSettings and writes back through SetSettings, so the key is
            // added even when both sides are false. Example: this true and other false stays true;
            // this false and other true becomes true.
            this.AutomaticRepliesSwitchEnabled |= otherSettings.AutomaticRepliesSwitchEnabled;
            this.InsideMyOrganizationEnabled |= otherSettings.InsideMyOrganizationEnabled;
            this.OutsideMyOrganizationEnabled |= otherSettings.OutsideMyOrganizationEnabled;
            this.TimePeriodEnabled |= otherSettings.TimePeriodEnabled;
            this.BlockCalendarEnabled |= otherSettings.BlockCalendarEnabled;
            this.AutoDeclineNewInvitationsEnabled |= otherSettings.AutoDeclineNewInvitationsEnabled;
            this.DeclineAllMeetingsEnabled |= otherSettings.DeclineAllMeetingsEnabled;
        }

        public bool AutomaticRepliesSwitchEnabled
        {
            get { return this.GetSettings(automaticRepliesSwitchEnabledKey); }
            private set { this.SetSettings(automaticRepliesSwitchEnabledKey, value); }
        }

        public bool TimePeriodEnabled
        {
            get { return this.GetSettings(timePeriodEnabledKey); }
            private set { this.SetSettings(timePeriodEnabledKey, value); }
        }

        public bool InsideMyOrganizationEnabled
        {
            get { return this.GetSettings(insideMyOrganizationEnabledKey); }
            private set { this.SetSettings(insideMyOrganizationEnabledKey, value); }
        }

        public bool OutsideMyOrganizationEnabled
        {
            get { return this.GetSettings(outsideMyOrganizationEnabledKey); }
            private set { this.SetSettings(outsideMyOrganizationEnabledKey, value); }
        }

        public bool BlockCalendarEnabled
        {
            get { return this.GetSettings(blockCalendarEnabledKey); }
            private set { this.SetSettings(blockCalendarEnabledKey, value); }
        }

        public bool AutoDeclineNewInvitationsEnabled
        {
            get { return this.GetSettings(autoDeclineNewInvitationsEnabledKey); }
            private set { this.SetSettings(autoDeclineNewInvitationsEnabledKey, value); }
        }

        public bool DeclineAllMeetingsEnabled
        {
            get { return this.GetSettings(declineAllMeetingsEnabledKey); }
            private set { this.SetSettings(declineAllMeetingsEnabledKey, value); }
        }
    }
}
