/*
 * A wizard page where the user decides whether a home page action always modifies one fixed group,
 * or lets users pick groups under optional limits: container, group type and scope, filter, and
 * whether the search starts on its own. UpdateData(false) configures the DN and filter editors,
 * copies the wizard's settings into the controls and then calls UpdateControls. UpdateData(true)
 * copies the controls back into the wizard. UpdateControls sets which controls are enabled from
 * the current radio button and check box states, and it runs again on their clicks. ValidateData
 * checks only the options that are switched on and shows an error balloon at the first failing
 * control.
 */
using System;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;
using SearchDnConfig = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Config;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal partial class TargetGroupSelectionPage : WizardPageBase
	{
		/// <summary>
		/// Shared state for the whole wizard; this page reads and writes all its settings here, and
		/// ActionType picks between add and remove wording.
		/// </summary>
		private IHomePageActionWizard wizard;
		public TargetGroupSelectionPage(IHomePageActionWizard wizard)
		{
			// Must run first because it creates the controls and the resources manager that every
			// later method uses.
			InitializeComponent();
			
			this.wizard = wizard;
		}

		/// <summary>
		/// Attached to the Click event of both radio buttons and three restriction check boxes, so
		/// the dependent controls follow each change.
		/// </summary>
		private void updateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Enabled states come only from the current checked states, so it can be rerun at any
		/// time; with the fixed-group radio button checked, the whole selection group box is
		/// disabled and the fixed-group DN box is enabled.
		/// </summary>
		private void UpdateControls()
		{
			//Fill description label
			if (wizard.ActionType == HomePageActionType.AddToGroup)
			{
				allowMultipeSelectionLabel.Text = resources.GetString("addAllowMultipeSelectionLabel.Text");
			}
			else
			{
				allowMultipeSelectionLabel.Text = resources.GetString("removeAllowMultipeSelectionLabel.Text");
			}

			//Always modify specified group
			bool specifiedGroupFlag = alwaysModifySpecificGroupRadioButton.Checked;
			alwaysModifySpecificGroupLabel.Enabled = specifiedGroupFlag;
			alwaysModifySpecificGroupTextBox.Enabled = specifiedGroupFlag;
			alwaysModifySpecificGroupExampleLink.Enabled = specifiedGroupFlag;

			//Users may select group(s)
			allowUsersSelectingGroupsGroupBox.Enabled = !specifiedGroupFlag;
			
			//Allow selection of objects located under only
			bool selectionUnderEnabledFlag = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyLabel.Enabled = selectionUnderEnabledFlag;
			allowSelectingLocatedUnderOnlyTextBox.Enabled = selectionUnderEnabledFlag;
			allowSelectingLocatedUnderOnlyExampleLink.Enabled = selectionUnderEnabledFlag;
			
			//Allow only specific types
			bool isGroupTypesCheckboxEnabled = allowSelectingOnlySpecificTypesCheckBox.Checked;
			allowSelectingOnlySpecificTypesLabel.Enabled = isGroupTypesCheckboxEnabled;
			// Disabling a check box does not clear its Checked value, so the type and scope
			// choices survive turning the master option off and on again.
			localGroupCheckBox.Enabled = isGroupTypesCheckboxEnabled;
			globalGroupCheckBox.Enabled = isGroupTypesCheckboxEnabled;
			universalGroupCheckBox.Enabled = isGroupTypesCheckboxEnabled;
			securityGroupCheckBox.Enabled = isGroupTypesCheckboxEnabled;
			distributionGroupCheckBox.Enabled = isGroupTypesCheckboxEnabled;

			//Allow selection objects matching LDAP filter  
			bool filterEditBoxEnabled = allowSelectingGroupsMatchingFilterCheckBox.Checked;
			allowSelectingGroupsMatchingFilterLabel.Enabled = filterEditBoxEnabled;
			allowSelectingGroupsMatchingFilterTextBox.Enabled = filterEditBoxEnabled;
			ldapFilterExampleLink.Enabled = filterEditBoxEnabled;

			//Update wizard buttons
			const WizardButtons wizardButtons = WizardButtons.Back | 
											WizardButtons.Next;
			// Back and Next are enabled whatever the page state; ValidateData is the place that
			// rejects incomplete input.
			wizard.SetWizardButtons((int)wizardButtons);
		}

		/// <summary>
		/// Builds each flag set by OR-ing one flag per checked box, and an unchecked set stays
		/// None; with Security and Global checked, the types become Security and the scopes become
		/// Global.
		/// </summary>
		private void SaveGroupTypesAndScopes()
		{
			SearchGroupTypes allowedGroupTypes = SearchGroupTypes.None;
			
			if (securityGroupCheckBox.Checked)
			{
				allowedGroupTypes |= SearchGroupTypes.Security;
			}
			if (distributionGroupCheckBox.Checked)
			{
				allowedGroupTypes |= SearchGroupTypes.Distribution;
			}
			wizard.AllowedGroupTypes = allowedGroupTypes;

			SearchGroupScopes allowedGrouScopes = SearchGroupScopes.None;
			
			if (localGroupCheckBox.Checked)
			{
				allowedGrouScopes |= SearchGroupScopes.Local;
			}
			if (globalGroupCheckBox.Checked)
			{
				allowedGrouScopes |= SearchGroupScopes.Global;
			}
			if (universalGroupCheckBox.Checked)
			{
				allowedGrouScopes |= SearchGroupScopes.Universal;
			}
			wizard.AllowedGroupTypes = allowedGroupTypes;
			wizard.AllowedGroupScopes = allowedGrouScopes;
		}

		/// <summary>
		/// Reverse of SaveGroupTypesAndScopes: each box is checked when its bit is set in the
		/// wizard value, so saving and then loading checks the same boxes again.
		/// </summary>
		private void LoadGroupTypesAndScopes()
		{
			securityGroupCheckBox.Checked = (wizard.AllowedGroupTypes & SearchGroupTypes.Security) > 0;
			distributionGroupCheckBox.Checked = (wizard.AllowedGroupTypes & SearchGroupTypes.Distribution) > 0;

			localGroupCheckBox.Checked = (wizard.AllowedGroupScopes & SearchGroupScopes.Local) > 0;
			globalGroupCheckBox.Checked = (wizard.AllowedGroupScopes & SearchGroupScopes.Global) > 0;
			universalGroupCheckBox.Checked = (wizard.AllowedGroupScopes & SearchGroupScopes.Universal) > 0;
		}

		public override string Title
		{
			get
			{
				return resources.GetString("title");
			}
		}

		public override string Subtitle
		{
			get
			{
				// Like the multiple-selection description, this wording depends on whether the
				// action adds users to groups or removes them.
				if (wizard.ActionType == HomePageActionType.AddToGroup)
				{
					return resources.GetString("addSubtitle");
				}
				return resources.GetString("removeSubtitle");
			}
		}
		
		/// <summary>
		/// With save true, control values go into the wizard; with save false, wizard values go
		/// into the controls.
		/// </summary>
		public override void UpdateData(bool save)
		{
			if (save)
			{
				//Modify as specified
				wizard.AlwaysModifySpecifiedGroup = alwaysModifySpecificGroupRadioButton.Checked;
				// The DN is stored even when the fixed-group option is off, so it comes back if
				// the user switches to that option later.
				wizard.ForcedSelectedGroupDn = alwaysModifySpecificGroupTextBox.Text;

				//Allow multiple selection
				wizard.AllowGroupMultipleSelection = allowMultipeSelectionCheckBox.Checked;

				//Allow selection of objects located under only
				wizard.AllowSelectingGroupsUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				wizard.TargetGroupBaseContainerDn = allowSelectingLocatedUnderOnlyTextBox.Text;

				//Allow only specific types
				wizard.AllowSelectingGroupsOfSpecificTypesOnly = allowSelectingOnlySpecificTypesCheckBox.Checked;

				//Allow selection objects matching LDAP filter
				wizard.AllowSelectingGroupsMatchingFilterOnly = allowSelectingGroupsMatchingFilterCheckBox.Checked;
				wizard.TargetGroupSelectionFilter = allowSelectingGroupsMatchingFilterTextBox.Text;

                // Stored inverted: checking the box means the search does not start automatically.
                wizard.TargetGroupAutoStartSearch = !allowPendingDisplayCheckBox.Checked;

				SaveGroupTypesAndScopes();
			}
			else
			{
				//Initialize controls
                alwaysModifySpecificGroupTextBox.Configure(SearchDnConfig.TargetObjectDn(wizard.ConfigurationType, "group"), wizard.GetValRefObjectTypes(), alwaysModifySpecificGroupExampleLink);
				// The editors are configured before their Text is assigned below; the DN editors
				// get their example links and the filter editor gets the service schema.
				allowSelectingLocatedUnderOnlyTextBox.Configure(SearchDnConfig.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), allowSelectingLocatedUnderOnlyExampleLink);
				allowSelectingGroupsMatchingFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

				//Modify as specified
				alwaysModifySpecificGroupRadioButton.Checked = wizard.AlwaysModifySpecifiedGroup;
				//Users may select group(s)
				allowUsersSelectingGroupsRadioButton.Checked = !wizard.AlwaysModifySpecifiedGroup;
				
				alwaysModifySpecificGroupTextBox.Text = wizard.ForcedSelectedGroupDn;

				//Allow multiple selection
				allowMultipeSelectionCheckBox.Checked = wizard.AllowGroupMultipleSelection;

				//Allow selection of objects located under only
				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingGroupsUnderSpecificObjectOnly;
				allowSelectingLocatedUnderOnlyTextBox.Text = wizard.TargetGroupBaseContainerDn;
				
				//Allow only specific types
				allowSelectingOnlySpecificTypesCheckBox.Checked = wizard.AllowSelectingGroupsOfSpecificTypesOnly;

				//Allow selection objects matching LDAP filter
				allowSelectingGroupsMatchingFilterCheckBox.Checked = wizard.AllowSelectingGroupsMatchingFilterOnly;
				allowSelectingGroupsMatchingFilterTextBox.Text = wizard.TargetGroupSelectionFilter;

                allowPendingDisplayCheckBox.Checked = !wizard.TargetGroupAutoStartSearch;

				// Type and scope boxes load after their master check box, and UpdateControls runs
				// last so enabled states match the loaded values.
				LoadGroupTypesAndScopes();

				UpdateControls();
			}
		}

		/// <summary>
		/// Checks run in order and stop at the first failure; when the fixed-group option is
		/// chosen, only that DN is checked and the disabled restrictions are skipped.
		/// </summary>
		public override bool ValidateData()
		{
			if (alwaysModifySpecificGroupRadioButton.Checked)
			{
				return DNEditorValidator.Validate(this.alwaysModifySpecificGroupTextBox.EditBox, this.components, resources.GetString("unspecifiedGroupDN.Message"));
			}

			if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
			{
				if (!DNEditorValidator.Validate(this.allowSelectingLocatedUnderOnlyTextBox.EditBox, this.components, resources.GetString("unspecifiedContainerDN.Message")))
				{
					return false;
				}
			}

			if (allowSelectingOnlySpecificTypesCheckBox.Checked)
			{
				// Any one of the five boxes is enough, so only Universal checked passes even
				// though neither Security nor Distribution is chosen.
				bool atLeastOneTypeIsChecked = localGroupCheckBox.Checked ||
												globalGroupCheckBox.Checked ||
												universalGroupCheckBox.Checked ||
												securityGroupCheckBox.Checked ||
												distributionGroupCheckBox.Checked;
				if (!atLeastOneTypeIsChecked)
				{
					BalloonHelper.ShowBalloon(localGroupCheckBox, components, System.Windows.Forms.ToolTipIcon.Error, Strings.EmptyGroupTypeFilterTitleText, Strings.EmptyGroupTypeFilterText);
					return false;
				}
			}

			if (allowSelectingGroupsMatchingFilterCheckBox.Checked)
			{
				string filter = allowSelectingGroupsMatchingFilterTextBox.Text;
				// A filter made only of whitespace counts as empty.
				if (string.IsNullOrEmpty(filter.Trim()))
				{
					BalloonHelper.ShowBalloon(allowSelectingGroupsMatchingFilterTextBox, components, System.Windows.Forms.ToolTipIcon.Error, Strings.UnspecifiedParameter, resources.GetString("unspecifiedLDAPFilter.Message"));
					return false;
				}

				// A result of -1 means no bad value reference was found; any other value is passed
				// to the balloon as the position to point at in the edit box.
				int startErrPos = DNEditorValidator.GetFirstValueRefErrorPos(filter);
				if (startErrPos > -1)
				{
					BalloonHelper.ShowBalloon(allowSelectingGroupsMatchingFilterTextBox.EditBox, components, System.Windows.Forms.ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, startErrPos);
					return false;
				}
			}

			return true;
		}
	}
}
