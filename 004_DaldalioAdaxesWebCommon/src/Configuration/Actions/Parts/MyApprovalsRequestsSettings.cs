/*
 * Holds seven boolean settings for the approvals and requests lists, all fixed when the object is
 * built. The constructor copies each argument into a readonly field, and the properties only read
 * those fields back. The type is marked serializable and has no other state, so an instance
 * carries exactly these seven values.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts {

    /// <summary>
    /// Serializable covers the private fields, so renaming or removing one changes the serialized
    /// shape of the type.
    /// </summary>
    [Serializable]
    public class MyApprovalsRequestsSettings {
    
        private readonly bool myApprovalsShowEnabled;
        public bool MyApprovalsShowEnabled {
            get {
                return this.myApprovalsShowEnabled;
            }
        }

        private readonly bool myApprovalsHideEmptyEnabled;
        public bool MyApprovalsHideEmptyEnabled {
            get {
                return this.myApprovalsHideEmptyEnabled;
            }
        }

        private readonly bool myRequestsShowEnabled;
        public bool MyRequestsShowEnabled {
            get {
                return this.myRequestsShowEnabled;
            }
        }

        private readonly bool myRequestsHideEmptyEnabled;
        public bool MyRequestsHideEmptyEnabled {
            get {
                return this.myRequestsHideEmptyEnabled;
            }
        }

        private readonly bool myRequestsShowOnTopEnabled;
        public bool MyRequestsShowOnTopEnabled {
            get {
                return this.myRequestsShowOnTopEnabled;
            }
        }

        private readonly bool myRequestsEnsureVisibleEnabled;
        public bool MyRequestsEnsureVisibleEnabled {
            get {
                return this.myRequestsEnsureVisibleEnabled;
            }
        }

        private readonly bool myRequestsDoNotDisplayOnSlidingPaneEnabled;
        public bool MyRequestsDoNotDisplayOnSlidingPaneEnabled {
            get {
                return this.myRequestsDoNotDisplayOnSlidingPaneEnabled;
            }
        }

        /// <summary>
        /// Each parameter goes into the field of the same name, in declared order. All seven are
        /// bool, so two swapped arguments at a call site still compile and silently swap the
        /// settings. Check callers against this order whenever it changes.
        /// </summary>
        public MyApprovalsRequestsSettings(bool myApprovalsShowEnabled, 
                                           bool myApprovalsHideEmptyEnabled, 
                                           bool myRequestsShowEnabled, 
                                           bool myRequestsHideEmptyEnabled, 
                                           bool myRequestsShowOnTopEnabled,
                                           bool myRequestsEnsureVisibleEnabled,
                                           bool myRequestsDoNotDisplayOnSlidingPaneEnabled) {

            this.myApprovalsShowEnabled = myApprovalsShowEnabled;
            this.myApprovalsHideEmptyEnabled = myApprovalsHideEmptyEnabled;
            this.myRequestsShowEnabled = myRequestsShowEnabled;
            this.myRequestsHideEmptyEnabled = myRequestsHideEmptyEnabled;
            this.myRequestsShowOnTopEnabled = myRequestsShowOnTopEnabled;
            this.myRequestsEnsureVisibleEnabled = myRequestsEnsureVisibleEnabled;
            this.myRequestsDoNotDisplayOnSlidingPaneEnabled = myRequestsDoNotDisplayOnSlidingPaneEnabled;
        }
    }
}
