/*
 * Wizard pane where the user picks the target of a home page action: the current user, one fixed
 * object given by DN, or objects the user selects, optionally restricted to a container and an
 * LDAP filter. SetData must run first, since UpdateData, ValidateData's callers and UpdateControls
 * all read the wizard it stores. UpdateData(false) configures the value-reference text boxes,
 * copies wizard state into the controls and refreshes enabling. UpdateData(true) writes control
 * state back. ValidateData checks only the inputs of the checked option. UpdateControls, triggered
 * by clicks through UpdateControlsEvent, enables panels and sets the wizard buttons.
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


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base
{
    internal sealed partial class TargetObjectMSPagePane :
        WizardPaneControl,
        IWizardPage
    {
        /// <summary>
        /// Assigned only in SetData and null before that, so every member here that reads it needs
        /// SetData to have been called.
        /// </summary>
        IHomePageActionWizard wizard;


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


        #region Constructors

        public TargetObjectMSPagePane()
        {
            InitializeComponent();
        }

        #endregion


        #region Control event handling

        /// <summary>
        /// The designer wires this to the Click events of the three radio buttons and of the
        /// container and filter checkboxes, so enabling follows each user click.
        /// </summary>
        void UpdateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }


        #endregion


        #region Data handling

        /// <summary>
        /// With fromControls true it copies control state into the wizard and returns early; with
        /// false it loads the wizard into the controls and then refreshes enabling.
        /// </summary>
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                // These checks are independent; if no radio button is checked, TargetSelectionType
                // keeps whatever value it had.
                if (performOnCurrentUserRadioButton.Checked)
                {
                    wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;
                }
                if (viewSpecificADObjectRadioButton.Checked)
                {
                    wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;
                }
                if (performOnSelectedADObjectsRadioButton.Checked)
                {
                    wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;
                }

                // The DN, container and filter texts are saved even when their option is off, so
                // their values come back if the user switches to that option again.
                wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;

                wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;

                wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;

                wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
                // This page always drops any object type restriction, whatever the wizard held
                // before.
                wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                wizard.AllowedObjectTypes.Clear();

                wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;

                // The checkbox is the inverse of auto-start: checked means the search does not
                // start on its own.
                wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;

                return;
            }
            
            // Each load from the wizard configures the three text boxes before their Text is
            // assigned below.
            viewSpecificADObjectTextBox.Configure(
                GetDataForSpecificDN(wizard), wizard.GetValRefObjectTypes(), viewSpecificADObjectExamplesLinkButton);
            specificOUTextBox.Configure(
                Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), specificOUExamplesLinkButton);
            specificLDAPFilterTextBox.ConfigureAsSingleLine(
                wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());
            
            // Any other enum value throws, so the wizard must already hold one of these three
            // selection types.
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

            // Loading values here does not go through UpdateControlsEvent, so enabling is
            // refreshed explicitly to match the values just set.
            UpdateControls();            
        }

        /// <summary>
        /// The category starts as "user" and both listed action types also set "user", so every
        /// action type gets "user".
        /// </summary>
        static DialogData GetDataForSpecificDN(IHomePageActionWizard wizardArg)
        {
            string targetObjectCategory = "user";
            switch (wizardArg.ActionType)
            {
                case HomePageActionType.ResetPassword:
                case HomePageActionType.UnlockAccount:
                    targetObjectCategory = "user";
                    break;
            }

            return Config.TargetObjectDn(wizardArg.ConfigurationType, targetObjectCategory);
        }

      
        /// <summary>
        /// Current user always passes. Otherwise the first failing input gets an error balloon and
        /// false is returned.
        /// </summary>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked)
            {
                return true;
            }


            if (viewSpecificADObjectRadioButton.Checked)
            {
                string spec = viewSpecificADObjectTextBox.EditBox.Text.Trim();
                // A result of -1 means no value reference error; any other position is passed to
                // the balloon to mark the error. The syntax check runs before the DN validator.
                int errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(spec);
                if (errPos > -1)
                {
                    BalloonHelper.Show(toolTip, viewSpecificADObjectTextBox.EditBox, ToolTipIcon.Error,
                                       Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                    return false;
                }

                if (!DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components,
                    Strings.UnspecifiedObjectDNMessage))
                {
                    return false;
                }
            }


            // The multiple-selection and pending-display checkboxes have no input to check.
            if (performOnSelectedADObjectsRadioButton.Checked)
            {
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
                {
                    string spec = specificOUTextBox.EditBox.Text.Trim();
                    int errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(spec);
                    if (errPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificOUTextBox.EditBox, ToolTipIcon.Error,
                                           Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                        return false;
                    }

                    if (!DNEditorValidator.Validate(specificOUTextBox.EditBox, components,
                        Strings.UnspecifiedContainerDNMessage))
                    {
                        return false;
                    }
                }

                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    // A whitespace-only filter counts as empty and is reported before the value
                    // reference check.
                    if (String.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
                    {
                        BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox, components, ToolTipIcon.Error,
                                                  Strings.UnspecifiedParameter,
                                                  Strings.UnspecifiedLDAPFilterMessage);
                        return false;
                    }

                    string spec = specificLDAPFilterTextBox.EditBox.Text.Trim();
                    int errPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(spec);
                    if (errPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificLDAPFilterTextBox.EditBox, ToolTipIcon.Error,
                                           Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errPos);
                        return false;
                    }
                }


            }

            return true;
        }

        #endregion


        #region IWizardPage Members

        /// <summary>
        /// The next button is about to be pressed.
        /// </summary>
        /// <param name="e">EventArgs</param>
        public void OnNextPage(CancelEventArgs e)
        {
        }


        /// <summary>
        /// The back button is about to be pressed.
        /// </summary>
        /// <param name="e">EventArgs</param>
        public void OnPrevPage(CancelEventArgs e)
        {
        }


        /// <summary>
        /// The finish button is about to be pressed.
        /// </summary>
        /// <param name="e">EventArgs</param>
        public void OnWizardFinish(CancelEventArgs e)
        {
        }


        /// <summary>
        /// This and the other IWizardPage hooks are empty, so the page never cancels navigation,
        /// finishing or showing.
        /// </summary>
        public void OnBeforeShow(CancelEventArgs e)
        {
        }


        /// <summary>
        /// Sets the wizard of the page.
        /// </summary>
        /// <param name="iWizard">The wizard to be set.</param>
        public void SetData(IWizard iWizard)
        {
            // The cast throws InvalidCastException if the wizard does not implement
            // IHomePageActionWizard.
            wizard = (IHomePageActionWizard)iWizard;
        }


        #endregion


        #region Utilities (private)

        void UpdateControls()
        {
            performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
            // The label is enabled only when its radio button is both available and selected.
            performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled && performOnCurrentUserRadioButton.Checked;

            // The container and filter panels sit inside this panel, so while it is disabled they
            // are disabled too, whatever their own Enabled value.
            performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
            viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

            bool allowAllTheOthersControlsOfGorup = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            allowSelectingLocatedUnderOnlyPanel.Enabled = allowAllTheOthersControlsOfGorup;

            // Multiple selection depends only on the wizard's capability, not on which checkboxes
            // are checked.
            bool canSelectMultile = wizard.CanPerformOnMultipleObjects();
            allowMultipeSelectionCheckBox.Enabled = canSelectMultile;
            allowMultipeSelectionLabel.Enabled = canSelectMultile;
            
            allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilterCheckBox.Checked;

            // Buttons are recomputed on every refresh, including after each click.
            WizardButtons newButtons = GetButtons(wizard);
            // The flags are passed as an int.
            wizard.SetWizardButtons((int)newButtons);            
        }

        /// <summary>
        /// Back is always present. ResetPassword adds Next and UnlockAccount adds Finish. For
        /// example, UnlockAccount gives Back | Finish, and any other action type gets Back alone.
        /// </summary>
        static WizardButtons GetButtons(IHomePageActionWizard wizardArg)
        {
            WizardButtons newButtons = WizardButtons.Back;
            
            switch (wizardArg.ActionType)
            {
                case HomePageActionType.ResetPassword:
                    newButtons |= WizardButtons.Next;
                    break;
                
                case HomePageActionType.UnlockAccount:
                    newButtons |= WizardButtons.Finish;
                    break;
            }

            return newButtons;
        }
        #endregion

    }
}
