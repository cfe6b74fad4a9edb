using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    partial class ObjectSelectionPagePane
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ObjectSelectionPagePane));
            this.performOnCurrentUserRadioButton = new System.Windows.Forms.RadioButton();
            this.viewSpecificADObjectRadioButton = new System.Windows.Forms.RadioButton();
            this.performOnSelectedADObjectsRadioButton = new System.Windows.Forms.RadioButton();
            this.viewSpecificADObjectPanel = new System.Windows.Forms.Panel();
            this.viewSpecificADObjectExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.viewSpecificADObjectTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
            this.viewSpecificADObjectLabel = new System.Windows.Forms.Label();
            this.allowSelectingLocatedUnderOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.performOnSelectedADObjectsGroupBox = new System.Windows.Forms.GroupBox();
            this.performOnSelectedADObjectsPanel = new System.Windows.Forms.Panel();
            this.allowSelectingObjectsMatchingFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingLocatedUnderOnlyPanel = new System.Windows.Forms.Panel();
            this.specificOUExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.specificOUTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
            this.specificOULabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayLabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingObjectsMatchingFilterPanel = new System.Windows.Forms.Panel();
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
            this.viewSpecificADObjectExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int) (((byte) (100)))), ((int) (((byte) (139)))), ((int) (((byte) (203)))));
            this.viewSpecificADObjectExamplesLinkButton.Name = "viewSpecificADObjectExamplesLinkButton";
            this.viewSpecificADObjectExamplesLinkButton.TabStop = true;
            // 
            // viewSpecificADObjectTextBox
            // 
            resources.ApplyResources(this.viewSpecificADObjectTextBox, "viewSpecificADObjectTextBox");
            this.viewSpecificADObjectTextBox.Name = "viewSpecificADObjectTextBox";
            this.viewSpecificADObjectTextBox.ServiceSchema = null;
            this.viewSpecificADObjectTextBox.EditBox.AcceptsReturn = false;
            this.viewSpecificADObjectTextBox.EditBox.Multiline = false;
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
            this.specificOUExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int) (((byte) (100)))), ((int) (((byte) (139)))), ((int) (((byte) (203)))));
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
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterTextBox);
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterLabel);
            this.allowSelectingObjectsMatchingFilterPanel.Name = "allowSelectingObjectsMatchingFilterPanel";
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
            // ObjectSelectionPagePane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.performOnSelectedADObjectsRadioButton);
            this.Controls.Add(this.performOnSelectedADObjectsGroupBox);
            this.Controls.Add(this.viewSpecificADObjectRadioButton);
            this.Controls.Add(this.performOnCurrentUserRadioButton);
            this.Controls.Add(this.viewSpecificADObjectPanel);
            this.Name = "ObjectSelectionPagePane";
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
        private TextBoxWithValueRef viewSpecificADObjectTextBox;
        private System.Windows.Forms.Label viewSpecificADObjectLabel;
        private System.Windows.Forms.GroupBox performOnSelectedADObjectsGroupBox;
        private System.Windows.Forms.Panel performOnSelectedADObjectsPanel;
        private System.Windows.Forms.Panel allowSelectingLocatedUnderOnlyPanel;
        private TextBoxWithValueRef specificOUTextBox;
        private System.Windows.Forms.Label specificOULabel;
        private System.Windows.Forms.Label allowPendingDisplayLabel;
        private System.Windows.Forms.CheckBox allowPendingDisplayCheckBox;
        private System.Windows.Forms.Panel allowSelectingObjectsMatchingFilterPanel;
        private TextBoxWithValueRef specificLDAPFilterTextBox;
        private System.Windows.Forms.Label specificLDAPFilterLabel;
        private System.Windows.Forms.CheckBox allowSelectingObjectsMatchingFilterCheckBox;
        private ViewExamplesLinkButton specificOUExamplesLinkButton;
        private ViewExamplesLinkButton viewSpecificADObjectExamplesLinkButton;
    }
}
