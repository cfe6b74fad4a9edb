/*
 * Holds seven on/off switches for the parts of an automatic-replies editor. Each is a private bool
 * exposed through a plain property and stored by XmlSerializer as an attribute with the field's
 * camel-case name. Both implemented interfaces are served by these same properties, so callers of
 * either see one shared state.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeAutomaticRepliesSettings :
        IAdmWebUIExchangeAutomaticRepliesSettings,
        IAdmWebUIExchangeAutomaticRepliesSettings2
    {
        /// <summary>
        /// All switches default to false, and a load leaves any switch whose attribute is missing
        /// from the XML at false.
        /// </summary>
        private bool automaticRepliesSwitchEnabled;
        private bool timePeriodEnabled;
        private bool insideMyOrganizationEnabled;
        private bool outsideMyOrganizationEnabled;
        private bool blockCalendarEnabled;
        private bool autoDeclineNewInvitationsEnabled;
        private bool declineAllMeetingsEnabled;

        /// <summary>
        /// The attribute string, not the property name, defines the stored format; changing it
        /// makes older XML load this switch as false.
        /// </summary>
        [XmlAttribute("automaticRepliesSwitchEnabled")]
        public bool AutomaticRepliesSwitchEnabled
        {
            get { return automaticRepliesSwitchEnabled; }
            set { automaticRepliesSwitchEnabled = value; }
        }

        [XmlAttribute("timePeriodEnabled")]
        public bool TimePeriodEnabled
        {
            get { return timePeriodEnabled; }
            set { timePeriodEnabled = value; }
        }

        [XmlAttribute("insideMyOrganizationEnabled")]
        public bool InsideMyOrganizationEnabled
        {
            get { return insideMyOrganizationEnabled; }
            set { insideMyOrganizationEnabled = value; }
        }

        [XmlAttribute("outsideMyOrganizationEnabled")]
        public bool OutsideMyOrganizationEnabled
        {
            get { return outsideMyOrganizationEnabled; }
            set { outsideMyOrganizationEnabled = value; }
        }

        [XmlAttribute("blockCalendarEnabled")]
        public bool BlockCalendarEnabled
        {
            get { return blockCalendarEnabled; }
            set { blockCalendarEnabled = value; }
        }

        [XmlAttribute("autoDeclineNewInvitationsEnabled")]
        public bool AutoDeclineNewInvitationsEnabled
        {
            get { return autoDeclineNewInvitationsEnabled; }
            set { autoDeclineNewInvitationsEnabled = value; }
        }

        /// <summary>
        /// Bool attributes are written on every save, whether true or false.
        /// </summary>
        [XmlAttribute("declineAllMeetingsEnabled")]
        public bool DeclineAllMeetingsEnabled
        {
            get { return declineAllMeetingsEnabled; }
            set { declineAllMeetingsEnabled = value; }
        }
    }
}
