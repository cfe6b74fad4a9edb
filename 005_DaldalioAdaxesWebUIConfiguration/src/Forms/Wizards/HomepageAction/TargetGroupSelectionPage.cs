/*
 * Wizard page that sets how a home page action picks the group to add members to or remove them
 * from: either one fixed group DN, or a choice left to the user within limits set here. Those
 * limits are a base container, group types and scopes, an LDAP filter, multiple selection and
 * whether the search waits before starting. UpdateData(false) copies the wizard's settings into
 * the controls and refreshes their enabled state, and UpdateData(true) copies them back.
 * ValidateData checks only the fields whose option is switched on. The wizard object and the
 * resource manager are the state shared by these members.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.Helpers;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class TargetGroupSelectionPage : WizardPageBase
	{
		/// <summary>
		/// Shared settings object for the whole wizard: UpdateData reads it to fill the page and
		/// writes back to it on save, and the label and subtitle texts depend on its ActionType.
		/// </summary>
		private IHomePageActionWizard wizard;
		/// <summary>
		/// Created in InitializeComponent, so every lookup of a title, label or message text works
		/// only after InitializeComponent has run.
		/// </summary>
		private ComponentResourceManager resources;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel controlPanel;
		private System.Windows.Forms.RadioButton alwaysModifySpecificGroupRadioButton;
		private System.Windows.Forms.Label alwaysModifySpecificGroupLabel;
		private Controls.ViewExamplesLinkButton alwaysModifySpecificGroupExampleLink;
		private Controls.TextBoxWithValueRef alwaysModifySpecificGroupTextBox;
		private System.Windows.Forms.GroupBox allowUsersSelectingGroupsGroupBox;
		private System.Windows.Forms.RadioButton allowUsersSelectingGroupsRadioButton;
		private System.Windows.Forms.CheckBox allowMultipeSelectionCheckBox;
		private System.Windows.Forms.Label allowMultipeSelectionLabel;
		private System.Windows.Forms.CheckBox allowSelectingLocatedUnderOnlyCheckBox;
		private System.Windows.Forms.Label allowSelectingLocatedUnderOnlyLabel;
		private Controls.TextBoxWithValueRef allowSelectingLocatedUnderOnlyTextBox;
		private Controls.ViewExamplesLinkButton allowSelectingLocatedUnderOnlyExampleLink;
		private System.Windows.Forms.CheckBox allowSelectingOnlySpecificTypesCheckBox;
		private System.Windows.Forms.Label allowSelectingOnlySpecificTypesLabel;
		private System.Windows.Forms.CheckBox localGroupCheckBox;
		private System.Windows.Forms.CheckBox globalGroupCheckBox;
		private System.Windows.Forms.CheckBox universalGroupCheckBox;
		private System.Windows.Forms.CheckBox securityGroupCheckBox;
		private System.Windows.Forms.CheckBox distributionGroupCheckBox;
		private System.Windows.Forms.CheckBox allowSelectingGroupsMatchingFilterCheckBox;
		private System.Windows.Forms.Label allowSelectingGroupsMatchingFilterLabel;
		private Controls.TextBoxWithValueRef allowSelectingGroupsMatchingFilterTextBox;
		private System.Windows.Forms.Label allowSelectingGroupsMatchingFilterExampleLabel;
		private System.Windows.Forms.Label allowPendingDisplayLabel;
		private System.Windows.Forms.CheckBox allowPendingDisplayCheckBox;
		#region methods

		/// <summary>
		/// InitializeComponent runs first so the controls exist, and the wizard is stored before
		/// the text boxes are configured because that configuration reads its Schema.
		/// </summary>
		public TargetGroupSelectionPage(IHomePageActionWizard wizard)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.wizard = wizard;
			alwaysModifySpecificGroupTextBox.ConfigureAsSingleLine(this.wizard.Schema);
			allowSelectingLocatedUnderOnlyTextBox.ConfigureAsSingleLine(this.wizard.Schema);
			allowSelectingGroupsMatchingFilterTextBox.ConfigureAsSingleLine(this.wizard.Schema);

		}

		/// <summary>
		/// Click handler attached to both mode radio buttons and to the container, type and filter
		/// check boxes, so the enabled state follows each user click.
		/// </summary>
		private void updateControlsEvent(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Sets the multiple-selection hint for add or remove, then enables each option's inputs
		/// only while that option is selected.
		/// </summary>
		private void UpdateControls()
		{
			if (wizard.ActionType == HomePageActionType.AddToGroup)
			{
				allowMultipeSelectionLabel.Text = resources.GetString("addAllowMultipeSelectionLabel.Text");
			}
			else
			{
				allowMultipeSelectionLabel.Text = resources.GetString("removeAllowMultipeSelectionLabel.Text");
			}
			bool alwaysModify = alwaysModifySpecificGroupRadioButton.Checked;
			alwaysModifySpecificGroupLabel.Enabled = alwaysModify;
			alwaysModifySpecificGroupTextBox.Enabled = alwaysModify;
			alwaysModifySpecificGroupExampleLink.Enabled = alwaysModify;
			// Disabling the group box greys out every restriction control inside it at once. Their
			// Checked values stay unchanged and are still saved.
			allowUsersSelectingGroupsGroupBox.Enabled = !alwaysModify;
			bool allowSelectingLocatedUnderOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyLabel.Enabled = allowSelectingLocatedUnderOnly;
			allowSelectingLocatedUnderOnlyTextBox.Enabled = allowSelectingLocatedUnderOnly;
			allowSelectingLocatedUnderOnlyExampleLink.Enabled = allowSelectingLocatedUnderOnly;
			bool allowSelectingOnlySpecificTypes = allowSelectingOnlySpecificTypesCheckBox.Checked;
			allowSelectingOnlySpecificTypesLabel.Enabled = allowSelectingOnlySpecificTypes;
			localGroupCheckBox.Enabled = allowSelectingOnlySpecificTypes;
			globalGroupCheckBox.Enabled = allowSelectingOnlySpecificTypes;
			universalGroupCheckBox.Enabled = allowSelectingOnlySpecificTypes;
			securityGroupCheckBox.Enabled = allowSelectingOnlySpecificTypes;
			distributionGroupCheckBox.Enabled = allowSelectingOnlySpecificTypes;
			bool allowSelectingGroupsMatchingFilter = allowSelectingGroupsMatchingFilterCheckBox.Checked;
			allowSelectingGroupsMatchingFilterLabel.Enabled = allowSelectingGroupsMatchingFilter;
			allowSelectingGroupsMatchingFilterTextBox.Enabled = allowSelectingGroupsMatchingFilter;
			allowSelectingGroupsMatchingFilterExampleLabel.Enabled = allowSelectingGroupsMatchingFilter;

			// The same fixed value goes to the wizard on every refresh, whatever the page state.
			int buttons = 5;
			wizard.SetWizardButtons(buttons);
		}

		/// <summary>
		/// Builds both flag sets by OR-ing one bit per checked box, so no boxes checked gives 0.
		/// Example: Security checked and Distribution unchecked gives Security; Global and
		/// Universal checked give Global | Universal.
		/// </summary>
		private void SaveGroupTypesAndScopes()
		{
			SearchGroupTypes allowedGroupTypes = 0;
			if (securityGroupCheckBox.Checked)
			{
				allowedGroupTypes |= SearchGroupTypes.Security;
			}
			if (distributionGroupCheckBox.Checked)
			{
				allowedGroupTypes |= SearchGroupTypes.Distribution;
			}
			wizard.AllowedGroupTypes = allowedGroupTypes;

			SearchGroupScopes allowedGroupScopes = 0;
			if (localGroupCheckBox.Checked)
			{
				allowedGroupScopes |= SearchGroupScopes.DomainLocal;
			}
			if (globalGroupCheckBox.Checked)
			{
				allowedGroupScopes |= SearchGroupScopes.Global;
			}
			if (universalGroupCheckBox.Checked)
			{
				allowedGroupScopes |= SearchGroupScopes.Universal;
			}
			wizard.AllowedGroupTypes = allowedGroupTypes;
			wizard.AllowedGroupScopes = allowedGroupScopes;
		}

		/// <summary>
		/// Each box is checked when its bit is set in the stored flags. Example: scopes Global |
		/// Universal check the global and universal boxes and leave domain local unchecked. A value
		/// of 0 clears all five boxes.
		/// </summary>
		private void LoadGroupTypesAndScopes()
		{
			securityGroupCheckBox.Checked = ((wizard.AllowedGroupTypes & SearchGroupTypes.Security) > 0);
			distributionGroupCheckBox.Checked = ((wizard.AllowedGroupTypes & SearchGroupTypes.Distribution) > 0);
			localGroupCheckBox.Checked = ((wizard.AllowedGroupScopes & SearchGroupScopes.DomainLocal) > 0);
			globalGroupCheckBox.Checked = ((wizard.AllowedGroupScopes & SearchGroupScopes.Global) > 0);
			universalGroupCheckBox.Checked = ((wizard.AllowedGroupScopes & SearchGroupScopes.Universal) > 0);
		}

        #endregion

        #region WizardPageBase Members

        public override string Title
		{
			get
			{
				return resources.GetString("title");
			}
		}

		/// <summary>
		/// Chooses the add or remove wording from the wizard's ActionType; any type other than
		/// AddToGroup gets the remove text.
		/// </summary>
		public override string Subtitle
		{
			get
			{
				if (wizard.ActionType == HomePageActionType.AddToGroup)
				{
					return resources.GetString("addSubtitle");
				}
				else
				{
					return resources.GetString("removeSubtitle");
				}
			}
		}

        /// <summary>
        /// save true copies controls into the wizard; false copies the wizard into the controls.
        /// </summary>
        public override void UpdateData(bool save)
		{
			if (save) //save data from dialog to object
			{
				// Values are copied whatever mode is selected. The fixed DN, base container and
				// filter text are stored even when their option is off.
				wizard.AlwaysModifySpecifiedGroup = alwaysModifySpecificGroupRadioButton.Checked;
                wizard.ForcedSelectedGroupDn = alwaysModifySpecificGroupTextBox.Text;

				wizard.AllowGroupMultipleSelection = allowMultipeSelectionCheckBox.Checked;
				wizard.AllowSelectingGroupsUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				wizard.TargetGroupBaseContainerDn = allowSelectingLocatedUnderOnlyTextBox.Text;
				wizard.AllowSelectingGroupsOfSpecificTypesOnly = allowSelectingOnlySpecificTypesCheckBox.Checked;
				wizard.AllowSelectingGroupsMatchingFilterOnly = allowSelectingGroupsMatchingFilterCheckBox.Checked;
				wizard.TargetGroupSelectionFilter	= allowSelectingGroupsMatchingFilterTextBox.Text;
				// Stored inverted: checking the pending-display box means the search does not
				// start on its own.
				wizard.TargetGroupAutoStartSearch	= !allowPendingDisplayCheckBox.Checked;

				// Types and scopes are stored even when the specific-types option is unchecked.
				SaveGroupTypesAndScopes();
			}
			else //load data from object to dialog
			{
				alwaysModifySpecificGroupRadioButton.Checked = wizard.AlwaysModifySpecifiedGroup;
				// Both radio buttons are set explicitly so the page shows exactly one mode,
				// matching the stored flag.
				allowUsersSelectingGroupsRadioButton.Checked = !wizard.AlwaysModifySpecifiedGroup;
				alwaysModifySpecificGroupTextBox.Text = wizard.ForcedSelectedGroupDn;

				allowMultipeSelectionCheckBox.Checked = wizard.AllowGroupMultipleSelection;
				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingGroupsUnderSpecificObjectOnly;
				allowSelectingLocatedUnderOnlyTextBox.Text = wizard.TargetGroupBaseContainerDn;
				allowSelectingOnlySpecificTypesCheckBox.Checked = wizard.AllowSelectingGroupsOfSpecificTypesOnly;
				allowSelectingGroupsMatchingFilterCheckBox.Checked = wizard.AllowSelectingGroupsMatchingFilterOnly;
				allowSelectingGroupsMatchingFilterTextBox.Text = wizard.TargetGroupSelectionFilter;
				allowPendingDisplayCheckBox.Checked = !wizard.TargetGroupAutoStartSearch;

				LoadGroupTypesAndScopes();
				// Setting Checked from code raises no Click event, so without this call the
				// enabled states would not match the loaded values.
				UpdateControls();
			}
		}

		/// <summary>
		/// Stops at the first failing check and returns false; a true result means each enabled DN
		/// or filter field passed.
		/// </summary>
		public override bool ValidateData()
		{

			if (alwaysModifySpecificGroupRadioButton.Checked)
			{
				// The group DN is checked only in fixed-group mode. A failed check shows the
				// unspecified-group message on that edit box.
				if (!DNEditorValidator.Validate(alwaysModifySpecificGroupTextBox.EditBox,
					resources.GetString("unspecifiedGroupDN.Message")))
				{
					return false;
				}
			}
			// The container DN is checked only when users choose groups and the base-container
			// option is on.
			if(allowUsersSelectingGroupsRadioButton.Checked && allowSelectingLocatedUnderOnlyCheckBox.Checked)
			{
				if(!DNEditorValidator.Validate(allowSelectingLocatedUnderOnlyTextBox.EditBox,
					resources.GetString("unspecifiedContainerDN.Message")))
				{
					return false;
				}
			}


			if (allowUsersSelectingGroupsRadioButton.Checked && allowSelectingGroupsMatchingFilterCheckBox.Checked)
			{
				// The text is trimmed first, so a filter made only of spaces counts as empty and
				// shows an error balloon on the filter box.
				if (string.IsNullOrEmpty(allowSelectingGroupsMatchingFilterTextBox.Text.Trim()))
				{
					BalloonHelper.ShowBalloon(allowSelectingGroupsMatchingFilterTextBox, ToolTipIcon.Error,
						Resources.Strings.UnspecifiedParameter,
						resources.GetString("unspecifiedLDAPFilter.Message"));
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit dispose; base.Dispose always runs
			// afterwards.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetGroupSelectionPage));
			this.controlPanel = new System.Windows.Forms.Panel();
			this.alwaysModifySpecificGroupRadioButton = new System.Windows.Forms.RadioButton();
			this.alwaysModifySpecificGroupLabel = new System.Windows.Forms.Label();
			this.alwaysModifySpecificGroupExampleLink = new Controls.ViewExamplesLinkButton();
			this.alwaysModifySpecificGroupTextBox = new Controls.TextBoxWithValueRef();
			this.allowUsersSelectingGroupsGroupBox = new System.Windows.Forms.GroupBox();
			this.allowUsersSelectingGroupsRadioButton = new System.Windows.Forms.RadioButton();
			this.allowMultipeSelectionCheckBox = new System.Windows.Forms.CheckBox();
			this.allowMultipeSelectionLabel = new System.Windows.Forms.Label();
			this.allowSelectingLocatedUnderOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingLocatedUnderOnlyLabel = new System.Windows.Forms.Label();
			this.allowSelectingLocatedUnderOnlyTextBox = new Controls.TextBoxWithValueRef();
			this.allowSelectingLocatedUnderOnlyExampleLink = new Controls.ViewExamplesLinkButton();
			this.allowSelectingOnlySpecificTypesCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingOnlySpecificTypesLabel = new System.Windows.Forms.Label();
			this.localGroupCheckBox = new System.Windows.Forms.CheckBox();
			this.globalGroupCheckBox = new System.Windows.Forms.CheckBox();
			this.universalGroupCheckBox = new System.Windows.Forms.CheckBox();
			this.securityGroupCheckBox = new System.Windows.Forms.CheckBox();
			this.distributionGroupCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingGroupsMatchingFilterCheckBox = new System.Windows.Forms.CheckBox();
			this.allowSelectingGroupsMatchingFilterLabel = new System.Windows.Forms.Label();
			this.allowSelectingGroupsMatchingFilterTextBox = new Controls.TextBoxWithValueRef();
			this.allowSelectingGroupsMatchingFilterExampleLabel = new System.Windows.Forms.Label();
			this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.allowPendingDisplayLabel = new System.Windows.Forms.Label();
			this.components = new System.ComponentModel.Container();
			this.controlPanel.Controls.Add(this.allowUsersSelectingGroupsRadioButton);
			this.controlPanel.Controls.Add(this.allowUsersSelectingGroupsGroupBox);
			this.controlPanel.Controls.Add(this.alwaysModifySpecificGroupTextBox);
			this.controlPanel.Controls.Add(this.alwaysModifySpecificGroupExampleLink);
			this.controlPanel.Controls.Add(this.alwaysModifySpecificGroupLabel);
			this.controlPanel.Controls.Add(this.alwaysModifySpecificGroupRadioButton);
			this.controlPanel.Location = new System.Drawing.Point(10, 0);
			this.controlPanel.Size = new System.Drawing.Size(585, 469);
			// 
			// alwaysModifySpecificGroupRadioButton
			// 
			this.alwaysModifySpecificGroupRadioButton.AutoSize = true;
			this.alwaysModifySpecificGroupRadioButton.Location = new System.Drawing.Point(16, 42);
			this.alwaysModifySpecificGroupRadioButton.Name = "alwaysModifySpecificGroupRadioButton";
			this.alwaysModifySpecificGroupRadioButton.Size = new System.Drawing.Size(45, 17);
			this.alwaysModifySpecificGroupRadioButton.TabIndex = 3;
			this.alwaysModifySpecificGroupRadioButton.Text = resources.GetString("alwaysModifySpecificGroupRadioButton.Text");
			this.alwaysModifySpecificGroupRadioButton.UseVisualStyleBackColor = true;
			this.alwaysModifySpecificGroupRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
			// 
			// alwaysModifySpecificGroupLabel
			// 
			this.alwaysModifySpecificGroupLabel.AutoSize = true;
			this.alwaysModifySpecificGroupLabel.Location = new System.Drawing.Point(31, 65);
			this.alwaysModifySpecificGroupLabel.Name = "alwaysModifySpecificGroupLabel";
			this.alwaysModifySpecificGroupLabel.Size = new System.Drawing.Size(35, 13);
			this.alwaysModifySpecificGroupLabel.TabIndex = 4;
			this.alwaysModifySpecificGroupLabel.Text = resources.GetString("alwaysModifySpecificGroupLabel.Text");
			// 
			// alwaysModifySpecificGroupExampleLink
			// 
			this.alwaysModifySpecificGroupExampleLink.DialogSize = ((System.Drawing.Size)(resources.GetObject("groupDN.Size")));
			this.alwaysModifySpecificGroupExampleLink.HtmlResource = resources.GetString("groupDN.Html");
			this.alwaysModifySpecificGroupExampleLink.Location = new System.Drawing.Point(267, 84);
			this.alwaysModifySpecificGroupExampleLink.Name = "alwaysModifySpecificGroupExampleLink";
			this.alwaysModifySpecificGroupExampleLink.Size = new System.Drawing.Size(276, 14);
			this.alwaysModifySpecificGroupExampleLink.TabIndex = 4;
			this.alwaysModifySpecificGroupExampleLink.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// alwaysModifySpecificGroupTextBox
			// 
			this.alwaysModifySpecificGroupTextBox.Location = ((System.Drawing.Point)(resources.GetObject("alwaysModifySpecificGroupTextBox.Location")));
			this.alwaysModifySpecificGroupTextBox.Name = "alwaysModifySpecificGroupTextBox";
			this.alwaysModifySpecificGroupTextBox.Size = ((System.Drawing.Size)(resources.GetObject("alwaysModifySpecificGroupTextBox.Size")));
			this.alwaysModifySpecificGroupTextBox.TabIndex = 4;
			// 
			// allowUsersSelectingGroupsGroupBox
			// 
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowPendingDisplayLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowPendingDisplayCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingGroupsMatchingFilterExampleLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingGroupsMatchingFilterTextBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingGroupsMatchingFilterLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingGroupsMatchingFilterCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.distributionGroupCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.securityGroupCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.universalGroupCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.globalGroupCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.localGroupCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyExampleLink);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyTextBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowMultipeSelectionLabel);
			this.allowUsersSelectingGroupsGroupBox.Controls.Add(this.allowMultipeSelectionCheckBox);
			this.allowUsersSelectingGroupsGroupBox.Location = new System.Drawing.Point(5, 98);
			this.allowUsersSelectingGroupsGroupBox.Name = "allowUsersSelectingGroupsGroupBox";
			this.allowUsersSelectingGroupsGroupBox.Size = new System.Drawing.Size(562, 334);
			// 
			// allowUsersSelectingGroupsRadioButton
			// 
			this.allowUsersSelectingGroupsRadioButton.AutoSize = true;
			this.allowUsersSelectingGroupsRadioButton.Location = new System.Drawing.Point(16, 96);
			this.allowUsersSelectingGroupsRadioButton.Name = "allowUsersSelectingGroupsRadioButton";
			this.allowUsersSelectingGroupsRadioButton.Size = new System.Drawing.Size(45, 17);
			this.allowUsersSelectingGroupsRadioButton.TabIndex = 5;
			this.allowUsersSelectingGroupsRadioButton.Text = resources.GetString("allowUsersSelectingGroupsRadioButton.Text");
			this.allowUsersSelectingGroupsRadioButton.UseVisualStyleBackColor = true;
			this.allowUsersSelectingGroupsRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
			// 
			// allowMultipeSelectionCheckBox
			// 
			this.allowMultipeSelectionCheckBox.AutoSize = true;
			this.allowMultipeSelectionCheckBox.Location = new System.Drawing.Point(26, 25);
			this.allowMultipeSelectionCheckBox.Name = "allowMultipeSelectionCheckBox";
			this.allowMultipeSelectionCheckBox.Size = new System.Drawing.Size(226, 17);
			this.allowMultipeSelectionCheckBox.TabIndex = 6;
			this.allowMultipeSelectionCheckBox.Text = resources.GetString("allowMultipeSelectionCheckBox.Text");
			this.allowMultipeSelectionCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowMultipeSelectionLabel
			// 
			this.allowMultipeSelectionLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
			this.allowMultipeSelectionLabel.Location = new System.Drawing.Point(42, 43);
			this.allowMultipeSelectionLabel.Name = "allowMultipeSelectionLabel";
			this.allowMultipeSelectionLabel.Size = new System.Drawing.Size(500, 28);
			this.allowMultipeSelectionLabel.TabIndex = 7;
			// 
			// allowSelectingLocatedUnderOnlyCheckBox
			// 
			this.allowSelectingLocatedUnderOnlyCheckBox.AutoSize = true;
			this.allowSelectingLocatedUnderOnlyCheckBox.Location = new System.Drawing.Point(25, 71);
			this.allowSelectingLocatedUnderOnlyCheckBox.Name = "allowSelectingLocatedUnderOnlyCheckBox";
			this.allowSelectingLocatedUnderOnlyCheckBox.Size = new System.Drawing.Size(226, 17);
			this.allowSelectingLocatedUnderOnlyCheckBox.TabIndex = 8;
			this.allowSelectingLocatedUnderOnlyCheckBox.Text = resources.GetString("allowSelectingLocatedUnderOnlyCheckBox.Text");
			this.allowSelectingLocatedUnderOnlyCheckBox.UseVisualStyleBackColor = true;
			this.allowSelectingLocatedUnderOnlyCheckBox.Click += new System.EventHandler(this.updateControlsEvent);
			// 
			// allowSelectingLocatedUnderOnlyLabel
			// 
			this.allowSelectingLocatedUnderOnlyLabel.AutoSize = true;
			this.allowSelectingLocatedUnderOnlyLabel.Location = new System.Drawing.Point(41, 97);
			this.allowSelectingLocatedUnderOnlyLabel.Name = "allowSelectingLocatedUnderOnlyLabel";
			this.allowSelectingLocatedUnderOnlyLabel.Size = new System.Drawing.Size(35, 13);
			this.allowSelectingLocatedUnderOnlyLabel.TabIndex = 9;
			this.allowSelectingLocatedUnderOnlyLabel.Text = resources.GetString("allowSelectingLocatedUnderOnlyLabel.Text");
			// 
			// allowSelectingLocatedUnderOnlyTextBox
			// 
			this.allowSelectingLocatedUnderOnlyTextBox.Location = new System.Drawing.Point(116, 94);
			this.allowSelectingLocatedUnderOnlyTextBox.Name = "allowSelectingLocatedUnderOnlyTextBox";
			this.allowSelectingLocatedUnderOnlyTextBox.Size = new System.Drawing.Size(430, 20);
			this.allowSelectingLocatedUnderOnlyTextBox.TabIndex = 10;
			// 
			// allowSelectingLocatedUnderOnlyExampleLink
			// 
			this.allowSelectingLocatedUnderOnlyExampleLink.DialogSize = ((System.Drawing.Size)(resources.GetObject("containerDN.Size")));
			this.allowSelectingLocatedUnderOnlyExampleLink.HtmlResource = resources.GetString("containerDN.Html");
			this.allowSelectingLocatedUnderOnlyExampleLink.Location = new System.Drawing.Point(93, 117);
			this.allowSelectingLocatedUnderOnlyExampleLink.Name = "allowSelectingLocatedUnderOnlyExampleLink";
			this.allowSelectingLocatedUnderOnlyExampleLink.Size = new System.Drawing.Size(430, 14);
			this.allowSelectingLocatedUnderOnlyExampleLink.TabIndex = 11;
			// 
			// allowSelectingOnlySpecificTypesCheckBox
			// 
			this.allowSelectingOnlySpecificTypesCheckBox.AutoSize = true;
			this.allowSelectingOnlySpecificTypesCheckBox.Location = new System.Drawing.Point(25, 128);
			this.allowSelectingOnlySpecificTypesCheckBox.Name = "allowSelectingOnlySpecificTypesCheckBox";
			this.allowSelectingOnlySpecificTypesCheckBox.Size = new System.Drawing.Size(180, 17);
			this.allowSelectingOnlySpecificTypesCheckBox.TabIndex = 12;
			this.allowSelectingOnlySpecificTypesCheckBox.Text = resources.GetString("allowSelectingOnlySpecificTypesCheckBox.Text");
			this.allowSelectingOnlySpecificTypesCheckBox.UseVisualStyleBackColor = true;
			this.allowSelectingOnlySpecificTypesCheckBox.Click += new System.EventHandler(this.updateControlsEvent);
			// 
			// allowSelectingOnlySpecificTypesLabel
			// 
			this.allowSelectingOnlySpecificTypesLabel.AutoSize = true;
			this.allowSelectingOnlySpecificTypesLabel.Location = new System.Drawing.Point(41, 156);
			this.allowSelectingOnlySpecificTypesLabel.Name = "allowSelectingOnlySpecificTypesLabel";
			this.allowSelectingOnlySpecificTypesLabel.Size = new System.Drawing.Size(35, 13);
			this.allowSelectingOnlySpecificTypesLabel.TabIndex = 13;
			this.allowSelectingOnlySpecificTypesLabel.Text = resources.GetString("allowSelectingOnlySpecificTypesLabel.Text");
			// 
			// localGroupCheckBox
			// 
			this.localGroupCheckBox.AutoSize = true;
			this.localGroupCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("localGroupCheckBox.Location")));
			this.localGroupCheckBox.Name = "localGroupCheckBox";
			this.localGroupCheckBox.Size = new System.Drawing.Size(226, 17);
			this.localGroupCheckBox.TabIndex = 12;
			this.localGroupCheckBox.Text = Resources.Strings.DomainLocalGroup;
			this.localGroupCheckBox.UseVisualStyleBackColor = true;
			// 
			// globalGroupCheckBox
			// 
			this.globalGroupCheckBox.AutoSize = true;
			this.globalGroupCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("globalGroupCheckBox.Location")));
			this.globalGroupCheckBox.Name = "globalGroupCheckBox";
			this.globalGroupCheckBox.Size = new System.Drawing.Size(226, 17);
			this.globalGroupCheckBox.TabIndex = 12;
			this.globalGroupCheckBox.Text = Resources.Strings.GlobalGroup;
			this.globalGroupCheckBox.UseVisualStyleBackColor = true;
			// 
			// universalGroupCheckBox
			// 
			this.universalGroupCheckBox.AutoSize = true;
			this.universalGroupCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("universalGroupCheckBox.Location")));
			this.universalGroupCheckBox.Name = "universalGroupCheckBox";
			this.universalGroupCheckBox.Size = new System.Drawing.Size(226, 17);
			this.universalGroupCheckBox.TabIndex = 12;
			this.universalGroupCheckBox.Text = Resources.Strings.UniversalGroup;
			this.universalGroupCheckBox.UseVisualStyleBackColor = true;
			// 
			// securityGroupCheckBox
			// 
			this.securityGroupCheckBox.AutoSize = true;
			this.securityGroupCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("securityGroupCheckBox.Location")));
			this.securityGroupCheckBox.Name = "securityGroupCheckBox";
			this.securityGroupCheckBox.Size = new System.Drawing.Size(226, 17);
			this.securityGroupCheckBox.TabIndex = 12;
			this.securityGroupCheckBox.Text = Resources.Strings.SecurityGroup;
			this.securityGroupCheckBox.UseVisualStyleBackColor = true;
			// 
			// distributionGroupCheckBox
			// 
			this.distributionGroupCheckBox.AutoSize = true;
			this.distributionGroupCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("distributionGroupCheckBox.Location")));
			this.distributionGroupCheckBox.Name = "distributionGroupCheckBox";
			this.distributionGroupCheckBox.Size = new System.Drawing.Size(226, 17);
			this.distributionGroupCheckBox.TabIndex = 12;
			this.distributionGroupCheckBox.Text = Resources.Strings.DistributionGroup;
			this.distributionGroupCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowSelectingGroupsMatchingFilterCheckBox
			// 
			this.allowSelectingGroupsMatchingFilterCheckBox.AutoSize = true;
			this.allowSelectingGroupsMatchingFilterCheckBox.Location = new System.Drawing.Point(25, 218);
			this.allowSelectingGroupsMatchingFilterCheckBox.Name = "allowSelectingGroupsMatchingFilterCheckBox";
			this.allowSelectingGroupsMatchingFilterCheckBox.Size = new System.Drawing.Size(226, 17);
			this.allowSelectingGroupsMatchingFilterCheckBox.TabIndex = 16;
			this.allowSelectingGroupsMatchingFilterCheckBox.Text = resources.GetString("allowSelectingGroupsMatchingFilterCheckBox.Text");
			this.allowSelectingGroupsMatchingFilterCheckBox.UseVisualStyleBackColor = true;
			this.allowSelectingGroupsMatchingFilterCheckBox.Click += new System.EventHandler(this.updateControlsEvent);
			// 
			// allowSelectingGroupsMatchingFilterLabel
			// 
			this.allowSelectingGroupsMatchingFilterLabel.AutoSize = true;
			this.allowSelectingGroupsMatchingFilterLabel.Location = new System.Drawing.Point(41, 241);
			this.allowSelectingGroupsMatchingFilterLabel.Name = "allowSelectingGroupsMatchingFilterLabel";
			this.allowSelectingGroupsMatchingFilterLabel.Size = new System.Drawing.Size(35, 13);
			this.allowSelectingGroupsMatchingFilterLabel.TabIndex = 17;
			this.allowSelectingGroupsMatchingFilterLabel.Text = resources.GetString("allowSelectingGroupsMatchingFilterLabel.Text");
			// 
			// allowSelectingGroupsMatchingFilterTextBox
			// 
			this.allowSelectingGroupsMatchingFilterTextBox.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingGroupsMatchingFilterTextBox.Location")));
			this.allowSelectingGroupsMatchingFilterTextBox.Name = "allowSelectingGroupsMatchingFilterTextBox";
			this.allowSelectingGroupsMatchingFilterTextBox.Size = ((System.Drawing.Size)(resources.GetObject("allowSelectingGroupsMatchingFilterTextBox.Size")));
			this.allowSelectingGroupsMatchingFilterTextBox.TabIndex = 18;
			// 
			// allowSelectingGroupsMatchingFilterExampleLabel
			// 
			this.allowSelectingGroupsMatchingFilterExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
			this.allowSelectingGroupsMatchingFilterExampleLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowSelectingGroupsMatchingFilterExampleLabel.Location")));
			this.allowSelectingGroupsMatchingFilterExampleLabel.Name = "allowSelectingGroupsMatchingFilterExampleLabel";
			this.allowSelectingGroupsMatchingFilterExampleLabel.Size = ((System.Drawing.Size)(resources.GetObject("allowSelectingGroupsMatchingFilterExampleLabel.Size")));
			this.allowSelectingGroupsMatchingFilterExampleLabel.TabIndex = 19;
			this.allowSelectingGroupsMatchingFilterExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.allowSelectingGroupsMatchingFilterExampleLabel.Text = resources.GetString("allowSelectingGroupsMatchingFilterExampleLabel.Text");
			// 
			// allowPendingDisplayCheckBox
			// 
			this.allowPendingDisplayCheckBox.AutoSize = true;
			this.allowPendingDisplayCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("allowPendingDisplayCheckBox.Location")));
			this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
			this.allowPendingDisplayCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("allowPendingDisplayCheckBox.Size")));
			this.allowPendingDisplayCheckBox.TabIndex = 20;
			this.allowPendingDisplayCheckBox.Text = resources.GetString("allowPendingDisplayCheckBox.Text");
			this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;	
			// 
			// allowPendingDisplayLabel
			// 
			this.allowPendingDisplayLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
			this.allowPendingDisplayLabel.Location = ((System.Drawing.Point)(resources.GetObject("allowPendingDisplayLabel.Location")));
			this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
			this.allowPendingDisplayLabel.AutoSize = false;
			this.allowPendingDisplayLabel.Size = ((System.Drawing.Size)(resources.GetObject("allowPendingDisplayLabel.Size")));
			this.allowPendingDisplayLabel.TabIndex = 21;
			this.allowPendingDisplayLabel.Text = resources.GetString("allowPendingDisplayLabel.Text");
			// 
			// TargetObjectSelectionPage
			// 
			this.ClientSize = new System.Drawing.Size(605, 520);
			this.Controls.Add(this.controlPanel);
			this.Name = "TargetObjectSelectionPage";
			this.Text = resources.GetString("tabTitle");
			this.Controls.SetChildIndex(this.controlPanel, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
