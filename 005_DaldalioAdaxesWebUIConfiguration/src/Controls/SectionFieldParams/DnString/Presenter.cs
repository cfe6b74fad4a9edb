/*
 * Validates the search-scope settings of a DN field editor (base container DN, object type filter,
 * LDAP filter) and keeps the users and groups parent check boxes in step with their two children
 * each. The constructor caches view-model property names, registers one rule per validated
 * property in the inherited Rules, subscribes to the model's PropertyChanged and then runs
 * UpdateModel once so derived state matches the loaded values. After that, each property change is
 * routed by name. A parent state is pushed down to its children, a child change recomputes its
 * parent, and an ObjectTypes change rebuilds the display text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    internal sealed class Presenter : PresenterBase<ViewModel>
    {
        /// <summary>
        /// Property names are compared ignoring case when change events are dispatched.
        /// </summary>
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// Filled in the constructor from lambda expressions over ViewModel properties; the same
        /// names serve as rule keys and as the names matched in the PropertyChanged handler.
        /// </summary>
        private readonly string baseContainerDNScope;
        private readonly string objectTypesCheckedScope;
        private readonly string objectTypesScope;
        private readonly string usersScope;
        private readonly string usersEnabledScope;
        private readonly string usersDisabledScope;
        private readonly string groupsScope;
        private readonly string securityScope;
        private readonly string distributionScope;
        private readonly string ldapFilterScope;


        public Presenter(ViewModel model, string configurationType)
            : base(model)
        {
            this.baseContainerDNScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.BaseContainerDN);
            this.objectTypesCheckedScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.ObjectTypesChecked);
            this.objectTypesScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.ObjectTypes);
            this.usersScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.UsersCheckState);
            this.usersEnabledScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.UsersEnabledChecked);
            this.usersDisabledScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.UsersDisabledChecked);
            this.groupsScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.GroupsCheckState);
            this.securityScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.SecurityChecked);
            this.distributionScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.DistributionChecked);
            this.ldapFilterScope = ViewModelBase.GetPropertyName<ViewModel>((vm) => vm.LdapFilter);
            this.ConfigurationType = configurationType;
            // The schema is fetched once for this configuration type and is later used to turn
            // object type names into display names; the empty callback discards anything the call
            // reports through it.
            this.ServiceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configurationType, (e) => { });
            // Each rule is keyed by one property name. The ObjectTypesChecked rule also reads the
            // individual type flags and ObjectTypes, but it is registered under that one name
            // only.
            this.Rules.Add(this.baseContainerDNScope, this.ValidateBaseContainerDN);
            this.Rules.Add(this.objectTypesCheckedScope, this.ValidateObjectTypesChecked);
            this.Rules.Add(this.ldapFilterScope, this.ValidateLdapFilter);
            // Subscribing before the first UpdateModel means any parent state it assigns comes
            // back through the handler. The children already match that state, and Indeterminate
            // is skipped, so the round trip leaves them as they are.
            this.Model.PropertyChanged += this.UpdateModel;
            this.UpdateModel();
        }



        internal IAdmServiceSchema ServiceSchema { get; private set; }
        internal string ConfigurationType { get; private set; }
        


        /// <summary>
        /// Returns null when there is nothing to report: no model, the base container option
        /// switched off, or a DN that passes. Checks run in this order: blank text, then malformed
        /// value references (the error carries the first bad position so the text box can point at
        /// it), then a real DN parse.
        /// </summary>
        private IErrorInfo ValidateBaseContainerDN(string scope)
        {
            if (this.Model == null)
            {
                return null;
            }
            if (false == this.Model.BaseContainerDNChecked)
            {
                return null;
            }
            string dn = this.Model.BaseContainerDN;
            // Null and whitespace-only text both count as unspecified.
            if (String.IsNullOrEmpty((dn ?? "").Trim()))
            {
                var err = ErrorInfo.CreateError(
                    scope,
                    Strings.UnspecifiedParameter,
                    Strings.UnspecifiedContainerDNMessage
                    );
                return err;
            }
            int firstValueRefErrorPos = DNEditorValidator.GetFirstValueRefErrorPos(dn);
            if (firstValueRefErrorPos > -1)
            {
                var err = TextboxErrorInfo.CreateError(
                    scope,
                    Strings.InvalidValueRefTitle,
                    Strings.InvalidValueRefText,
                    firstValueRefErrorPos
                    );
                return err;
            }
            // Text with well-formed value references is accepted here and never reaches the DN
            // parser, so only literal DNs get a syntax check.
            if (DNEditorValidator.ContainsValueReferences(dn))
            {
                return null;
            }
            try
            {
                new DN(dn);
            }
            catch (InvalidDNException)
            {
                var err = ErrorInfo.CreateError(
                    scope,
                    Strings.InvalidValue,
                    Strings.InvalidDN
                    );
                return err;
            }
            return null;
        }

        /// <summary>
        /// With the object type filter on, at least one type must be picked: any of the six
        /// individual flags or any custom entry in ObjectTypes. The parent UsersCheckState and
        /// GroupsCheckState are not read; their children carry the choice.
        /// </summary>
        private IErrorInfo ValidateObjectTypesChecked(string scope)
        {
            if (this.Model == null)
            {
                return null;
            }
            if (false == this.Model.ObjectTypesChecked)
            {
                return null;
            }
            if (this.Model.UsersEnabledChecked
                || this.Model.UsersDisabledChecked
                || this.Model.SecurityChecked
                || this.Model.DistributionChecked
                || this.Model.ContactsChecked
                || this.Model.ComputersChecked
                || this.Model.ObjectTypes.Length > 0)
            {
                return null;
            }
            var err = ErrorInfo.CreateError(
                scope,
                Strings.EmptyObjectTypeFilterTitleText,
                Strings.EmptyObjectTypeFilterText
                );
            return err;
        }

        /// <summary>
        /// Follows the same pattern as the DN rule, but there is no syntax check. A filter with
        /// well-formed references or none at all passes, since -1 means no bad reference was found.
        /// </summary>
        private IErrorInfo ValidateLdapFilter(string scope)
        {
            if (this.Model == null)
            {
                return null;
            }
            if (false == this.Model.LdapFilterChecked)
            {
                return null;
            }
            if (String.IsNullOrEmpty((this.Model.LdapFilter ?? "").Trim()))
            {
                var err = ErrorInfo.CreateError(
                    scope,
                    Strings.EmptyFieldTitleText,
                    Strings.EmptyLdapFilterText
                    );
                return err;
            }
            int firstValueRefErrorPos = DNEditorValidator.GetFirstValueRefErrorPos(this.Model.LdapFilter);
            if (-1 == firstValueRefErrorPos)
            {
                return null;
            }
            return TextboxErrorInfo.CreateError(
                scope,
                Strings.InvalidValueRefTitle,
                Strings.InvalidValueRefText,
                firstValueRefErrorPos
                );
        }


        /// <summary>
        /// Pushes the users parent state down: Checked sets both children true and Unchecked sets
        /// both false. Indeterminate is what UpdateUsersCheckState assigns when the children
        /// differ, so overwriting them here would erase that mix.
        /// </summary>
        private void UpdateUsersSubNodesCheckState()
        {
            if (this.Model == null)
            {
                return;
            }
            if (CheckState.Indeterminate == this.Model.UsersCheckState)
            {
                return;
            }
            if (CheckState.Checked == this.Model.UsersCheckState)
            {
                this.Model.UsersEnabledChecked = true;
                this.Model.UsersDisabledChecked = true;
                return;
            }
            this.Model.UsersEnabledChecked = false;
            this.Model.UsersDisabledChecked = false;
        }

        /// <summary>
        /// Derives the parent from its children: enabled true with disabled false gives
        /// Indeterminate, both true gives Checked, and both false gives Unchecked.
        /// </summary>
        private void UpdateUsersCheckState()
        {
            if (this.Model == null)
            {
                return;
            }
            if (this.Model.UsersEnabledChecked != this.Model.UsersDisabledChecked)
            {
                this.Model.UsersCheckState = CheckState.Indeterminate;
                return;
            }
            if (this.Model.UsersEnabledChecked)
            {
                this.Model.UsersCheckState = CheckState.Checked;
                return;
            }
            this.Model.UsersCheckState = CheckState.Unchecked;
        }

        /// <summary>
        /// Group counterpart of UpdateUsersSubNodesCheckState for SecurityChecked and
        /// DistributionChecked, skipping Indeterminate for the same reason.
        /// </summary>
        private void UpdateGroupsSubNodesCheckState()
        {
            if (this.Model == null)
            {
                return;
            }
            if (CheckState.Indeterminate == this.Model.GroupsCheckState)
            {
                return;
            }
            if (CheckState.Checked == this.Model.GroupsCheckState)
            {
                this.Model.SecurityChecked = true;
                this.Model.DistributionChecked = true;
                return;
            }
            this.Model.SecurityChecked = false;
            this.Model.DistributionChecked = false;
        }

        /// <summary>
        /// Applies the same three cases as UpdateUsersCheckState, using the security and
        /// distribution flags.
        /// </summary>
        private void UpdateGroupsCheckState()
        {
            if (this.Model == null)
            {
                return;
            }
            if (this.Model.SecurityChecked != this.Model.DistributionChecked)
            {
                this.Model.GroupsCheckState = CheckState.Indeterminate;
                return;
            }
            if (this.Model.SecurityChecked)
            {
                this.Model.GroupsCheckState = CheckState.Checked;
                return;
            }
            this.Model.GroupsCheckState = CheckState.Unchecked;
        }


        /// <summary>
        /// Maps each custom entry to its schema display name and joins the results with a comma and
        /// a space: entries A and B give "A, B", and an empty array gives an empty string.
        /// </summary>
        private void UpdateObjectTypes()
        {
            if (this.Model == null)
            {
                return;
            }
            this.Model.ObjectTypesString = String.Join(", "
                , this.Model.ObjectTypes
                .Select(o => WebInterfaceSchemaHelper.GetObjectTypeDisplayName(o, this.ServiceSchema))
                .ToArray()
                );
        }


        /// <summary>
        /// Recomputes only derived values, both parent states and the object type text; it does not
        /// push parents down to children.
        /// </summary>
        public void UpdateModel()
        {
            this.UpdateUsersCheckState();
            this.UpdateGroupsCheckState();
            this.UpdateObjectTypes();
        }
        /// <summary>
        /// Routes a change to the one update that depends on it, and ignores other property names.
        /// Parent changes go down and child changes go up, so a click on either level settles the
        /// other.
        /// </summary>
        private void UpdateModel(object sender, PropertyChangedEventArgs e)
        {
            string scope = e.PropertyName;
            if (this.usersScope.Equals(scope, Presenter.oic))
            {
                this.UpdateUsersSubNodesCheckState();
                return;
            }
            if (this.usersEnabledScope.Equals(scope, Presenter.oic))
            {
                this.UpdateUsersCheckState();
                return;
            }
            if (this.usersDisabledScope.Equals(scope, Presenter.oic))
            {
                this.UpdateUsersCheckState();
                return;
            }
            if (this.groupsScope.Equals(scope, Presenter.oic))
            {
                this.UpdateGroupsSubNodesCheckState();
                return;
            }
            if (this.securityScope.Equals(scope, Presenter.oic))
            {
                this.UpdateGroupsCheckState();
                return;
            }
            if (this.distributionScope.Equals(scope, Presenter.oic))
            {
                this.UpdateGroupsCheckState();
                return;
            }
            if(this.objectTypesScope.Equals(scope, Presenter.oic))
            {
                this.UpdateObjectTypes();
                return;
            }
        }

    }
}
