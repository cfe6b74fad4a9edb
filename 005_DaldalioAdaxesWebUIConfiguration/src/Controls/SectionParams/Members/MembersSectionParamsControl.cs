/*
 * Hosts the members section settings view and converts between WebInterfaceMemberSectionSettings
 * and a pair of view models: the section model and its nested criteria dialog model. SetData
 * translates the settings into models, subscribes to their change events and creates a presenter
 * for the view. GetDataFromControl writes the models back into a settings object. Any property
 * change on either model is forwarded as the Changed event, which tells the host that the section
 * has been edited.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members
{
    internal class MembersSectionParamsControl : UserControl
    {
        private Presenter presenter;

        private IContainer components;
        private Panel containerPanel;
        private Control.View view;

        public MembersSectionParamsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised, with the changing model as sender, whenever either model reports a property
        /// change.
        /// </summary>
        internal event EventHandler Changed;

        internal void SetData(WebInterfaceMemberSectionSettings section)
        {
            // A null section leaves the current presenter and models in place.
            if (section == null)
            {
                return;
            }


            // Detach from the previous models first, so they can no longer raise Changed once they
            // have been replaced.
            if (presenter != null && presenter.Model != null)
            {
                presenter.Model.PropertyChanged -= OnChanged;
                if (presenter.Model.CriteriaDialogModel != null)
                {
                    presenter.Model.CriteriaDialogModel.PropertyChanged -= OnChanged;
                }
            }

            var data = Translate(section);
            data.PropertyChanged += OnChanged;
            data.CriteriaDialogModel.PropertyChanged += OnChanged;

            presenter = new Presenter(data, section.ConfigurationType);
            view.Init(presenter);
        }

        /// <summary>
        /// Copying the delegate to a local before the null check keeps the call valid if the last
        /// handler unsubscribes in between.
        /// </summary>
        protected void OnChanged(object sender, EventArgs eventArgs)
        {
            var handler = Changed;
            if (handler == null)
            {
                return;
            }

            handler(sender, eventArgs);
        }

        private static ViewModel Translate(WebInterfaceMemberSectionSettings section)
        {
            var model = new ViewModel();
            model.AllowEditing = section.AllowEditing;
            // The filter area counts as displayed when at least one filter option is set, and
            // SpecifyCriteriaEnabled follows the same flag.
            model.FilterDisplayed = !(section.FilterSelection == MemberFilterSelection.None);
            model.SpecifyCriteriaEnabled = model.FilterDisplayed;

            var criteriaDialogModel = new Dialogs.CriteriaDialog.ViewModel();
            // Each object-type check box mirrors one SearchObjectTypes flag; for example, an
            // ObjectType of Groups | Contacts checks only those two boxes.
            criteriaDialogModel.UsersEnabledChecked = section.ObjectType.Has(SearchObjectTypes.UsersEnabled);
            criteriaDialogModel.UsersDisabledChecked = section.ObjectType.Has(SearchObjectTypes.UsersDisabled);
            criteriaDialogModel.GroupsChecked = section.ObjectType.Has(SearchObjectTypes.Groups);
            criteriaDialogModel.ContactsChecked = section.ObjectType.Has(SearchObjectTypes.Contacts);
            criteriaDialogModel.ComputersChecked = section.ObjectType.Has(SearchObjectTypes.Computers);
            criteriaDialogModel.LdapFilter = section.LdapFilter;
            criteriaDialogModel.ShowSelected = section.FilterSelection.Has(MemberFilterSelection.Selected);
            criteriaDialogModel.ShowLdapFilter = section.FilterSelection.Has(MemberFilterSelection.Ldap);

            model.CriteriaDialogModel = criteriaDialogModel;

            return model;
        }


        /// <summary>
        /// Requires SetData to have run with a non-null section, since that is where presenter is
        /// created. FilterDisplayed is not written back; it is derived again from the two filter
        /// flags on the next load.
        /// </summary>
        internal void GetDataFromControl(WebInterfaceMemberSectionSettings section)
        {
            var model = presenter.Model;
            var criteria = model.CriteriaDialogModel;

            // Starting from zero means the result holds exactly the flags whose boxes are checked:
            // with UsersEnabled and Groups checked, it becomes UsersEnabled | Groups.
            var objectTypes = (SearchObjectTypes)0;

            Set(ref objectTypes, SearchObjectTypes.UsersEnabled, criteria.UsersEnabledChecked);
            Set(ref objectTypes, SearchObjectTypes.UsersDisabled, criteria.UsersDisabledChecked);
            Set(ref objectTypes, SearchObjectTypes.Groups, criteria.GroupsChecked);
            Set(ref objectTypes, SearchObjectTypes.Contacts, criteria.ContactsChecked);
            Set(ref objectTypes, SearchObjectTypes.Computers, criteria.ComputersChecked);
            
            var ldapFilter = criteria.LdapFilter;

            section.ObjectType = objectTypes;
            section.LdapFilter = ldapFilter;

            section.AllowEditing = model.AllowEditing;

            // FilterSelection is rebuilt from None, so ShowSelected alone yields Selected and both
            // options together yield Selected | Ldap.
            section.FilterSelection = MemberFilterSelection.None;
            if (criteria.ShowSelected)
            {
                section.FilterSelection |= MemberFilterSelection.Selected;
            }

            if (criteria.ShowLdapFilter)
            {
                section.FilterSelection |= MemberFilterSelection.Ldap;
            }
        }

        /// <summary>
        /// Sets or clears one flag: with options Groups | Contacts, option Contacts and needSet
        /// false, the result is Groups.
        /// </summary>
        private static void Set(ref SearchObjectTypes options, SearchObjectTypes option, bool needSet)
        {
            if (needSet)
            {
                options = options | option;
                return;
            }

            options = options & ~option;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the hosted view inside a panel and applies the layout stored in the control's
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MembersSectionParamsControl));
            containerPanel = new Panel();
            view = new Control.View();
            containerPanel.SuspendLayout();
            SuspendLayout();

            containerPanel.Controls.Add(view);
            resources.ApplyResources(containerPanel, "containerPanel");
            containerPanel.Name = "containerPanel";

            resources.ApplyResources(view, "view");
            view.Name = "view";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(containerPanel);
            Name = "MembersSectionParamsControl";
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
