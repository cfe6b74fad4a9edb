namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection
{
    internal partial class DOSWizard
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DOSWizard));
            this.SuspendLayout();
            // 
            // DOSWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DOSWizard";
            this.Load += new System.EventHandler(this.Wizard_Load);
            this.ResumeLayout(false);
        }
    }
}
