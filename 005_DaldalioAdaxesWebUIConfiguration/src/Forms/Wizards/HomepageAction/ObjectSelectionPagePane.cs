/*
 * Wizard page where the user chooses which directory object a home page action targets: the
 * current user, one fixed object given by DN, or objects the user picks, optionally limited to a
 * container and an LDAP filter. SetData stores the wizard and configures the three text boxes with
 * the service schema. It must run before UpdateData or UpdateControls, because both read the
 * wizard. UpdateData copies state between the controls and the wizard's properties in either
 * direction, and ValidateData checks only the inputs the chosen option uses. UpdateControls runs
 * after loading and on each radio button or check box click; it enables the matching panels and
 * sets the wizard buttons.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Linq;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    [ExcludeFromCodeCoverage]
    internal partial class ObjectSelectionPagePane : WizardPaneControl, IWizardPage
    {
        /// <summary>
        /// Set by SetData and null until then, so every member that reads it needs SetData to have
        /// run first.
        /// </summary>
        private IHomePageActionWizard _wizard;

        #region Properties

        public string Title
        {
            get { return PageTitle; }
        }

        public string Subtitle
        {
            get { return PageSubtitle; }
        }

        #endregion

        #region Constructor

        public ObjectSelectionPagePane()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void UpdateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }
        #endregion

        #region IWizardPage Members
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // The radio buttons share one parent, so at most one is checked; if none is,
                // TargetSelectionType keeps its previous value.
                if (performOnCurrentUserRadioButton.Checked) _wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;

                if (viewSpecificADObjectRadioButton.Checked) _wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;

                if (performOnSelectedADObjectsRadioButton.Checked) _wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;

                // Every text box is saved whichever option is chosen, so text typed for an unused
                // option is still kept in the wizard.
                _wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;

                // This page never offers multiple selection or a type restriction, so both are
                // reset on every save and any stored object types are cleared.
                _wizard.AllowMultipleSelection = false;

                _wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
                _wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;


                _wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                _wizard.AllowedObjectTypes.Clear();

                _wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                _wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
                // The check box makes results wait for the user to start a search, so its value is
                // stored inverted: checked gives TargetObjectAutoStartSearch false.
                _wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
            }
            else //update controls from data
            {
                switch (_wizard.TargetSelectionType)
                {
                    case TargetObjectSelectionType.SelectSelf:
                        performOnCurrentUserRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.SelectSpecificObject:
                        viewSpecificADObjectRadioButton.Checked = true;
                        break;
                    case TargetObjectSelectionType.AllowUserSelectObject:
                        performOnSelectedADObjectsRadioButton.Checked = true;
                        break;
                    default:
                        // A TargetSelectionType other than the three known values stops loading
                        // with an exception before any text box is filled.
                        throw new Exception("Invalid state");
                }

                viewSpecificADObjectTextBox.Text = _wizard.TargetObjectSpecificDN;

                allowSelectingLocatedUnderOnlyCheckBox.Checked = _wizard.AllowSelectingUnderSpecificObjectOnly;
                specificOUTextBox.Text = _wizard.TargetObjectBaseContainerDn;

                allowSelectingObjectsMatchingFilterCheckBox.Checked = _wizard.AllowSelectingObjectsMatchingFilterOnly;
                specificLDAPFilterTextBox.Text = _wizard.TargetObjectSelectionFilter;
                allowPendingDisplayCheckBox.Checked = !_wizard.TargetObjectAutoStartSearch;

                // Setting Checked from code does not raise the Click events that normally call
                // UpdateControls, so the panels and buttons are refreshed here.
                UpdateControls();
            }
        }

        /// <summary>
        /// Returns false at the first failing check. The current-user option needs no input, so it
        /// is accepted at once.
        /// </summary>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked) return true;

            if (viewSpecificADObjectRadioButton.Checked && !DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, Strings.UnspecifiedContainerDNMessage)) return false;

            if (performOnSelectedADObjectsRadioButton.Checked)
            {
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked && !DNEditorValidator.Validate(specificOUTextBox.EditBox, Strings.UnspecifiedContainerDNMessage)) return false;

                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    // A filter made only of whitespace counts as empty, but the text itself is
                    // saved untrimmed.
                    if (string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
                    {
                        BalloonHelper.ShowBalloon(
                            specificLDAPFilterTextBox,
                            ToolTipIcon.Error,
                            Strings.UnspecifiedParameter,
                            Strings.UnspecifiedLDAPFilterMessage
                        );
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The navigation and show hooks do nothing on this page.
        /// </summary>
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

        public void SetData(IWizard wizard)
        {
            _wizard = (IHomePageActionWizard) wizard;
            // All three boxes are set up as single-line editors using the schema that
            // GetSchemaOrDefault returns from the wizard's service.
            viewSpecificADObjectTextBox.ConfigureAsSingleLine(_wizard.AdmService.GetSchemaOrDefault());
            specificOUTextBox.ConfigureAsSingleLine(_wizard.AdmService.GetSchemaOrDefault());
            specificLDAPFilterTextBox.ConfigureAsSingleLine(_wizard.AdmService.GetSchemaOrDefault());
        }
        #endregion

        private void UpdateControls()
        {
            // This only enables or disables the current-user option; it does not uncheck it when
            // disabled.
            performOnCurrentUserRadioButton.Enabled = _wizard.CanPerformOnCurrentUser();

            performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
            viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;
            allowSelectingLocatedUnderOnlyPanel.Enabled = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilterCheckBox.Checked;

            // Finish is always offered. Next is added only for the listed action types, so Move,
            // for example, gets Finish plus Next, while other types show Finish alone.
            var buttonsToShow = WizardButtons.Finish;

            if (_wizard.ActionType.In(
                HomePageActionType.Modify, 
                HomePageActionType.Move, 
                HomePageActionType.Copy,
                HomePageActionType.AddToGroup,
                HomePageActionType.RemoveFromGroup,
                HomePageActionType.SendSms,
                HomePageActionType.ViewObjects))
            {
                buttonsToShow |= WizardButtons.Next;
            }
            else
            {
                buttonsToShow |= WizardButtons.None;
            }

            _wizard.SetWizardButtons((int)buttonsToShow);
        }
    }
}
