namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.Reports
{
    sealed partial class ReportsTabPane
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsTabPane));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.treeView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TreeViewEx();
            this.reportsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyMenuItem = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TreeViewCopyStripMenuItem();
            this.toggleMenuItem = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TreeViewToggleStripMenuItem();
            this.reportsTreeLabel = new System.Windows.Forms.Label();
            this.disableReportsLabel = new System.Windows.Forms.Label();
            this.disableCheck = new System.Windows.Forms.CheckBox();
            this.containerPanel.SuspendLayout();
            this.reportsContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Controls.Add(this.treeView);
            this.containerPanel.Controls.Add(this.reportsTreeLabel);
            this.containerPanel.Controls.Add(this.disableReportsLabel);
            this.containerPanel.Controls.Add(this.disableCheck);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.SizeChanged += new System.EventHandler(this.containerPanel_SizeChanged);
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.ContextMenuStrip = this.reportsContextMenu;
            this.treeView.Name = "treeView";
            // 
            // reportsContextMenu
            // 
            resources.ApplyResources(this.reportsContextMenu, "reportsContextMenu");
            this.reportsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyMenuItem,
            this.toggleMenuItem});
            this.reportsContextMenu.Name = "reportsContextMenu";
            // 
            // copyMenuItem
            // 
            resources.ApplyResources(this.copyMenuItem, "copyMenuItem");
            this.copyMenuItem.Name = "copyMenuItem";
            // 
            // toggleMenuItem
            // 
            resources.ApplyResources(this.toggleMenuItem, "toggleMenuItem");
            this.toggleMenuItem.Name = "toggleMenuItem";
            // 
            // reportsTreeLabel
            // 
            resources.ApplyResources(this.reportsTreeLabel, "reportsTreeLabel");
            this.reportsTreeLabel.Name = "reportsTreeLabel";
            // 
            // disableReportsLabel
            // 
            resources.ApplyResources(this.disableReportsLabel, "disableReportsLabel");
            this.disableReportsLabel.Name = "disableReportsLabel";
            // 
            // disableCheck
            // 
            resources.ApplyResources(this.disableCheck, "disableCheck");
            this.disableCheck.Name = "disableCheck";
            this.disableCheck.UseVisualStyleBackColor = true;
            this.disableCheck.CheckedChanged += new System.EventHandler(this.disableCheck_CheckedChanged);
            // 
            // ReportsTabPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerPanel);
            this.Name = "ReportsTabPane";
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.reportsContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel containerPanel;
        private TreeViewEx treeView;
        private System.Windows.Forms.Label reportsTreeLabel;
        private System.Windows.Forms.Label disableReportsLabel;
        private System.Windows.Forms.CheckBox disableCheck;
        private System.Windows.Forms.ContextMenuStrip reportsContextMenu;
        private TreeViewCopyStripMenuItem copyMenuItem;
        private TreeViewToggleStripMenuItem toggleMenuItem;
    }
}
