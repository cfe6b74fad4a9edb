/*
 * Lets the user choose between default reset-password settings and customized ones edited in an
 * embedded view, and moves that choice to and from the wizard's ResetPasswordParameters.
 * UpdateData(false) sets the radio buttons from the wizard, turns the stored settings into a
 * ViewModel, builds a fresh Presenter and binds the view to it. UpdateData(true) turns the
 * presenter's model back into an HPAParametersSettings, copies it into the wizard and records
 * UseDefault. The two Translate overloads map twelve model booleans to
 * ResetPasswordConfigurationOptions flags and back. SetData must run before UpdateData, and
 * UpdateData(false) before UpdateData(true), since the latter reads the presenter it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using ResetPasswordConfigurationOptions = Daldalio.Adaxes.Web.Configuration.ResetPassword.ResetPasswordConfigurationOptions;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.ResetPassword
{
    internal sealed class ParametersPagePane : WizardPaneControl, IWizardPage
    {
        #region Private fields

        private HomePageActionWizard wizard;
        /// <summary>
        /// Null until the first UpdateData(false); the CheckedChanged handlers test it because the
        /// radio buttons are set before the presenter exists.
        /// </summary>
        private Presenter presenter;

        private IContainer components;
        private Panel viewPanel;
        private Controls.ResetPassword.View view;
        private Panel panel1;
        private RadioButton useCustomizedRb;
        private RadioButton useDefaultRb;
        private Label defaultSettingsLabel;

        #endregion

        public ParametersPagePane()
        {
            InitializeComponent();
        }

        #region IWizardPage Members

        public string Title
        {
            get { return PageTitle; }
        }

        public string Subtitle
        {
            get { return PageSubtitle; }
        }

        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // The model is translated even when the default option is chosen, so the
                // customized values are stored alongside the UseDefault flag.
                HPAParametersSettings parameters = Translate(presenter.Model);

                parameters.CopyTo(wizard.ResetPasswordParameters);

                // Assigned after CopyTo, so the radio button's state is the value that ends up in
                // the wizard, whatever the copy wrote.
                wizard.ResetPasswordParameters.UseDefault = useDefaultRb.Checked;
            }
            else
            {
                using (new WaitCursor())
                {
                    // Setting Checked here fires the CheckedChanged handlers; on the first load
                    // the presenter is still null, so they only update the controls.
                    useDefaultRb.Checked = wizard.ResetPasswordParameters.UseDefault;
                    useCustomizedRb.Checked = !wizard.ResetPasswordParameters.UseDefault;

                    ViewModel model = Translate(wizard.ResetPasswordParameters);

                    // A new presenter replaces any earlier one on every load, so the view always
                    // reflects the wizard's current parameters.
                    presenter = new Presenter(
                        model, 
                        wizard.ConfigurationType
                    );
                    
                    view.Init(presenter);

                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Starts from new settings for the wizard's configuration type, so flags not among the
        /// twelve Set calls keep the constructor's values.
        /// </summary>
        private HPAParametersSettings Translate(IViewModel model)
        {
            HPAParametersSettings settings = new HPAParametersSettings(wizard.ConfigurationType);

            settings.DefaultTemplate = model.DefaultTemplate;
            
            ResetPasswordConfigurationOptions options = settings.Options;
            
            Set(ref options, ResetPasswordConfigurationOptions.DefaultTemplateReadonly, model.DefaultTemplateReadonly);
            Set(ref options, ResetPasswordConfigurationOptions.Generate, model.Generate);
            Set(ref options, ResetPasswordConfigurationOptions.Spellout, model.Spellout);
            Set(ref options, ResetPasswordConfigurationOptions.ViewPasswordPolicy, model.ViewPasswordPolicy);
            Set(ref options, ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon, model.MustChangePasswordAtNextLogon);
            Set(ref options, ResetPasswordConfigurationOptions.CannotChangePassword, model.CannotChangePassword);
            Set(ref options, ResetPasswordConfigurationOptions.PasswordNeverExpires, model.PasswordNeverExpires);
            Set(ref options, ResetPasswordConfigurationOptions.OptionsVisible, model.OptionsVisible);
            Set(ref options, ResetPasswordConfigurationOptions.OptionsReadonly, model.OptionsReadonly);
            Set(ref options, ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser, model.DefaultOptionsForSingleUser);
            Set(ref options, ResetPasswordConfigurationOptions.UnlockAccount, model.UnlockAccount);
            Set(ref options, ResetPasswordConfigurationOptions.SendSMSVerification, model.SendSMSVerification);

            settings.Options = options;

            return settings;
        }

        /// <summary>
        /// Sets or clears one flag without touching others, e.g. options Generate with option
        /// Spellout: true gives Generate|Spellout, false leaves Generate.
        /// </summary>
        private static void Set(ref ResetPasswordConfigurationOptions options, ResetPasswordConfigurationOptions option, bool needSet)
        {
            if (needSet)
            {
                options = options | option;
            }
            else
            {
                options = options & ~option;
            }
        }

        /// <summary>
        /// Inverse of the other Translate: each model boolean is true exactly when its flag is
        /// present in the stored options.
        /// </summary>
        private static ViewModel Translate(HPAParametersSettings parameters)
        {
            ViewModel model = new ViewModel();

            model.DefaultTemplate = parameters.DefaultTemplate;
            
            ResetPasswordConfigurationOptions options = parameters.Options;

            model.DefaultTemplateReadonly       = options.Has(ResetPasswordConfigurationOptions.DefaultTemplateReadonly);
            model.Generate                      = options.Has(ResetPasswordConfigurationOptions.Generate);
            model.Spellout                      = options.Has(ResetPasswordConfigurationOptions.Spellout);
            model.ViewPasswordPolicy            = options.Has(ResetPasswordConfigurationOptions.ViewPasswordPolicy);
            model.MustChangePasswordAtNextLogon = options.Has(ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon);
            model.CannotChangePassword          = options.Has(ResetPasswordConfigurationOptions.CannotChangePassword);
            model.PasswordNeverExpires          = options.Has(ResetPasswordConfigurationOptions.PasswordNeverExpires);
            model.OptionsVisible                = options.Has(ResetPasswordConfigurationOptions.OptionsVisible);
            model.OptionsReadonly               = options.Has(ResetPasswordConfigurationOptions.OptionsReadonly);
            model.DefaultOptionsForSingleUser   = options.Has(ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser);
            model.UnlockAccount                 = options.Has(ResetPasswordConfigurationOptions.UnlockAccount);
            model.SendSMSVerification           = options.Has(ResetPasswordConfigurationOptions.SendSMSVerification);

            return model;
        }

        private void UpdateControls()
        {
            // The customized settings can be edited only while the customized option is selected;
            // WizardButtons is refreshed on every change.
            viewPanel.Enabled = useCustomizedRb.Checked;

            wizard.SetWizardButtons(5);
        }


        /// <summary>
        /// Choosing defaults skips the view's checks; otherwise an invalid view shows its error and
        /// returns false so the wizard stays on this page.
        /// </summary>
        public bool ValidateData()
        {
            if (useDefaultRb.Checked)
            {
                return true;
            }
            
            if (view.IsValid())
            {
                return true;
            }
            else
            {
                view.ShowError();

                return false;
            }
        }

        public void OnNextPage(CancelEventArgs e)
        {
        }

        public void OnPrevPage(CancelEventArgs e)
        {
        }

        public void OnWizardFinish(CancelEventArgs e)
        {
        }

        public void OnBeforeShow(CancelEventArgs e)
        {
        }

        public void SetData(IWizard iWizard)
        {
            // The cast throws InvalidCastException if the page is hosted by any other IWizard
            // type.
            wizard = (HomePageActionWizard) iWizard;
        }

        #endregion

        /// <summary>
        /// Both radio buttons sit in one panel, so switching fires this handler and the other one;
        /// each pushes the view's edits into the model first.
        /// </summary>
        private void useDefaultRb_CheckedChanged(object sender, EventArgs e)
        {
            if (presenter != null)
            {
                presenter.UpdateModel();
            }

            UpdateControls();
        }

        private void useCustomizedRb_CheckedChanged(object sender, EventArgs e)
        {
            if (presenter != null)
            {
                presenter.UpdateModel();
            }

            UpdateControls();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components only on an explicit dispose, not from the
            // finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from the resource file; the two CheckedChanged handlers are wired
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ParametersPagePane));
            this.viewPanel = new Panel();
            this.view = new Controls.ResetPassword.View();
            this.panel1 = new Panel();
            this.defaultSettingsLabel = new Label();
            this.useCustomizedRb = new RadioButton();
            this.useDefaultRb = new RadioButton();
            this.viewPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // viewPanel
            // 
            resources.ApplyResources(this.viewPanel, "viewPanel");
            this.viewPanel.Controls.Add(this.view);
            this.viewPanel.Name = "viewPanel";
            // 
            // view
            // 
            resources.ApplyResources(this.view, "view");
            this.view.Name = "view";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.defaultSettingsLabel);
            this.panel1.Controls.Add(this.useCustomizedRb);
            this.panel1.Controls.Add(this.useDefaultRb);
            this.panel1.Name = "panel1";
            // 
            // defaultSettingsLabel
            // 
            resources.ApplyResources(this.defaultSettingsLabel, "defaultSettingsLabel");
            this.defaultSettingsLabel.BackColor = Color.Transparent;
            this.defaultSettingsLabel.ForeColor = SystemColors.GrayText;
            this.defaultSettingsLabel.Name = "defaultSettingsLabel";
            // 
            // useCustomizedRb
            // 
            resources.ApplyResources(this.useCustomizedRb, "useCustomizedRb");
            this.useCustomizedRb.Name = "useCustomizedRb";
            this.useCustomizedRb.TabStop = true;
            this.useCustomizedRb.UseVisualStyleBackColor = true;
            this.useCustomizedRb.CheckedChanged += new EventHandler(this.useCustomizedRb_CheckedChanged);
            // 
            // useDefaultRb
            // 
            resources.ApplyResources(this.useDefaultRb, "useDefaultRb");
            this.useDefaultRb.Name = "useDefaultRb";
            this.useDefaultRb.TabStop = true;
            this.useDefaultRb.UseVisualStyleBackColor = true;
            this.useDefaultRb.CheckedChanged += new EventHandler(this.useDefaultRb_CheckedChanged);
            // 
            // ParametersPagePane
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.viewPanel);
            this.Controls.Add(this.panel1);
            this.Name = "ParametersPagePane";
            this.viewPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
