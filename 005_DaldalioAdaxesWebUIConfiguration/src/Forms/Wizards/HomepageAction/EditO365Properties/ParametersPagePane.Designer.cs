namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties
{
    partial class ParametersPagePane
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
	    private System.Windows.Forms.Panel containerPanel;
	    private System.Windows.Forms.CheckBox displaySpecificCheck;
	    private Configuration.Controls.O365.O365ParametersView view;
	    private System.Windows.Forms.ToolTip toolTip;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersPagePane));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.view = new Configuration.Controls.O365.O365ParametersView();
            this.displaySpecificCheck = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            this.containerPanel.Controls.Add(this.view);
            this.containerPanel.Controls.Add(this.displaySpecificCheck);
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Name = "containerPanel";
            resources.ApplyResources(this.view, "view");
            this.view.Name = "view";
            resources.ApplyResources(this.displaySpecificCheck, "displaySpecificCheck");
            this.displaySpecificCheck.Name = "displaySpecificCheck";
            this.displaySpecificCheck.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerPanel);
            this.Name = "ParametersPagePane";
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
