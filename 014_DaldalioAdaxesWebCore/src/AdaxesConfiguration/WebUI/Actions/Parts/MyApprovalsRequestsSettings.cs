/*
 * Stores seven independent on/off flags, two for the approvals list and five for the requests
 * list. They are fixed at construction and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class MyApprovalsRequestsSettings
    {
        private readonly bool myApprovalsShowEnabled;

        private readonly bool myApprovalsHideEmptyEnabled;

        private readonly bool myRequestsShowEnabled;

        private readonly bool myRequestsHideEmptyEnabled;

        private readonly bool myRequestsShowOnTopEnabled;

        private readonly bool myRequestsEnsureVisibleEnabled;

        private readonly bool myRequestsDoNotDisplayOnSlidingPaneEnabled;

        /// <summary>
        /// All seven parameters are bool and bound by position, so swapping two arguments still
        /// compiles; callers must keep this exact order.
        /// </summary>
        public MyApprovalsRequestsSettings(bool myApprovalsShowEnabled, bool myApprovalsHideEmptyEnabled, bool myRequestsShowEnabled, bool myRequestsHideEmptyEnabled, bool myRequestsShowOnTopEnabled, bool myRequestsEnsureVisibleEnabled, bool myRequestsDoNotDisplayOnSlidingPaneEnabled)
        {
            // Each field is readonly and set exactly once here, so an instance cannot change after
            // construction.
            this.myApprovalsShowEnabled = myApprovalsShowEnabled;
            this.myApprovalsHideEmptyEnabled = myApprovalsHideEmptyEnabled;
            this.myRequestsShowEnabled = myRequestsShowEnabled;
            this.myRequestsHideEmptyEnabled = myRequestsHideEmptyEnabled;
            this.myRequestsShowOnTopEnabled = myRequestsShowOnTopEnabled;
            this.myRequestsEnsureVisibleEnabled = myRequestsEnsureVisibleEnabled;
            this.myRequestsDoNotDisplayOnSlidingPaneEnabled = myRequestsDoNotDisplayOnSlidingPaneEnabled;
        }

        public bool MyApprovalsShowEnabled => myApprovalsShowEnabled;

        public bool MyApprovalsHideEmptyEnabled => myApprovalsHideEmptyEnabled;

        public bool MyRequestsShowEnabled => myRequestsShowEnabled;

        public bool MyRequestsHideEmptyEnabled => myRequestsHideEmptyEnabled;

        public bool MyRequestsShowOnTopEnabled => myRequestsShowOnTopEnabled;

        public bool MyRequestsEnsureVisibleEnabled => myRequestsEnsureVisibleEnabled;

        public bool MyRequestsDoNotDisplayOnSlidingPaneEnabled => myRequestsDoNotDisplayOnSlidingPaneEnabled;
    }
}
