/*
 * Holds the state of the members criteria dialog. It records which object types are checked
 * (enabled and disabled users, groups, contacts and computers), the LDAP filter text, whether the
 * selected-objects and LDAP-filter options are shown, and whether their panes are enabled. Each
 * observable property writes its backing field through the base class Set helper, passing a cached
 * PropertyChangedEventArgs so bound views and listeners such as the section control can follow
 * changes. The dialog copies instances of this type in and out, and the section control fills it
 * from section settings and writes it back.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog
{
    /// <summary>
    /// Implements IViewModel, whose property expressions also name the change notifications, so
    /// every notified property here must exist on that interface.
    /// </summary>
    internal class ViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Backing fields for the notified properties below; within this class each is assigned
        /// only in its setter, so a notification request accompanies every assignment.
        /// </summary>
        private bool showSelected;
        private bool showLdapFilter;
        /// <summary>
        /// Three-state value for the users check box, held apart from the enabled and disabled user
        /// flags; the section control's translation does not set it, so there it starts at the
        /// CheckState default, Unchecked.
        /// </summary>
        private CheckState usersCheckState;
        private bool usersEnabledChecked;
        private bool usersDisabledChecked;
        private bool groupsChecked;
        private bool contactsChecked;
        private bool computersChecked;

        private string ldapFilter;

        private bool selectedPaneEnabled;
        private bool filterPaneEnabled;

        /// <summary>
        /// One event-args instance per notified property, shared by all instances of the view model
        /// and reused on each change instead of being created per assignment.
        /// </summary>
        private static readonly PropertyChangedEventArgs showSelectedChangedArgs;
        private static readonly PropertyChangedEventArgs showLdapFilterChangedArgs;
        private static readonly PropertyChangedEventArgs selectedPaneEnabledChangedArgs;
        private static readonly PropertyChangedEventArgs filterPaneEnabledChangedArgs;
        private static readonly PropertyChangedEventArgs usersCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs usersEnabledCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs usersDisabledCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs groupsCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs contactsCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs computersCheckedChangedArgs;
        private static readonly PropertyChangedEventArgs ldapFilterChangedArgs;

        /// <summary>
        /// Runs once before the type is first used, so every cached args field is filled from an
        /// expression naming its IViewModel property before any setter can read it.
        /// </summary>
        static ViewModel()
        {
            showSelectedChangedArgs = CreateArgs<IViewModel>(m => m.ShowSelected);
            showLdapFilterChangedArgs = CreateArgs<IViewModel>(m => m.ShowLdapFilter);
            selectedPaneEnabledChangedArgs = CreateArgs<IViewModel>(m => m.SelectedPaneEnabled);
            filterPaneEnabledChangedArgs = CreateArgs<IViewModel>(m => m.FilterPaneEnabled);
            // The users check state is announced for UsersCheckState even though its field is
            // named usersCheckedChangedArgs.
            usersCheckedChangedArgs = CreateArgs<IViewModel>(m => m.UsersCheckState);
            usersEnabledCheckedChangedArgs = CreateArgs<IViewModel>(m => m.UsersEnabledChecked);
            usersDisabledCheckedChangedArgs = CreateArgs<IViewModel>(m => m.UsersDisabledChecked);
            groupsCheckedChangedArgs = CreateArgs<IViewModel>(m => m.GroupsChecked);
            contactsCheckedChangedArgs = CreateArgs<IViewModel>(m => m.ContactsChecked);
            computersCheckedChangedArgs = CreateArgs<IViewModel>(m => m.ComputersChecked);
            ldapFilterChangedArgs = CreateArgs<IViewModel>(m => m.LdapFilter);
        }

        public bool ShowSelected
        {
            get { return showSelected; }
            set { Set(ref showSelected, value, showSelectedChangedArgs); }
        }

        public bool ShowLdapFilter
        {
            get { return showLdapFilter; }
            set { Set(ref showLdapFilter, value, showLdapFilterChangedArgs); }
        }

        /// <summary>
        /// Pane enablement is not copied by the dialog's SetData or GetDataFromControls, so it
        /// stays in the model the dialog builds.
        /// </summary>
        public bool SelectedPaneEnabled
        {
            get { return selectedPaneEnabled; }
            set { Set(ref selectedPaneEnabled, value, selectedPaneEnabledChangedArgs); }
        }

        public bool FilterPaneEnabled
        {
            get { return filterPaneEnabled; }
            set { Set(ref filterPaneEnabled, value, filterPaneEnabledChangedArgs); }
        }

        public CheckState UsersCheckState
        {
            get { return usersCheckState; }
            set { Set(ref usersCheckState, value, usersCheckedChangedArgs); }
        }

        public bool UsersEnabledChecked
        {
            get { return usersEnabledChecked; }
            set { Set(ref usersEnabledChecked, value, usersEnabledCheckedChangedArgs); }
        }

        public bool UsersDisabledChecked
        {
            get { return usersDisabledChecked; }
            set { Set(ref usersDisabledChecked, value, usersDisabledCheckedChangedArgs); }
        }

        public bool GroupsChecked
        {
            get { return groupsChecked; }
            set { Set(ref groupsChecked, value, groupsCheckedChangedArgs); }
        }

        public bool ContactsChecked
        {
            get { return contactsChecked; }
            set { Set(ref contactsChecked, value, contactsCheckedChangedArgs); }
        }

        public bool ComputersChecked
        {
            get { return computersChecked; }
            set { Set(ref computersChecked, value, computersCheckedChangedArgs); }
        }

        /// <summary>
        /// Free-form LDAP filter text, which the section control hands back to the settings
        /// unchanged.
        /// </summary>
        public string LdapFilter
        {
            get { return ldapFilter; }
            set { Set(ref ldapFilter, value, ldapFilterChangedArgs); }
        }

        /// <summary>
        /// Plain auto-properties: setting these raises no PropertyChanged, and the dialog does not
        /// copy them between models.
        /// </summary>
        public string ShowSelectedText { get; set; }
        public string ShowLdapFilterText { get; set; }
    }
}
