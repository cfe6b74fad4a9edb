using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Properties;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
	partial class View
	{
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
			this.viewPanel = new System.Windows.Forms.Panel();
			this.targetDbPanel = new System.Windows.Forms.Panel();
			this.targetDbGBox = new System.Windows.Forms.GroupBox();
			this.targetDbHideFromUIChk = new System.Windows.Forms.CheckBox();
			this.targetDbValuePanel = new System.Windows.Forms.Panel();
			this.targetDbClearBtn = new System.Windows.Forms.Button();
			this.targetDbBrowseBtn = new System.Windows.Forms.Button();
			this.targetDbTb = new System.Windows.Forms.TextBox();
			this.targetDbUseValueChk = new System.Windows.Forms.CheckBox();
			this.gapPanel = new System.Windows.Forms.Panel();
			this.aliasPanel = new System.Windows.Forms.Panel();
			this.aliasGBox = new System.Windows.Forms.GroupBox();
			this.aliasHideFromUIChk = new System.Windows.Forms.CheckBox();
			this.aliasValuePanel = new System.Windows.Forms.Panel();
			this.aliasExamplesLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
			this.aliasTb = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
			this.aliasLabel = new System.Windows.Forms.Label();
			this.aliasUseValueChk = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.viewPanel.SuspendLayout();
			this.targetDbPanel.SuspendLayout();
			this.targetDbGBox.SuspendLayout();
			this.targetDbValuePanel.SuspendLayout();
			this.aliasPanel.SuspendLayout();
			this.aliasGBox.SuspendLayout();
			this.aliasValuePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// viewPanel
			// 
			this.viewPanel.Controls.Add(this.targetDbPanel);
			this.viewPanel.Controls.Add(this.gapPanel);
			this.viewPanel.Controls.Add(this.aliasPanel);
			resources.ApplyResources(this.viewPanel, "viewPanel");
			this.viewPanel.Name = "viewPanel";
			// 
			// targetDbPanel
			// 
			this.targetDbPanel.Controls.Add(this.targetDbGBox);
			resources.ApplyResources(this.targetDbPanel, "targetDbPanel");
			this.targetDbPanel.Name = "targetDbPanel";
			// 
			// targetDbGBox
			// 
			this.targetDbGBox.Controls.Add(this.targetDbHideFromUIChk);
			this.targetDbGBox.Controls.Add(this.targetDbValuePanel);
			this.targetDbGBox.Controls.Add(this.targetDbUseValueChk);
			resources.ApplyResources(this.targetDbGBox, "targetDbGBox");
			this.targetDbGBox.Name = "targetDbGBox";
			this.targetDbGBox.TabStop = false;
			// 
			// targetDbHideFromUIChk
			// 
			resources.ApplyResources(this.targetDbHideFromUIChk, "targetDbHideFromUIChk");
			this.targetDbHideFromUIChk.Name = "targetDbHideFromUIChk";
			this.targetDbHideFromUIChk.UseVisualStyleBackColor = true;
			// 
			// targetDbValuePanel
			// 
			resources.ApplyResources(this.targetDbValuePanel, "targetDbValuePanel");
			this.targetDbValuePanel.Controls.Add(this.targetDbClearBtn);
			this.targetDbValuePanel.Controls.Add(this.targetDbBrowseBtn);
			this.targetDbValuePanel.Controls.Add(this.targetDbTb);
			this.targetDbValuePanel.Name = "targetDbValuePanel";
			// 
			// targetDbClearBtn
			// 
			resources.ApplyResources(this.targetDbClearBtn, "targetDbClearBtn");
			this.targetDbClearBtn.Image = global::Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources.deleteBlackCross;
			this.targetDbClearBtn.Name = "targetDbClearBtn";
			this.targetDbClearBtn.UseVisualStyleBackColor = true;
			this.targetDbClearBtn.Click += new System.EventHandler(this.targetDbClearBtn_Click);
			// 
			// targetDbBrowseBtn
			// 
			resources.ApplyResources(this.targetDbBrowseBtn, "targetDbBrowseBtn");
			this.targetDbBrowseBtn.Name = "targetDbBrowseBtn";
			this.targetDbBrowseBtn.UseVisualStyleBackColor = true;
			this.targetDbBrowseBtn.Click += new System.EventHandler(this.targetDbBrowseBtn_Click);
			// 
			// targetDbTb
			// 
			resources.ApplyResources(this.targetDbTb, "targetDbTb");
			this.targetDbTb.CausesValidation = false;
			this.targetDbTb.Name = "targetDbTb";
			this.targetDbTb.ReadOnly = true;
			this.targetDbTb.TabStop = false;
			// 
			// targetDbUseValueChk
			// 
			resources.ApplyResources(this.targetDbUseValueChk, "targetDbUseValueChk");
			this.targetDbUseValueChk.Name = "targetDbUseValueChk";
			this.targetDbUseValueChk.UseVisualStyleBackColor = true;
			// 
			// gapPanel
			// 
			resources.ApplyResources(this.gapPanel, "gapPanel");
			this.gapPanel.Name = "gapPanel";
			// 
			// aliasPanel
			// 
			this.aliasPanel.Controls.Add(this.aliasGBox);
			resources.ApplyResources(this.aliasPanel, "aliasPanel");
			this.aliasPanel.Name = "aliasPanel";
			// 
			// aliasGBox
			// 
			this.aliasGBox.Controls.Add(this.aliasHideFromUIChk);
			this.aliasGBox.Controls.Add(this.aliasValuePanel);
			this.aliasGBox.Controls.Add(this.aliasUseValueChk);
			resources.ApplyResources(this.aliasGBox, "aliasGBox");
			this.aliasGBox.Name = "aliasGBox";
			this.aliasGBox.TabStop = false;
			// 
			// aliasHideFromUIChk
			// 
			resources.ApplyResources(this.aliasHideFromUIChk, "aliasHideFromUIChk");
			this.aliasHideFromUIChk.Name = "aliasHideFromUIChk";
			this.aliasHideFromUIChk.UseVisualStyleBackColor = true;
			// 
			// aliasValuePanel
			// 
			resources.ApplyResources(this.aliasValuePanel, "aliasValuePanel");
			this.aliasValuePanel.Controls.Add(this.aliasExamplesLink);
			this.aliasValuePanel.Controls.Add(this.aliasTb);
			this.aliasValuePanel.Controls.Add(this.aliasLabel);
			this.aliasValuePanel.Name = "aliasValuePanel";
			// 
			// aliasExamplesLink
			// 
			resources.ApplyResources(this.aliasExamplesLink, "aliasExamplesLink");
			this.aliasExamplesLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
			this.aliasExamplesLink.Name = "aliasExamplesLink";
			this.aliasExamplesLink.TabStop = true;
			// 
			// aliasTb
			// 
			resources.ApplyResources(this.aliasTb, "aliasTb");
			this.aliasTb.Name = "aliasTb";
			this.aliasTb.ServiceSchema = null;
			// 
			// aliasLabel
			// 
			resources.ApplyResources(this.aliasLabel, "aliasLabel");
			this.aliasLabel.Name = "aliasLabel";
			// 
			// aliasUseValueChk
			// 
			resources.ApplyResources(this.aliasUseValueChk, "aliasUseValueChk");
			this.aliasUseValueChk.Name = "aliasUseValueChk";
			this.aliasUseValueChk.UseVisualStyleBackColor = true;
			// 
			// View
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.viewPanel);
			this.Name = "View";
			this.viewPanel.ResumeLayout(false);
			this.targetDbPanel.ResumeLayout(false);
			this.targetDbGBox.ResumeLayout(false);
			this.targetDbGBox.PerformLayout();
			this.targetDbValuePanel.ResumeLayout(false);
			this.targetDbValuePanel.PerformLayout();
			this.aliasPanel.ResumeLayout(false);
			this.aliasGBox.ResumeLayout(false);
			this.aliasGBox.PerformLayout();
			this.aliasValuePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Panel viewPanel;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel aliasPanel;
		private System.Windows.Forms.GroupBox aliasGBox;
		private System.Windows.Forms.Label aliasLabel;
		private System.Windows.Forms.CheckBox aliasUseValueChk;
		private System.Windows.Forms.Panel aliasValuePanel;
		private TextBoxWithValueRef aliasTb;
		private ViewExamplesLinkButton aliasExamplesLink;
		private System.Windows.Forms.CheckBox aliasHideFromUIChk;
		private System.Windows.Forms.Panel targetDbPanel;
		private System.Windows.Forms.GroupBox targetDbGBox;
		private System.Windows.Forms.CheckBox targetDbHideFromUIChk;
		private System.Windows.Forms.Panel targetDbValuePanel;
		private System.Windows.Forms.CheckBox targetDbUseValueChk;
		private System.Windows.Forms.Button targetDbClearBtn;
		private System.Windows.Forms.Button targetDbBrowseBtn;
		private System.Windows.Forms.TextBox targetDbTb;
		private System.Windows.Forms.Panel gapPanel;
	}
}
