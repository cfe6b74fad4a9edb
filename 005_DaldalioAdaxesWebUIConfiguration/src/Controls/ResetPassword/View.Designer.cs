namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword {
    partial class View {
        private System.Windows.Forms.BindingSource bs;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox actionsGBox;
        private System.Windows.Forms.GroupBox accountOptionsGBox;
        private System.Windows.Forms.Label passwordLabel;
        private ViewExamplesLinkButton passwordsExamplesLink;
        private TextBoxWithValueRef defaultTemplateTb;
        private System.Windows.Forms.CheckBox defaultTemplateReadonlyChk;
        private System.Windows.Forms.Label accountOptionsLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox passwordNeverExpiresChk;
        private System.Windows.Forms.CheckBox cannotChangePasswordChk;
        private System.Windows.Forms.CheckBox mustChangePasswordAtNextLogonChk;
        private System.Windows.Forms.CheckBox optionsReadonlyChk;
        private System.Windows.Forms.CheckBox optionsVisibleChk;
        private System.Windows.Forms.CheckBox defaultOptionsForSingleUserChk;
        private System.Windows.Forms.Label additionalOperationsLabel;
        private System.Windows.Forms.CheckBox sendSMSVerificationChk;
        private System.Windows.Forms.CheckBox unlockAccountChk;
        private System.Windows.Forms.Panel gapPanel;
        private System.Windows.Forms.Panel availableOptionsPanel;
        private System.Windows.Forms.CheckBox viewPasswordPolicyChk;
        private System.Windows.Forms.CheckBox spelloutChk;
        private System.Windows.Forms.CheckBox generateChk;
        private System.Windows.Forms.Label availableActionsLabel;
        private System.Windows.Forms.ToolTip toolTip;

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
            this.actionsGBox = new System.Windows.Forms.GroupBox();
            this.availableOptionsPanel = new System.Windows.Forms.Panel();
            this.viewPasswordPolicyChk = new System.Windows.Forms.CheckBox();
            this.spelloutChk = new System.Windows.Forms.CheckBox();
            this.generateChk = new System.Windows.Forms.CheckBox();
            this.availableActionsLabel = new System.Windows.Forms.Label();
            this.defaultTemplateReadonlyChk = new System.Windows.Forms.CheckBox();
            this.passwordsExamplesLink = new ViewExamplesLinkButton();
            this.defaultTemplateTb = new TextBoxWithValueRef(this.components);
            this.passwordLabel = new System.Windows.Forms.Label();
            this.accountOptionsGBox = new System.Windows.Forms.GroupBox();
            this.accountOptionsLabel = new System.Windows.Forms.Label();
            this.optionsReadonlyChk = new System.Windows.Forms.CheckBox();
            this.optionsVisibleChk = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.passwordNeverExpiresChk = new System.Windows.Forms.CheckBox();
            this.cannotChangePasswordChk = new System.Windows.Forms.CheckBox();
            this.mustChangePasswordAtNextLogonChk = new System.Windows.Forms.CheckBox();
            this.defaultOptionsForSingleUserChk = new System.Windows.Forms.CheckBox();
            this.additionalOperationsLabel = new System.Windows.Forms.Label();
            this.sendSMSVerificationChk = new System.Windows.Forms.CheckBox();
            this.unlockAccountChk = new System.Windows.Forms.CheckBox();
            this.gapPanel = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.actionsGBox.SuspendLayout();
            this.availableOptionsPanel.SuspendLayout();
            this.accountOptionsGBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // actionsGBox
            // 
            this.actionsGBox.Controls.Add(this.availableOptionsPanel);
            this.actionsGBox.Controls.Add(this.defaultTemplateReadonlyChk);
            this.actionsGBox.Controls.Add(this.passwordsExamplesLink);
            this.actionsGBox.Controls.Add(this.defaultTemplateTb);
            this.actionsGBox.Controls.Add(this.passwordLabel);
            resources.ApplyResources(this.actionsGBox, "actionsGBox");
            this.actionsGBox.Name = "actionsGBox";
            this.actionsGBox.TabStop = false;
            // 
            // availableOptionsPanel
            // 
            resources.ApplyResources(this.availableOptionsPanel, "availableOptionsPanel");
            this.availableOptionsPanel.Controls.Add(this.viewPasswordPolicyChk);
            this.availableOptionsPanel.Controls.Add(this.spelloutChk);
            this.availableOptionsPanel.Controls.Add(this.generateChk);
            this.availableOptionsPanel.Controls.Add(this.availableActionsLabel);
            this.availableOptionsPanel.Name = "availableOptionsPanel";
            // 
            // viewPasswordPolicyChk
            // 
            resources.ApplyResources(this.viewPasswordPolicyChk, "viewPasswordPolicyChk");
            this.viewPasswordPolicyChk.Name = "viewPasswordPolicyChk";
            this.viewPasswordPolicyChk.UseVisualStyleBackColor = true;
            // 
            // spelloutChk
            // 
            resources.ApplyResources(this.spelloutChk, "spelloutChk");
            this.spelloutChk.Name = "spelloutChk";
            this.spelloutChk.UseVisualStyleBackColor = true;
            // 
            // generateChk
            // 
            resources.ApplyResources(this.generateChk, "generateChk");
            this.generateChk.Name = "generateChk";
            this.generateChk.UseVisualStyleBackColor = true;
            // 
            // availableActionsLabel
            // 
            resources.ApplyResources(this.availableActionsLabel, "availableActionsLabel");
            this.availableActionsLabel.Name = "availableActionsLabel";
            // 
            // defaultTemplateReadonlyChk
            // 
            resources.ApplyResources(this.defaultTemplateReadonlyChk, "defaultTemplateReadonlyChk");
            this.defaultTemplateReadonlyChk.Name = "defaultTemplateReadonlyChk";
            this.defaultTemplateReadonlyChk.UseVisualStyleBackColor = true;
            // 
            // passwordsExamplesLink
            // 
            resources.ApplyResources(this.passwordsExamplesLink, "passwordsExamplesLink");
            this.passwordsExamplesLink.LinkColor = System.Drawing.Color.FromArgb(100, 139, 203);
            this.passwordsExamplesLink.Name = "passwordsExamplesLink";
            ((System.Windows.Forms.Label)(this.passwordsExamplesLink)).TabStop = true;
            // 
            // defaultTemplateTb
            // 
            resources.ApplyResources(this.defaultTemplateTb, "defaultTemplateTb");
            this.defaultTemplateTb.Name = "defaultTemplateTb";
            this.defaultTemplateTb.ServiceSchema = null;
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // accountOptionsGBox
            // 
            this.accountOptionsGBox.Controls.Add(this.accountOptionsLabel);
            this.accountOptionsGBox.Controls.Add(this.optionsReadonlyChk);
            this.accountOptionsGBox.Controls.Add(this.optionsVisibleChk);
            this.accountOptionsGBox.Controls.Add(this.groupBox1);
            this.accountOptionsGBox.Controls.Add(this.defaultOptionsForSingleUserChk);
            resources.ApplyResources(this.accountOptionsGBox, "accountOptionsGBox");
            this.accountOptionsGBox.Name = "accountOptionsGBox";
            this.accountOptionsGBox.TabStop = false;
            // 
            // accountOptionsLabel
            // 
            resources.ApplyResources(this.accountOptionsLabel, "accountOptionsLabel");
            this.accountOptionsLabel.Name = "accountOptionsLabel";
            // 
            // optionsReadonlyChk
            // 
            resources.ApplyResources(this.optionsReadonlyChk, "optionsReadonlyChk");
            this.optionsReadonlyChk.Name = "optionsReadonlyChk";
            this.optionsReadonlyChk.UseVisualStyleBackColor = true;
            // 
            // optionsVisibleChk
            // 
            resources.ApplyResources(this.optionsVisibleChk, "optionsVisibleChk");
            this.optionsVisibleChk.Name = "optionsVisibleChk";
            this.optionsVisibleChk.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.passwordNeverExpiresChk);
            this.groupBox1.Controls.Add(this.cannotChangePasswordChk);
            this.groupBox1.Controls.Add(this.mustChangePasswordAtNextLogonChk);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // passwordNeverExpiresChk
            // 
            resources.ApplyResources(this.passwordNeverExpiresChk, "passwordNeverExpiresChk");
            this.passwordNeverExpiresChk.Name = "passwordNeverExpiresChk";
            this.passwordNeverExpiresChk.UseVisualStyleBackColor = true;
            // 
            // cannotChangePasswordChk
            // 
            resources.ApplyResources(this.cannotChangePasswordChk, "cannotChangePasswordChk");
            this.cannotChangePasswordChk.Name = "cannotChangePasswordChk";
            this.cannotChangePasswordChk.UseVisualStyleBackColor = true;
            // 
            // mustChangePasswordAtNextLogonChk
            // 
            resources.ApplyResources(this.mustChangePasswordAtNextLogonChk, "mustChangePasswordAtNextLogonChk");
            this.mustChangePasswordAtNextLogonChk.Name = "mustChangePasswordAtNextLogonChk";
            this.mustChangePasswordAtNextLogonChk.UseVisualStyleBackColor = true;
            // 
            // defaultOptionsForSingleUserChk
            // 
            resources.ApplyResources(this.defaultOptionsForSingleUserChk, "defaultOptionsForSingleUserChk");
            this.defaultOptionsForSingleUserChk.Name = "defaultOptionsForSingleUserChk";
            this.defaultOptionsForSingleUserChk.UseVisualStyleBackColor = true;
            // 
            // additionalOperationsLabel
            // 
            resources.ApplyResources(this.additionalOperationsLabel, "additionalOperationsLabel");
            this.additionalOperationsLabel.Name = "additionalOperationsLabel";
            // 
            // sendSMSVerificationChk
            // 
            resources.ApplyResources(this.sendSMSVerificationChk, "sendSMSVerificationChk");
            this.sendSMSVerificationChk.Name = "sendSMSVerificationChk";
            this.sendSMSVerificationChk.UseVisualStyleBackColor = true;
            // 
            // unlockAccountChk
            // 
            resources.ApplyResources(this.unlockAccountChk, "unlockAccountChk");
            this.unlockAccountChk.Name = "unlockAccountChk";
            this.unlockAccountChk.UseVisualStyleBackColor = true;
            // 
            // gapPanel
            // 
            resources.ApplyResources(this.gapPanel, "gapPanel");
            this.gapPanel.Name = "gapPanel";
            // 
            // View
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sendSMSVerificationChk);
            this.Controls.Add(this.unlockAccountChk);
            this.Controls.Add(this.additionalOperationsLabel);
            this.Controls.Add(this.accountOptionsGBox);
            this.Controls.Add(this.gapPanel);
            this.Controls.Add(this.actionsGBox);
            this.Name = "View";
            this.actionsGBox.ResumeLayout(false);
            this.actionsGBox.PerformLayout();
            this.availableOptionsPanel.ResumeLayout(false);
            this.availableOptionsPanel.PerformLayout();
            this.accountOptionsGBox.ResumeLayout(false);
            this.accountOptionsGBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
