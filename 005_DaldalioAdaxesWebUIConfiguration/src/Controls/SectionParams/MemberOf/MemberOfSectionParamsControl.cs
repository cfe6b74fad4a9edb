/*
 * Edits the member-of section of a web interface configuration. SetData turns the section's
 * settings into a view model plus a criteria dialog model, hands both to a Presenter shown by the
 * embedded view, and forwards property changes of either model as Changed. GetDataFromControl
 * writes the edited models back into a section and rebuilds each flag value from its check boxes.
 * SetData must run with a non-null section first, because GetDataFromControl reads the presenter
 * it creates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf
{
    /// <summary>
    /// Translates between WebInterfaceMemberOfSectionSettings and the view model, as
    /// MembersSectionParamsControl does for the members section: the criteria are group scopes and
    /// group types instead of object types. It raises Changed whenever either the section model or
    /// its criteria model reports a property change.
    /// </summary>
    internal class MemberOfSectionParamsControl : UserControl
    {
        /// <summary>
        /// Null until the first SetData with a non-null section, and replaced on each later call.
        /// </summary>
        private Presenter presenter;

        private IContainer components;
        private Panel containerPanel;
        private Control.View view;

        public MemberOfSectionParamsControl()
        {
            InitializeComponent();
        }

        internal event EventHandler Changed;

        internal void SetData(WebInterfaceMemberOfSectionSettings section)
        {
            if (section == null)
            {
                return;
            }

            // Detaches from the models being replaced, so edits to a discarded model no longer
            // raise Changed and repeated SetData calls don't pile up handlers.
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
        /// Copies the delegate first so that a handler removed between the null check and the call
        /// can't cause a null invocation; the sender passed on is the model that changed.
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

        private static ViewModel Translate(WebInterfaceMemberOfSectionSettings section)
        {
            var model = new ViewModel();
            model.AllowEditing = section.AllowEditing;
            // Any filter selection shows the filter: Selected, Ldap or both give true, and only
            // None gives false; criteria can be specified exactly when the filter is shown.
            model.FilterDisplayed = !(section.FilterSelection == MemberFilterSelection.None);
            model.SpecifyCriteriaEnabled = model.FilterDisplayed;

            var criteriaDialogModel = new Dialogs.CriteriaDialog.ViewModel();
            // Each check box reflects one flag of the stored value; for example, a GroupScope of
            // Local and Universal checks the domain local and universal boxes and leaves global
            // unchecked.
            criteriaDialogModel.DomainLocalChecked = section.GroupScope.Has(SearchGroupScopes.Local);
            criteriaDialogModel.GlobalChecked = section.GroupScope.Has(SearchGroupScopes.Global);
            criteriaDialogModel.UniversalChecked = section.GroupScope.Has(SearchGroupScopes.Universal);
            criteriaDialogModel.SecurityChecked = section.GroupType.Has(SearchGroupTypes.Security);
            criteriaDialogModel.DistributionChecked = section.GroupType.Has(SearchGroupTypes.Distribution);
            criteriaDialogModel.LdapFilter = section.LdapFilter;
            criteriaDialogModel.ShowSelected = section.FilterSelection.Has(MemberFilterSelection.Selected);
            criteriaDialogModel.ShowLdapFilter = section.FilterSelection.Has(MemberFilterSelection.Ldap);

            model.CriteriaDialogModel = criteriaDialogModel;

            return model;
        }

        /// <summary>
        /// Requires a prior SetData with a non-null section. GroupScope, GroupType and
        /// FilterSelection are rebuilt from the check boxes.
        /// </summary>
        internal void GetDataFromControl(WebInterfaceMemberOfSectionSettings section)
        {
            var model = presenter.Model;
            var criteria = model.CriteriaDialogModel;

            // Starting from None means an unchecked box clears its bit: with only global and
            // universal checked, GroupScope becomes Global | Universal whatever it held before.
            var scopes = SearchGroupScopes.None;
            if (criteria.DomainLocalChecked) scopes |= SearchGroupScopes.Local;
            if (criteria.GlobalChecked) scopes |= SearchGroupScopes.Global;
            if (criteria.UniversalChecked) scopes |= SearchGroupScopes.Universal;

            var types = SearchGroupTypes.None;
            if (criteria.SecurityChecked) types |= SearchGroupTypes.Security;
            if (criteria.DistributionChecked) types |= SearchGroupTypes.Distribution;

            section.GroupScope = scopes;
            section.GroupType = types;
            section.LdapFilter = criteria.LdapFilter;

            // FilterDisplayed and SpecifyCriteriaEnabled are not written back; the section's
            // filter selection comes only from the two show options below.
            section.AllowEditing = model.AllowEditing;

            // Reset before OR-ing so that a cleared option drops its flag: both options on gives
            // Selected | Ldap, and both off leaves None.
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The view fills a panel that fills the control; layout is suspended while both are set up
        /// and resumed without an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            containerPanel = new Panel();
            view = new Control.View();
            containerPanel.SuspendLayout();
            SuspendLayout();

            containerPanel.Controls.Add(view);
            containerPanel.Dock = DockStyle.Fill;
            containerPanel.Name = "containerPanel";

            view.Dock = DockStyle.Fill;
            view.Name = "view";

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(containerPanel);
            Name = "MemberOfSectionParamsControl";
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
