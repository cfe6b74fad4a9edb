namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    partial class OperationTabPane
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
                toolTip.Active = false;
                toolTip.RemoveAll();

                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationTabPane));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.exchangePropertiesControl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties.ControlView();
            this.propertiesPromptLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.BackColor = System.Drawing.Color.Transparent;
            this.containerPanel.Controls.Add(this.exchangePropertiesControl);
            this.containerPanel.Controls.Add(this.propertiesPromptLabel);
            this.containerPanel.Name = "containerPanel";
            // 
            // exchangePropertiesControl
            // 
            resources.ApplyResources(this.exchangePropertiesControl, "exchangePropertiesControl");
            this.exchangePropertiesControl.Name = "exchangePropertiesControl";
            // 
            // propertiesPromptLabel
            // 
            resources.ApplyResources(this.propertiesPromptLabel, "propertiesPromptLabel");
            this.propertiesPromptLabel.Name = "propertiesPromptLabel";
            // 
            // OperationTabPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.containerPanel);
            this.Name = "OperationTabPane";
            this.containerPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel containerPanel;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties.ControlView exchangePropertiesControl;
        private System.Windows.Forms.Label propertiesPromptLabel;
    }
}
