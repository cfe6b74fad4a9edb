/*
 * Exposes seven on/off flags for automatic-reply settings, none of which holds state of its own.
 * Each property reads and writes through the base container's GetSettings and SetSettings under a
 * camel-case string key. MergeWithCore folds another instance of the same type into this one by
 * OR-ing every flag, so a merge can switch a flag on but never off.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeAutomaticRepliesSettingsDto : ExchangePropertiesSettingsContainer {
        /// <summary>
        /// The key is the property's name in camel case; getter and setter must use the same string
        /// or a value set here would not be read back.
        /// </summary>
        public bool AutomaticRepliesSwitchEnabled {
            get
            {
                return GetSettings("automaticRepliesSwitchEnabled");
            }
            set
            {
                SetSettings("automaticRepliesSwitchEnabled", value);
            }
        }
        public bool TimePeriodEnabled {
            get
            {
                return GetSettings("timePeriodEnabled");
            }
            set
            {
                SetSettings("timePeriodEnabled", value);
            }
        }
        public bool InsideMyOrganizationEnabled {
            get
            {
                return GetSettings("insideMyOrganizationEnabled");
            }
            set
            {
                SetSettings("insideMyOrganizationEnabled", value);
            }
        }
        public bool OutsideMyOrganizationEnabled {
            get
            {
                return GetSettings("outsideMyOrganizationEnabled");
            }
            set
            {
                SetSettings("outsideMyOrganizationEnabled", value);
            }
        }
        public bool BlockCalendarEnabled {
            get
            {
                return GetSettings("blockCalendarEnabled");
            }
            set
            {
                SetSettings("blockCalendarEnabled", value);
            }
        }
        public bool AutoDeclineNewInvitationsEnabled {
            get
            {
                return GetSettings("autoDeclineNewInvitationsEnabled");
            }
            set
            {
                SetSettings("autoDeclineNewInvitationsEnabled", value);
            }
        }
        public bool DeclineAllMeetingsEnabled {
            get
            {
                return GetSettings("declineAllMeetingsEnabled");
            }
            set
            {
                SetSettings("declineAllMeetingsEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            // Without this check the cast below would yield null and the first flag read would
            // throw NullReferenceException instead of naming the argument.
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // A direct cast, so passing a different container subtype throws InvalidCastException;
            // callers must merge like with like.
            ExchangeAutomaticRepliesSettingsDto dtoInstance = (ExchangeAutomaticRepliesSettingsDto)instance;
            // Example: false here and true in the other gives true, and true here stays true
            // whatever the other holds. Each flag is independent, so the order of these lines does
            // not change the result.
            AutomaticRepliesSwitchEnabled |= dtoInstance.AutomaticRepliesSwitchEnabled;
            InsideMyOrganizationEnabled |= dtoInstance.InsideMyOrganizationEnabled;
            OutsideMyOrganizationEnabled |= dtoInstance.OutsideMyOrganizationEnabled;
            TimePeriodEnabled |= dtoInstance.TimePeriodEnabled;
            BlockCalendarEnabled |= dtoInstance.BlockCalendarEnabled;
            AutoDeclineNewInvitationsEnabled |= dtoInstance.AutoDeclineNewInvitationsEnabled;
            DeclineAllMeetingsEnabled |= dtoInstance.DeclineAllMeetingsEnabled;
        }
    }
}
