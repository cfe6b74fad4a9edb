/*
 * Lets the user choose the action's target: the current user, one specific object given by DN, or
 * objects the user picks, optionally limited to a base container and an LDAP filter.
 * UpdateData(false) checks the radio button for wizard.TargetSelectionType, configures the three
 * value-reference text boxes, fills them from the wizard, then calls UpdateControls to enable only
 * the panels of the chosen options. UpdateData(true) writes everything back, and ValidateData
 * checks only the inputs of the options that are selected. Each radio button and both restriction
 * checkboxes call UpdateControlsEvent when clicked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties
{
	internal sealed partial class TargetObjectPagePane : WizardPaneControl, IWizardPage
	{
		/// <summary>
		/// Assigned by SetData; must be set before UpdateData or UpdateControls runs.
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

		public TargetObjectPagePane()
		{
			InitializeComponent();
		}

		private void UpdateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				// The radio buttons are mutually exclusive, so at most one of these three branches
				// sets the type; if none is checked the wizard keeps its earlier value.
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

				// Texts and flags are saved whatever option is chosen, so input under an
				// unselected option is kept for later.
				wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;

				// Multiple selection and object-type restrictions are always switched off, and the
				// allowed types list is emptied.
				wizard.AllowMultipleSelection = false;
				wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
				wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
				wizard.AllowedObjectTypes.Clear();
				wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
				wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
				// Stored inverted: a checked box gives TargetObjectAutoStartSearch = false.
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
					default:
						// Any selection type other than the three handled stops loading with an
						// exception.
						throw new InvalidOperationException("Invalid state");
				}

				// The boxes are configured before their Text is assigned; the specific-object box
				// uses "user" as the object type, and each DN box is linked to its own examples
				// link button.
				viewSpecificADObjectTextBox.Configure(Config.TargetObjectDn(wizard.ConfigurationType,
					"user"), wizard.GetValRefObjectTypes(), viewSpecificADObjectExamplesLinkButton);

				specificOUTextBox.Configure(Config.ContainerDn(wizard.ConfigurationType),
					wizard.GetValRefObjectTypes(), specificOUExamplesLinkButton);

				specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

				viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;

				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
				specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;

				allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
				specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;
				allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;
				UpdateControls();
			}
		}

		public bool ValidateData()
		{
			if (performOnCurrentUserRadioButton.Checked)
			{
				return true; // no edit to check
			}

			// Only the specific DN is checked here; on success control falls through to the final
			// return true.
			if (viewSpecificADObjectRadioButton.Checked)
			{
				// check entered data
				if (!DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components,
					Strings.UnspecifiedObjectDNMessage))
				{
					return false;
				}
			}
			
			if (performOnSelectedADObjectsRadioButton.Checked)
			{
				if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
				{
					// check entered data
					if (!DNEditorValidator.Validate(specificOUTextBox.EditBox, components,
						Strings.UnspecifiedContainerDNMessage))
					{
						return false;
					}
				}

				if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
				{
					// check filter
					var filterString = specificLDAPFilterTextBox.Text;

					// A whitespace-only filter counts as empty: "  " trims to "" and the
					// missing-filter balloon is shown.
					if (string.IsNullOrEmpty(filterString.Trim()))
					{
						BalloonHelper.ShowBalloon(specificLDAPFilterTextBox, components, ToolTipIcon.Error,
							Strings.UnspecifiedParameter, Strings.UnspecifiedLDAPFilterMessage);
						return false;
					}
					else
					{
						// check that all valuerefs are correct if any
						var defectPos = DNEditorValidator.GetFirstValueRefErrorPos(filterString);

						// A position of -1 means no bad value reference; any other value is where
						// the balloon points in the edit box.
						if (defectPos > -1)
						{
							BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox, components,
								ToolTipIcon.Error, Strings.InvalidValueRefTitle,
								Strings.InvalidValueRefText, defectPos);
							return false;
						}
					}
				}
			}

			return true;
		}

		public void OnNextPage(CancelEventArgs e)
		{ }

		public void OnPrevPage(CancelEventArgs e)
		{ }

		public void OnWizardFinish(CancelEventArgs e)
		{ }

		public void OnBeforeShow(CancelEventArgs e)
		{}

		public void SetData(IWizard iWizard)
		{
			this.wizard = (IHomePageActionWizard) iWizard;
		}

		private void UpdateControls()
		{
			// The current-user option is available only when the wizard reports that it can be
			// used.
			performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();

			performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
			viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

			bool allowSelectingLocatedUnderOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyPanel.Enabled = allowSelectingLocatedUnderOnly;

			bool allowSelectingObjectsMatchingFilter = allowSelectingObjectsMatchingFilterCheckBox.Checked;
			allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilter;

			// Back and Next are offered, so another page follows this one.
			wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Next));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
