/*
 * Lets the user choose whether a home-page action runs on the current user or on directory objects
 * picked at run time, and which limits apply to picking them. UpdateData(false) copies the
 * wizard's settings into the controls and then calls UpdateControls; UpdateData(true) copies the
 * controls back into the wizard. Clicks on the two radio buttons and three of the checkboxes go
 * through updateControlsEvent to UpdateControls. That method enables the dependent controls and
 * picks Next or Finish. ValidateData checks the container DN and the filter text, but only when
 * picking objects is chosen.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.ObjectPropertyAction;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class TargetObjectSelectionPage : WizardPageBase
	{
		/// <summary>
		/// The wizard is stored before the two text boxes are configured, because both calls read
		/// this.wizard.Schema.
		/// </summary>
		public TargetObjectSelectionPage(IHomePageActionWizard wizard)
		{
			this.InitializeComponent();

			this.wizard = wizard;

			allowSelectingLocatedUnderOnlyTextBox.ConfigureAsSingleLine(this.wizard.Schema);
			specificLDAPFilterTextBox.ConfigureAsSingleLine(this.wizard.Schema);

			allowSelectingOnlySpecificTypesListView.Initialize(wizard.ConfigurationType);

			// The guard keeps Columns[0] from throwing when the list view has no column.
			if (allowSelectingOnlySpecificTypesListView.Columns.Count > 0)
			{
				// column header spec - use all available width
				ColumnHeader header = allowSelectingOnlySpecificTypesListView.Columns[0];

				header.Width = -2; // a kind of magic used for autosetting header width
				// Fits the single column to the visible width and leaves room for a vertical
				// scrollbar; a 300-pixel client width with a 17-pixel scrollbar gives 300 - 17 - 4
				// = 279.
				header.Width = this.allowSelectingOnlySpecificTypesListView.ClientRectangle.Width -
					SystemInformation.VerticalScrollBarWidth - 4;
			}
		}

		/// <summary>
		/// Shared Click handler for both radio buttons and the located-under, specific-types and
		/// matching-filter checkboxes; the multiple-selection and pending-display checkboxes enable
		/// nothing, so they have no handler.
		/// </summary>
		private void updateControlsEvent(Object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void allowSelectingOnlySpecificTypesOtherButton_Click(
			object sender, EventArgs e)
		{
			// The using block disposes the dialog; a cancelled dialog returns early and adds no
			// type.
			using (AddObjectTypeDialog dlg = new AddObjectTypeDialog(wizard.ConfigurationType))
			{
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				string objectType = dlg.ObjectType;

				ListViewItem item = allowSelectingOnlySpecificTypesListView.AddObjectTypeItem(objectType);
				// Checking the new item makes GetCheckedObjectTypes include it when
				// UpdateData(true) saves.
				item.Checked = true;
			}
		}

		private void UpdateControls()
		{
			performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();

			// Disabling the group box disables all its children, but their own states are still
			// computed so they are correct when the group is enabled again.
			performOnSelectedADObjectsGroupBox.Enabled = performOnSelectedADObjectsRadioButton.Checked;

			bool allowMultipleSelection = wizard.CanPerformOnMultipleObjects();

			allowMultipeSelectionCheckBox.Enabled = allowMultipleSelection;
			allowMultipeSelectionLabel.Enabled = allowMultipleSelection;

			bool locatedUnderOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;

			allowSelectingLocatedUnderOnlyLabel.Enabled = locatedUnderOnly;
			allowSelectingLocatedUnderOnlyTextBox.Enabled = locatedUnderOnly;
			allowSelectingLocatedUnderOnlyExampleLink.Enabled = locatedUnderOnly;

			allowSelectingOnlySpecificTypesCheckBox.Enabled = wizard.CanSelectObjectTypes();

			// Checks Enabled as well as Checked, so a checked box leaves the list disabled when
			// the wizard does not allow type selection.
			bool useObjectTypesInFilter = allowSelectingOnlySpecificTypesCheckBox.Enabled &&
				allowSelectingOnlySpecificTypesCheckBox.Checked;

			allowSelectingOnlySpecificTypesLabel.Enabled = useObjectTypesInFilter;
			allowSelectingOnlySpecificTypesListView.Enabled = useObjectTypesInFilter;

			allowSelectingOnlySpecificTypesOtherButton.Enabled = useObjectTypesInFilter && wizard.AllowOtherObjectTypes;

			bool useSpecificLDAPFilter = allowSelectingObjectsMatchingFilterCheckBox.Checked;

			specificLDAPFilterLabel.Enabled = useSpecificLDAPFilter;
			specificLDAPFilterTextBox.Enabled = useSpecificLDAPFilter;
			allowSelectingObjectsMatchingFilterExampleLabel.Enabled = useSpecificLDAPFilter;

			// Back is always on. Modify, Move, Copy, AddToGroup, RemoveFromGroup and SendSms add
			// Next, because more pages follow; any other action type adds Finish.
			int buttonsToEnable = (int)WizardButton.Back;
			if (wizard.ActionType.In<HomePageActionType>(HomePageActionType.Modify,
				HomePageActionType.Move, HomePageActionType.Copy,
				HomePageActionType.AddToGroup, HomePageActionType.RemoveFromGroup,
				HomePageActionType.SendSms))
				buttonsToEnable |= (int)WizardButton.Next;
			else
				buttonsToEnable |= (int)WizardButton.Finish;
			wizard.SetWizardButtons(buttonsToEnable);
		}

		public override string Title
		{
			get { return this.resources.GetString("title"); }
		}

		public override string Subtitle
		{
			get { return this.resources.GetString("subtitle"); }
		}

		/// <summary>
		/// The save flag sets the direction: true writes controls to the wizard, false loads the
		/// wizard's values into the controls.
		/// </summary>
		public override void UpdateData(bool save)
		{
			if (save)
			{
				wizard.TargetSelectionType = performOnSelectedADObjectsRadioButton.Checked ?
					Web.Configuration.Home.TargetObjectSelectionType.SelectedObjects :
					Web.Configuration.Home.TargetObjectSelectionType.CurrentUser;

				wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;
				wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				// The container DN text is saved even when its checkbox is unchecked, so the value
				// survives if the box is ticked again later.
				wizard.TargetObjectBaseContainerDn = allowSelectingLocatedUnderOnlyTextBox.Text;

				wizard.AllowSelectingObjectsOfSpecificTypesOnly = allowSelectingOnlySpecificTypesCheckBox.Checked;
				// Clearing first means types unchecked since the last save are dropped instead of
				// piling up.
				wizard.AllowedObjectTypes.Clear();
				wizard.AllowedObjectTypes.AddRange(
					allowSelectingOnlySpecificTypesListView.GetCheckedObjectTypes());

				wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
				wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
				// The logic is inverted: a checked pending-display box stores false for auto-start
				// search, and loading applies the same inversion.
				wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
			}
			else
			{
				if (wizard.TargetSelectionType == Web.Configuration.Home.TargetObjectSelectionType.SelectedObjects)
				{
					this.performOnSelectedADObjectsRadioButton.Checked = true;
				}
				else
				{
					this.performOnCurrentUserRadioButton.Checked = true;
				}
				allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
				allowSelectingLocatedUnderOnlyTextBox.Text = wizard.TargetObjectBaseContainerDn;

				allowSelectingOnlySpecificTypesCheckBox.Checked = wizard.AllowSelectingObjectsOfSpecificTypesOnly;
				// Items and defaults are cleared, the defaults are reloaded, and only then are the
				// allowed types checked and shown, so the checks apply to a fresh item set.
				allowSelectingOnlySpecificTypesListView.Items.Clear();
				allowSelectingOnlySpecificTypesListView.DefaultObjectTypes.Clear();
				allowSelectingOnlySpecificTypesListView.DefaultObjectTypes.AddRange(
					wizard.DefaultObjectTypes);
				allowSelectingOnlySpecificTypesListView.SetCheckedObjectTypes(wizard.AllowedObjectTypes);
				allowSelectingOnlySpecificTypesListView.ShowObjectTypes(false);

				allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
				specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;

				allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;

				// Setting Checked in code does not raise Click, so UpdateControls is called here
				// to bring enabled states in line with the loaded values.
				UpdateControls();
			}
		}

		/// <summary>
		/// Returns false at the first failing check. When the current-user option is chosen,
		/// nothing is checked.
		/// </summary>
		public override bool ValidateData()
		{
			if (performOnSelectedADObjectsRadioButton.Checked)
			{
				if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
				{
					// Returns false when the validator rejects the DN text; the validator is given
					// the message for an unspecified container.
					if (!DNEditorValidator.Validate(allowSelectingLocatedUnderOnlyTextBox.EditBox,
						Strings.UnspecifiedContainerDNMessage))
						return false;
				}
				// The text is trimmed first, so a filter made only of whitespace counts as empty
				// and shows an error balloon on the text box.
				if (allowSelectingObjectsMatchingFilterCheckBox.Checked &&
					string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
				{
					Daldalio.Adaxes.WinForms.Common.Utils.BalloonHelper.ShowBalloon(specificLDAPFilterTextBox, ToolTipIcon.Error,
						Strings.UnspecifiedParameter, Strings.UnspecifiedLDAPFilterMessage);
					return false;
				}
			}
			return true;
		}

		#region Member variables
		private IHomePageActionWizard wizard;
		/// <summary>
		/// Set in InitializeComponent; it supplies the designer strings as well as Title and
		/// Subtitle.
		/// </summary>
		private ComponentResourceManager resources;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            resources = new ComponentResourceManager(typeof(TargetObjectSelectionPage));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.performOnCurrentUserRadioButton = new System.Windows.Forms.RadioButton();
            this.performOnCurrentUserLabel = new System.Windows.Forms.Label();
            this.performOnSelectedADObjectsGroupBox = new System.Windows.Forms.GroupBox();
            this.performOnSelectedADObjectsRadioButton = new System.Windows.Forms.RadioButton();
            this.allowMultipeSelectionCheckBox = new System.Windows.Forms.CheckBox();
            this.allowMultipeSelectionLabel = new System.Windows.Forms.Label();
            this.allowSelectingLocatedUnderOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingLocatedUnderOnlyLabel = new System.Windows.Forms.Label();
            this.allowSelectingLocatedUnderOnlyTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef();
            this.allowSelectingLocatedUnderOnlyExampleLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.allowSelectingOnlySpecificTypesCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingOnlySpecificTypesLabel = new System.Windows.Forms.Label();
            this.allowSelectingOnlySpecificTypesListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
            this.allowSelectingOnlySpecificTypesOtherButton = new System.Windows.Forms.Button();
            this.allowSelectingObjectsMatchingFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingObjectsMatchingFilterPanel = new System.Windows.Forms.Panel();
            this.specificLDAPFilterTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
            this.specificLDAPFilterLabel = new System.Windows.Forms.Label();
            this.allowSelectingObjectsMatchingFilterExampleLabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
            this.allowPendingDisplayLabel = new System.Windows.Forms.Label();
            this.controlPanel.Controls.Add(this.performOnSelectedADObjectsRadioButton);
            this.controlPanel.Controls.Add(this.performOnSelectedADObjectsGroupBox);
            this.controlPanel.Controls.Add(this.performOnCurrentUserLabel);
            this.controlPanel.Controls.Add(this.performOnCurrentUserRadioButton);
            this.controlPanel.Location = new System.Drawing.Point(10, 0);
            this.controlPanel.Size = new System.Drawing.Size(585, 469);
            this.performOnCurrentUserRadioButton.AutoSize = true;
            this.performOnCurrentUserRadioButton.Location = new System.Drawing.Point(16, 37);
            this.performOnCurrentUserRadioButton.Name = "performOnCurrentUserRadioButton";
            this.performOnCurrentUserRadioButton.Size = new System.Drawing.Size(45, 17);
            this.performOnCurrentUserRadioButton.TabIndex = 3;
            this.performOnCurrentUserRadioButton.Text = resources.GetString("performOnCurrentUserRadioButton.Text");
            this.performOnCurrentUserRadioButton.UseVisualStyleBackColor = true;
            this.performOnCurrentUserRadioButton.Click += new System.EventHandler(updateControlsEvent);
            this.performOnCurrentUserLabel.AutoSize = true;
            this.performOnCurrentUserLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.performOnCurrentUserLabel.Location = new System.Drawing.Point(31, 56);
            this.performOnCurrentUserLabel.Name = "performOnCurrentUserLabel";
            this.performOnCurrentUserLabel.Size = new System.Drawing.Size(35, 13);
            this.performOnCurrentUserLabel.TabIndex = 4;
            this.performOnCurrentUserLabel.Text = resources.GetString("performOnCurrentUserLabel.Text");
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowPendingDisplayLabel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowPendingDisplayCheckBox);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingObjectsMatchingFilterExampleLabel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingObjectsMatchingFilterPanel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingObjectsMatchingFilterCheckBox);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesOtherButton);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesListView);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesLabel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingOnlySpecificTypesCheckBox);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyExampleLink);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyTextBox);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyLabel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowSelectingLocatedUnderOnlyCheckBox);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowMultipeSelectionLabel);
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.allowMultipeSelectionCheckBox);
            this.performOnSelectedADObjectsGroupBox.Location = new System.Drawing.Point(5, 83);
            this.performOnSelectedADObjectsGroupBox.Name = "performOnSelectedADObjectsGroupBox";
            this.performOnSelectedADObjectsGroupBox.Size = new System.Drawing.Size(562, 350);
            this.performOnSelectedADObjectsRadioButton.AutoSize = true;
            this.performOnSelectedADObjectsRadioButton.Location = new System.Drawing.Point(16, 81);
            this.performOnSelectedADObjectsRadioButton.Name = "performOnSelectedADObjectsRadioButton";
            this.performOnSelectedADObjectsRadioButton.Size = new System.Drawing.Size(45, 17);
            this.performOnSelectedADObjectsRadioButton.TabIndex = 5;
            this.performOnSelectedADObjectsRadioButton.Text = resources.GetString("performOnSelectedADObjectsRadioButton.Text");
            this.performOnSelectedADObjectsRadioButton.UseVisualStyleBackColor = true;
            this.performOnSelectedADObjectsRadioButton.Click += new System.EventHandler(updateControlsEvent);
            this.allowMultipeSelectionCheckBox.AutoSize = true;
            this.allowMultipeSelectionCheckBox.Location = new System.Drawing.Point(26, 30);
            this.allowMultipeSelectionCheckBox.Name = "allowMultipeSelectionCheckBox";
            this.allowMultipeSelectionCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowMultipeSelectionCheckBox.TabIndex = 6;
            this.allowMultipeSelectionCheckBox.Text = resources.GetString("allowMultipeSelectionCheckBox.Text");
            this.allowMultipeSelectionCheckBox.UseVisualStyleBackColor = true;
            this.allowMultipeSelectionLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.allowMultipeSelectionLabel.Location = new System.Drawing.Point(42, 48);
            this.allowMultipeSelectionLabel.Name = "allowMultipeSelectionLabel";
            this.allowMultipeSelectionLabel.Size = new System.Drawing.Size(490, 27);
            this.allowMultipeSelectionLabel.TabIndex = 7;
            this.allowMultipeSelectionLabel.Text = resources.GetString("allowMultipeSelectionLabel.Text");
            this.allowSelectingLocatedUnderOnlyCheckBox.AutoSize = true;
            this.allowSelectingLocatedUnderOnlyCheckBox.Location = new System.Drawing.Point(26, 77);
            this.allowSelectingLocatedUnderOnlyCheckBox.Name = "allowSelectingLocatedUnderOnlyCheckBox";
            this.allowSelectingLocatedUnderOnlyCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowSelectingLocatedUnderOnlyCheckBox.TabIndex = 8;
            this.allowSelectingLocatedUnderOnlyCheckBox.Text = resources.GetString("allowSelectingLocatedUnderOnlyCheckBox.Text");
            this.allowSelectingLocatedUnderOnlyCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingLocatedUnderOnlyCheckBox.Click += new System.EventHandler(updateControlsEvent);
            this.allowSelectingLocatedUnderOnlyLabel.AutoSize = true;
            this.allowSelectingLocatedUnderOnlyLabel.Location = new System.Drawing.Point(42, 103);
            this.allowSelectingLocatedUnderOnlyLabel.Name = "allowSelectingLocatedUnderOnlyLabel";
            this.allowSelectingLocatedUnderOnlyLabel.Size = new System.Drawing.Size(35, 13);
            this.allowSelectingLocatedUnderOnlyLabel.TabIndex = 9;
            this.allowSelectingLocatedUnderOnlyLabel.Text = resources.GetString("allowSelectingLocatedUnderOnlyLabel.Text");
            this.allowSelectingLocatedUnderOnlyTextBox.Location = (System.Drawing.Point)resources.GetObject("allowSelectingLocatedUnderOnlyTextBox.Location");
            this.allowSelectingLocatedUnderOnlyTextBox.Name = "allowSelectingLocatedUnderOnlyTextBox";
            this.allowSelectingLocatedUnderOnlyTextBox.Size = (System.Drawing.Size)resources.GetObject("allowSelectingLocatedUnderOnlyTextBox.Size");
            this.allowSelectingLocatedUnderOnlyTextBox.TabIndex = 10;
            this.allowSelectingLocatedUnderOnlyExampleLink.DialogSize = (System.Drawing.Size)resources.GetObject("containerDN.Size");
            this.allowSelectingLocatedUnderOnlyExampleLink.HtmlResource = resources.GetString("containerDN.Html");
            this.allowSelectingLocatedUnderOnlyExampleLink.Location = new System.Drawing.Point(94, 122);
            this.allowSelectingLocatedUnderOnlyExampleLink.Name = "allowSelectingLocatedUnderOnlyExampleLink";
            this.allowSelectingLocatedUnderOnlyExampleLink.Size = new System.Drawing.Size(420, 14);
            this.allowSelectingLocatedUnderOnlyExampleLink.TabIndex = 11;
            this.allowSelectingLocatedUnderOnlyExampleLink.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.allowSelectingOnlySpecificTypesCheckBox.AutoSize = true;
            this.allowSelectingOnlySpecificTypesCheckBox.Location = new System.Drawing.Point(26, 135);
            this.allowSelectingOnlySpecificTypesCheckBox.Name = "allowSelectingOnlySpecificTypesCheckBox";
            this.allowSelectingOnlySpecificTypesCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowSelectingOnlySpecificTypesCheckBox.TabIndex = 12;
            this.allowSelectingOnlySpecificTypesCheckBox.Text = resources.GetString("allowSelectingOnlySpecificTypesCheckBox.Text");
            this.allowSelectingOnlySpecificTypesCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingOnlySpecificTypesCheckBox.Click += new System.EventHandler(updateControlsEvent);
            this.allowSelectingOnlySpecificTypesLabel.Location = new System.Drawing.Point(42, 161);
            this.allowSelectingOnlySpecificTypesLabel.Name = "allowSelectingOnlySpecificTypesLabel";
            this.allowSelectingOnlySpecificTypesLabel.Size = (System.Drawing.Size)resources.GetObject("allowSelectingOnlySpecificTypesLabel.Size");
            this.allowSelectingOnlySpecificTypesLabel.TabIndex = 13;
            this.allowSelectingOnlySpecificTypesLabel.Text = resources.GetString("allowSelectingOnlySpecificTypesLabel.Text");
            this.allowSelectingOnlySpecificTypesListView.CheckBoxes = true;
            this.allowSelectingOnlySpecificTypesListView.Location = (System.Drawing.Point)resources.GetObject("allowSelectingOnlySpecificTypesListView.Location");
            this.allowSelectingOnlySpecificTypesListView.Name = "allowSelectingOnlySpecificTypesListView";
            this.allowSelectingOnlySpecificTypesListView.Size = (System.Drawing.Size)resources.GetObject("allowSelectingOnlySpecificTypesListView.Size");
            this.allowSelectingOnlySpecificTypesListView.SortItems = true;
            this.allowSelectingOnlySpecificTypesListView.TabIndex = 14;
            this.allowSelectingOnlySpecificTypesListView.UseCompatibleStateImageBehavior = false;
            this.allowSelectingOnlySpecificTypesListView.Columns.Add("", allowSelectingOnlySpecificTypesListView.Width - SystemInformation.VerticalScrollBarWidth - 4);
            this.allowSelectingOnlySpecificTypesOtherButton.Location = (System.Drawing.Point)resources.GetObject("allowSelectingOnlySpecificTypesOtherButton.Location");
            this.allowSelectingOnlySpecificTypesOtherButton.Name = "okButton";
            this.allowSelectingOnlySpecificTypesOtherButton.Size = new System.Drawing.Size(75, 23);
            this.allowSelectingOnlySpecificTypesOtherButton.TabIndex = 15;
            this.allowSelectingOnlySpecificTypesOtherButton.Text = resources.GetString("allowSelectingOnlySpecificTypesOtherButton.Text");
            this.allowSelectingOnlySpecificTypesOtherButton.UseVisualStyleBackColor = true;
            this.allowSelectingOnlySpecificTypesOtherButton.Click += new System.EventHandler(allowSelectingOnlySpecificTypesOtherButton_Click);
            this.allowSelectingObjectsMatchingFilterCheckBox.AutoSize = true;
            this.allowSelectingObjectsMatchingFilterCheckBox.Location = new System.Drawing.Point(26, 241);
            this.allowSelectingObjectsMatchingFilterCheckBox.Name = "allowSelectingObjectsMatchingFilterCheckBox";
            this.allowSelectingObjectsMatchingFilterCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowSelectingObjectsMatchingFilterCheckBox.TabIndex = 16;
            this.allowSelectingObjectsMatchingFilterCheckBox.Text = resources.GetString("allowSelectingObjectsMatchingFilterCheckBox.Text");
            this.allowSelectingObjectsMatchingFilterCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingObjectsMatchingFilterCheckBox.Click += new System.EventHandler(updateControlsEvent);
            resources.ApplyResources(this.allowSelectingObjectsMatchingFilterPanel, "allowSelectingObjectsMatchingFilterPanel");
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterTextBox);
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterLabel);
            this.allowSelectingObjectsMatchingFilterPanel.Name = "allowSelectingObjectsMatchingFilterPanel";
            resources.ApplyResources(this.specificLDAPFilterTextBox, "specificLDAPFilterTextBox");
            this.specificLDAPFilterTextBox.Name = "specificLDAPFilterTextBox";
            this.specificLDAPFilterTextBox.ServiceSchema = null;
            resources.ApplyResources(this.specificLDAPFilterLabel, "specificLDAPFilterLabel");
            this.specificLDAPFilterLabel.Name = "specificLDAPFilterLabel";
            this.allowSelectingObjectsMatchingFilterExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.allowSelectingObjectsMatchingFilterExampleLabel.Location = new System.Drawing.Point(109, 284);
            this.allowSelectingObjectsMatchingFilterExampleLabel.Name = "allowSelectingObjectsMatchingFilterExampleLabel";
            this.allowSelectingObjectsMatchingFilterExampleLabel.Size = new System.Drawing.Size(431, 13);
            this.allowSelectingObjectsMatchingFilterExampleLabel.TabIndex = 19;
            this.allowSelectingObjectsMatchingFilterExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.allowSelectingObjectsMatchingFilterExampleLabel.Text = resources.GetString("allowSelectingObjectsMatchingFilterExampleLabel.Text");
            this.allowPendingDisplayCheckBox.AutoSize = true;
            this.allowPendingDisplayCheckBox.Location = new System.Drawing.Point(26, 293);
            this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
            this.allowPendingDisplayCheckBox.Size = new System.Drawing.Size(226, 17);
            this.allowPendingDisplayCheckBox.TabIndex = 20;
            this.allowPendingDisplayCheckBox.Text = resources.GetString("allowPendingDisplayCheckBox.Text");
            this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
            this.allowPendingDisplayLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.allowPendingDisplayLabel.Location = new System.Drawing.Point(42, 310);
            this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
            this.allowPendingDisplayLabel.AutoSize = false;
            this.allowPendingDisplayLabel.Size = new System.Drawing.Size(509, 27);
            this.allowPendingDisplayLabel.TabIndex = 21;
            this.allowPendingDisplayLabel.Text = resources.GetString("allowPendingDisplayLabel.Text");
            this.ClientSize = new System.Drawing.Size(605, 520);
            this.Controls.Add(this.controlPanel);
            this.Name = "TargetObjectSelectionPage";
            this.Text = resources.GetString("tabTitle");
            this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
		private System.Windows.Forms.Panel controlPanel;
        private RadioButton performOnCurrentUserRadioButton;
        private Label performOnCurrentUserLabel;
        private GroupBox performOnSelectedADObjectsGroupBox;
        private RadioButton performOnSelectedADObjectsRadioButton;
        private CheckBox allowMultipeSelectionCheckBox;
        private Label allowMultipeSelectionLabel;
        private CheckBox allowSelectingLocatedUnderOnlyCheckBox;
        private Label allowSelectingLocatedUnderOnlyLabel;
        private Controls.TextBoxWithValueRef allowSelectingLocatedUnderOnlyTextBox;
        private Controls.ViewExamplesLinkButton allowSelectingLocatedUnderOnlyExampleLink;
        private CheckBox allowSelectingOnlySpecificTypesCheckBox;
        private Label allowSelectingOnlySpecificTypesLabel;
        private Controls.ObjectTypeListView allowSelectingOnlySpecificTypesListView;
        private Button allowSelectingOnlySpecificTypesOtherButton;
        private CheckBox allowSelectingObjectsMatchingFilterCheckBox;
        private Panel allowSelectingObjectsMatchingFilterPanel;
		private Label specificLDAPFilterLabel;
		private Controls.TextBoxWithValueRef specificLDAPFilterTextBox;
        private Label allowSelectingObjectsMatchingFilterExampleLabel;
        private Label allowPendingDisplayLabel;
        private CheckBox allowPendingDisplayCheckBox;
		#endregion
	}
}
