/*
 * A wizard page where the user chooses whether a home page action runs on the current user or on
 * objects the user picks, and which limits apply to that picking. UpdateData(false) loads the
 * wizard's stored settings into the controls, and UpdateData(true) writes the control state back.
 * UpdateControls turns dependent controls on or off from the radio and checkbox state and from
 * what the wizard allows. It also sets the wizard buttons, and runs after each load and on clicks
 * of the radio buttons and most checkboxes. ValidateData checks the container DN and LDAP filter
 * only when user selection is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal class TargetObjectSelectionPage : WizardPageBase
	{
		/// <summary>
		/// Shared settings holder: UpdateData reads and writes it, and UpdateControls asks it what
		/// the action supports.
		/// </summary>
		private IHomePageActionWizard wizard;
		/// <summary>
		/// Supplies the page title, subtitle, control texts and several sizes and locations.
		/// </summary>
		private ComponentResourceManager resources;
		/// <summary>
		/// Container passed to the filter text box and to the validation balloons; it is disposed
		/// in Dispose.
		/// </summary>
		private IContainer components;
		private Panel controlPanel;
		private RadioButton performOnCurrentUserRadioButton;
		private Label performOnCurrentUserLabel;
		private GroupBox performOnSelectedADObjectsGroupBox;
		private RadioButton performOnSelectedADObjectsRadioButton;
		private CheckBox allowMultipeSelectionCheckBox;
		private Label allowMultipeSelectionLabel;
		private CheckBox allowSelectingLocatedUnderOnlyCheckBox;
		private Label allowSelectingLocatedUnderOnlyLabel;
		private TextBoxWithDnValueRef allowSelectingLocatedUnderOnlyTextBox;
		private ViewExamplesLinkButton allowSelectingLocatedUnderOnlyExampleLink;
		private CheckBox allowSelectingOnlySpecificTypesCheckBox;
		private Label allowSelectingOnlySpecificTypesLabel;
		private ObjectTypeListView allowSelectingOnlySpecificTypesListView;
		private Button allowSelectingOnlySpecificTypesOtherButton;
		private CheckBox allowSelectingObjectsMatchingFilterCheckBox;
		private Panel allowSelectingObjectsMatchingFilterPanel;
		private Label specificLDAPFilterLabel;
		private TextBoxWithValueRef specificLDAPFilterTextBox;
		private Label allowPendingDisplayLabel;
		private CheckBox allowPendingDisplayCheckBox;
		private ViewExamplesLinkButton ldapFilterExampleLink;

		public TargetObjectSelectionPage(IHomePageActionWizard wizard)
		{
			InitializeComponent();
			this.wizard = wizard;
			// The type list is filled from the schema returned by the admin service, or its
			// default.
			allowSelectingOnlySpecificTypesListView.Initialize(wizard.ConfigurationType, wizard.AdmService.GetSchemaOrDefault());
			if (allowSelectingOnlySpecificTypesListView.Columns.Count > 0)
			{
				// A ListView width of -2 sizes the only column to fill the view; the count check
				// guards against a list with no columns.
				allowSelectingOnlySpecificTypesListView.Columns[0].Width = -2;
			}
		}

		private void updateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void allowSelectingOnlySpecificTypesOtherButton_Click(object sender, EventArgs e)
		{
			// The using block disposes the dialog whether or not the user confirms.
			using (AddObjectTypeDialog dialog = new AddObjectTypeDialog(wizard.ConfigurationType, wizard.AdmService.GetSchemaOrDefault()))
			{
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				string objectType = dialog.ObjectType;
				ListViewItem item = allowSelectingOnlySpecificTypesListView.AddObjectTypeItem(objectType);
				// Checking the new item means GetCheckedObjectTypes includes it when the page
				// saves.
				item.Checked = true;
			}
		}

		private void UpdateControls()
		{
			performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
			// The hint label is enabled only while its radio button is both enabled and selected.
			performOnCurrentUserLabel.Enabled = performOnCurrentUserRadioButton.Enabled && performOnCurrentUserRadioButton.Checked;
			// Disabling the group box also disables every restriction control inside it while the
			// current-user option is selected.
			performOnSelectedADObjectsGroupBox.Enabled = performOnSelectedADObjectsRadioButton.Checked;

			bool canPerformOnMultipleObjects = wizard.CanPerformOnMultipleObjects();
			// This checkbox has no click handler, so only the wizard's capability decides whether
			// it is enabled.
			allowMultipeSelectionCheckBox.Enabled = canPerformOnMultipleObjects;
			allowMultipeSelectionLabel.Enabled = canPerformOnMultipleObjects;

			bool allowSelectingLocatedUnderOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyLabel.Enabled = allowSelectingLocatedUnderOnly;
			allowSelectingLocatedUnderOnlyTextBox.Enabled = allowSelectingLocatedUnderOnly;
			allowSelectingLocatedUnderOnlyExampleLink.Enabled = allowSelectingLocatedUnderOnly;


			allowSelectingOnlySpecificTypesCheckBox.Enabled = wizard.CanSelectObjectTypes();
			// A checked but disabled checkbox counts as off, so the list and the Other button stay
			// disabled.
			bool allowSelectingOnlySpecificTypes = allowSelectingOnlySpecificTypesCheckBox.Enabled && allowSelectingOnlySpecificTypesCheckBox.Checked;
			allowSelectingOnlySpecificTypesLabel.Enabled = allowSelectingOnlySpecificTypes;
			allowSelectingOnlySpecificTypesListView.Enabled = allowSelectingOnlySpecificTypes;
			// Adding types outside the list also requires the wizard to allow other object types.
			allowSelectingOnlySpecificTypesOtherButton.Enabled = allowSelectingOnlySpecificTypes && wizard.AllowOtherObjectTypes;


			bool allowSelectingObjectsMatchingFilter = allowSelectingObjectsMatchingFilterCheckBox.Checked;
			specificLDAPFilterLabel.Enabled = allowSelectingObjectsMatchingFilter;
			specificLDAPFilterTextBox.Enabled = allowSelectingObjectsMatchingFilter;
			allowSelectingObjectsMatchingFilterPanel.Enabled = allowSelectingObjectsMatchingFilter;

			WizardButtons buttons = WizardButtons.Back;
			// Listed action types have later pages and get Back|Next; for example, ResetPassword
			// gives Back|Next, while any other type gives Back|Finish.
			if (wizard.ActionType.In(HomePageActionType.Modify, HomePageActionType.Move, HomePageActionType.Copy, HomePageActionType.AddToGroup, HomePageActionType.RemoveFromGroup, HomePageActionType.ResetPassword,
				HomePageActionType.SendSms, HomePageActionType.MoveMailbox, HomePageActionType.ManageGroupMembership))
			{
				buttons |= WizardButtons.Next;
			}
			else
			{
				buttons |= WizardButtons.Finish;
			}

			wizard.SetWizardButtons((int)buttons);
		}

		public override string Title
		{
			get { return resources.GetString("title"); }
		}

		public override string Subtitle
		{
			get { return resources.GetString("subtitle"); }
		}

		public override void UpdateData(bool save)
		{
			if (save)
			{
				wizard.TargetSelectionType = performOnSelectedADObjectsRadioButton.Checked 
					? TargetObjectSelectionType.AllowUserSelectObject 
					: TargetObjectSelectionType.SelectSelf;
				wizard.AllowMultipleSelection = allowMultipeSelectionCheckBox.Checked;
				wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				// The DN text is saved even when its checkbox is cleared, so the value is kept if
				// the box is checked again.
				wizard.TargetObjectBaseContainerDn = allowSelectingLocatedUnderOnlyTextBox.Text;
				wizard.AllowSelectingObjectsOfSpecificTypesOnly = allowSelectingOnlySpecificTypesCheckBox.Checked;
				// Clearing first makes the stored list match the checked items exactly, with no
				// leftovers from earlier saves.
				wizard.AllowedObjectTypes.Clear();
				wizard.AllowedObjectTypes.AddRange(allowSelectingOnlySpecificTypesListView.GetCheckedObjectTypes());
				wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
				wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
				// The checkbox is inverted: when it is checked, the search does not start
				// automatically.
				wizard.TargetObjectAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
				return;
			}

			// Both text boxes are set up again on each load with the container DN for the
			// configuration type and the object types that value references may use.
			allowSelectingLocatedUnderOnlyTextBox.Configure(Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(), allowSelectingLocatedUnderOnlyExampleLink);
			specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

			// Any selection type other than AllowUserSelectObject selects the current-user radio
			// button.
			if (wizard.TargetSelectionType == TargetObjectSelectionType.AllowUserSelectObject)
			{
				performOnSelectedADObjectsRadioButton.Checked = true;
			}
			else
			{
				performOnCurrentUserRadioButton.Checked = true;
			}
			allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
			allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
			allowSelectingLocatedUnderOnlyTextBox.Text = wizard.TargetObjectBaseContainerDn;
			allowSelectingOnlySpecificTypesCheckBox.Checked = wizard.AllowSelectingObjectsOfSpecificTypesOnly;
			// Items and columns are rebuilt on each load, leaving one column that fills the view.
			allowSelectingOnlySpecificTypesListView.Items.Clear();
			allowSelectingOnlySpecificTypesListView.Columns.Clear();
			allowSelectingOnlySpecificTypesListView.Columns.Add("", -2);
			allowSelectingOnlySpecificTypesListView.DefaultObjectTypes.Clear();
			// Defaults are replaced, not merged, so each load shows only the wizard's current
			// default types.
			allowSelectingOnlySpecificTypesListView.DefaultObjectTypes.AddRange(wizard.DefaultObjectTypes);
			allowSelectingOnlySpecificTypesListView.SetCheckedObjectTypes(wizard.AllowedObjectTypes);
			allowSelectingOnlySpecificTypesListView.ShowObjectTypes(false);
			if (allowSelectingOnlySpecificTypesListView.Columns.Count > 0)
			{
				allowSelectingOnlySpecificTypesListView.Columns[0].Width = -2;
			}
			allowSelectingOnlySpecificTypesListView.PerformLayout();
			allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
			specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;
			allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;
			// Runs last so that enabled states and wizard buttons reflect the values just loaded.
			UpdateControls();
		}

		public override bool ValidateData()
		{
			// When the action targets the current user, no restriction is checked.
			if (!performOnSelectedADObjectsRadioButton.Checked)
			{
				return true;
			}

			// The container DN is validated only while that restriction is turned on; the
			// validator shows the unspecified-container message on failure.
			if (allowSelectingLocatedUnderOnlyCheckBox.Checked && !DNEditorValidator.Validate(allowSelectingLocatedUnderOnlyTextBox.EditBox, this.components, 
				Strings.UnspecifiedContainerDNMessage))
			{
				return false;
			}

			if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
			{
				string filter = specificLDAPFilterTextBox.Text;
				// A filter made only of whitespace counts as empty.
				if (string.IsNullOrEmpty(filter.Trim()))
				{
					BalloonHelper.ShowBalloon(specificLDAPFilterTextBox, this.components, ToolTipIcon.Error, Strings.UnspecifiedParameter, Strings.UnspecifiedLDAPFilterMessage);
					return false;
				}

				// A result of -1 means the value references are well formed; any other value is
				// the position the error balloon points to.
				int errorPos = DNEditorValidator.GetFirstValueRefErrorPos(filter);
				if (errorPos > -1)
				{
					BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox, this.components, ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos);
					return false;
				}
			}

			return true;
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the shared container only on explicit disposal; base cleanup always runs.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls; both radio buttons share controlPanel and so act as one group,
		/// while the restriction controls sit in the group box that UpdateControls turns on and
		/// off.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			resources = new ComponentResourceManager(typeof(TargetObjectSelectionPage));
			controlPanel = new Panel();
			performOnCurrentUserRadioButton = new RadioButton();
			performOnCurrentUserLabel = new Label();
			performOnSelectedADObjectsGroupBox = new GroupBox();
			performOnSelectedADObjectsRadioButton = new RadioButton();
			allowMultipeSelectionCheckBox = new CheckBox();
			allowMultipeSelectionLabel = new Label();
			allowSelectingLocatedUnderOnlyCheckBox = new CheckBox();
			allowSelectingLocatedUnderOnlyLabel = new Label();
			allowSelectingLocatedUnderOnlyTextBox = new TextBoxWithDnValueRef();
			allowSelectingLocatedUnderOnlyExampleLink = new ViewExamplesLinkButton();
			ldapFilterExampleLink = new ViewExamplesLinkButton();
			allowSelectingOnlySpecificTypesCheckBox = new CheckBox();
			allowSelectingOnlySpecificTypesLabel = new Label();
			allowSelectingOnlySpecificTypesListView = new ObjectTypeListView();
			allowSelectingOnlySpecificTypesOtherButton = new Button();
			allowSelectingObjectsMatchingFilterCheckBox = new CheckBox();
			allowSelectingObjectsMatchingFilterPanel = new Panel();
			specificLDAPFilterTextBox = new TextBoxWithValueRef(components);
			specificLDAPFilterLabel = new Label();
			allowPendingDisplayCheckBox = new CheckBox();
			allowPendingDisplayLabel = new Label();
			// 
			// controlPanel
			// 
			controlPanel.Controls.Add(performOnSelectedADObjectsRadioButton);
			controlPanel.Controls.Add(performOnSelectedADObjectsGroupBox);
			controlPanel.Controls.Add(performOnCurrentUserLabel);
			controlPanel.Controls.Add(performOnCurrentUserRadioButton);
			controlPanel.Location = new Point(10, 0);
			controlPanel.Size = new Size(585, 469);
			// 
			// performOnCurrentUserRadioButton
			// 
			performOnCurrentUserRadioButton.AutoSize = true;
			performOnCurrentUserRadioButton.Location = new Point(16, 37);
			performOnCurrentUserRadioButton.Name = "performOnCurrentUserRadioButton";
			performOnCurrentUserRadioButton.Size = new Size(45, 17);
			performOnCurrentUserRadioButton.TabIndex = 3;
			performOnCurrentUserRadioButton.Text = resources.GetString("performOnCurrentUserRadioButton.Text");
			performOnCurrentUserRadioButton.UseVisualStyleBackColor = true;
			performOnCurrentUserRadioButton.Click += new EventHandler(updateControlsEvent);
			// 
			// performOnCurrentUserLabel
			// 
			performOnCurrentUserLabel.AutoSize = true;
			performOnCurrentUserLabel.ForeColor = ColorUtils.FadedWindowTextColor;
			performOnCurrentUserLabel.Location = new Point(31, 56);
			performOnCurrentUserLabel.Name = "performOnCurrentUserLabel";
			performOnCurrentUserLabel.Size = new Size(35, 13);
			performOnCurrentUserLabel.TabIndex = 4;
			performOnCurrentUserLabel.Text = resources.GetString("performOnCurrentUserLabel.Text");
			// 
			// performOnSelectedADObjectsGroupBox
			// 
			performOnSelectedADObjectsGroupBox.Controls.Add(allowPendingDisplayLabel);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowPendingDisplayCheckBox);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingObjectsMatchingFilterPanel);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingObjectsMatchingFilterCheckBox);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingOnlySpecificTypesOtherButton);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingOnlySpecificTypesListView);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingOnlySpecificTypesLabel);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingOnlySpecificTypesCheckBox);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingLocatedUnderOnlyExampleLink);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingLocatedUnderOnlyTextBox);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingLocatedUnderOnlyLabel);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowSelectingLocatedUnderOnlyCheckBox);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowMultipeSelectionLabel);
			performOnSelectedADObjectsGroupBox.Controls.Add(allowMultipeSelectionCheckBox);
			performOnSelectedADObjectsGroupBox.Location = new Point(5, 83);
			performOnSelectedADObjectsGroupBox.Name = "performOnSelectedADObjectsGroupBox";
			performOnSelectedADObjectsGroupBox.Size = new Size(562, 350);
			// 
			// performOnSelectedADObjectsRadioButton
			// 
			performOnSelectedADObjectsRadioButton.AutoSize = true;
			performOnSelectedADObjectsRadioButton.Location = new Point(16, 81);
			performOnSelectedADObjectsRadioButton.Name = "performOnSelectedADObjectsRadioButton";
			performOnSelectedADObjectsRadioButton.Size = new Size(45, 17);
			performOnSelectedADObjectsRadioButton.TabIndex = 5;
			performOnSelectedADObjectsRadioButton.Text = resources.GetString("performOnSelectedADObjectsRadioButton.Text");
			performOnSelectedADObjectsRadioButton.UseVisualStyleBackColor = true;
			performOnSelectedADObjectsRadioButton.Click += new EventHandler(updateControlsEvent);
			// 
			// allowMultipeSelectionCheckBox
			// 
			allowMultipeSelectionCheckBox.AutoSize = true;
			allowMultipeSelectionCheckBox.Location = new Point(26, 30);
			allowMultipeSelectionCheckBox.Name = "allowMultipeSelectionCheckBox";
			allowMultipeSelectionCheckBox.Size = new Size(226, 17);
			allowMultipeSelectionCheckBox.TabIndex = 6;
			allowMultipeSelectionCheckBox.Text = resources.GetString("allowMultipeSelectionCheckBox.Text");
			allowMultipeSelectionCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowMultipeSelectionLabel
			// 
			allowMultipeSelectionLabel.AutoSize = false;
			allowMultipeSelectionLabel.ForeColor = ColorUtils.FadedWindowTextColor;
			allowMultipeSelectionLabel.Location = new Point(42, 48);
			allowMultipeSelectionLabel.Name = "allowMultipeSelectionLabel";
			allowMultipeSelectionLabel.Size = new Size(490, 29);
			allowMultipeSelectionLabel.TabIndex = 7;
			allowMultipeSelectionLabel.Text = resources.GetString("allowMultipeSelectionLabel.Text");
			// 
			// allowSelectingLocatedUnderOnlyCheckBox
			// 
			allowSelectingLocatedUnderOnlyCheckBox.AutoSize = true;
			allowSelectingLocatedUnderOnlyCheckBox.Location = new Point(26, 77);
			allowSelectingLocatedUnderOnlyCheckBox.Name = "allowSelectingLocatedUnderOnlyCheckBox";
			allowSelectingLocatedUnderOnlyCheckBox.Size = new Size(226, 17);
			allowSelectingLocatedUnderOnlyCheckBox.TabIndex = 8;
			allowSelectingLocatedUnderOnlyCheckBox.Text = resources.GetString("allowSelectingLocatedUnderOnlyCheckBox.Text");
			allowSelectingLocatedUnderOnlyCheckBox.UseVisualStyleBackColor = true;
			allowSelectingLocatedUnderOnlyCheckBox.Click += new EventHandler(updateControlsEvent);
			// 
			// allowSelectingLocatedUnderOnlyLabel
			// 
			allowSelectingLocatedUnderOnlyLabel.AutoSize = true;
			allowSelectingLocatedUnderOnlyLabel.Location = new Point(42, 103);
			allowSelectingLocatedUnderOnlyLabel.Name = "allowSelectingLocatedUnderOnlyLabel";
			allowSelectingLocatedUnderOnlyLabel.Size = new Size(35, 13);
			allowSelectingLocatedUnderOnlyLabel.TabIndex = 9;
			allowSelectingLocatedUnderOnlyLabel.Text = resources.GetString("allowSelectingLocatedUnderOnlyLabel.Text");
			// 
			// allowSelectingLocatedUnderOnlyTextBox
			// 
			allowSelectingLocatedUnderOnlyTextBox.Location = (Point)resources.GetObject("allowSelectingLocatedUnderOnlyTextBox.Location");
			allowSelectingLocatedUnderOnlyTextBox.Name = "allowSelectingLocatedUnderOnlyTextBox";
			allowSelectingLocatedUnderOnlyTextBox.Size = (Size)resources.GetObject("allowSelectingLocatedUnderOnlyTextBox.Size");
			allowSelectingLocatedUnderOnlyTextBox.TabIndex = 10;
			// 
			// allowSelectingLocatedUnderOnlyExampleLink
			// 
			allowSelectingLocatedUnderOnlyExampleLink.DialogSize = (Size)resources.GetObject("containerDN.Size");
			allowSelectingLocatedUnderOnlyExampleLink.HtmlResource = resources.GetString("containerDN.Html");
			allowSelectingLocatedUnderOnlyExampleLink.Location = new Point(94, 122);
			allowSelectingLocatedUnderOnlyExampleLink.Name = "allowSelectingLocatedUnderOnlyExampleLink";
			allowSelectingLocatedUnderOnlyExampleLink.Size = new Size(420, 14);
			allowSelectingLocatedUnderOnlyExampleLink.TabIndex = 11;
			allowSelectingLocatedUnderOnlyExampleLink.TextAlign = ContentAlignment.TopRight;
			// 
			// allowSelectingOnlySpecificTypesCheckBox
			// 
			allowSelectingOnlySpecificTypesCheckBox.AutoSize = true;
			allowSelectingOnlySpecificTypesCheckBox.Location = new Point(26, 135);
			allowSelectingOnlySpecificTypesCheckBox.Name = "allowSelectingOnlySpecificTypesCheckBox";
			allowSelectingOnlySpecificTypesCheckBox.Size = new Size(226, 17);
			allowSelectingOnlySpecificTypesCheckBox.TabIndex = 12;
			allowSelectingOnlySpecificTypesCheckBox.Text = resources.GetString("allowSelectingOnlySpecificTypesCheckBox.Text");
			allowSelectingOnlySpecificTypesCheckBox.UseVisualStyleBackColor = true;
			allowSelectingOnlySpecificTypesCheckBox.Click += new EventHandler(updateControlsEvent);
			// 
			// allowSelectingOnlySpecificTypesLabel
			// 
			allowSelectingOnlySpecificTypesLabel.Location = new Point(42, 161);
			allowSelectingOnlySpecificTypesLabel.Name = "allowSelectingOnlySpecificTypesLabel";
			allowSelectingOnlySpecificTypesLabel.Size = (Size)resources.GetObject("allowSelectingOnlySpecificTypesLabel.Size");
			allowSelectingOnlySpecificTypesLabel.TabIndex = 13;
			allowSelectingOnlySpecificTypesLabel.Text = resources.GetString("allowSelectingOnlySpecificTypesLabel.Text");
			// 
			// allowSelectingOnlySpecificTypesListView
			// 
			allowSelectingOnlySpecificTypesListView.CheckBoxes = true;
			allowSelectingOnlySpecificTypesListView.Location = (Point)resources.GetObject("allowSelectingOnlySpecificTypesListView.Location");
			allowSelectingOnlySpecificTypesListView.Name = "allowSelectingOnlySpecificTypesListView";
			allowSelectingOnlySpecificTypesListView.Size = (Size)resources.GetObject("allowSelectingOnlySpecificTypesListView.Size");
			allowSelectingOnlySpecificTypesListView.SortItems = true;
			allowSelectingOnlySpecificTypesListView.TabIndex = 14;
			allowSelectingOnlySpecificTypesListView.UseCompatibleStateImageBehavior = false;
			allowSelectingOnlySpecificTypesListView.Columns.Add("", -1);
			// 
			// allowSelectingOnlySpecificTypesOtherButton
			// 
			allowSelectingOnlySpecificTypesOtherButton.Location = (Point)resources.GetObject("allowSelectingOnlySpecificTypesOtherButton.Location");
			allowSelectingOnlySpecificTypesOtherButton.Name = "okButton";
			allowSelectingOnlySpecificTypesOtherButton.Size = new Size(75, 23);
			allowSelectingOnlySpecificTypesOtherButton.TabIndex = 15;
			allowSelectingOnlySpecificTypesOtherButton.Text = resources.GetString("allowSelectingOnlySpecificTypesOtherButton.Text");
			allowSelectingOnlySpecificTypesOtherButton.UseVisualStyleBackColor = true;
			allowSelectingOnlySpecificTypesOtherButton.Click += new EventHandler(allowSelectingOnlySpecificTypesOtherButton_Click);
			// 
			// allowSelectingObjectsMatchingFilterCheckBox
			// 
			allowSelectingObjectsMatchingFilterCheckBox.AutoSize = true;
			allowSelectingObjectsMatchingFilterCheckBox.Location = new Point(26, 241);
			allowSelectingObjectsMatchingFilterCheckBox.Name = "allowSelectingObjectsMatchingFilterCheckBox";
			allowSelectingObjectsMatchingFilterCheckBox.Size = new Size(226, 17);
			allowSelectingObjectsMatchingFilterCheckBox.TabIndex = 16;
			allowSelectingObjectsMatchingFilterCheckBox.Text = resources.GetString("allowSelectingObjectsMatchingFilterCheckBox.Text");
			allowSelectingObjectsMatchingFilterCheckBox.UseVisualStyleBackColor = true;
			allowSelectingObjectsMatchingFilterCheckBox.Click += new EventHandler(updateControlsEvent);
			// 
			// allowSelectingObjectsMatchingFilterPanel
			// 
			resources.ApplyResources(allowSelectingObjectsMatchingFilterPanel, "allowSelectingObjectsMatchingFilterPanel");
			allowSelectingObjectsMatchingFilterPanel.Controls.Add(ldapFilterExampleLink);
			allowSelectingObjectsMatchingFilterPanel.Controls.Add(specificLDAPFilterTextBox);
			allowSelectingObjectsMatchingFilterPanel.Controls.Add(specificLDAPFilterLabel);
			allowSelectingObjectsMatchingFilterPanel.Name = "allowSelectingObjectsMatchingFilterPanel";
			// 
			// specificLDAPFilterTextBox
			// 
			resources.ApplyResources(specificLDAPFilterTextBox, "specificLDAPFilterTextBox");
			specificLDAPFilterTextBox.Name = "specificLDAPFilterTextBox";
			specificLDAPFilterTextBox.ServiceSchema = null;
			// 
			// ldapFilterExampleLink
			// 
			ldapFilterExampleLink.DialogSize = (Size)resources.GetObject("ldapFilterExampleLink.DialogSize");
			ldapFilterExampleLink.HtmlResource = resources.GetString("ldapFilterExampleLink.Html");
			ldapFilterExampleLink.Location = (Point)resources.GetObject("ldapFilterExampleLink.Location");
			ldapFilterExampleLink.Name = "ldapFilterExampleLink";
			ldapFilterExampleLink.Size = (Size)resources.GetObject("ldapFilterExampleLink.Size");
			ldapFilterExampleLink.TabIndex = 11;
			ldapFilterExampleLink.TextAlign = ContentAlignment.TopRight;
			// 
			// specificLDAPFilterLabel
			// 
			resources.ApplyResources(specificLDAPFilterLabel, "specificLDAPFilterLabel");
			specificLDAPFilterLabel.Name = "specificLDAPFilterLabel";
			// 
			// allowPendingDisplayCheckBox
			// 
			allowPendingDisplayCheckBox.AutoSize = true;
			allowPendingDisplayCheckBox.Location = new Point(26, 293);
			allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
			allowPendingDisplayCheckBox.Size = new Size(200, 17);
			allowPendingDisplayCheckBox.TabIndex = 20;
			allowPendingDisplayCheckBox.Text = resources.GetString("allowPendingDisplayCheckBox.Text");
			allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
			// 
			// allowPendingDisplayLabel
			// 
			allowPendingDisplayLabel.ForeColor = ColorUtils.FadedWindowTextColor;
			allowPendingDisplayLabel.Location = new Point(42, 310);
			allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
			allowPendingDisplayLabel.AutoSize = false;
			allowPendingDisplayLabel.Size = new Size(509, 29);
			allowPendingDisplayLabel.TabIndex = 21;
			allowPendingDisplayLabel.Text = resources.GetString("allowPendingDisplayLabel.Text");
			// 
			// TargetObjectSelectionPage
			// 
			base.ClientSize = new Size(605, 520);
			base.Controls.Add(controlPanel);
			base.Name = "TargetObjectSelectionPage";
			this.Text = resources.GetString("tabTitle");
			base.Controls.SetChildIndex(controlPanel, 0);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
