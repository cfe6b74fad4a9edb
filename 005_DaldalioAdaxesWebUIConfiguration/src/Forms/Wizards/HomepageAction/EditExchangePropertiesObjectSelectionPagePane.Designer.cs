using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	partial class EditExchangePropertiesObjectSelectionPagePane
	{
		private System.ComponentModel.IContainer components;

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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditExchangePropertiesObjectSelectionPagePane));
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
			// performOnCurrentUserLabel
			// 
			resources.ApplyResources(this.performOnCurrentUserLabel, "performOnCurrentUserLabel");
			this.performOnCurrentUserLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.performOnCurrentUserLabel.Name = "performOnCurrentUserLabel";
			// 
			// EditExchangePropertiesObjectSelectionPagePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.performOnCurrentUserLabel);
			this.Controls.Add(this.performOnSelectedADObjectsRadioButton);
			this.Controls.Add(this.performOnSelectedADObjectsGroupBox);
			this.Controls.Add(this.viewSpecificADObjectRadioButton);
			this.Controls.Add(this.performOnCurrentUserRadioButton);
			this.Controls.Add(this.viewSpecificADObjectPanel);
			this.Name = "EditExchangePropertiesObjectSelectionPagePane";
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

		private System.Windows.Forms.RadioButton performOnCurrentUserRadioButton;
		private System.Windows.Forms.RadioButton viewSpecificADObjectRadioButton;
		private System.Windows.Forms.RadioButton performOnSelectedADObjectsRadioButton;
		private System.Windows.Forms.CheckBox allowSelectingLocatedUnderOnlyCheckBox;
		private System.Windows.Forms.Panel viewSpecificADObjectPanel;
		private Web.UI.Configuration.Controls.TextBoxWithDnValueRef viewSpecificADObjectTextBox;
		private System.Windows.Forms.Label viewSpecificADObjectLabel;
		private System.Windows.Forms.GroupBox performOnSelectedADObjectsGroupBox;
		private System.Windows.Forms.Panel performOnSelectedADObjectsPanel;
		private System.Windows.Forms.Panel allowSelectingLocatedUnderOnlyPanel;
		private Web.UI.Configuration.Controls.TextBoxWithDnValueRef specificOUTextBox;
		private System.Windows.Forms.Label specificOULabel;
		private System.Windows.Forms.Label allowPendingDisplayLabel;
		private System.Windows.Forms.CheckBox allowPendingDisplayCheckBox;
		private System.Windows.Forms.Panel allowSelectingObjectsMatchingFilterPanel;
		private Web.UI.Configuration.Controls.TextBoxWithValueRef specificLDAPFilterTextBox;
		private System.Windows.Forms.Label specificLDAPFilterLabel;
		private System.Windows.Forms.CheckBox allowSelectingObjectsMatchingFilterCheckBox;
		private Web.UI.Configuration.Controls.ViewExamplesLinkButton specificOUExamplesLinkButton;
		private Web.UI.Configuration.Controls.ViewExamplesLinkButton viewSpecificADObjectExamplesLinkButton;
		private System.Windows.Forms.Label performOnCurrentUserLabel;
		private System.Windows.Forms.ToolTip toolTip;
		private Web.UI.Configuration.Controls.ViewExamplesLinkButton viewExamplesLinkButton1;
	}
}
