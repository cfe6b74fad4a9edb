using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog
{
    partial class MemberOfCriteriaView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    var controls = this.FilterControls<System.Windows.Forms.Control>().ToArray();

                    foreach (var control in controls)
                    {
                        if (control.DataBindings != null)
                        {
                            control.DataBindings.Clear();
                        }
                    }

                    bs.SuspendBinding();
                    bs.DataSource = typeof(ViewModel);
                    bs.DataMember = "";
                    bs.ResumeBinding();
                    bs.Clear();
                    bs.Dispose();
					toolTip.Active = false;
                    toolTip.RemoveAll();
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        BindingSource bs;
        private System.Windows.Forms.Panel containerPanel;
        private System.Windows.Forms.CheckBox showSelectedRb;
        private System.Windows.Forms.CheckBox showLdapFilterRb;
        private System.Windows.Forms.CheckBox localChk;
        private System.Windows.Forms.CheckBox globalChk;
        private System.Windows.Forms.CheckBox distributionChk;
        private System.Windows.Forms.CheckBox securityChk;
        private System.Windows.Forms.CheckBox universalChk;
        private System.Windows.Forms.Panel selectedPanel;
        private System.Windows.Forms.Panel filterPanel;
        private System.Windows.Forms.Panel aliasValuePanel;
        private ViewExamplesLinkButton filterExamplesLink;
        private TextBoxWithValueRef filterTb;
        private System.Windows.Forms.Label filterLabel;
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemberOfCriteriaView));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.filterPanel = new System.Windows.Forms.Panel();
            this.aliasValuePanel = new System.Windows.Forms.Panel();
            this.filterExamplesLink = new ViewExamplesLinkButton();
            this.filterTb = new TextBoxWithValueRef(this.components);
            this.filterLabel = new System.Windows.Forms.Label();
            this.selectedPanel = new System.Windows.Forms.Panel();
            this.distributionChk = new System.Windows.Forms.CheckBox();
            this.localChk = new System.Windows.Forms.CheckBox();
            this.securityChk = new System.Windows.Forms.CheckBox();
            this.globalChk = new System.Windows.Forms.CheckBox();
            this.universalChk = new System.Windows.Forms.CheckBox();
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
            this.containerPanel.Controls.Add(this.filterPanel);
            this.containerPanel.Controls.Add(this.selectedPanel);
            this.containerPanel.Controls.Add(this.showLdapFilterRb);
            this.containerPanel.Controls.Add(this.showSelectedRb);
            resources.ApplyResources(this.containerPanel, "containerPanel");
            this.containerPanel.Name = "containerPanel";
            // 
            // filterPanel
            // 
            resources.ApplyResources(this.filterPanel, "filterPanel");
            this.filterPanel.Controls.Add(this.aliasValuePanel);
            this.filterPanel.Name = "filterPanel";
            // 
            // aliasValuePanel
            // 
            resources.ApplyResources(this.aliasValuePanel, "aliasValuePanel");
            this.aliasValuePanel.Controls.Add(this.filterExamplesLink);
            this.aliasValuePanel.Controls.Add(this.filterTb);
            this.aliasValuePanel.Controls.Add(this.filterLabel);
            this.aliasValuePanel.Name = "aliasValuePanel";
            // 
            // filterExamplesLink
            // 
            resources.ApplyResources(this.filterExamplesLink, "filterExamplesLink");
            this.filterExamplesLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.filterExamplesLink.Name = "filterExamplesLink";
            ((System.Windows.Forms.Label)this.filterExamplesLink).TabStop = true;
            // 
            // filterTb
            // 
            resources.ApplyResources(this.filterTb, "filterTb");
            this.filterTb.Name = "filterTb";
            this.filterTb.ServiceSchema = null;
            this.filterTb.TabStop = true;
            // 
            // filterLabel
            // 
            resources.ApplyResources(this.filterLabel, "filterLabel");
            this.filterLabel.Name = "filterLabel";
            // 
            // selectedPanel
            // 
            resources.ApplyResources(this.selectedPanel, "selectedPanel");
            this.selectedPanel.Controls.Add(this.distributionChk);
            this.selectedPanel.Controls.Add(this.localChk);
            this.selectedPanel.Controls.Add(this.securityChk);
            this.selectedPanel.Controls.Add(this.globalChk);
            this.selectedPanel.Controls.Add(this.universalChk);
            this.selectedPanel.Name = "selectedPanel";
            // 
            // distributionChk
            // 
            resources.ApplyResources(this.distributionChk, "distributionChk");
            this.distributionChk.Name = "distributionChk";
            this.distributionChk.UseVisualStyleBackColor = true;
            // 
            // localChk
            // 
            resources.ApplyResources(this.localChk, "localChk");
            this.localChk.Name = "localChk";
            this.localChk.UseVisualStyleBackColor = true;
            // 
            // securityChk
            // 
            resources.ApplyResources(this.securityChk, "securityChk");
            this.securityChk.Name = "securityChk";
            this.securityChk.UseVisualStyleBackColor = true;
            // 
            // globalChk
            // 
            resources.ApplyResources(this.globalChk, "globalChk");
            this.globalChk.Name = "globalChk";
            this.globalChk.UseVisualStyleBackColor = true;
            // 
            // universalChk
            // 
            resources.ApplyResources(this.universalChk, "universalChk");
            this.universalChk.Name = "universalChk";
            this.universalChk.UseVisualStyleBackColor = true;
            // 
            // showLdapFilterRb
            // 
            resources.ApplyResources(this.showLdapFilterRb, "showLdapFilterRb");
            this.showLdapFilterRb.Name = "showLdapFilterRb";
            this.showLdapFilterRb.UseVisualStyleBackColor = true;
            // 
            // showSelectedRb
            // 
            resources.ApplyResources(this.showSelectedRb, "showSelectedRb");
            this.showSelectedRb.Name = "showSelectedRb";
            this.showSelectedRb.UseVisualStyleBackColor = true;
            // 
            // MemberOfCriteriaView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerPanel);
            this.Name = "MemberOfCriteriaView";
            this.containerPanel.ResumeLayout(false);
            this.containerPanel.PerformLayout();
            this.filterPanel.ResumeLayout(false);
            this.aliasValuePanel.ResumeLayout(false);
            this.selectedPanel.ResumeLayout(false);
            this.selectedPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
