namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SelfPasswordReset
{
    internal sealed partial class ConfigureSelfPasswordResetView
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel containerPanel;
        private System.Windows.Forms.ComboBox showPssCombo;
        private System.Windows.Forms.GroupBox availGBox;
        private System.Windows.Forms.CheckBox showDisenrollCheck;
        private System.Windows.Forms.CheckBox showReenrollCheck;
        private System.Windows.Forms.CheckBox showEnrolCheck;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.CheckBox promptEnabledCheck;
        private System.Windows.Forms.GroupBox promptGBox;
        public System.Windows.Forms.Button CancelButton;
        public System.Windows.Forms.Button OkButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureSelfPasswordResetView));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.promptGBox = new System.Windows.Forms.GroupBox();
            this.showPssCombo = new System.Windows.Forms.ComboBox();
            this.promptEnabledCheck = new System.Windows.Forms.CheckBox();
            this.availGBox = new System.Windows.Forms.GroupBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.showDisenrollCheck = new System.Windows.Forms.CheckBox();
            this.showReenrollCheck = new System.Windows.Forms.CheckBox();
            this.showEnrolCheck = new System.Windows.Forms.CheckBox();
            this.CancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.containerPanel.SuspendLayout();
            this.promptGBox.SuspendLayout();
            this.availGBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Controls.Add(this.promptGBox);
            this.containerPanel.Controls.Add(this.availGBox);
            this.containerPanel.Controls.Add(this.CancelButton);
            this.containerPanel.Controls.Add(this.OkButton);
            this.containerPanel.Name = "containerPanel";
            // 
            // promptGBox
            // 
            resources.ApplyResources(this.promptGBox, "promptGBox");
            this.promptGBox.Controls.Add(this.showPssCombo);
            this.promptGBox.Controls.Add(this.promptEnabledCheck);
            this.promptGBox.Name = "promptGBox";
            this.promptGBox.TabStop = false;
            // 
            // showPssCombo
            // 
            resources.ApplyResources(this.showPssCombo, "showPssCombo");
            this.showPssCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.showPssCombo.FormattingEnabled = true;
            this.showPssCombo.Items.AddRange(new object[] {
            resources.GetString("showPssCombo.Items"),
            resources.GetString("showPssCombo.Items1")});
            this.showPssCombo.Name = "showPssCombo";
            // 
            // promptEnabledCheck
            // 
            resources.ApplyResources(this.promptEnabledCheck, "promptEnabledCheck");
            this.promptEnabledCheck.Name = "promptEnabledCheck";
            this.promptEnabledCheck.UseVisualStyleBackColor = true;
            // 
            // availGBox
            // 
            resources.ApplyResources(this.availGBox, "availGBox");
            this.availGBox.Controls.Add(this.descriptionLabel);
            this.availGBox.Controls.Add(this.showDisenrollCheck);
            this.availGBox.Controls.Add(this.showReenrollCheck);
            this.availGBox.Controls.Add(this.showEnrolCheck);
            this.availGBox.Name = "availGBox";
            this.availGBox.TabStop = false;
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // showDisenrollCheck
            // 
            resources.ApplyResources(this.showDisenrollCheck, "showDisenrollCheck");
            this.showDisenrollCheck.Name = "showDisenrollCheck";
            this.showDisenrollCheck.UseVisualStyleBackColor = true;
            // 
            // showReenrollCheck
            // 
            resources.ApplyResources(this.showReenrollCheck, "showReenrollCheck");
            this.showReenrollCheck.Name = "showReenrollCheck";
            this.showReenrollCheck.UseVisualStyleBackColor = true;
            // 
            // showEnrolCheck
            // 
            resources.ApplyResources(this.showEnrolCheck, "showEnrolCheck");
            this.showEnrolCheck.Name = "showEnrolCheck";
            this.showEnrolCheck.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            // 
            // ConfigureSelfPasswordResetView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerPanel);
            this.Name = "ConfigureSelfPasswordResetView";
            this.containerPanel.ResumeLayout(false);
            this.promptGBox.ResumeLayout(false);
            this.promptGBox.PerformLayout();
            this.availGBox.ResumeLayout(false);
            this.availGBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
