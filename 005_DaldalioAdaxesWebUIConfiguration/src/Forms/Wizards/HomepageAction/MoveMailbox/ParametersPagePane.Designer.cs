namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.MoveMailbox
{
    partial class ParametersPagePane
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersPagePane));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.defaultSettingsLabel = new System.Windows.Forms.Label();
            this.useCustomizedRb = new System.Windows.Forms.RadioButton();
            this.customizedGBox = new System.Windows.Forms.GroupBox();
            this.view = new Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.View();
            this.useDefaultRb = new System.Windows.Forms.RadioButton();
            this.containerPanel.SuspendLayout();
            this.customizedGBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Controls.Add(this.defaultSettingsLabel);
            this.containerPanel.Controls.Add(this.useCustomizedRb);
            this.containerPanel.Controls.Add(this.customizedGBox);
            this.containerPanel.Controls.Add(this.useDefaultRb);
            this.containerPanel.Name = "containerPanel";
            // 
            // defaultSettingsLabel
            // 
            resources.ApplyResources(this.defaultSettingsLabel, "defaultSettingsLabel");
            this.defaultSettingsLabel.BackColor = System.Drawing.Color.Transparent;
            this.defaultSettingsLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.defaultSettingsLabel.Name = "defaultSettingsLabel";
            // 
            // useCustomizedRb
            // 
            resources.ApplyResources(this.useCustomizedRb, "useCustomizedRb");
            this.useCustomizedRb.Name = "useCustomizedRb";
            this.useCustomizedRb.TabStop = true;
            this.useCustomizedRb.UseVisualStyleBackColor = true;
            this.useCustomizedRb.CheckedChanged += new System.EventHandler(this.useCustomizedRb_CheckedChanged);
            // 
            // customizedGBox
            // 
            resources.ApplyResources(this.customizedGBox, "customizedGBox");
            this.customizedGBox.Controls.Add(this.view);
            this.customizedGBox.Name = "customizedGBox";
            this.customizedGBox.TabStop = false;
            // 
            // view
            // 
            resources.ApplyResources(this.view, "view");
            this.view.Name = "view";
            // 
            // useDefaultRb
            // 
            resources.ApplyResources(this.useDefaultRb, "useDefaultRb");
            this.useDefaultRb.Name = "useDefaultRb";
            this.useDefaultRb.TabStop = true;
            this.useDefaultRb.UseVisualStyleBackColor = true;
            this.useDefaultRb.CheckedChanged += new System.EventHandler(this.useDefaultRb_CheckedChanged);
            // 
            // ParametersPagePane
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.containerPanel);
            this.Name = "ParametersPagePane";
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.customizedGBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.View view;
        private System.Windows.Forms.Panel containerPanel;
        private System.Windows.Forms.RadioButton useCustomizedRb;
        private System.Windows.Forms.RadioButton useDefaultRb;
        private System.Windows.Forms.GroupBox customizedGBox;
        private System.Windows.Forms.Label defaultSettingsLabel;
    }
}
