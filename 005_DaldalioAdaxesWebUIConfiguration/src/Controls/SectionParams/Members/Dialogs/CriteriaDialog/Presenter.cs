/*
 * Drives the members section's criteria dialog model. It fetches the service schema for a
 * configuration type, registers validation for the object-type selection and the LDAP filter, and
 * keeps each pane's enabled flag equal to its show option. The constructor subscribes to the
 * model's PropertyChanged and then applies the current values once. After that, changes to
 * ShowSelected or ShowLdapFilter enable or disable the matching pane. Validation rules return null
 * for no error and an error object otherwise.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog
{
    internal class Presenter : PresenterBase<ViewModel>
    {
        #region Constant Fields

        /// <summary>
        /// Property names from change events are matched without regard to case.
        /// </summary>
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        #endregion Constant Fields

        #region Fields

        //
        // Model scopes
        //

        // ViewModel property scopes
        private string showSelectedScope = ViewModelBase.GetPropertyName((ViewModel vm) => vm.ShowSelected);
        private string selectedPaneEnabledScope = ViewModelBase.GetPropertyName((ViewModel vm) => vm.SelectedPaneEnabled);
        private string showLdapFilterScope = ViewModelBase.GetPropertyName((ViewModel vm) => vm.ShowLdapFilter);
        /// <summary>
        /// Scope strings are the ViewModel property names taken from the lambdas, so rule keys and
        /// change-event comparisons use the same names the model raises.
        /// </summary>
        private string ldapFilterScope = ViewModelBase.GetPropertyName((ViewModel vm) => vm.LdapFilter);
        private string filterPaneEnabledScope = ViewModelBase.GetPropertyName((ViewModel vm) => vm.FilterPaneEnabled);

        #endregion Fields

        #region Constructors

        public Presenter(ViewModel model, string configurationTypeInit)
			: base(model)
        {
            // Schema failures never reach the caller: errors reported through the callback are
            // dropped and a thrown exception leaves ServiceSchema null, so users of ServiceSchema
            // must allow for null.
            try
            {
                ServiceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(
                    configurationTypeInit,
                    delegate(Exception e)
                    {
                        // Ignore Schema retrieval error, not to block the UI
                    }
                );
            }
            catch
            {
                ServiceSchema = null;
            }

            // Set error validation routines
            Rules.Add(showSelectedScope, ValidateShowSelected);
            // Each rule is registered under the property it checks: ShowSelected for the
            // object-type choice and LdapFilter for the filter text.
            Rules.Add(ldapFilterScope, ValidateLdapFilter);

            // Setting the pane flags inside UpdateModel raises PropertyChanged again, but those
            // names match neither branch of the handler, so no loop occurs; the direct call covers
            // the values the model already holds.
            Model.PropertyChanged += UpdateModel;
            UpdateModel();
        }

        #endregion Constructors

        #region Properties

        public IAdmServiceSchema ServiceSchema { get; private set; }

        #endregion Properties

        #region Methods

        private IErrorInfo ValidateShowSelected(string scope)
        {
            if (Model == null)
            {
                return null;
            }

            // With the object-type pane off, no type needs to be chosen.
            if (!Model.ShowSelected)
            {
                return null;
            }

            // Any single checked object type passes; with ShowSelected on and none checked, an
            // error is returned.
            if (Model.UsersCheckState != System.Windows.Forms.CheckState.Unchecked
                || Model.UsersEnabledChecked
                || Model.UsersDisabledChecked
                || Model.GroupsChecked
                || Model.ContactsChecked
                || Model.ComputersChecked)
            {
                // An indeterminate users check state also counts as a selection, since only
                // Unchecked is rejected.
                return null;
            }

            string titleText = Strings.EmptyObjectTypeFilterTitleText;
            string errorText = Strings.EmptyObjectTypeFilterText;

            IErrorInfo errInfo = ErrorInfo.CreateError(scope, titleText, errorText);
            return errInfo;
        }

        private IErrorInfo ValidateLdapFilter(string scope)
        {
            if (Model == null)
            {
                return null;
            }

            // A hidden filter is not validated, even if its text is empty.
            if (!Model.ShowLdapFilter)
            {
                return null;
            }

            // Empty LDAP filter field
            if (String.IsNullOrEmpty((Model.LdapFilter ?? "").Trim()))
            {
                // Null counts as empty, and whitespace-only text such as three spaces trims to
                // empty, so both get the empty-field error.
                return ErrorInfo.CreateError(scope,
                        Strings.EmptyFieldTitleText,
                        Strings.EmptyLdapFilterText);
            }

            // Invalid value refs found in the LDAP filter
            int pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(Model.LdapFilter);
            // -1 means no invalid value reference; any other value is the offending position,
            // which the returned error carries.
            if (-1 == pos)
            {
                // Valid LDAP filter
                return null;
            }

            return TextboxErrorInfo.CreateError(scope,
                    Strings.InvalidValueRefTitle,
                    Strings.InvalidValueRefText,
                    pos);

        }

        /// <summary>
        /// Recomputes both pane flags from the current show options; the constructor calls it once
        /// for the initial state.
        /// </summary>
        public void UpdateModel()
        {
            UpdateSelectedPaneEnabled();
            UpdateFilterPaneEnabled();
        }

        #endregion Methods

        /// <summary>
        /// Only the two show options affect pane state; every other property change is ignored.
        /// </summary>
        private void UpdateModel(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (showSelectedScope.Equals(propertyName, oic))
            {
                UpdateSelectedPaneEnabled();
            }
            else if (showLdapFilterScope.Equals(propertyName, oic))
            {
                UpdateFilterPaneEnabled();
            }
        }

        private void UpdateSelectedPaneEnabled()
        {
            if (Model == null)
            {
                return;
            }
            // The object-type pane is usable only while ShowSelected is on.
            Model.SelectedPaneEnabled = Model.ShowSelected;
        }

        /// <summary>
        /// Mirrors UpdateSelectedPaneEnabled for the LDAP filter pane.
        /// </summary>
        private void UpdateFilterPaneEnabled()
        {
            if (Model == null)
            {
                return;
            }
            Model.FilterPaneEnabled = Model.ShowLdapFilter;
        }
    }
}
