/*
 * Holds a serializable set of switches for Web interface components: favorites, basket, password
 * self-service with its enrollment invitation and prompt frequency, approvals, service
 * notifications, and the individual My menu entries. The constructor copies its twenty-one
 * arguments into readonly fields. Each property returns one field and has no setter, so an
 * instance never changes after construction.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class ComponentsSettings
    {
        private readonly bool favoritesEnabled;

        private readonly bool basketEnabled;

        private readonly bool passwordSelfServiceEnabled;

        private readonly bool passwordSelfServiceEnrollInvitationEnabled;

        /// <summary>
        /// This is the only non-boolean setting. It is stored as given, with no check that the
        /// value is a defined member of ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.
        /// </summary>
        private readonly ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM promptUserToEnrollFrequency;

        private readonly bool approvalsEnabled;

        private readonly bool serviceNotificationsEnabled;

        /// <summary>
        /// myMenuEnabled and the per-entry myMenu flags are stored independently. Nothing here
        /// makes an entry flag depend on the menu flag, so any combination, such as the menu off
        /// with entries on, is kept as given.
        /// </summary>
        private readonly bool myMenuEnabled;

        private readonly bool myMenuWebUIEnabled;

        private readonly bool myMenuMyAccountEnabled;

        private readonly bool myMenuMyApprovalsEnabled;

        private readonly bool myMenuMyRequestsEnabled;

        private readonly bool myMenuMyManagedObjectsEnabled;

        private readonly bool myMenuMyDepartmentEnabled;

        private readonly bool myMenuMyTeamEnabled;

        /// <summary>
        /// myMenuPssEnabled is likewise independent of passwordSelfServiceEnabled and of the
        /// enroll, reenroll and disenroll entry flags stored after it.
        /// </summary>
        private readonly bool myMenuPssEnabled;

        private readonly bool myMenuPssEnrollEnabled;

        private readonly bool myMenuPssReenrollEnabled;

        private readonly bool myMenuPssDisenrollEnabled;

        private readonly bool myMenuSettingsEnabled;

        private readonly bool myMenuSignOutEnabled;

        /// <summary>
        /// Parameters follow the field order. Every parameter except promptUserToEnrollFrequency is
        /// a bool, so the compiler cannot tell two flags apart, and each call site depends on
        /// argument position or on named arguments.
        /// </summary>
        public ComponentsSettings(
            bool favoritesEnabled,
            bool basketEnabled,
            bool passwordSelfServiceEnabled,
            bool passwordSelfServiceEnrollInvitationEnabled,
            ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM promptUserToEnrollFrequency,
            bool approvalsEnabled,
            bool serviceNotificationsEnabled,
            bool myMenuEnabled,
            bool myMenuWebUIEnabled,
            bool myMenuMyAccountEnabled,
            bool myMenuMyApprovalsEnabled,
            bool myMenuMyRequestsEnabled,
            bool myMenuMyManagedObjectsEnabled,
            bool myMenuMyDepartmentEnabled,
            bool myMenuMyTeamEnabled,
            bool myMenuPssEnabled,
            bool myMenuPssEnrollEnabled,
            bool myMenuPssReenrollEnabled,
            bool myMenuPssDisenrollEnabled,
            bool myMenuSettingsEnabled,
            bool myMenuSignOutEnabled)
        {
            this.favoritesEnabled = favoritesEnabled;
            this.basketEnabled = basketEnabled;
            this.passwordSelfServiceEnabled = passwordSelfServiceEnabled;
            this.passwordSelfServiceEnrollInvitationEnabled = passwordSelfServiceEnrollInvitationEnabled;
            this.promptUserToEnrollFrequency = promptUserToEnrollFrequency;
            this.approvalsEnabled = approvalsEnabled;
            this.serviceNotificationsEnabled = serviceNotificationsEnabled;
            this.myMenuEnabled = myMenuEnabled;
            this.myMenuWebUIEnabled = myMenuWebUIEnabled;
            this.myMenuMyAccountEnabled = myMenuMyAccountEnabled;
            this.myMenuMyApprovalsEnabled = myMenuMyApprovalsEnabled;
            this.myMenuMyRequestsEnabled = myMenuMyRequestsEnabled;
            this.myMenuMyManagedObjectsEnabled = myMenuMyManagedObjectsEnabled;
            this.myMenuMyDepartmentEnabled = myMenuMyDepartmentEnabled;
            this.myMenuMyTeamEnabled = myMenuMyTeamEnabled;
            this.myMenuPssEnabled = myMenuPssEnabled;
            this.myMenuPssEnrollEnabled = myMenuPssEnrollEnabled;
            this.myMenuPssReenrollEnabled = myMenuPssReenrollEnabled;
            this.myMenuPssDisenrollEnabled = myMenuPssDisenrollEnabled;
            this.myMenuSettingsEnabled = myMenuSettingsEnabled;
            this.myMenuSignOutEnabled = myMenuSignOutEnabled;
        }

        /// <summary>
        /// Each property below returns its field unchanged; a different setting requires a new
        /// instance.
        /// </summary>
        public bool FavoritesEnabled
        {
            get { return favoritesEnabled; }
        }

        public bool BasketEnabled
        {
            get { return basketEnabled; }
        }

        public bool PasswordSelfServiceEnabled
        {
            get { return passwordSelfServiceEnabled; }
        }

        public bool PasswordSelfServiceEnrollInvitationEnabled
        {
            get { return passwordSelfServiceEnrollInvitationEnabled; }
        }

        public ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM PromptUserToEnrollFrequency
        {
            get { return promptUserToEnrollFrequency; }
        }

        public bool ApprovalsEnabled
        {
            get { return approvalsEnabled; }
        }

        public bool ServiceNotificationsEnabled
        {
            get { return serviceNotificationsEnabled; }
        }

        /// <summary>
        /// Reports only the menu flag; the entry flags below are not masked by it, so a caller that
        /// needs both must combine them.
        /// </summary>
        public bool MyMenuEnabled
        {
            get { return myMenuEnabled; }
        }

        public bool MyMenuWebUIEnabled
        {
            get { return myMenuWebUIEnabled; }
        }

        public bool MyMenuMyAccountEnabled
        {
            get { return myMenuMyAccountEnabled; }
        }

        public bool MyMenuMyApprovalsEnabled
        {
            get { return myMenuMyApprovalsEnabled; }
        }

        public bool MyMenuMyRequestsEnabled
        {
            get { return myMenuMyRequestsEnabled; }
        }

        public bool MyMenuMyManagedObjectsEnabled
        {
            get { return myMenuMyManagedObjectsEnabled; }
        }

        public bool MyMenuMyDepartmentEnabled
        {
            get { return myMenuMyDepartmentEnabled; }
        }

        public bool MyMenuMyTeamEnabled
        {
            get { return myMenuMyTeamEnabled; }
        }

        public bool MyMenuPssEnabled
        {
            get { return myMenuPssEnabled; }
        }

        public bool MyMenuPssEnrollEnabled
        {
            get { return myMenuPssEnrollEnabled; }
        }

        public bool MyMenuPssReenrollEnabled
        {
            get { return myMenuPssReenrollEnabled; }
        }

        public bool MyMenuPssDisenrollEnabled
        {
            get { return myMenuPssDisenrollEnabled; }
        }

        public bool MyMenuSettingsEnabled
        {
            get { return myMenuSettingsEnabled; }
        }

        public bool MyMenuSignOutEnabled
        {
            get { return myMenuSignOutEnabled; }
        }
    }
}
