/*
 * Holds four on/off flags for message approval in the inherited key-based store. An instance comes
 * from the parameterless constructor or from the Newtonsoft constructor, which binds JSON
 * properties to parameters by name. Another instance of the same type can be merged in, and each
 * flag ends up on if it was on in either instance.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMessageApprovalSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Keys into the base store; each matches the spelling of one JSON constructor parameter.
        /// </summary>
        private const string moderationSwitchEnabledKey = "moderationSwitchEnabled";
        private const string moderatorsEnabledKey = "moderatorsEnabled";
        private const string doNotRequireMsgApprovalEnabledKey = "doNotRequireMsgApprovalEnabled";
        private const string notificationsEnabledKey = "notificationsEnabled";

        public ExchangeMessageApprovalSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMessageApprovalSettings(
            bool moderationSwitchEnabled,
            bool moderatorsEnabled,
            bool doNotRequireMsgApprovalEnabled,
            bool notificationsEnabled)
            : base(true)
        {
            // The assignment order differs from the parameter order. Each setter writes its own
            // key, so the order has no effect on the result.
            this.ModerationSwitchEnabled = moderationSwitchEnabled;
            this.DoNotRequireMsgApprovalEnabled = doNotRequireMsgApprovalEnabled;
            this.ModeratorsEnabled = moderatorsEnabled;
            this.NotificationsEnabled = notificationsEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast fails with InvalidCastException for a non-null argument of another
            // container type.
            ExchangeMessageApprovalSettings castedInstance = (ExchangeMessageApprovalSettings)instance;

            ModerationSwitchEnabled = ModerationSwitchEnabled | castedInstance.ModerationSwitchEnabled;
            // OR keeps a flag on once either side has it. For example, false here and true in the
            // other becomes true, never the reverse.
            DoNotRequireMsgApprovalEnabled = DoNotRequireMsgApprovalEnabled |
                                            castedInstance.DoNotRequireMsgApprovalEnabled;
            ModeratorsEnabled = ModeratorsEnabled | castedInstance.ModeratorsEnabled;
            NotificationsEnabled = NotificationsEnabled | castedInstance.NotificationsEnabled;
        }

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

        /// <summary>
        /// Backed by doNotRequireMsgApprovalEnabled, a key separate from moderatorsEnabled and
        /// moderationSwitchEnabled, so the three flags are stored and merged independently.
        /// </summary>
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
