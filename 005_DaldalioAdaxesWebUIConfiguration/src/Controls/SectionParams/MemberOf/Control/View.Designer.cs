using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control
{
	partial class View
	{
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		private Panel containerPanel;
		private GroupBox groupBox;
		private Button specifyCriteriaBtn;
		private CheckBox filterDisplayedChk;
		private CheckBox allowEditingChk;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
			toolTip = new System.Windows.Forms.ToolTip(components);
			containerPanel = new System.Windows.Forms.Panel();
			groupBox = new System.Windows.Forms.GroupBox();
			specifyCriteriaBtn = new System.Windows.Forms.Button();
			filterDisplayedChk = new System.Windows.Forms.CheckBox();
			allowEditingChk = new System.Windows.Forms.CheckBox();
			containerPanel.SuspendLayout();
			groupBox.SuspendLayout();
			SuspendLayout();
			// 
			// containerPanel
			// 
			resources.ApplyResources(containerPanel, "containerPanel");
			containerPanel.Controls.Add(groupBox);
			containerPanel.Name = "containerPanel";
			toolTip.SetToolTip(containerPanel, resources.GetString("containerPanel.ToolTip"));
			// 
			// groupBox
			// 
			resources.ApplyResources(groupBox, "groupBox");
			groupBox.Controls.Add(specifyCriteriaBtn);
			groupBox.Controls.Add(filterDisplayedChk);
			groupBox.Controls.Add(allowEditingChk);
			groupBox.Name = "groupBox";
			groupBox.TabStop = false;
			toolTip.SetToolTip(groupBox, resources.GetString("groupBox.ToolTip"));
			// 
			// specifyCriteriaBtn
			// 
			resources.ApplyResources(specifyCriteriaBtn, "specifyCriteriaBtn");
			specifyCriteriaBtn.Name = "specifyCriteriaBtn";
			toolTip.SetToolTip(specifyCriteriaBtn, resources.GetString("specifyCriteriaBtn.ToolTip"));
			specifyCriteriaBtn.UseVisualStyleBackColor = true;
			specifyCriteriaBtn.Click += new System.EventHandler(specifyCriteriaBtn_Click);
			// 
			// filterDisplayedChk
			// 
			resources.ApplyResources(filterDisplayedChk, "filterDisplayedChk");
			filterDisplayedChk.Name = "filterDisplayedChk";
			toolTip.SetToolTip(filterDisplayedChk, resources.GetString("filterDisplayedChk.ToolTip"));
			filterDisplayedChk.UseVisualStyleBackColor = true;
			filterDisplayedChk.Click += new System.EventHandler(filterDisplayedChk_Click);
			// 
			// allowEditingChk
			// 
			resources.ApplyResources(allowEditingChk, "allowEditingChk");
			allowEditingChk.Name = "allowEditingChk";
			toolTip.SetToolTip(allowEditingChk, resources.GetString("allowEditingChk.ToolTip"));
			allowEditingChk.UseVisualStyleBackColor = true;
			// 
			// View
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(containerPanel);
			Name = "View";
			toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			containerPanel.ResumeLayout(false);
			groupBox.ResumeLayout(false);
			groupBox.PerformLayout();
			ResumeLayout(false);
		}
	}
}
