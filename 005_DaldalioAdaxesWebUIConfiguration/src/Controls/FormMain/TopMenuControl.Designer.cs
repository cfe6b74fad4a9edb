using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Properties;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain
{
	internal partial class TopMenuControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopMenuControl));
			this.configsDropDown = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.testItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.panel = new System.Windows.Forms.Panel();
			this.openInBrowserLink = new Daldalio.Adaxes.Web.UI.Configuration.Controls.SpaceClickLinkLabel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.resetToDefaultsButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.dropDown = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tutorialsLabel = new Daldalio.Adaxes.Web.UI.Configuration.Controls.SpaceClickLinkLabel();
			this.label = new System.Windows.Forms.Label();
			this.configsDropDown.SuspendLayout();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// configsDropDown
			// 
			resources.ApplyResources(this.configsDropDown, "configsDropDown");
			this.configsDropDown.ImageScalingSize = new System.Drawing.Size(0, 0);
			this.configsDropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testItem,
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5});
			this.configsDropDown.Name = "configsDropDown";
			this.configsDropDown.ShowImageMargin = false;
			this.configsDropDown.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.ConfigsDropDownOnClosing);
			// 
			// testItem
			// 
			resources.ApplyResources(this.testItem, "testItem");
			this.testItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.testItem.Name = "testItem";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			// 
			// panel
			// 
			this.panel.Controls.Add(this.openInBrowserLink);
			this.panel.Controls.Add(this.panel3);
			this.panel.Controls.Add(this.resetToDefaultsButton);
			this.panel.Controls.Add(this.panel2);
			this.panel.Controls.Add(this.dropDown);
			this.panel.Controls.Add(this.panel1);
			this.panel.Controls.Add(this.tutorialsLabel);
			this.panel.Controls.Add(this.label);
			resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			// 
			// openInBrowserLink
			// 
			resources.ApplyResources(this.openInBrowserLink, "openInBrowserLink");
			this.openInBrowserLink.LinkColor = System.Drawing.Color.FromArgb(100, 139, 203);
			this.openInBrowserLink.Name = "openInBrowserLink";
			this.openInBrowserLink.TabStop = true;
			this.openInBrowserLink.Click += new System.EventHandler(this.openInBrowserLink_Click);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// resetToDefaultsButton
			// 
			resources.ApplyResources(this.resetToDefaultsButton, "resetToDefaultsButton");
			this.resetToDefaultsButton.Name = "resetToDefaultsButton";
			this.resetToDefaultsButton.UseVisualStyleBackColor = true;
			this.resetToDefaultsButton.Click += new System.EventHandler(this.resetToDefaultsButton_Click);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// dropDown
			// 
			resources.ApplyResources(this.dropDown, "dropDown");
			this.dropDown.Image = global::Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources.dropDownArrow16;
			this.dropDown.Name = "dropDown";
			this.dropDown.UseCompatibleTextRendering = true;
			this.dropDown.UseVisualStyleBackColor = true;
			this.dropDown.Click += new System.EventHandler(this.dropDown_Click);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// tutorialsLabel
			// 
			resources.ApplyResources(this.tutorialsLabel, "tutorialsLabel");
			this.tutorialsLabel.LinkColor = System.Drawing.Color.FromArgb(100, 139, 203);
			this.tutorialsLabel.Name = "tutorialsLabel";
			this.tutorialsLabel.TabStop = true;
			this.tutorialsLabel.Click += new System.EventHandler(this.tutorialsLabel_Click);
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// TopMenuControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.Controls.Add(this.panel);
			this.Name = "TopMenuControl";
			this.configsDropDown.ResumeLayout(false);
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private Panel panel;
		private Label label;
		private Button resetToDefaultsButton;
		private SpaceClickLinkLabel tutorialsLabel;
		private ContextMenuStrip configsDropDown;
		private ToolStripMenuItem testItem;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem toolStripMenuItem2;
		private ToolStripMenuItem toolStripMenuItem3;
		private ToolStripMenuItem toolStripMenuItem4;
		private ToolStripMenuItem toolStripMenuItem5;
		private Button dropDown;
		private Panel panel2;
		private Panel panel1;
		private SpaceClickLinkLabel openInBrowserLink;
		private Panel panel3;
	}
}
