/*
 * A wizard page for choosing which directory object a home-page action targets: the current user,
 * one fixed object given by DN, or objects the end user picks, optionally limited to a base
 * container and an LDAP filter. SetData must run first to supply the wizard. UpdateData(false)
 * then copies wizard state into the controls and configures the editors, and UpdateData(true)
 * writes the control state back. Clicking a radio button or either restriction checkbox calls
 * UpdateControls, which enables the matching panels and sets the wizard buttons. ValidateData
 * checks only the fields that the chosen mode uses.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;

using System.Drawing;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal class CopyActionObjectSelectionPagePane : WizardPaneControl, IWizardPage
	{
		public string Title
		{
			get { return PageTitle; }
		}
		public string Subtitle
		{
			get { return PageSubtitle; }
		}

		public CopyActionObjectSelectionPagePane()
		{
			InitializeComponent();
		}

		private void UpdateControlsEvent(object sender, EventArgs e)
		{
			UpdateControls();
		}

		#region IWizardPage Members

		/// <summary>
		/// Assigned only in SetData; UpdateData, ValidateData's callers and UpdateControls all
		/// dereference it, so they throw until SetData has been called.
		/// </summary>
		private IHomePageActionWizard wizard;

		/// <summary>
		/// A true argument saves the controls into the wizard; false loads the wizard into the
		/// controls and reconfigures the editors.
		/// </summary>
		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				// These checks are independent, so if no button is checked TargetSelectionType
				// keeps whatever value it had before.
				if (performOnCurrentUserRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.SelectSelf;
				if (viewSpecificADObjectRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.SelectSpecificObject;
				if (performOnSelectedADObjectsRadioButton.Checked)
					wizard.TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;
				// The DN, container and filter texts are saved whatever mode is chosen, so text
				// typed into a disabled panel is kept.
				wizard.TargetObjectSpecificDN = viewSpecificADObjectTextBox.Text;
				// This page always turns multiple selection and object-type restriction off and
				// empties the allowed types, discarding any earlier values.
				wizard.AllowMultipleSelection = false;
				wizard.AllowSelectingUnderSpecificObjectOnly = allowSelectingLocatedUnderOnlyCheckBox.Checked;
				wizard.TargetObjectBaseContainerDn = specificOUTextBox.Text;
				wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
				wizard.AllowedObjectTypes.Clear();
				wizard.AllowSelectingObjectsMatchingFilterOnly = allowSelectingObjectsMatchingFilterCheckBox.Checked;
				wizard.TargetObjectSelectionFilter = specificLDAPFilterTextBox.Text;
				// The checkbox has the opposite sense: checked means the search does not start
				// automatically.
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
						// Any value other than the three handled ones stops loading, so the wizard
						// must hold one of them before this page is shown.
						throw new InvalidOperationException("Invalid state");
				}
				viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;
				allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
				specificOUTextBox.Text = wizard.TargetObjectBaseContainerDn;
				allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
				specificLDAPFilterTextBox.Text = wizard.TargetObjectSelectionFilter;
				allowPendingDisplayCheckBox.Checked = !wizard.TargetObjectAutoStartSearch;

				// The editors are configured on every load from the wizard's current configuration
				// type and action object type, so changes made on earlier pages take effect here.
				viewSpecificADObjectTextBox.Configure(
					Config.TargetObjectDn(wizard.ConfigurationType, wizard.ActionObjectType),
					wizard.GetValRefObjectTypes(), viewSpecificADObjectExamplesLinkButton);
				specificOUTextBox.Configure(Config.ContainerDn(wizard.ConfigurationType), wizard.GetValRefObjectTypes(),
					specificOUExamplesLinkButton);
				specificLDAPFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(),	wizard.GetValRefObjectTypes());
				// Called last so that panel enabling reflects the checkbox values just loaded.
				UpdateControls();
			}
		}

		/// <summary>
		/// Returns false at the first invalid field; the validator or balloon helper shows the
		/// message on that field.
		/// </summary>
		public bool ValidateData()
		{
			if (performOnCurrentUserRadioButton.Checked)
				return true;

			if (viewSpecificADObjectRadioButton.Checked
				&& !DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, components, Strings.UnspecifiedObjectDNMessage))
					return false;

			if (performOnSelectedADObjectsRadioButton.Checked)
			{
				if (allowSelectingLocatedUnderOnlyCheckBox.Checked
					&& !DNEditorValidator.Validate(specificOUTextBox.EditBox, components, Strings.UnspecifiedContainerDNMessage))
						return false;
				if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
				{
					string ldap = specificLDAPFilterTextBox.Text;
					// Trim makes a filter of only spaces count as missing.
					if (string.IsNullOrEmpty(ldap.Trim()))
					{
						BalloonHelper.ShowBalloon(specificLDAPFilterTextBox, components, ToolTipIcon.Error,
													Strings.UnspecifiedParameter,
													Strings.UnspecifiedLDAPFilterMessage);
						return false;
					}
					// Any position other than -1 is treated as an error, and the balloon receives
					// that position.
					int errorPos = DNEditorValidator.GetFirstValueRefErrorPos(ldap);
					if (errorPos > -1)
					{
						BalloonHelper.ShowBalloon(specificLDAPFilterTextBox.EditBox, components, ToolTipIcon.Error,
													Strings.InvalidValueRefTitle,
													Strings.InvalidValueRefText, errorPos);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The navigation hooks do nothing; checking input is left to ValidateData.
		/// </summary>
		public void OnNextPage(System.ComponentModel.CancelEventArgs e) { }
		public void OnPrevPage(System.ComponentModel.CancelEventArgs e) { }
		public void OnWizardFinish(System.ComponentModel.CancelEventArgs e) { }

		public virtual void OnBeforeShow(System.ComponentModel.CancelEventArgs e) { }

		public void SetData(IWizard iWizard)
		{
			wizard = (IHomePageActionWizard)iWizard;
		}

		#endregion

		/// <summary>
		/// Makes control state consistent with the current choices and is also called at the end of
		/// every load.
		/// </summary>
		private void UpdateControls()
		{
			performOnCurrentUserRadioButton.Enabled = wizard.CanPerformOnCurrentUser();
			performOnSelectedADObjectsPanel.Enabled = performOnSelectedADObjectsRadioButton.Checked;
			viewSpecificADObjectPanel.Enabled = viewSpecificADObjectRadioButton.Checked;

			bool allowsLocatedUnder = allowSelectingLocatedUnderOnlyCheckBox.Checked;
			allowSelectingLocatedUnderOnlyPanel.Enabled = allowsLocatedUnder;
			bool allowsFilter = allowSelectingObjectsMatchingFilterCheckBox.Checked;
			allowSelectingObjectsMatchingFilterPanel.Enabled = allowsFilter;

			// The button flags always include 1, plus 2 for the listed action types and 4 for all
			// others; for example Move gives 1 | 2 = 3, while an unlisted type gives 1 | 4 = 5.
			int settings = 1;
			if (wizard.ActionType.In(HomePageActionType.Modify, HomePageActionType.Move, HomePageActionType.Copy,
				HomePageActionType.AddToGroup, HomePageActionType.RemoveFromGroup, HomePageActionType.SendSms,
				HomePageActionType.ViewObjects))
			{
				settings |= 2;
			}
			else
			{
				settings |= 4;
			}
			wizard.SetWizardButtons(settings);
		}

		#region Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container owns the text boxes built with it and is passed to the
			// balloon helpers, so disposing it releases them as well.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyActionObjectSelectionPagePane));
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
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyPanel);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayLabel);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayCheckBox);
			this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterPanel);
			resources.ApplyResources(this.performOnSelectedADObjectsPanel, "performOnSelectedADObjectsPanel");
			this.performOnSelectedADObjectsPanel.Name = "performOnSelectedADObjectsPanel";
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
			// CopyActionObjectSelectionPagePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.performOnSelectedADObjectsRadioButton);
			this.Controls.Add(this.performOnSelectedADObjectsGroupBox);
			this.Controls.Add(this.viewSpecificADObjectRadioButton);
			this.Controls.Add(this.performOnCurrentUserRadioButton);
			this.Controls.Add(this.viewSpecificADObjectPanel);
			this.Name = "CopyActionObjectSelectionPagePane";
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

		#endregion

		/// <summary>
		/// These controls are created and laid out only in InitializeComponent and stay null before
		/// the constructor has run.
		/// </summary>
		private RadioButton performOnCurrentUserRadioButton;
		private RadioButton viewSpecificADObjectRadioButton;
		private RadioButton performOnSelectedADObjectsRadioButton;
		private CheckBox allowSelectingLocatedUnderOnlyCheckBox;
		private Panel viewSpecificADObjectPanel;
		private TextBoxWithDnValueRef viewSpecificADObjectTextBox;
		private Label viewSpecificADObjectLabel;
		private GroupBox performOnSelectedADObjectsGroupBox;
		private Panel performOnSelectedADObjectsPanel;
		private Panel allowSelectingLocatedUnderOnlyPanel;
		private TextBoxWithDnValueRef specificOUTextBox;
		private Label specificOULabel;
		private Label allowPendingDisplayLabel;
		private CheckBox allowPendingDisplayCheckBox;
		private Panel allowSelectingObjectsMatchingFilterPanel;
		private TextBoxWithValueRef specificLDAPFilterTextBox;
		private Label specificLDAPFilterLabel;
		private CheckBox allowSelectingObjectsMatchingFilterCheckBox;
		private ViewExamplesLinkButton specificOUExamplesLinkButton;
		private ViewExamplesLinkButton viewSpecificADObjectExamplesLinkButton;
		private ViewExamplesLinkButton viewExamplesLinkButton1;
	}
}
