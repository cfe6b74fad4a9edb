/*
 * Wizard page for move-mailbox parameters, offering either the default settings or a customized
 * set edited in an embedded view. The wizard hands itself over through SetData first.
 * UpdateData(false) then loads the stored parameters into a new ViewModel and Presenter, which
 * initialize the view. UpdateData(true) translates the presenter's model back into
 * ParametersSettings and copies it onto the wizard. The two radio buttons decide whether the view
 * is enabled, and ValidateData checks the view only when it is enabled.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.MoveMailbox
{
    using Settings.HomePage.MoveMailbox;

    internal partial class ParametersPagePane : WizardPaneControl, IWizardPage
    {
        /// <summary>
        /// Set by SetData. UpdateData, UpdateControls and the radio button handlers all dereference
        /// it, so SetData must run before any of them.
        /// </summary>
        private HomePageActionWizard wizard;
        private ViewModel viewModel;
        /// <summary>
        /// Null until the first UpdateData(false), which is why both CheckedChanged handlers test
        /// it before calling UpdateModel.
        /// </summary>
        private Presenter presenter;

        public ParametersPagePane()
        {
            InitializeComponent();
        }

        #region Implementation of IWizardPage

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
                // Saving reads the presenter's model, so a load through UpdateData(false) must
                // have created the presenter first.
                var data = Translate(presenter.Model);
                data.CopyTo(wizard.MoveMailboxParameters);
                wizard.MoveMailboxParameters.UseDefault = useDefaultRb.Checked;
            }
            else
            {
                using (new WaitCursor())
                {
                    // Setting Checked here raises the CheckedChanged handlers before the presenter
                    // below exists; their null check covers this.
                    useDefaultRb.Checked = wizard.MoveMailboxParameters.UseDefault;
                    useCustomizedRb.Checked = !wizard.MoveMailboxParameters.UseDefault;

                    // Each load replaces the view model and presenter, so edits not yet saved
                    // through UpdateData(true) are discarded.
                    viewModel = Translate(wizard.MoveMailboxParameters);
                    presenter = new Presenter(viewModel, wizard.ConfigurationType);
                    view.Init(presenter);

                    UpdateControls();
                }
            }
        }

        public bool ValidateData()
        {
            // With the default option chosen the view is disabled, so validation passes without
            // checking it.
            if (!view.Enabled)
            {
                return true;
            }

            if (view.IsValid())
            {
                return true;
            }

            // The view reports the problem itself, and false rejects the data.
            view.ShowError();
            return false;
        }

        public void OnNextPage(CancelEventArgs e)
        {}

        public void OnPrevPage(CancelEventArgs e)
        {}

        public void OnWizardFinish(CancelEventArgs e)
        {}

        public void OnBeforeShow(CancelEventArgs e)
        {}

        /// <summary>
        /// The cast throws InvalidCastException if any other IWizard implementation is passed.
        /// </summary>
        public void SetData(IWizard iWizard)
        {
            wizard = (HomePageActionWizard)iWizard;
        }

        #endregion

        private void UpdateControls()
        {
            // The customized view is editable only while the customized option is checked.
            view.Enabled = useCustomizedRb.Checked;
            wizard.SetWizardButtons((int)WizardButtons.Next);
        }

        /// <summary>
        /// Display texts start empty because the settings hold only database ids. The limits become
        /// invariant-culture text, so 10 becomes "10" whatever the user's locale.
        /// </summary>
        static ViewModel Translate(ParametersSettings parameters)
        {
            return new ViewModel
                {
                    Mode = parameters.Mode,
                    ModeHideFromUI = parameters.ModeHideFromUI,

                    TargetDbId = parameters.TargetDbId,
                    TargetDbDisplay = string.Empty,
                    TargetDbHideFromUI = parameters.TargetDbHideFromUI,
                    TargetDbSelectOption = parameters.TargetDbSelectOption,

                    ArchiveDbId = parameters.ArchiveDbId,
                    ArchiveDbDisplay = string.Empty,
                    ArchiveDbHideFromUI = parameters.ArchiveDbHideFromUI,
                    ArchiveDbSelectOption = parameters.ArchiveDbSelectOption,

                    BadItemLimit = parameters.BadItemLimit.ToString(CultureInfo.InvariantCulture),
                    BadItemLimitHideFromUI = parameters.BadItemLimitHideFromUI,

                    LargeItemLimit = parameters.LargeItemLimit.ToString(CultureInfo.InvariantCulture),
                    LargeItemLimitHideFromUI = parameters.LargeItemLimitHideFromUI
                };
        }

        /// <summary>
        /// This is an instance method because the new settings object needs
        /// wizard.ConfigurationType. The display texts of the view model are not carried over.
        /// </summary>
        ParametersSettings Translate(IViewModel model)
        {
            return new ParametersSettings(wizard.ConfigurationType)
            {
                Mode = model.Mode,
                ModeHideFromUI = model.ModeHideFromUI,
                
                TargetDbId = model.TargetDbId,
                TargetDbHideFromUI = model.TargetDbHideFromUI,
                TargetDbSelectOption = model.TargetDbSelectOption,

                ArchiveDbId = model.ArchiveDbId,
                ArchiveDbHideFromUI = model.ArchiveDbHideFromUI,
                ArchiveDbSelectOption = model.ArchiveDbSelectOption,

                BadItemLimit = model.BadItemLimit,
                BadItemLimitHideFromUI = model.BadItemLimitHideFromUI,

                LargeItemLimit = model.LargeItemLimit,
                LargeItemLimitHideFromUI = model.LargeItemLimitHideFromUI,
            };
        }

        private void useDefaultRb_CheckedChanged(object sender, EventArgs e)
        {
            if (presenter != null)
            {
                presenter.UpdateModel();
            }
            UpdateControls();
        }

        /// <summary>
        /// Does the same work as useDefaultRb_CheckedChanged, so changing either button refreshes
        /// the model and the enabled state.
        /// </summary>
        private void useCustomizedRb_CheckedChanged(object sender, EventArgs e)
        {
            if (presenter != null)
            {
                presenter.UpdateModel();
            }
            UpdateControls();
        }
    }
}
