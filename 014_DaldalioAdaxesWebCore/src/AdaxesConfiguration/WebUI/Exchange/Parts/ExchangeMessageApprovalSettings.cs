/*
 * Holds four flags for message approval: the moderation switch, moderators, the
 * do-not-require-approval item and notifications. Each flag is kept in the base container under
 * its own key. The JSON constructor assigns all four and the parameterless one assigns none.
 * MergeWithCore ORs each flag with the matching flag of another instance.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMessageApprovalSettings : ExchangePropertiesSettingsContainer
    {
        private const string moderationSwitchEnabledKey = "moderationSwitchEnabled";
        private const string moderatorsEnabledKey = "moderatorsEnabled";
        private const string doNotRequireMsgApprovalEnabledKey = "doNotRequireMsgApprovalEnabled";
        private const string notificationsEnabledKey = "notificationsEnabled";

        public ExchangeMessageApprovalSettings() : base(false)
        {
        }

        /// <summary>
        /// Parameters are bound by name, so the body's assignment order, which differs from the
        /// parameter order, does not change which flag gets which value.
        /// </summary>
        [JsonConstructor]
        public ExchangeMessageApprovalSettings(
            bool moderationSwitchEnabled,
            bool moderatorsEnabled,
            bool doNotRequireMsgApprovalEnabled,
            bool notificationsEnabled) : base(true)
        {
            ModerationSwitchEnabled = moderationSwitchEnabled;
            DoNotRequireMsgApprovalEnabled = doNotRequireMsgApprovalEnabled;
            ModeratorsEnabled = moderatorsEnabled;
            NotificationsEnabled = notificationsEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Another container type throws InvalidCastException here. For example,
            // ModerationSwitchEnabled true here and false in instance stays true, and
            // NotificationsEnabled false here and true in instance becomes true.
            var i = (ExchangeMessageApprovalSettings)instance;
            ModerationSwitchEnabled |= i.ModerationSwitchEnabled;
            DoNotRequireMsgApprovalEnabled |= i.DoNotRequireMsgApprovalEnabled;
            ModeratorsEnabled |= i.ModeratorsEnabled;
            NotificationsEnabled |= i.NotificationsEnabled;
        }

        /// <summary>
        /// Each of the four properties wraps GetSettings/SetSettings with its key. The setter is
        /// private, so only construction and merging change a flag.
        /// </summary>
        public bool ModerationSwitchEnabled
        {
            get
            {
                return GetSettings(moderationSwitchEnabledKey);
            }
            private set
            {
                SetSettings(moderationSwitchEnabledKey, value);
            }
        }

        public bool ModeratorsEnabled
        {
            get
            {
                return GetSettings(moderatorsEnabledKey);
            }
            private set
            {
                SetSettings(moderatorsEnabledKey, value);
            }
        }

        public bool DoNotRequireMsgApprovalEnabled
        {
            get
            {
                return GetSettings(doNotRequireMsgApprovalEnabledKey);
            }
            private set
            {
                SetSettings(doNotRequireMsgApprovalEnabledKey, value);
            }
        }

        public bool NotificationsEnabled
        {
            get
            {
                return GetSettings(notificationsEnabledKey);
            }
            private set
            {
                SetSettings(notificationsEnabledKey, value);
            }
        }
    }
}
