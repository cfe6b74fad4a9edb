namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    partial class ExchangeSectionParametersControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox sectionParametersGBox;
        private System.Windows.Forms.Label displayLabel;
        private System.Windows.Forms.CheckBox showEditButtonCBox;
        private ExchangeProperties.ControlView propertiesTreeCtl;

        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Initializes the user interface.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeSectionParametersControl));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.sectionParametersGBox = new System.Windows.Forms.GroupBox();
            this.propertiesTreeCtl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties.ControlView();
            this.showEditButtonCBox = new System.Windows.Forms.CheckBox();
            this.displayLabel = new System.Windows.Forms.Label();
            this.sectionParametersGBox.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.sectionParametersGBox, "sectionParametersGBox");
            this.sectionParametersGBox.BackColor = System.Drawing.Color.Transparent;
            this.sectionParametersGBox.Controls.Add(this.propertiesTreeCtl);
            this.sectionParametersGBox.Controls.Add(this.showEditButtonCBox);
            this.sectionParametersGBox.Controls.Add(this.displayLabel);
            this.sectionParametersGBox.Name = "sectionParametersGBox";
            this.sectionParametersGBox.TabStop = false;

            //
            // propertiesTreeCtl
            //
            resources.ApplyResources(this.propertiesTreeCtl, "propertiesTreeCtl");
            this.propertiesTreeCtl.Name = "propertiesTreeCtl";

            //
            // showEditButtonCBox
            //
            resources.ApplyResources(this.showEditButtonCBox, "showEditButtonCBox");
            this.showEditButtonCBox.Name = "showEditButtonCBox";
            this.showEditButtonCBox.UseVisualStyleBackColor = true;

            //
            // displayLabel
            //
            resources.ApplyResources(this.displayLabel, "displayLabel");
            this.displayLabel.Name = "displayLabel";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sectionParametersGBox);
            this.Name = "ExchangeSectionParametersControl";
            this.sectionParametersGBox.ResumeLayout(false);
            this.sectionParametersGBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
