/*
 * Lets the user choose how a home page tile action finds its target group: the current user, one
 * fixed object DN, or objects the user picks, which can be limited to a container and an LDAP
 * filter. SetData must run first because every other method reads the stored wizard.
 * UpdateData(false) sets up the text boxes, copies the wizard's values into the controls and then
 * refreshes which controls are enabled; UpdateData(true) writes the control state back to the
 * wizard. ValidateData checks only the inputs that belong to the checked radio button. Clicks on
 * the radio buttons and the checkboxes that gate panels re-run UpdateControls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership
{
	/// <summary>
	/// Wizard page for target home page tile action - select target group.
	/// </summary>
	internal sealed class TargetObjectPagePane : WizardPaneControl, IWizardPage
	{
		#region IWizardPage members

		/// <summary>
		/// Page title, which is displayed in the page header.
		/// </summary>
		public string Title
		{
			get { return PageTitle; }
		}

		/// <summary>
		/// Page subtitle, which is displayed in the page header.
		/// </summary>
		public string Subtitle
		{
			get { return PageSubtitle; }
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the TargetObjectPagePane class.
		/// </summary>
		public TargetObjectPagePane()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shared Click handler for the three radio buttons and the two checkboxes that enable a
		/// panel. The multiple-selection and pending-display checkboxes are not wired to it because
		/// they do not change which controls are enabled.
		/// </summary>
		private void UpdateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Message of the exception UpdateData throws when the wizard holds a selection type other
		/// than the three this page handles.
		/// </summary>
		private const string INVALID_STATE = "Invalid state";

		/// <summary>
		/// Null until SetData runs, so calling UpdateData or UpdateControls before SetData throws a
		/// NullReferenceException.
		/// </summary>
		private IHomePageActionWizard wizard;

		#region IWizardPage members

		/// <summary>
		/// Loads data from wizard and updates controls.
		/// Or, vice versa, if fromControls is true, loads data from controls and updates the wizard.
		/// Always called prior to showing the page.
		/// </summary>
		/// <param name="fromControls">Indicator if data is loaded from controls.</param>
		public void UpdateData(bool fromControls)
		{
			// The three checks are independent. If no radio button is checked, TargetSelectionType
			// keeps whatever value the wizard already had.
			if (fromControls)
			{
				if (performOnCurrentUserRadioButton.Checked)
				{
					wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.SelectSelf;
				}

				if (viewSpecificADObjectRadioButton.Checked)
				{
					wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.SelectSpecificObject;
				}

				if (performOnSelectedADObjectsRadioButton.Checked)
				{
					wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.AllowUserSelectObject;
				}

				// Every field is copied whatever mode is chosen, so text in a disabled panel is
				// still stored. For example, a DN typed before switching to the current user stays
				// in ForcedSelectedGroupDn.
				wizard.ForcedSelectedGroupDn = viewSpecificADObjectTextBox.Text;
				wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;
				wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
				// This page has no control for restricting object types, so saving always turns
				// that restriction off and empties the type list.
				wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
				wizard.AllowedObjectTypes.Clear();
				wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
				wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;

				// The checkbox means the opposite of the wizard flag: when it is checked, the
				// search does not start automatically.
				wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
			}
			else
			{
				// The boxes are configured before their Text is set. The first box is set up for a
				// "group" DN, the second for a container DN, and the filter box uses the schema
				// from the service or a default one.
				viewSpecificADObjectTextBox.Configure(Forms.Dialogs.SearchDn.Config.TargetObjectDn(wizard.ConfigurationType, "group"), wizard.GetValRefObjectTypes(), viewSpecificADObjectExamplesLinkButton);
				specificOUTextBox.Configure(Forms.Dialogs.SearchDn.Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), specificOUExamplesLinkButton);
				specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

				// An unknown selection type throws here, before any control value is loaded.
				switch (wizard.TargetSelectionType)
				{
					case Web.Configuration.Home.TargetObjectSelectionType.SelectSelf:
						performOnCurrentUserRadioButton.Checked = true;
						break;
					case Web.Configuration.Home.TargetObjectSelectionType.SelectSpecificObject:
						viewSpecificADObjectRadioButton.Checked = true;
						break;
					case Web.Configuration.Home.TargetObjectSelectionType.AllowUserSelectObject:
						performOnSelectedADObjectsRadioButton.Checked = true;
						break;
					default:
						throw new InvalidOperationException(INVALID_STATE);
				}

				viewSpecificADObjectTextBox.Text = wizard.ForcedSelectedGroupDn;
				allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
				specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;
				allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
				specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;

				// Inverse mapping of the save step: an auto-start value of true leaves the
				// checkbox unchecked.
				allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;

				// Setting Checked in code does not raise Click, so the enabled state has to be
				// refreshed here explicitly.
				UpdateControls();
			}
		}

		/// <summary>
		/// Validates wizard data collected from controls.
		/// Always called before next button is pressed.
		/// </summary>
		/// <returns>True, if data is valid, and wizard will normally change current page to the next one.</returns>
		public bool ValidateData()
		{
			// Acting on the current user needs no input, so the page passes without checking any
			// other field.
			if (performOnCurrentUserRadioButton.Checked)
			{
				return true;
			}

			if (viewSpecificADObjectRadioButton.Checked)
			{
				// The trimmed DN is first checked for value-reference syntax. A result of -1 means
				// no error; any other value is the position the error balloon points at.
				string objRefValue = viewSpecificADObjectTextBox.EditBox.Text.Trim();
				int errorPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(objRefValue);
				if (errorPos > -1)
				{
					BalloonHelper.Show(
						toolTip, viewSpecificADObjectTextBox.EditBox, ToolTipIcon.Error,
						Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos
					);
					return false;
				}

				// Runs only after the syntax check passes. It hands the validator the message to
				// show for an unspecified DN and stops on failure.
				if (!Utils.DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components, Strings.UnspecifiedObjectDNMessage))
				{
					return false;
				}
			}

			if (performOnSelectedADObjectsRadioButton.Checked)
			{
				// The container and filter are checked only while their checkboxes are ticked, so
				// a blank field in an unticked option does not block the page.
				if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
				{
					// Validate container DN.
					string objRefValue = specificOUTextBox.EditBox.Text.Trim();
					int errorPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(objRefValue);
					if (errorPos > -1)
					{
						BalloonHelper.Show(
							toolTip, specificOUTextBox.EditBox, ToolTipIcon.Error,
							Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos
						);
						return false;
					}

					if (!Utils.DNEditorValidator.Validate(specificOUTextBox.EditBox, components, Strings.UnspecifiedContainerDNMessage))
					{
						return false;
					}
				}

				if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
				{
					// Validate LDAP filter.
					if (string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
					{
						// An empty filter is reported as unspecified before the value-reference
						// check, so a blank filter never gets a syntax balloon.
						BalloonHelper.ShowBalloon(
							specificLDAPFilterTextBox.EditBox,
							components,
							ToolTipIcon.Error,
							Strings.UnspecifiedParameter,
							Strings.UnspecifiedLDAPFilterMessage
						);
						return false;
					}

					string objRefValue = specificLDAPFilterTextBox.EditBox.Text.Trim();
					int errorPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(objRefValue);
					if (errorPos > -1)
					{
						BalloonHelper.Show(
							toolTip, specificLDAPFilterTextBox.EditBox, ToolTipIcon.Error,
							Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos
						);
						return false;
					}
				}
			}

			// Also reached when the specific-object radio button is checked and its DN passed both
			// checks.
			return true;
		}

		/// <summary>
		/// Called when nevigating to the next page.
		/// Validates wizard page before moving next.
		/// </summary>
		/// <param name="e">Validation event args.</param>
		public void OnNextPage(CancelEventArgs e)
		{
			// Nothing to do.
		}

		/// <summary>
		/// Called when nevigating to the previous page.
		/// </summary>
		/// <param name="e">Event args.</param>
		public void OnPrevPage(CancelEventArgs e)
		{
			// Nothing to do.
		}

		/// <summary>
		/// Called when wizard is finished.
		/// Wizard validates wizard page before finish.
		/// </summary>
		/// <param name="e">Validation event args.</param>
		public void OnWizardFinish(CancelEventArgs e)
		{
			// Nothing to do.
		}

		/// <summary>
		/// Loads custom data the page display is based on.
		/// Always called prior to showing the page.
		/// </summary>
		/// <param name="e">Validation event args.</param>
		public void OnBeforeShow(CancelEventArgs e)
		{
			// Nothing to do.
		}

		/// <summary>
		/// Stores pointer to wizard.
		/// Called prior to showing the page.
		/// Called once unless the wizard is reset.
		/// </summary>
		/// <param name="iWizard">Reference to the wizard.</param>
		public void SetData(IWizard iWizard)
		{
			// The cast throws if the wizard does not implement IHomePageActionWizard.
			wizard = (IHomePageActionWizard)iWizard;
		}

		#endregion

		/// <summary>
		/// Updates controls depeding on the state of the several checkboxes.
		/// </summary>
		private void UpdateControls()
		{
			// The wizard decides whether acting on the current user is offered. The label is
			// enabled only when that radio button is both enabled and checked.
			performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
			performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled && performOnCurrentUserRadioButton.Checked;

			// Each panel is enabled only while its radio button is checked, which disables all of
			// the panel's child controls.
			performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
			viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

			bool allowSelectingLocatedUnderOnlyEnabled = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyPanel.Enabled = allowSelectingLocatedUnderOnlyEnabled;

			// The wizard decides whether multiple selection is offered, no matter which radio
			// button is checked.
			bool allowMultipleSelectionEnabled = wizard.CanPerformOnMultipleObjects();
			allowMultipeSelectionCheckBox.Enabled = allowMultipleSelectionEnabled;
			allowMultipeSelectionLabel.Enabled = allowMultipleSelectionEnabled;

			bool allowSelectingObjectsMatchingFilterEnabled = allowSelectingObjectsMatchingFilterCheckBox.Checked;
			allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilterEnabled;

			// Back is always shown. ManageGroupMembership adds Next, because further pages follow;
			// any other action type adds Finish. For example, ManageGroupMembership gives Back |
			// Next, passed to the wizard as an int.
			WizardButtons wizardButtons = WizardButtons.Back;
			if (HomePageActionType.ManageGroupMembership == wizard.ActionType)
			{
				wizardButtons |= WizardButtons.Next;
			}
			else
			{
				wizardButtons |= WizardButtons.Finish;
			}

			wizard.SetWizardButtons((int)wizardButtons);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposing the container also disposes the tooltip and the two DN text boxes that
			// were created with it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetObjectPagePane));
			this.performOnCurrentUserRadioButton = new System.Windows.Forms.RadioButton();
			this.viewSpecificADObjectRadioButton = new System.Windows.Forms.RadioButton();
			this.performOnSelectedADObjectsRadioButton = new System.Windows.Forms.RadioButton();
			this.viewSpecificADObjectPanel = new System.Windows.Forms.Panel();
			this.viewSpecificADObjectExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
			this.viewSpecificADObjectTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithDnValueRef(this.components);
			this.viewSpecificADObjectLabel = new System.Windows.Forms.Label();
			this.allowSelectingLocatedUnderOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.performOnSelectedADObjectsGroupBox = new System.Windows.Forms.GroupBox();
			this.performOnSelectedADObjectsPanel = new System.Windows.Forms.Panel();
			this.allowMultipeSelectionLabel = new System.Windows.Forms.Label();
			this.allowMultipeSelectionCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingObjectsMatchingFilterCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingLocatedUnderOnlyPanel = new System.Windows.Forms.Panel();
			this.specificOUExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
			this.specificOUTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithDnValueRef(this.components);
			this.specificOULabel = new System.Windows.Forms.Label();
			this.allowPendingDisplayLabel = new System.Windows.Forms.Label();
			this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingObjectsMatchingFilterPanel = new System.Windows.Forms.Panel();
			this.viewExamplesLinkButton1 = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
			this.specificLDAPFilterTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
			this.specificLDAPFilterLabel = new System.Windows.Forms.Label();
			this.performOnCurrentUserLabel = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.viewSpecificADObjectPanel.SuspendLayout();
			this.performOnSelectedADObjectsGroupBox.SuspendLayout();
			this.performOnSelectedADObjectsPanel.SuspendLayout();
			this.allowSelectingLocatedUnderOnlyPanel.SuspendLayout();
			this.allowSelectingObjectsMatchingFilterPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// performOnCurrentUserRadioButton
			// 
			resources.ApplyResources(this.performOnCurrentUserRadioButton, "performOnCurrentUserRadioButton");
			this.performOnCurrentUserRadioButton.Name = "performOnCurrentUserRadioButton";
			this.performOnCurrentUserRadioButton.TabStop = true;
			this.performOnCurrentUserRadioButton.UseVisualStyleBackColor = true;
			this.performOnCurrentUserRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
			// 
			// viewSpecificADObjectRadioButton
			// 
			resources.ApplyResources(this.viewSpecificADObjectRadioButton, "viewSpecificADObjectRadioButton");
			this.viewSpecificADObjectRadioButton.Name = "viewSpecificADObjectRadioButton";
			this.viewSpecificADObjectRadioButton.TabStop = true;
			this.viewSpecificADObjectRadioButton.UseVisualStyleBackColor = true;
			this.viewSpecificADObjectRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
			// 
			// performOnSelectedADObjectsRadioButton
			// 
			resources.ApplyResources(this.performOnSelectedADObjectsRadioButton, "performOnSelectedADObjectsRadioButton");
			this.performOnSelectedADObjectsRadioButton.Name = "performOnSelectedADObjectsRadioButton";
			this.performOnSelectedADObjectsRadioButton.TabStop = true;
			this.performOnSelectedADObjectsRadioButton.UseVisualStyleBackColor = true;
			this.performOnSelectedADObjectsRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
			// 
			// viewSpecificADObjectPanel
			// 
			resources.ApplyResources(this.viewSpecificADObjectPanel, "viewSpecificADObjectPanel");
			this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectExamplesLinkButton);
			this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectTextBox);
			this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectLabel);
			this.viewSpecificADObjectPanel.Name = "viewSpecificADObjectPanel";
			// 
			// viewSpecificADObjectExamplesLinkButton
			// 
			resources.ApplyResources(this.viewSpecificADObjectExamplesLinkButton, "viewSpecificADObjectExamplesLinkButton");
			this.viewSpecificADObjectExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
			this.viewSpecificADObjectExamplesLinkButton.Name = "viewSpecificADObjectExamplesLinkButton";
			this.viewSpecificADObjectExamplesLinkButton.TabStop = true;
			// 
			// viewSpecificADObjectTextBox
			// 
			resources.ApplyResources(this.viewSpecificADObjectTextBox, "viewSpecificADObjectTextBox");
			this.viewSpecificADObjectTextBox.Name = "viewSpecificADObjectTextBox";
			this.viewSpecificADObjectTextBox.ServiceSchema = null;
			// 
			// viewSpecificADObjectLabel
			// 
			resources.ApplyResources(this.viewSpecificADObjectLabel, "viewSpecificADObjectLabel");
			this.viewSpecificADObjectLabel.Name = "viewSpecificADObjectLabel";
			// 
			// allowSelectingLocatedUnderOnlyCheckBox
			// 
			resources.ApplyResources(this.allowSelectingLocatedUnderOnlyCheckBox, "allowSelectingLocatedUnderOnlyCheckBox");
			this.allowSelectingLocatedUnderOnlyCheckBox.Name = "allowSelectingLocatedUnderOnlyCheckBox";
			this.allowSelectingLocatedUnderOnlyCheckBox.UseVisualStyleBackColor = true;
			this.allowSelectingLocatedUnderOnlyCheckBox.Click += new System.EventHandler(this.UpdateControlsEvent);
			// 
			// performOnSelectedADObjectsGroupBox
			// 
			resources.ApplyResources(this.performOnSelectedADObjectsGroupBox, "performOnSelectedADObjectsGroupBox");
			this.performOnSelectedADObjectsGroupBox.Controls.Add(this.performOnSelectedADObjectsPanel);
			this.performOnSelectedADObjectsGroupBox.Name = "performOnSelectedADObjectsGroupBox";
			this.performOnSelectedADObjectsGroupBox.TabStop = false;
			// 
			// performOnSelectedADObjectsPanel
			// 
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowMultipeSelectionLabel);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowMultipeSelectionCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyPanel);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayLabel);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterPanel);
			resources.ApplyResources(this.performOnSelectedADObjectsPanel, "performOnSelectedADObjectsPanel");
			this.performOnSelectedADObjectsPanel.Name = "performOnSelectedADObjectsPanel";
			// 
			// allowMultipeSelectionLabel
			// 
			resources.ApplyResources(this.allowMultipeSelectionLabel, "allowMultipeSelectionLabel");
			this.allowMultipeSelectionLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.allowMultipeSelectionLabel.Name = "allowMultipeSelectionLabel";
			// 
			// allowMultipeSelectionCheckBox
			// 
			resources.ApplyResources(this.allowMultipeSelectionCheckBox, "allowMultipeSelectionCheckBox");
			this.allowMultipeSelectionCheckBox.Name = "allowMultipeSelectionCheckBox";
			this.allowMultipeSelectionCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowSelectingObjectsMatchingFilterCheckBox
			// 
			resources.ApplyResources(this.allowSelectingObjectsMatchingFilterCheckBox, "allowSelectingObjectsMatchingFilterCheckBox");
			this.allowSelectingObjectsMatchingFilterCheckBox.Name = "allowSelectingObjectsMatchingFilterCheckBox";
			this.allowSelectingObjectsMatchingFilterCheckBox.UseVisualStyleBackColor = true;
			this.allowSelectingObjectsMatchingFilterCheckBox.Click += new System.EventHandler(this.UpdateControlsEvent);
			// 
			// allowSelectingLocatedUnderOnlyPanel
			// 
			resources.ApplyResources(this.allowSelectingLocatedUnderOnlyPanel, "allowSelectingLocatedUnderOnlyPanel");
			this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOUExamplesLinkButton);
			this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOUTextBox);
			this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOULabel);
			this.allowSelectingLocatedUnderOnlyPanel.Name = "allowSelectingLocatedUnderOnlyPanel";
			// 
			// specificOUExamplesLinkButton
			// 
			resources.ApplyResources(this.specificOUExamplesLinkButton, "specificOUExamplesLinkButton");
			this.specificOUExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
			this.specificOUExamplesLinkButton.Name = "specificOUExamplesLinkButton";
			this.specificOUExamplesLinkButton.TabStop = true;
			// 
			// specificOUTextBox
			// 
			resources.ApplyResources(this.specificOUTextBox, "specificOUTextBox");
			this.specificOUTextBox.Name = "specificOUTextBox";
			this.specificOUTextBox.ServiceSchema = null;
			// 
			// specificOULabel
			// 
			resources.ApplyResources(this.specificOULabel, "specificOULabel");
			this.specificOULabel.Name = "specificOULabel";
			// 
			// allowPendingDisplayLabel
			// 
			resources.ApplyResources(this.allowPendingDisplayLabel, "allowPendingDisplayLabel");
			this.allowPendingDisplayLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
			// 
			// allowPendingDisplayCheckBox
			// 
			resources.ApplyResources(this.allowPendingDisplayCheckBox, "allowPendingDisplayCheckBox");
			this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
			this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowSelectingObjectsMatchingFilterPanel
			// 
			resources.ApplyResources(this.allowSelectingObjectsMatchingFilterPanel, "allowSelectingObjectsMatchingFilterPanel");
			this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.viewExamplesLinkButton1);
			this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterTextBox);
			this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterLabel);
			this.allowSelectingObjectsMatchingFilterPanel.Name = "allowSelectingObjectsMatchingFilterPanel";
			// 
			// viewExamplesLinkButton1
			// 
			resources.ApplyResources(this.viewExamplesLinkButton1, "viewExamplesLinkButton1");
			this.viewExamplesLinkButton1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
			this.viewExamplesLinkButton1.Name = "viewExamplesLinkButton1";
			this.viewExamplesLinkButton1.TabStop = true;
			// 
			// specificLDAPFilterTextBox
			// 
			resources.ApplyResources(this.specificLDAPFilterTextBox, "specificLDAPFilterTextBox");
			this.specificLDAPFilterTextBox.Name = "specificLDAPFilterTextBox";
			this.specificLDAPFilterTextBox.ServiceSchema = null;
			// 
			// specificLDAPFilterLabel
			// 
			resources.ApplyResources(this.specificLDAPFilterLabel, "specificLDAPFilterLabel");
			this.specificLDAPFilterLabel.Name = "specificLDAPFilterLabel";
			// 
			// performOnCurrentUserLabel
			// 
			resources.ApplyResources(this.performOnCurrentUserLabel, "performOnCurrentUserLabel");
			this.performOnCurrentUserLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.performOnCurrentUserLabel.Name = "performOnCurrentUserLabel";
			// 
			// TargetObjectPagePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.performOnCurrentUserLabel);
			this.Controls.Add(this.performOnSelectedADObjectsRadioButton);
			this.Controls.Add(this.performOnSelectedADObjectsGroupBox);
			this.Controls.Add(this.viewSpecificADObjectRadioButton);
			this.Controls.Add(this.performOnCurrentUserRadioButton);
			this.Controls.Add(this.viewSpecificADObjectPanel);
			this.Name = "TargetObjectPagePane";
			this.viewSpecificADObjectPanel.ResumeLayout(false);
			this.viewSpecificADObjectPanel.PerformLayout();
			this.performOnSelectedADObjectsGroupBox.ResumeLayout(false);
			this.performOnSelectedADObjectsPanel.ResumeLayout(false);
			this.performOnSelectedADObjectsPanel.PerformLayout();
			this.allowSelectingLocatedUnderOnlyPanel.ResumeLayout(false);
			this.allowSelectingLocatedUnderOnlyPanel.PerformLayout();
			this.allowSelectingObjectsMatchingFilterPanel.ResumeLayout(false);
			this.allowSelectingObjectsMatchingFilterPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Container created in InitializeComponent and passed to the tooltip and the
		/// value-reference text boxes. ValidateData also hands it to the DN validator and
		/// ShowBalloon, and Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private RadioButton performOnCurrentUserRadioButton;
		private RadioButton viewSpecificADObjectRadioButton;
		private RadioButton performOnSelectedADObjectsRadioButton;
		private CheckBox allowSelectingLocatedUnderOnlyCheckBox;
		private Panel viewSpecificADObjectPanel;
		/// <summary>
		/// Holds the fixed target group DN. UpdateData reads and writes its Text, while
		/// ValidateData checks its EditBox text.
		/// </summary>
		private Controls.TextBoxWithDnValueRef viewSpecificADObjectTextBox;
		private Label viewSpecificADObjectLabel;
		private GroupBox performOnSelectedADObjectsGroupBox;
		private Panel performOnSelectedADObjectsPanel;
		private Panel allowSelectingLocatedUnderOnlyPanel;
		private Controls.TextBoxWithDnValueRef specificOUTextBox;
		private Label specificOULabel;
		private Label allowPendingDisplayLabel;
		private CheckBox allowPendingDisplayCheckBox;
		private Panel allowSelectingObjectsMatchingFilterPanel;
		private Controls.TextBoxWithValueRef specificLDAPFilterTextBox;
		private Label specificLDAPFilterLabel;
		private CheckBox allowSelectingObjectsMatchingFilterCheckBox;
		private Controls.ViewExamplesLinkButton specificOUExamplesLinkButton;
		private Controls.ViewExamplesLinkButton viewSpecificADObjectExamplesLinkButton;
		private CheckBox allowMultipeSelectionCheckBox;
		private Label allowMultipeSelectionLabel;
		private Label performOnCurrentUserLabel;
		/// <summary>
		/// Host for the value-reference error balloons shown by ValidateData.
		/// </summary>
		private ToolTip toolTip;
		private Controls.ViewExamplesLinkButton viewExamplesLinkButton1;

		#endregion
	}
}
