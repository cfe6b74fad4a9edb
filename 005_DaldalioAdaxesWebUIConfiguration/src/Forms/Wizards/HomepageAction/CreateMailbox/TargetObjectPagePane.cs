/*
 * Edits how a homepage action picks its target object and copies those choices between the
 * controls and the wizard object. SetData must run first, because UpdateData, ValidateData and
 * UpdateControls all read the stored wizard. UpdateData(false) loads the wizard's values into the
 * controls, sets up the DN and filter text boxes, then calls UpdateControls; UpdateData(true)
 * writes the controls back. ValidateData checks only the inputs under the checked radio button.
 * The designer's Click handlers re-run UpdateControls, so the panels and wizard buttons follow
 * each change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CreateMailbox
{
	sealed partial class TargetObjectPagePane : WizardPaneControl, IWizardPage
	{
		/// <summary>
		/// Stays null until SetData runs, so calling any member that reads it before then throws
		/// NullReferenceException.
		/// </summary>
		private IHomePageActionWizard wizard;

		public TargetObjectPagePane()
		{
			InitializeComponent();
		}

		//Handle all the check box and radio button clicks
		private void UpdateControlsEvent(object sender, EventArgs e)
		{
			// The designer wires this to the Click of all three radio buttons and of the
			// located-under and matching-filter check boxes; the multiple-selection and
			// pending-display check boxes are not wired to it.
			UpdateControls();
		}

		#region IWizardPage Members

		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				// These are three separate ifs, not else-ifs; the radio buttons share one parent,
				// so at most one is checked, and if none is, TargetSelectionType keeps its earlier
				// value.
				if (performOnCurrentUserRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;

				if (viewSpecificADObjectRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;

				if (performOnSelectedADObjectsRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;

                // The DN, container and filter texts are saved even when their option is off, so
                // the load branch can show them again if the user switches back.
                wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;

                wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;
                wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
                wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;

                // This page offers no object-type choice, so every save turns the type restriction
                // off and empties the allowed-type list.
                wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                wizard.AllowedObjectTypes.Clear();

                wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
                wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;

                // The check box means the opposite of the stored flag: checked pending display
                // stores false for auto-start search, and the load branch applies the same
                // inversion.
                wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
			}
			else
			{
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
					// An enum value outside the three handled cases throws, rather than leaving
					// every radio button unchecked.
					default: throw new InvalidOperationException("Invalid state");
				}

                // Each load call sets up the box's DN search, value-reference object types and
                // examples link before its Text is assigned below; this search config is given the
                // literal "user".
                viewSpecificADObjectTextBox.Configure(
                    Dialogs.SearchDn.Config.TargetObjectDn(wizard.ConfigurationType, "user"), 
                    wizard.GetValRefObjectTypes(), 
                    viewSpecificADObjectExamplesLinkButton
                    );

                specificOUTextBox.Configure(
                    Dialogs.SearchDn.Config.ContainerDn(wizard.ConfigurationType), 
                    wizard.GetValRefObjectTypes(),
                    specificOUExamplesLinkButton
                    );

                specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());
				viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;

                allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
                allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
                specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;

                allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
                specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;

                allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;

                // Runs after all values are loaded, so the panel enabled states and the wizard
                // buttons match the restored choices.
                UpdateControls();
			}
		}

		public bool ValidateData()
		{
			// Acting on the current user needs no further input, so validation passes at once.
			if (performOnCurrentUserRadioButton.Checked)
			{
				return true;
			}

			if (viewSpecificADObjectRadioButton.Checked)
			{
                // The value-reference check runs before the DN check; a result above -1 is the
                // position of the first bad reference, which the balloon uses, while -1 means none
                // was found.
                string dn = viewSpecificADObjectTextBox.EditBox.Text.Trim();
                int refErrPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
                if (refErrPos > -1)
                {
                    BalloonHelper.Show(toolTip, viewSpecificADObjectTextBox.EditBox, ToolTipIcon.Error
                        , Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, refErrPos);
                    return false;
                }

                if (!DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components, Strings.UnspecifiedObjectDNMessage))
                    return false;
			}

			// Both sub-options are optional; with neither checked this branch adds no checks and
			// the method returns true.
			if (performOnSelectedADObjectsRadioButton.Checked)
			{
				if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
				{
					string dn = specificOUTextBox.EditBox.Text.Trim();
                    int refErrPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
                    if (refErrPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificOUTextBox.EditBox, ToolTipIcon.Error
                            , Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, refErrPos);
                        return false;
                    }

                    if (!DNEditorValidator.Validate(specificOUTextBox.EditBox, components, Strings.UnspecifiedContainerDNMessage))
                        return false;
				}

				if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
				{
					// A filter of only spaces trims to empty and is rejected with the
					// unspecified-filter balloon before any reference check.
					if (string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
					{
                        BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox,
                            components, 
                            ToolTipIcon.Error,
							Strings.UnspecifiedParameter, 
                            Strings.UnspecifiedLDAPFilterMessage);

						return false;
					}

                    string filter = specificLDAPFilterTextBox.EditBox.Text.Trim();
                    int refErrPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(filter);
                    if (refErrPos > -1)
                    {
                        BalloonHelper.Show(toolTip, specificLDAPFilterTextBox.EditBox, ToolTipIcon.Error
                            , Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, refErrPos);
                        return false;
                    }
				}
			}

			return true;
		}

		/// <summary>
		/// These wizard hooks do nothing for this page.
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

		public void SetData(IWizard iWizard)
		{
			wizard = (IHomePageActionWizard)iWizard;
		}

		private void UpdateControls()
		{
            // The current-user label is enabled only when its radio button is both enabled and
            // checked.
            performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
            performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled &&
                performOnCurrentUserRadioButton.Checked;

			performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
			viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

            bool allowSelectingLocatedUnderOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
            allowSelectingLocatedUnderOnlyPanel.Enabled = allowSelectingLocatedUnderOnly;

            // These follow the wizard's capability, not the radio state, but they sit inside
            // performOnSelectedADObjectsPanel, so they still look disabled whenever that panel is
            // disabled.
            bool canPerformOnMultiple = wizard.CanPerformOnMultipleObjects();
            allowMultipeSelectionCheckBox.Enabled = canPerformOnMultiple;
            allowMultipeSelectionLabel.Enabled = canPerformOnMultiple;

            bool allowSelectingObjectsMatchingFilter = allowSelectingObjectsMatchingFilterCheckBox.Checked;
            allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilter;
            
            // Back is always offered. A CreateMailbox action gets Finish, and any other action
            // type gets Next.
            WizardButtons wizardButtons = WizardButtons.Back;

			if (HomePageActionType.CreateMailbox == wizard.ActionType)
			{
                wizardButtons |= WizardButtons.Finish;
            }
			else
			{
                wizardButtons |= WizardButtons.Next;
            }

            // The flags are combined and cast to int, so a CreateMailbox action passes Back|Finish
            // and any other action passes Back|Next.
            wizard.SetWizardButtons((int)wizardButtons);
        }
		#endregion
	}
}
