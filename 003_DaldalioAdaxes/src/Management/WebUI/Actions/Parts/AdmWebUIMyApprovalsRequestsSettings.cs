/*
 * Holds seven independent on/off flags for the approvals and requests lists, each stored in its
 * own private field and read or written through a matching property. XmlSerializer writes each
 * flag as an XML attribute under the name given in its attribute, and the class is also marked for
 * runtime serialization. No flag reads or changes another.
 */
using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
    [Serializable]
    public class AdmWebUIMyApprovalsRequestsSettings: IAdmWebUIMyApprovalsRequestsSettings2
    {
        /// <summary>
        /// The attribute names are the stored form, so renaming one stops existing XML from loading
        /// into that flag.
        /// </summary>
        [XmlAttribute("myApprovalsShowEnabled")]
        public bool MyApprovalsShowEnabled
        {
            get => myApprovalsShowEnabled;
            set => myApprovalsShowEnabled = value;
        }

        [XmlAttribute("myApprovalsHideEmptyEnabled")]
        public bool MyApprovalsHideEmptyEnabled
        {
            get => myApprovalsHideEmptyEnabled;
            set => myApprovalsHideEmptyEnabled = value;
        }

        [XmlAttribute("myRequestsShowEnabled")]
        public bool MyRequestsShowEnabled
        {
            get => myRequestsShowEnabled;
            set => myRequestsShowEnabled = value;
        }

        [XmlAttribute("myRequestsHideEmptyEnabled")]
        public bool MyRequestsHideEmptyEnabled
        {
            get => myRequestsHideEmptyEnabled;
            set => myRequestsHideEmptyEnabled = value;
        }

        [XmlAttribute("myRequestsShowOnTopEnabled")]
        public bool MyRequestsShowOnTopEnabled
        {
            get => myRequestsShowOnTopEnabled;
            set => myRequestsShowOnTopEnabled = value;
        }

        [XmlAttribute("myRequestsEnsureVisibleEnabled")]
        public bool MyRequestsEnsureVisibleEnabled
        {
            get => myRequestsEnsureVisibleEnabled;
            set => myRequestsEnsureVisibleEnabled = value;
        }

        /// <summary>
        /// Like the other flags, this one has no logic of its own: it only records whether the
        /// option is turned on.
        /// </summary>
        [XmlAttribute("myRequestsDoNotDisplayOnSlidingPaneEnabled")]
        public bool MyRequestsDoNotDisplayOnSlidingPaneEnabled
        {
            get => myRequestsDoNotDisplayOnSlidingPaneEnabled;
            set => myRequestsDoNotDisplayOnSlidingPaneEnabled = value;
        }

        /// <summary>
        /// The bool fields start as false, so a new instance, or one read from XML that lacks an
        /// attribute, reports that option as off.
        /// </summary>
        private bool myApprovalsShowEnabled;
        private bool myApprovalsHideEmptyEnabled;
        private bool myRequestsShowEnabled;
        private bool myRequestsHideEmptyEnabled;
        private bool myRequestsShowOnTopEnabled;
        private bool myRequestsEnsureVisibleEnabled;
        private bool myRequestsDoNotDisplayOnSlidingPaneEnabled;
    }
}
