/*
 * Drives the mailbox creation view. The constructor loads the service schema, registers the alias
 * check under the Alias property name, and subscribes to the model's changes. When TargetDbId or
 * TargetDbSelectOption changes, it recomputes TargetDbDisplay and TargetDbClearEnabled.
 * SetTargetDbOptions and ClearTargetDb change the selection only through the model, and the
 * refresh follows from there.
 */
using System;
using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
    /// <summary>
    /// The presenter of the mailbox creation parameters, after the mailbox move presenter: it
    /// keeps the target database's display name and clear button in step with the selection and
    /// warns when a used alias is empty.
    /// </summary>
    internal class Presenter : PresenterBase<ViewModel>
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        private readonly string aliasScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.Alias);
        private readonly string targetDbIdScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbId);
        private readonly string targetDbSelectOptionScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.TargetDbSelectOption);

        public Presenter(ViewModel model, string configurationTypeInit)
            : base(model)
        {
            this.ConfigurationType = configurationTypeInit;
            try
            {
                // Schema lookup failures are swallowed, so the view still opens with ServiceSchema null.
                this.ServiceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configurationTypeInit, e => { });
            }
            catch
            {
                this.ServiceSchema = null;
            }

            // ValidateAlias is tied to the Alias property's name, so it is checked under that
            // scope.
            this.Rules.Add(this.aliasScope, this.ValidateAlias);

            this.Model.PropertyChanged += this.UpdateModel;
        }

        internal string ConfigurationType { get; private set; }

        public IAdmServiceSchema ServiceSchema { get; private set; }

        private IErrorInfo ValidateAlias(string scope)
        {
            // No error is reported when the alias is not used.
            if (this.Model == null || !this.Model.AliasUseValue)
            {
                return null;
            }

            // Whitespace counts as empty. With AliasUseValue set, an alias of null, "" or "   "
            // produces the warning, while " a " passes.
            if (!string.IsNullOrEmpty((this.Model.Alias ?? string.Empty).Trim()))
            {
                return null;
            }

            return ErrorInfo.CreateError(scope, Strings.AliasEmptyWarningTitle, Strings.AliasEmptyWarningText);
        }

        /// <summary>Refreshes the target database's display name and clear button.</summary>
        public void UpdateModel()
        {
            this.UpdateTargetDbDisplayName();
            this.UpdateTargetDbClear();
        }

        private void UpdateModel(object sender, PropertyChangedEventArgs e)
        {
            string name = e.PropertyName;
            // Only the two selection properties trigger a refresh, compared case-insensitively.
            // Notices for TargetDbDisplay or TargetDbClearEnabled fail both checks, so the
            // refresh's own writes don't start another refresh.
            if (this.targetDbIdScope.Equals(name, oic) || this.targetDbSelectOptionScope.Equals(name, oic))
            {
                this.UpdateTargetDbDisplayName();
                this.UpdateTargetDbClear();
            }
        }

        private void UpdateTargetDbClear()
        {
            // The clear button is enabled only when a specific database is selected.
            this.Model.TargetDbClearEnabled = (StorageSelectOption.Specified == this.Model.TargetDbSelectOption);
        }

        private void UpdateTargetDbDisplayName()
        {
            this.Model.TargetDbDisplay =
                Helper.GetStorageDisplayName(
                    this.Model.TargetDbSelectOption,
                    this.Model.TargetDbId,
                    this.ConfigurationType);
        }

        public void SetTargetDbOptions(StorageSelectOption selectOption, string storageId)
        {
            // The option is set before the id. If the model notifies on each set, the display name
            // is computed twice, and the first time it pairs the new option with the old id.
            this.Model.TargetDbSelectOption = selectOption;
            this.Model.TargetDbId = storageId;
        }

        /// <summary>Goes back to automatic selection (FirstAvailable) with an empty id.</summary>
        public void ClearTargetDb()
        {
            this.SetTargetDbOptions(StorageSelectOption.Auto, String.Empty);
        }
    }
}
