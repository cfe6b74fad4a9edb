/*
 * Edits how a home page action picks its target: the current user, one object given by DN, or
 * objects the user selects, optionally limited to a container and an LDAP filter. SetData must run
 * first; it stores the wizard and configures the three text boxes with the wizard's schema.
 * UpdateData(false) loads wizard values into the controls and refreshes their enabled state, and
 * UpdateData(true) writes the values back. ValidateData checks only the fields that the chosen
 * radio button uses. The three radio buttons and both restriction check boxes call UpdateControls
 * on click.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Daldalio.Adaxes.Web.UI.Configuration.Resources;    
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.WinForms.Common.Wizard;
    using Daldalio.Adaxes.WinForms.Common.Utils;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils;

    internal partial class CopyActionObjectSelectionPagePane : WizardPaneControl, IWizardPage
    {
        /// <summary>
        /// Set by SetData; UpdateData and UpdateControls read it, so SetData must run before either
        /// of them.
        /// </summary>
        private IHomePageActionWizard _wizard;

        #region IWizardPage Properties

        public string Title
        {
            get { return base.PageTitle; }
        }

        public string Subtitle
        {
            get { return base.PageSubtitle; }
        }

        #endregion

        public CopyActionObjectSelectionPagePane()
        {
            InitializeComponent();
        }

        private void UpdateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #region IWizardPage Members

        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // Radio buttons are exclusive, so at most one branch assigns; if none is checked,
                // TargetSelectionType keeps its earlier value.
                if (performOnCurrentUserRadioButton.Checked)
                {
                    _wizard.TargetSelectionType = TargetObjectSelectionType.CurrentUser;
                }
                if (viewSpecificADObjectRadioButton.Checked)
                {
                    _wizard.TargetSelectionType = TargetObjectSelectionType.SpecificObject;
                }
                if (performOnSelectedADObjectsRadioButton.Checked)
                {
                    _wizard.TargetSelectionType = TargetObjectSelectionType.SelectedObjects;
                }

                // All fields are written whichever option is selected, so values typed for an
                // unchosen option are still stored.
                _wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;
                // This page always turns off multiple selection and, below, clears any object-type
                // restriction, overwriting whatever the wizard held before.
                _wizard.AllowMultipleSelection = false;
                _wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
                _wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
                _wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                _wizard.AllowedObjectTypes.Clear();
                _wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                _wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
                // The mapping is inverted: ticking the pending-display box stores false, so the
                // search does not start automatically.
                _wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
            }
            else
            {
                switch (_wizard.TargetSelectionType)
                {
                    case TargetObjectSelectionType.CurrentUser:
                        performOnCurrentUserRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.SpecificObject:
                        viewSpecificADObjectRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.SelectedObjects:
                        performOnSelectedADObjectsRadioButton.Checked = true;
                        break;
                    // Any value outside the three known selection types stops loading with an
                    // exception.
                    default:
                        throw new Exception("Invalid state");
                }

                viewSpecificADObjectTextBox.Text = _wizard.TargetObjectSpecificDN;
                allowSelectingLocatedUnderOnlyCheckBox.Checked = _wizard.AllowSelectingUnderSpecificObjectOnly;
                specificOUTextBox.Text = _wizard.TargetObjectBaseContainerDn;
                allowSelectingObjectsMatchingFilterCheckBox.Checked = _wizard.AllowSelectingObjectsMatchingFilterOnly;
                specificLDAPFilterTextBox.Text = _wizard.TargetObjectSelectionFilter;
                allowPendingDisplayCheckBox.Checked = !_wizard.TargetObjectAutoStartSearch;
                // Runs after the values are loaded so that panel enabling matches the restored
                // check states.
                UpdateControls();
            }
        }

        /// <summary>
        /// Returns false at the first invalid field; with no radio button checked it falls through
        /// to true.
        /// </summary>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked)
            {
                return true;
            }
            else if (viewSpecificADObjectRadioButton.Checked)
            {
                return DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, Strings.UnspecifiedContainerDNMessage);
            }
            else if (performOnSelectedADObjectsRadioButton.Checked)
            {
                // The container DN is required only when the location restriction box is ticked;
                // short-circuit evaluation skips the DN check otherwise.
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked && !DNEditorValidator.Validate(specificOUTextBox.EditBox, Strings.UnspecifiedContainerDNMessage))
                {
                    return false;
                }
                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    // Whitespace-only input counts as empty: for example, "  " trims to length 0
                    // and shows the error balloon.
                    if (specificLDAPFilterTextBox.Text.Trim().Length == 0)
                    {
                        BalloonHelper.ShowBalloon(specificLDAPFilterTextBox, ToolTipIcon.Error,
                            Strings.UnspecifiedParameter, Strings.UnspecifiedLDAPFilterMessage);
                        return false;
                    }
                }
            }
            return true;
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

        /// <summary>
        /// The cast throws if the wizard is not an IHomePageActionWizard. The schema must already
        /// be available here, because the text boxes are configured with it immediately.
        /// </summary>
        public void SetData(IWizard wizard)
        {
            _wizard = (IHomePageActionWizard)wizard;

            viewSpecificADObjectTextBox.ConfigureAsSingleLine(_wizard.Schema);
            specificOUTextBox.ConfigureAsSingleLine(_wizard.Schema);
            specificLDAPFilterTextBox.ConfigureAsSingleLine(_wizard.Schema);
        }

        private void UpdateControls()
        {
            performOnCurrentUserRadioButton.Enabled = _wizard.CanPerformOnCurrentUser();

            // Each option's panel is enabled only while its radio button is checked, so inputs for
            // inactive options cannot be edited.
            performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
            viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

            // The nested panels are also gated by their own check boxes, and they stay disabled
            // through their parent while the selected-objects option is off.
            bool filterByLocationEnabled = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            allowSelectingLocatedUnderOnlyPanel.Enabled = filterByLocationEnabled;
            bool filterByObjectTypesEnabled = allowSelectingObjectsMatchingFilterCheckBox.Checked;
            allowSelectingObjectsMatchingFilterPanel.Enabled = filterByObjectTypesEnabled;

            // These are bit flags passed to SetWizardButtons: 1 is always set, plus 2 for the
            // listed action types or 4 for any other. Copy gives 3; any other type gives 5.
            int wizardButtons = 1;
            if (_wizard.ActionType.In(
                HomePageActionType.Modify,
                HomePageActionType.Move,
                HomePageActionType.Copy,
                HomePageActionType.AddToGroup,
                HomePageActionType.RemoveFromGroup,
                HomePageActionType.SendSms,
                HomePageActionType.ViewObjects))
            {
                wizardButtons |= 2;
            }
            else
            {
                wizardButtons |= 4;
            }
            _wizard.SetWizardButtons(wizardButtons);
        }

        #endregion
    }
}
