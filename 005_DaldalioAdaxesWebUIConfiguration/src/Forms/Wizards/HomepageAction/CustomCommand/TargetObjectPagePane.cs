/*
 * Provides a wizard page where the user picks how a custom command's target is chosen: the current
 * user, one fixed object by DN, or objects the user selects. Selection can be limited to a
 * container or an LDAP filter, and the page also sets multiple selection and whether the search
 * starts on its own. SetData must run first to store the wizard. UpdateData(false) configures the
 * editors and loads the wizard's values into the controls, and UpdateData(true) writes them back.
 * ValidateData checks only the fields that belong to the chosen mode, and UpdateControls, also run
 * on radio and check box clicks, enables matching panels and sets the wizard buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CustomCommand
{
    internal sealed partial class TargetObjectPagePane : WizardPaneControl, IWizardPage
    {
        public TargetObjectPagePane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Click handler for the three radio buttons and the two restriction check boxes, so the
        /// dependent panels are enabled or disabled on every click.
        /// </summary>
        private void UpdateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #region IWizardPage Members

        /// <summary>
        /// Set by SetData; every other member dereferences it, so SetData must be called before
        /// UpdateData, ValidateData or UpdateControls.
        /// </summary>
        private IHomePageActionWizard wizard;

        public string Title
        {
            get { return PageTitle; }
        }

        public string Subtitle
        {
            get { return PageSubtitle; }
        }

        /// <summary>
        /// Copies in one direction: true reads the controls into the wizard, false configures the
        /// editors and then loads the wizard's values into the controls.
        /// </summary>
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // The three radio buttons share one container, so at most one is checked; if none
                // is checked, TargetSelectionType keeps its previous value.
                if (performOnCurrentUserRadioButton.Checked) wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;
                if (viewSpecificADObjectRadioButton.Checked) wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;
                if (performOnSelectedADObjectsRadioButton.Checked) wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;
                

                // Every field is saved whatever mode is selected, so values typed into disabled
                // panels still reach the wizard.
                wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;
                wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;             
                wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
                wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
                
                // Type restriction is not offered on this page, so saving always turns it off and
                // empties the allowed type list.
                wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                wizard.AllowedObjectTypes.Clear();   

                wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
                // The check box is stored inverted: checked means the search does not start on its
                // own, so checked gives TargetObjectAutoStartSearch = false.
                wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;

            }           

            else
            { 
                // The editors are configured before their Text is assigned below, using the
                // wizard's object types for value references.
                viewSpecificADObjectTextBox.Configure(Config.CustomCommand(wizard.ConfigurationType, wizard.GetCustomCommandObjectType()), wizard.GetValRefObjectTypes(),
                    viewSpecificADObjectExamplesLinkButton);
                specificOUTextBox.Configure(Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), specificOUExamplesLinkButton);
                

                specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

                // Any value other than the three modes throws InvalidOperationException, so the
                // wizard must hold a valid mode before the page loads.
                switch (wizard.TargetSelectionType)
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
                        throw new InvalidOperationException("Invalid state");
                }

                viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;
                allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
                allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
                specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;
                allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
                specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;
                allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;
                // Runs after all values are loaded so the enabled states follow the loaded choices
                // rather than the designer defaults.
                UpdateControls();
            }
        }

        /// <summary>
        /// Stops at the first bad field, shows an error balloon on it and returns false; the
        /// current-user mode needs no input, and unchecked restrictions are skipped.
        /// </summary>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked)
                return true;
            if (viewSpecificADObjectRadioButton.Checked)
            {
                string dn = viewSpecificADObjectTextBox.EditBox.Text.Trim();
                // A result of -1 means no value reference error; otherwise the position is passed
                // to the balloon so it points at the bad spot.
                int Pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
                if (Pos > -1)
                {
                    BalloonHelper.Show(toolTip, viewSpecificADObjectTextBox.EditBox, ToolTipIcon.Error,
                                 Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, Pos);
                    return false;
                }
                // The value reference check runs first, so a reference error is reported before
                // any DN format or missing-value message.
                if (!DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components,
                                                Strings.UnspecifiedObjectDNMessage))
                    return false;
            }
            if (performOnSelectedADObjectsRadioButton.Checked)
            {
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
                {
                    string dn = specificOUTextBox.EditBox.Text.Trim();
                    int Pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
                    if (Pos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificOUTextBox.EditBox, ToolTipIcon.Error,
                                           Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, Pos);
                        return false;
                    }
                    if (!DNEditorValidator.Validate(specificOUTextBox.EditBox, components,
                                                    Strings.UnspecifiedContainerDNMessage))
                        return false;
                }
                
         
                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    // The text is trimmed, so a filter of only whitespace is reported as missing.
                    if (string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
                    {
                        BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox, components, ToolTipIcon.Error,
                                             Strings.UnspecifiedParameter,
                                             Strings.UnspecifiedLDAPFilterMessage);
                        return false;
                    }
                    string value = specificLDAPFilterTextBox.EditBox.Text.Trim();
                    int Pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(value);
                    if (Pos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificLDAPFilterTextBox.EditBox, ToolTipIcon.Error,
                                     Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, Pos);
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

        public void OnBeforeShow(CancelEventArgs e)
        {
        }


        /// <summary>
        /// The cast throws InvalidCastException if the wizard is not an IHomePageActionWizard.
        /// </summary>
        public void SetData(IWizard iWizard)
        {
            wizard = (IHomePageActionWizard)iWizard;
        }

        #endregion

        /// <summary>
        /// Only enables or disables controls from the current check states and the wizard's
        /// capabilities; no values are changed.
        /// </summary>
        private void UpdateControls()
        {
            performOnCurrentUserRadioButton.Enabled = (wizard.CanPerformOnCurrentUser());
            // The label is dimmed unless the current-user option is both allowed and selected.
            performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled && performOnCurrentUserRadioButton.Checked;

            performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
            viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;
            bool locatedUnderOnlyChecked = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            allowSelectingLocatedUnderOnlyPanel.Enabled = locatedUnderOnlyChecked;

            // When multiple objects are not supported the check box is disabled but keeps its
            // checked state, which UpdateData(true) still saves.
            bool canPerformOnMultipleObjects = wizard.CanPerformOnMultipleObjects();
            allowMultipeSelectionCheckBox.Enabled = canPerformOnMultipleObjects;
            allowMultipeSelectionLabel.Enabled = canPerformOnMultipleObjects;

            bool matchingFilterChecked = allowSelectingObjectsMatchingFilterCheckBox.Checked;
            allowSelectingObjectsMatchingFilterPanel.Enabled = matchingFilterChecked;

            // Back is always enabled and Finish is added for every action type; Next is never set
            // from this page.
            WizardButtons btns = WizardButtons.Back;
         
                if (HomePageActionType.CustomCommand == wizard.ActionType)
                {
                    btns |= WizardButtons.Finish;
                }
                else
                {
                    btns |= WizardButtons.Finish;
                }

            wizard.SetWizardButtons((int)btns);
        }
    }
}
