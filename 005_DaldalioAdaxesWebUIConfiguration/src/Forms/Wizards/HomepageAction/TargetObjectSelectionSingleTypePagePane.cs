/*
 * Lets the user choose how a home page action finds its target object: the current user, one
 * specific object given by DN, or objects the user picks, optionally limited to a container and an
 * LDAP filter. SetData must run first, because UpdateData and UpdateControls read the stored
 * wizard. UpdateData(false) loads the wizard's settings into the controls and configures the DN
 * and filter boxes; UpdateData(true) writes them back. ValidateData checks only the fields that
 * belong to the selected option, and UpdateControls enables panels and picks the wizard buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    /// <summary>Target object selection wizard page.</summary>
    internal sealed partial class TargetObjectSelectionSingleTypePagePane : WizardPaneControl,IWizardPage
    {
        #region Class attributes.
        /// <summary>Wizard this page is used in.</summary>
        IHomePageActionWizard wizard;
        #endregion
         
        #region IWizardPage Members

        /// <inheritdoc/>
        public string Title { get { return PageTitle; } }

        /// <inheritdoc/>
        public string Subtitle { get { return PageSubtitle; } }

        #endregion
 
        #region Class constructor.
        /// <summary>
        /// Initializes a new instance of the TargetObjectSelectionSingleTypePagePane class.
        /// </summary>
        public TargetObjectSelectionSingleTypePagePane()
        {
            InitializeComponent();
        }
        #endregion

        #region Event handlers.

        /// <summary>Handles "Click" event.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void UpdateControlsEvent(object sender, EventArgs e)
        {
            // The designer wires every radio button and both restricting check boxes to this
            // handler, so panel states and wizard buttons refresh after each click.
            UpdateControls();
        }

        #endregion

        #region IWizardPage Members

        /// <inheritdoc/>
        public void UpdateData(bool fromControls)
        {
            // True copies control values into the wizard; false loads the wizard's values into the
            // controls.
            if (fromControls)
            {
                // The three radio buttons share one parent, so at most one is checked; if none is,
                // TargetSelectionType keeps its previous value.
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

                // The DN, container and filter texts are saved whatever option is selected, so
                // values typed under an inactive option survive in the wizard.
                wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;

                // should never be true until we change the UI
                wizard.AllowMultipleSelection = false;
                wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
                wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;

                // actually, this won't be true until we change the UI either
                wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                // The type list is emptied because type restriction is forced off just above.
                wizard.AllowedObjectTypes.Clear();
                // Pending display is stored inverted: a ticked box means the search does not start
                // automatically.
                wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;

                //when pending display is disabled, autostart search
                wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
            }
            else
            {
                // Only the three known selection types are accepted; any other value throws, so
                // the wizard must hold a valid type before this page loads.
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

                // The text boxes are configured before their text is assigned; the DN search
                // settings depend on the wizard's configuration type and action object type.
                viewSpecificADObjectTextBox.Configure(
                    Dialogs.SearchDn.Config.TargetObjectDn(wizard.ConfigurationType, wizard.ActionObjectType),
                    wizard.GetValRefObjectTypes(),
                    viewSpecificADObjectExamplesLinkButton);

                specificOUTextBox.Configure(Dialogs.SearchDn.Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), specificOUExamplesLinkButton);

                specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

                viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;
                allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
                specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;
                allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
                specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;

                //when autostart search is disabled, allow pending display
                allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;
                // Runs last because it reads the radio and check box states set above.
                UpdateControls();
            }
        }

        /// <summary>
        /// Stops at the first invalid field, shows an error balloon on it and returns false; the
        /// current-user option needs no input and passes at once.
        /// </summary>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked)
            {
                return true;
            }

            if (viewSpecificADObjectRadioButton.Checked)
            {
                // Value references are checked on the trimmed text first; a result above -1 is the
                // position of the first bad reference, which the balloon uses to point at it.
                string targetObjectDnText = viewSpecificADObjectTextBox.EditBox.Text.Trim();
                int firstErrorPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(targetObjectDnText);
                if (firstErrorPos > -1)
                {
                    BalloonHelper.Show(
                        this.toolTip,
                        viewSpecificADObjectTextBox.EditBox,
                        ToolTipIcon.Error,
                        Strings.InvalidValueRefTitle,
                        Strings.InvalidValueRefText,
                        firstErrorPos);
                    return false;
                }
                // Only once the references are well formed is the DN itself validated, with the
                // unspecified-DN message for an empty box.
                if (!DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox,
                    this.components,
                    Strings.UnspecifiedObjectDNMessage))
                    return false;
            }

            // Each restriction is checked only when its box is ticked, so an empty container DN
            // with the container box unticked still passes.
            if (performOnSelectedADObjectsRadioButton.Checked)
            {
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
                {
                    if (!DNEditorValidator.Validate(specificOUTextBox.EditBox,
                        this.components,
                        Strings.UnspecifiedContainerDNMessage))
                        return false;
                }

                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    string selectionFilterText = specificLDAPFilterTextBox.Text;
                    // A filter of only spaces counts as empty, but the reference check below works
                    // on the untrimmed text, so the error position matches the text shown in the
                    // box.
                    if (string.IsNullOrEmpty(selectionFilterText.Trim()))
                    {
                        BalloonHelper.ShowBalloon(
                            specificLDAPFilterTextBox,
                            this.components,
                            ToolTipIcon.Error,
                            Strings.UnspecifiedParameter,
                            Strings.UnspecifiedLDAPFilterMessage);
                        return false;
                    }

                    int firstErrorPos = DNEditorValidator.GetFirstValueRefErrorPos(selectionFilterText);
                    if (firstErrorPos > -1)
                    {
                        BalloonHelper.ShowBalloon(
                            specificLDAPFilterTextBox.EditBox,
                            this.components,
                            ToolTipIcon.Error,
                            Strings.InvalidValueRefTitle,
                            Strings.InvalidValueRefText,
                            firstErrorPos);
                        return false;
                    }
                }

            }
            // Also reached when no radio button is checked.
            return true;
        }

        /// <summary>
        /// The navigation hooks do nothing; all data transfer between page and wizard goes through
        /// UpdateData.
        /// </summary>
        public void OnNextPage(CancelEventArgs e)
        {
            //no action required as page is independed from other page controls
        }

        public void OnPrevPage(CancelEventArgs e)
        {
            //no action required as page is independed from other page controls
        }

        public void OnWizardFinish(CancelEventArgs e)
        {
            //no action required as page is independed from other page controls
        }

        public void OnBeforeShow(CancelEventArgs e)
        {
        }

        public void SetData(IWizard iWizard)
        {
            // The cast throws if the wizard is not an IHomePageActionWizard.
            wizard = (IHomePageActionWizard)iWizard;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Updates pages controls state.
        /// </summary>
        private void UpdateControls()
        {
            // The current-user option depends on the wizard; its grey explanatory label is enabled
            // only when that option is both available and selected.
            performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
            performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled && performOnCurrentUserRadioButton.Checked;
            // Panels of unselected options are disabled rather than cleared, so their values
            // remain.
            performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
            viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

            bool ouCheckBoxChecked = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            // Each restriction's input panel follows its check box, so unticking greys out the
            // container DN or filter field.
            allowSelectingLocatedUnderOnlyPanel.Enabled = ouCheckBoxChecked;

            bool ldapCheckBoxChecked = allowSelectingObjectsMatchingFilterCheckBox.Checked;
            allowSelectingObjectsMatchingFilterPanel.Enabled = ldapCheckBoxChecked;

            // Back is always offered; buttons are combined as bit flags, e.g. a Copy action gives
            // Back | Next.
            int availableButtons = (int) WizardButtons.Back;

            // The listed action types continue to further pages and get Next; any other action
            // type gets Finish instead.
            if (wizard.ActionType.In(
                HomePageActionType.Modify,
                HomePageActionType.Move,
                HomePageActionType.Copy,
                HomePageActionType.AddToGroup,
                HomePageActionType.RemoveFromGroup,
                HomePageActionType.SendSms,
                HomePageActionType.ViewObjects,
                HomePageActionType.CreateMailbox,
                HomePageActionType.MoveMailbox))
            {
                availableButtons |= (int)WizardButtons.Next;
            }
            else
            {
                availableButtons |= (int)WizardButtons.Finish;
            }

            wizard.SetWizardButtons(availableButtons);
        }
#endregion 
    }
}
