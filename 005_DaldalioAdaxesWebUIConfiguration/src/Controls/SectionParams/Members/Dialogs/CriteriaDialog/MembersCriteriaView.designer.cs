using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog
{
    partial class MembersCriteriaView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MembersCriteriaView));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.filterPanel = new System.Windows.Forms.Panel();
            this.aliasValuePanel = new System.Windows.Forms.Panel();
            this.filterExamplesLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.filterTb = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
            this.filterLabel = new System.Windows.Forms.Label();
            this.selectedPanel = new System.Windows.Forms.Panel();
            this.computersChk = new System.Windows.Forms.CheckBox();
            this.contactsChk = new System.Windows.Forms.CheckBox();
            this.usersChk = new System.Windows.Forms.CheckBox();
            this.groupsChk = new System.Windows.Forms.CheckBox();
            this.usersEnabledChk = new System.Windows.Forms.CheckBox();
            this.usersDisabledChk = new System.Windows.Forms.CheckBox();
            this.showLdapFilterRb = new System.Windows.Forms.CheckBox();
            this.showSelectedRb = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.containerPanel.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.aliasValuePanel.SuspendLayout();
            this.selectedPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Controls.Add(this.filterPanel);
            this.containerPanel.Controls.Add(this.selectedPanel);
            this.containerPanel.Controls.Add(this.showLdapFilterRb);
            this.containerPanel.Controls.Add(this.showSelectedRb);
            this.containerPanel.Name = "containerPanel";
            this.toolTip.SetToolTip(this.containerPanel, resources.GetString("containerPanel.ToolTip"));
            // 
            // filterPanel
            // 
            resources.ApplyResources(this.filterPanel, "filterPanel");
            this.filterPanel.Controls.Add(this.aliasValuePanel);
            this.filterPanel.Name = "filterPanel";
            this.toolTip.SetToolTip(this.filterPanel, resources.GetString("filterPanel.ToolTip"));
            // 
            // aliasValuePanel
            // 
            resources.ApplyResources(this.aliasValuePanel, "aliasValuePanel");
            this.aliasValuePanel.Controls.Add(this.filterExamplesLink);
            this.aliasValuePanel.Controls.Add(this.filterTb);
            this.aliasValuePanel.Controls.Add(this.filterLabel);
            this.aliasValuePanel.Name = "aliasValuePanel";
            this.toolTip.SetToolTip(this.aliasValuePanel, resources.GetString("aliasValuePanel.ToolTip"));
            // 
            // filterExamplesLink
            // 
            resources.ApplyResources(this.filterExamplesLink, "filterExamplesLink");
            this.filterExamplesLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.filterExamplesLink.Name = "filterExamplesLink";
            this.filterExamplesLink.TabStop = true;
            this.toolTip.SetToolTip(this.filterExamplesLink, resources.GetString("filterExamplesLink.ToolTip"));
            // 
            // filterTb
            // 
            resources.ApplyResources(this.filterTb, "filterTb");
            this.filterTb.Name = "filterTb";
            this.filterTb.ServiceSchema = null;
            this.toolTip.SetToolTip(this.filterTb, resources.GetString("filterTb.ToolTip"));
            // 
            // filterLabel
            // 
            resources.ApplyResources(this.filterLabel, "filterLabel");
            this.filterLabel.Name = "filterLabel";
            this.toolTip.SetToolTip(this.filterLabel, resources.GetString("filterLabel.ToolTip"));
            // 
            // selectedPanel
            // 
            resources.ApplyResources(this.selectedPanel, "selectedPanel");
            this.selectedPanel.Controls.Add(this.computersChk);
            this.selectedPanel.Controls.Add(this.contactsChk);
            this.selectedPanel.Controls.Add(this.usersChk);
            this.selectedPanel.Controls.Add(this.groupsChk);
            this.selectedPanel.Controls.Add(this.usersEnabledChk);
            this.selectedPanel.Controls.Add(this.usersDisabledChk);
            this.selectedPanel.Name = "selectedPanel";
            this.toolTip.SetToolTip(this.selectedPanel, resources.GetString("selectedPanel.ToolTip"));
            // 
            // computersChk
            // 
            resources.ApplyResources(this.computersChk, "computersChk");
            this.computersChk.Name = "computersChk";
            this.toolTip.SetToolTip(this.computersChk, resources.GetString("computersChk.ToolTip"));
            this.computersChk.UseVisualStyleBackColor = true;
            // 
            // contactsChk
            // 
            resources.ApplyResources(this.contactsChk, "contactsChk");
            this.contactsChk.Name = "contactsChk";
            this.toolTip.SetToolTip(this.contactsChk, resources.GetString("contactsChk.ToolTip"));
            this.contactsChk.UseVisualStyleBackColor = true;
            // 
            // usersChk
            // 
            resources.ApplyResources(this.usersChk, "usersChk");
            this.usersChk.Name = "usersChk";
            this.toolTip.SetToolTip(this.usersChk, resources.GetString("usersChk.ToolTip"));
            this.usersChk.UseVisualStyleBackColor = true;
            // 
            // groupsChk
            // 
            resources.ApplyResources(this.groupsChk, "groupsChk");
            this.groupsChk.Name = "groupsChk";
            this.toolTip.SetToolTip(this.groupsChk, resources.GetString("groupsChk.ToolTip"));
            this.groupsChk.UseVisualStyleBackColor = true;
            // 
            // usersEnabledChk
            // 
            resources.ApplyResources(this.usersEnabledChk, "usersEnabledChk");
            this.usersEnabledChk.Name = "usersEnabledChk";
            this.toolTip.SetToolTip(this.usersEnabledChk, resources.GetString("usersEnabledChk.ToolTip"));
            this.usersEnabledChk.UseVisualStyleBackColor = true;
            // 
            // usersDisabledChk
            // 
            resources.ApplyResources(this.usersDisabledChk, "usersDisabledChk");
            this.usersDisabledChk.Name = "usersDisabledChk";
            this.toolTip.SetToolTip(this.usersDisabledChk, resources.GetString("usersDisabledChk.ToolTip"));
            this.usersDisabledChk.UseVisualStyleBackColor = true;
            // 
            // showLdapFilterRb
            // 
            resources.ApplyResources(this.showLdapFilterRb, "showLdapFilterRb");
            this.showLdapFilterRb.Name = "showLdapFilterRb";
            this.toolTip.SetToolTip(this.showLdapFilterRb, resources.GetString("showLdapFilterRb.ToolTip"));
            this.showLdapFilterRb.UseVisualStyleBackColor = true;
            // 
            // showSelectedRb
            // 
            resources.ApplyResources(this.showSelectedRb, "showSelectedRb");
            this.showSelectedRb.Name = "showSelectedRb";
            this.toolTip.SetToolTip(this.showSelectedRb, resources.GetString("showSelectedRb.ToolTip"));
            this.showSelectedRb.UseVisualStyleBackColor = true;
            // 
            // MembersCriteriaView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerPanel);
            this.Name = "MembersCriteriaView";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.filterPanel.ResumeLayout(false);
            this.aliasValuePanel.ResumeLayout(false);
            this.selectedPanel.ResumeLayout(false);
            this.selectedPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel containerPanel;
        private CheckBox showSelectedRb;
        private CheckBox showLdapFilterRb;
        private CheckBox usersChk;
        private CheckBox usersEnabledChk;
        private CheckBox contactsChk;
        private CheckBox groupsChk;
        private CheckBox usersDisabledChk;
        private CheckBox computersChk;
        private ToolTip toolTip;
        private Panel selectedPanel;
        private Panel filterPanel;
        private Panel aliasValuePanel;
        private ViewExamplesLinkButton filterExamplesLink;
        private TextBoxWithValueRef filterTb;
        private Label filterLabel;
    }
}
