namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    partial class MigrateConfigurationWizard
    {
        private System.ComponentModel.IContainer components;
        private FileNamePage fileNamePage;
        private AdaxesServicePage adaxesServicePage;
        private InterfaceTypesPage interfaceTypesPage;
        private ReadyPage readyPage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.fileNamePage = new FileNamePage(this);
            this.adaxesServicePage = new AdaxesServicePage(this);
            this.interfaceTypesPage = new InterfaceTypesPage(this);
            this.readyPage = new ReadyPage(this);
            // 
            // MigrateConfigurationWizard
            // 
            this.Name = "MigrateConfigurationWizard";
            this.Load += new System.EventHandler(this.restoreConfigurationWizard_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.restoreConfigurationWizard_Closing);
            this.Icon = global::Daldalio.Adaxes.Web.Migration.UI.Resources.Strings.ApplicationIcon;
        }

        #endregion
    }
}
