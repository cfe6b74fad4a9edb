/*
 * A wizard page that shows the interface types list, loads it from the wizard when entered and
 * checks it before moving on. On load the page fills its content pane from the wizard and enables
 * only the Next button. On Next it asks the content pane to validate and cancels navigation if
 * that fails. The page sets no wizard title, because it draws its own heading label.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    /// <summary>
    /// Interface types Wizard first interface page.
    /// </summary>
    internal class InterfaceTypesPage : Daldalio.Adaxes.WinForms.Common.Wizard.WizardPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceTypesPage"/> class.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public InterfaceTypesPage(IMigrateConfigurationWizard wizard)
        {
            this.wizard = wizard;

            this.InitializeComponent();

            // This must run after InitializeComponent, which creates pageTitle and sets its color
            // to SteelBlue; this line replaces that color.
            pageTitle.ForeColor = Program.AccentColor;
        }

        #region WizardPageBase overridden members
        /// <summary>
        /// Gets the title of the wizard page.
        /// </summary>
        /// <value>The title of the wizard page.</value>
        public override string Title
        {
            get
            {
                // Both title strings are empty; the visible heading is the pageTitle label, whose
                // text comes from resources.
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the subtitle of the wizard page.
        /// </summary>
        /// <value>The subtitle of the wizard page.</value>
        public override string Subtitle
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Called when going to the next wizard page.
        /// </summary>
        /// <param name="e">Valid cancel event args instance.</param>
        public override void OnNextPage(CancelEventArgs e)
        {
            // The save branch of UpdateData does nothing in this override, so this call changes
            // nothing here.
            this.UpdateData(true);

            if (e != null)
            {
                // If ValidateData returns false, Cancel becomes true and the wizard stays on this
                // page. A null e skips validation, so navigation is not blocked.
                e.Cancel = !this.contentPane.ValidateData();
            }
        }

        /// <summary>
        /// Updates the data on the wizard dialog page.
        /// </summary>
        /// <param name="save"><see langword="true"/> to save the data on the page,
        /// <see langword="false"/> to load.</param>
        public override void UpdateData(bool save)
        {
            if (!save)
            {
                // Loading passes the whole wizard to the pane, which reads what it needs from it.
                this.contentPane.SetData(this.wizard);

                // Only Next is enabled; the flag is cast to int because SetWizardButtons takes an
                // int.
                this.wizard.SetWizardButtons(
                    (int)Daldalio.Adaxes.WinForms.Common.Wizard.WizardButtons.Next);
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns the context menu strip, so disposing it also frees the menu.
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(InterfaceTypesPage));
            this.titleLabel = new System.Windows.Forms.Label();
            this.contentPane = new Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.InterfaceTypesPageContent();
            this.interfaceListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.interfaceListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
            this.interfaceListToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
            this.interfaceListSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.interfaceListSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
            this.pageTitle = new System.Windows.Forms.Label();
            this.interfaceListContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // titleLabel
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(39, 59);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(229, 13);
            this.titleLabel.TabIndex = 102;
            this.titleLabel.Text = resources.GetString("titleLabel.Text");
            // contentPane
            this.contentPane.ContextMenuStrip = this.interfaceListContextMenuStrip;
            this.contentPane.Location = new System.Drawing.Point(43, 80);
            this.contentPane.Margin = new System.Windows.Forms.Padding(0);
            this.contentPane.Name = "contentPane";
            this.contentPane.Size = new System.Drawing.Size(545, 305);
            this.contentPane.TabIndex = 103;
            // interfaceListContextMenuStrip
            this.interfaceListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.interfaceListCopyStripMenuItem,
            this.interfaceListToggleStripMenuItem,
            this.interfaceListSeparatorMenuItem,
            this.interfaceListSelectAllStripMenuItem});
            this.interfaceListContextMenuStrip.Name = "interfaceListContextMenuStrip";
            this.interfaceListContextMenuStrip.Size = new System.Drawing.Size(110, 76);
            // interfaceListCopyStripMenuItem
            this.interfaceListCopyStripMenuItem.Name = "interfaceListCopyStripMenuItem";
            this.interfaceListCopyStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            this.interfaceListCopyStripMenuItem.Size = new System.Drawing.Size(109, 22);
            // interfaceListToggleStripMenuItem
            this.interfaceListToggleStripMenuItem.ColumnIndex = 0;
            this.interfaceListToggleStripMenuItem.Name = "interfaceListToggleStripMenuItem";
            this.interfaceListToggleStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T;
            this.interfaceListToggleStripMenuItem.Size = new System.Drawing.Size(109, 22);
            // interfaceListSeparatorMenuItem
            this.interfaceListSeparatorMenuItem.Name = "interfaceListSeparatorMenuItem";
            this.interfaceListSeparatorMenuItem.Size = new System.Drawing.Size(106, 6);
            // interfaceListSelectAllStripMenuItem
            this.interfaceListSelectAllStripMenuItem.Name = "interfaceListSelectAllStripMenuItem";
            this.interfaceListSelectAllStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
            this.interfaceListSelectAllStripMenuItem.Size = new System.Drawing.Size(109, 22);
            // pageTitle
            this.pageTitle.AutoSize = true;
            this.pageTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pageTitle.ForeColor = System.Drawing.Color.SteelBlue;
            this.pageTitle.Location = new System.Drawing.Point(38, 26);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(112, 21);
            this.pageTitle.TabIndex = 101;
            this.pageTitle.Text = resources.GetString("pageTitle.Text");
            // InterfaceTypesPage
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(495, 315);
            this.Controls.Add(this.pageTitle);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.contentPane);
            this.Name = "InterfaceTypesPage";
            this.interfaceListContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Members
        /// <summary>
        /// The wizard.
        /// </summary>
        private IMigrateConfigurationWizard wizard;

        /// <summary>
        /// Supplies the localized texts for titleLabel and pageTitle during InitializeComponent.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label titleLabel;
        /// <summary>
        /// The pane's context menu offers Copy (Ctrl+C), Toggle on column 0 (Ctrl+T) and Select All
        /// (Ctrl+A).
        /// </summary>
        private InterfaceTypesPageContent contentPane;
        private ContextMenuStrip interfaceListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem interfaceListCopyStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem interfaceListToggleStripMenuItem;
        private ToolStripSeparator interfaceListSeparatorMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem interfaceListSelectAllStripMenuItem;
        private System.Windows.Forms.Label pageTitle;
        #endregion
    }
}
