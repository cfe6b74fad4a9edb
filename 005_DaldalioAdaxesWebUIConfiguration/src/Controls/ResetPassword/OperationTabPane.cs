/*
 * Edits the settings of a reset-password operation in a WinForms tab. SetData copies the
 * operation's stored option flags and default template into a ViewModel, then builds a Presenter
 * around that model and hands it to the View. GetDataFromControl packs the model back into a flags
 * value and template on the same operation's parameters. The Presenter checks the template text
 * and keeps conflicting account options and the template read-only setting consistent whenever a
 * model property changes.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword
{
    class OperationTabPane : BaseOperationTabPane
    {
        /// <summary>
        /// Makes the operation-name check in CanEdit case-insensitive, so both "resetPassword" and
        /// "RESETPASSWORD" match.
        /// </summary>
        const StringComparison cmp = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// Stays null until SetData runs, and IsValid treats that state as valid.
        /// </summary>
        Presenter presenter;
        System.ComponentModel.IContainer components = null;
        View view;
        Label label;

        public OperationTabPane()
        {
            InitializeComponent();
        }

        #region impl

        /// <summary>
        /// Does the reverse of Translate. Each model boolean becomes one bit of the options value,
        /// and the template and options are then written into the operation's parameters.
        /// </summary>
        public override void GetDataFromControl(WebInterfaceOperationSettings operation)
        {
            IViewModel vm = presenter.Model;

            // Starting from None means the result holds only the flags the model has switched on,
            // and no bit from the earlier stored value carries over.
            ResetPasswordConfigurationOptions options = ResetPasswordConfigurationOptions.None;
            Set(ref options, ResetPasswordConfigurationOptions.DefaultTemplateReadonly, vm.DefaultTemplateReadonly);
            Set(ref options, ResetPasswordConfigurationOptions.Generate, vm.Generate);
            Set(ref options, ResetPasswordConfigurationOptions.Spellout, vm.Spellout);
            Set(ref options, ResetPasswordConfigurationOptions.ViewPasswordPolicy, vm.ViewPasswordPolicy);
            Set(ref options, ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon, vm.MustChangePasswordAtNextLogon);
            Set(ref options, ResetPasswordConfigurationOptions.CannotChangePassword, vm.CannotChangePassword);
            Set(ref options, ResetPasswordConfigurationOptions.PasswordNeverExpires, vm.PasswordNeverExpires);
            Set(ref options, ResetPasswordConfigurationOptions.OptionsVisible, vm.OptionsVisible);
            Set(ref options, ResetPasswordConfigurationOptions.OptionsReadonly, vm.OptionsReadonly);
            Set(ref options, ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser, vm.DefaultOptionsForSingleUser);
            Set(ref options, ResetPasswordConfigurationOptions.UnlockAccount, vm.UnlockAccount);
            Set(ref options, ResetPasswordConfigurationOptions.SendSMSVerification, vm.SendSMSVerification);

            // The cast expects the parameters object that SetData found or created for this
            // operation.
            OperationParametersSettings p = (OperationParametersSettings)operation.Parameters;
            p.Parameters.DefaultTemplate = vm.DefaultTemplate;
            p.Parameters.Options = options;
        }

        /// <summary>
        /// The pane counts as valid when no presenter exists yet, or when the presenter reports no
        /// error.
        /// </summary>
        public override bool IsValid()
        {
            if (null == presenter)
                return true;

            return (null == presenter.GetError()) ? true : false;
        }

        public override void ShowError()
        {
            this.view.ShowError();
        }

        /// <summary>
        /// Claims only operations named resetPassword, in any letter case. A null operation is
        /// refused.
        /// </summary>
        public override bool CanEdit(WebInterfaceOperationSettings operation)
        {
            if (null == operation)
                return false;

            if ("resetPassword".Equals(operation.Name, cmp))
                return true;
            return false;
        }

        public override void SetData(WebInterfaceOperationSettings operation)
        {
            if (null == operation)
                return;

            if (null == operation.Parameters)
                return;

            // When the operation has no parameter element yet, this creates an empty
            // reset-password element on the grid operation. It wraps that element in new settings
            // for the same configuration type and loads them, so Translate always gets parameters
            // to read.
            if (null == operation.Parameters.ConfigurationObject)
            {
                DirectoryGridViewOperationElement changeSchema = (DirectoryGridViewOperationElement)operation.ConfigurationObject;
                changeSchema.Parameters = new ResetPasswordOperationParametersElement();
                operation.Parameters = new OperationParametersSettings(operation.ConfigurationType);

                operation.Parameters.ConfigurationObject = changeSchema.Parameters;
                operation.Parameters.Load();
            }

            ViewModel vm = Translate(operation);
            this.presenter = new Presenter(vm, operation.ConfigurationType);
            // The pane's OnChanged handler is subscribed to every model property change.
            vm.PropertyChanged += this.OnChanged;
            this.view.Init(this.presenter);
        }

        #endregion
        #region private

        /// <summary>
        /// Turns each options bit into a boolean on a new ViewModel. For example, options holding
        /// only Generate and UnlockAccount leave every other flag false.
        /// </summary>
        static ViewModel Translate(WebInterfaceOperationSettings operation)
        {
            ViewModel vm = new ViewModel();
            OperationParametersSettings p = (OperationParametersSettings)operation.Parameters;
            ResetPasswordConfigurationOptions options = p.Parameters.Options;

            vm.DefaultTemplate = p.Parameters.DefaultTemplate;
            vm.DefaultTemplateReadonly = options.Has(ResetPasswordConfigurationOptions.DefaultTemplateReadonly);
            vm.Generate = options.Has(ResetPasswordConfigurationOptions.Generate);
            vm.Spellout = options.Has(ResetPasswordConfigurationOptions.Spellout);
            vm.ViewPasswordPolicy = options.Has(ResetPasswordConfigurationOptions.ViewPasswordPolicy);
            vm.MustChangePasswordAtNextLogon = options.Has(ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon);
            vm.CannotChangePassword = options.Has(ResetPasswordConfigurationOptions.CannotChangePassword);
            vm.PasswordNeverExpires = options.Has(ResetPasswordConfigurationOptions.PasswordNeverExpires);
            vm.OptionsVisible = options.Has(ResetPasswordConfigurationOptions.OptionsVisible);
            vm.OptionsReadonly = options.Has(ResetPasswordConfigurationOptions.OptionsReadonly);
            vm.DefaultOptionsForSingleUser = options.Has(ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser);
            vm.UnlockAccount = options.Has(ResetPasswordConfigurationOptions.UnlockAccount);
            vm.SendSMSVerification = options.Has(ResetPasswordConfigurationOptions.SendSMSVerification);

            return vm;
        }

        /// <summary>
        /// Sets or clears only the bits in mask and leaves all other bits unchanged. For example,
        /// with target equal to Generate|Spellout, mask Spellout and needSet false, the result is
        /// Generate.
        /// </summary>
        static void Set(ref ResetPasswordConfigurationOptions target, ResetPasswordConfigurationOptions mask, bool needSet)
        {
            if (needSet)
                target |= mask;
            else
                target &= (~mask);
        }

        #endregion
        #region designer

        /// <summary>
        /// Frees designer components only on an explicit dispose, then lets the base class release
        /// the control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the label and view and applies their layout and text from the pane's resources.
        /// Layout is suspended until both controls are added.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationTabPane));
            this.label = new Label();
            this.view = new View();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // view
            // 
            resources.ApplyResources(this.view, "view");
            this.view.Name = "view";
            // 
            // OperationTabPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.view);
            this.Controls.Add(this.label);
            this.Name = "OperationTabPane";
            this.ResumeLayout(false);
        }

        #endregion
    }

    sealed class Presenter : PresenterBase<ViewModel>
    {
        /// <summary>
        /// Converts a property lambda into its property name, which is then matched against
        /// PropertyChangedEventArgs.PropertyName.
        /// </summary>
        static readonly Func<Expression<Func<ViewModel, object>>, string> scope = ViewModelBase.GetPropertyName<ViewModel>;
        const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// These hold the property names of the model members whose changes trigger a consistency
        /// rule. They are filled once in the constructor.
        /// </summary>
        string passwordScope;
        string passwordReadonlyEnabledScope;
        string mustChangePasswordAtNextLogonScope;
        string cannotChangePasswordScope;
        string passwordNeverExpiresScope;

        public Presenter(ViewModel model, String configurationTypeInit)
            : base(model)
        {
            passwordScope = scope(vm => vm.DefaultTemplate);
            passwordReadonlyEnabledScope = scope(vm => vm.DefaultTemplateReadonlyEnabled);
            mustChangePasswordAtNextLogonScope = scope(vm => vm.MustChangePasswordAtNextLogon);
            cannotChangePasswordScope = scope(vm=> vm.CannotChangePassword);
            passwordNeverExpiresScope = scope(vm=> vm.PasswordNeverExpires);

            ServiceSchema = Daldalio.Adaxes.Web.UI.Configuration.Settings.WebInterfaceConfigurationManager.Instance.GetServiceSchema(configurationTypeInit, delegate(Exception e)
            {
                // We have to ignore error here to give user ability
                // to set up valid connection parameters (SSP)
                // If connection is bad, all thing goes ugly. We get exception in each move from tab to tab.
            });

            // Registers ValidatePassword as the validation rule for the DefaultTemplate property.
            Rules.Add(passwordScope, ValidatePassword);
            // Subscribing here makes the presenter react to each later model change. The starting
            // state is only brought into line when the public UpdateModel is called.
            Model.PropertyChanged += UpdateModel;
        }

        public Interop.Adsi.Schema.IAdmServiceSchema ServiceSchema
        {
            get;
            private set;
        }

        /// <summary>
        /// An empty or whitespace-only template passes. Otherwise the first bad value reference in
        /// the raw, untrimmed text produces an error at that position, and -1 means none was found.
        /// </summary>
        IErrorInfo ValidatePassword(string scope)
        {
            string v = this.Model.DefaultTemplate ?? "";

            if (string.IsNullOrEmpty(v.Trim()))
                return null;

            int pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(Model.DefaultTemplate);

            if (-1 != pos)
            {
                IErrorInfo error = TextboxErrorInfo.CreateError(scope, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, pos);
                return error;
            }

            return null;
        }

        /// <summary>
        /// Applies all four consistency rules in a fixed order, for callers that need the whole
        /// model brought into line at once.
        /// </summary>
        public void UpdateModel()
        {
            UpdatePasswordReadonly();
            UpdateMustChangePasswordAtNextLogon();
            UpdateCannotChangePassword();
            UpdatePasswordNeverExpires();
        }

        #region private

        /// <summary>
        /// Picks the rule by comparing property names case-insensitively. A change to either the
        /// template or its enabled flag reruns the read-only rule, and properties with no rule are
        /// ignored.
        /// </summary>
        void UpdateModel(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string property = e.PropertyName;

            if (passwordScope.Equals(property, oic) || passwordReadonlyEnabledScope.Equals(property, oic))
            {
                UpdatePasswordReadonly();
            }
            else if (mustChangePasswordAtNextLogonScope.Equals(property, oic))
            {
                UpdateMustChangePasswordAtNextLogon();
            }
            else if (cannotChangePasswordScope.Equals(property, oic))
            {
                UpdateCannotChangePassword();
            }
            else if (passwordNeverExpiresScope.Equals(property, oic))
            {
                UpdatePasswordNeverExpires();
            }
        }

        /// <summary>
        /// Must-change-at-next-logon wins over its two conflicting options. Any change event that
        /// clearing them raises ends in an updater that returns early, because the value is now
        /// false.
        /// </summary>
        void UpdateMustChangePasswordAtNextLogon()
        {
            if (false == Model.MustChangePasswordAtNextLogon)
                return;

            Model.CannotChangePassword = false;
            Model.PasswordNeverExpires = false;
        }

        /// <summary>
        /// Turning on cannot-change clears must-change. The resulting change to must-change returns
        /// at its first check.
        /// </summary>
        void UpdateCannotChangePassword()
        {
            if (false == Model.CannotChangePassword)
                return;

            if (false == Model.MustChangePasswordAtNextLogon)
                return;

            Model.MustChangePasswordAtNextLogon = false;
        }

        /// <summary>
        /// Works the same way as the cannot-change rule: password-never-expires and must-change are
        /// not both kept true.
        /// </summary>
        void UpdatePasswordNeverExpires()
        {
            if (false == Model.PasswordNeverExpires)
                return;

            if (false == Model.MustChangePasswordAtNextLogon)
                return;

            Model.MustChangePasswordAtNextLogon = false;
        }

        /// <summary>
        /// The read-only option can be offered only when a template exists. For an empty template
        /// it is disabled and also turned off, so GetDataFromControl never stores a read-only flag
        /// for a missing template.
        /// </summary>
        void UpdatePasswordReadonly()
        {
            if (Model.DefaultTemplate.NotEmpty())
            {
                Model.DefaultTemplateReadonlyEnabled = true;
            }
            else
            {
                Model.DefaultTemplateReadonlyEnabled = false;
                Model.DefaultTemplateReadonly = false;
            } 
        }

        #endregion
    }
}
