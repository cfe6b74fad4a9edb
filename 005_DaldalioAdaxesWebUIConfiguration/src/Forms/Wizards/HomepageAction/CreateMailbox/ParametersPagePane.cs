// The create mailbox parameters page of the home page action wizard, written after the move mailbox one
// (Lorverio HomepageAction/MoveMailbox/ParametersPagePane.cs) over the mailbox creation view.
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CreateMailbox
{
    using Settings.HomePage.CreateMailbox;

    internal partial class ParametersPagePane : WizardPaneControl, IWizardPage
    {
        /// <summary>
        /// Assigned in SetData; both branches of UpdateData dereference it, so SetData has to come
        /// first.
        /// </summary>
        private HomePageActionWizard wizard;
        private ViewModel viewModel;
        /// <summary>
        /// Null until the first load, which is why the radio button handlers check it; each load
        /// replaces it and the view model with new ones.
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

        /// <summary>
        /// Saving needs a presenter, so it relies on an earlier load having built one.
        /// </summary>
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                var data = Translate(presenter.Model);
                data.CopyTo(wizard.CreateMailboxParameters);
                // Set after CopyTo, so the radio button's state is what ends up in UseDefault.
                wizard.CreateMailboxParameters.UseDefault = useDefaultRb.Checked;
            }
            else
            {
                using (new WaitCursor())
                {
                    // Setting the radio buttons fires their CheckedChanged handlers, which on a
                    // first load find no presenter and only refresh the controls.
                    useDefaultRb.Checked = wizard.CreateMailboxParameters.UseDefault;
                    useCustomizedRb.Checked = !wizard.CreateMailboxParameters.UseDefault;

                    viewModel = Translate(wizard.CreateMailboxParameters);
                    // The presenter is bound to the wizard's configuration type and the view is
                    // initialised over it before the enabled state is refreshed.
                    presenter = new Presenter(viewModel, wizard.ConfigurationType);
                    view.Init(presenter);

                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// With default settings chosen the view is disabled and nothing is checked; otherwise the
        /// view validates itself and shows its own error on failure.
        /// </summary>
        public bool ValidateData()
        {
            if (!view.Enabled)
            {
                return true;
            }

            if (view.IsValid())
            {
                return true;
            }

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

        public void SetData(IWizard iWizard)
        {
            wizard = (HomePageActionWizard)iWizard;
        }

        #endregion

        /// <summary>
        /// The view is editable only while the customized option is selected, and Next is the only
        /// wizard button offered.
        /// </summary>
        private void UpdateControls()
        {
            view.Enabled = useCustomizedRb.Checked;
            wizard.SetWizardButtons((int)WizardButtons.Next);
        }

        /// <summary>
        /// The display text starts empty; the presenter fills it from the selection.
        /// </summary>
        static ViewModel Translate(ParametersSettings parameters)
        {
            return new ViewModel
                {
                    Alias = parameters.Alias,
                    AliasHideFromUI = parameters.AliasHideFromUI,
                    AliasUseValue = parameters.AliasUseValue,

                    TargetDbId = parameters.TargetDbId,
                    TargetDbDisplay = string.Empty,
                    TargetDbHideFromUI = parameters.TargetDbHideFromUI,
                    TargetDbSelectOption = parameters.TargetDbSelectOption,
                    TargetDbUseValue = parameters.TargetDbUseValue,
                };
        }

        /// <summary>
        /// The inverse of the other Translate: the display text is not carried back, and the result
        /// is tied to the wizard's configuration type.
        /// </summary>
        ParametersSettings Translate(IViewModel model)
        {
            return new ParametersSettings(wizard.ConfigurationType)
            {
                Alias = model.Alias,
                AliasHideFromUI = model.AliasHideFromUI,
                AliasUseValue = model.AliasUseValue,

                TargetDbId = model.TargetDbId,
                TargetDbHideFromUI = model.TargetDbHideFromUI,
                TargetDbSelectOption = model.TargetDbSelectOption,
                TargetDbUseValue = model.TargetDbUseValue,
            };
        }

        /// <summary>
        /// Switching between the two radio buttons runs both handlers, one for the button losing
        /// its check and one for the button gaining it.
        /// </summary>
        private void useDefaultRb_CheckedChanged(object sender, EventArgs e)
        {
            if (presenter != null)
            {
                presenter.UpdateModel();
            }
            UpdateControls();
        }

        /// <summary>
        /// Same steps as the default button's handler: update the presenter's model if one exists,
        /// then refresh the enabled state.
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
