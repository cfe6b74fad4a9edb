using System.ComponentModel;
using System.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
  internal partial class SectionNamePagePane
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
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionNamePagePane));
      this.containerPanel = new System.Windows.Forms.Panel();
      this.hiddenByDefaultCheckBox = new System.Windows.Forms.CheckBox();
      this.SectionDescriptionTextBox = new System.Windows.Forms.TextBox();
      this.sectionDescriptionLabel = new System.Windows.Forms.Label();
      this.sectionNameTextBox = new System.Windows.Forms.TextBox();
      this.sectionNameLabel = new System.Windows.Forms.Label();
      this.strings = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.emptyNameErrorTitle = new System.Windows.Forms.ToolStripMenuItem();
      this.emptyNameErrorText = new System.Windows.Forms.ToolStripMenuItem();
      this.containerPanel.SuspendLayout();
      this.strings.SuspendLayout();
      this.SuspendLayout();
      // 
      // containerPanel
      // 
      resources.ApplyResources(this.containerPanel, "containerPanel");
      this.containerPanel.Controls.Add(this.hiddenByDefaultCheckBox);
      this.containerPanel.Controls.Add(this.SectionDescriptionTextBox);
      this.containerPanel.Controls.Add(this.sectionDescriptionLabel);
      this.containerPanel.Controls.Add(this.sectionNameTextBox);
      this.containerPanel.Controls.Add(this.sectionNameLabel);
      this.containerPanel.Name = "containerPanel";
      // 
      // hiddenByDefaultCheckBox
      // 
      resources.ApplyResources(this.hiddenByDefaultCheckBox, "hiddenByDefaultCheckBox");
      this.hiddenByDefaultCheckBox.Name = "hiddenByDefaultCheckBox";
      this.hiddenByDefaultCheckBox.UseVisualStyleBackColor = true;
      // 
      // SectionDescriptionTextBox
      // 
      this.SectionDescriptionTextBox.AcceptsReturn = true;
      resources.ApplyResources(this.SectionDescriptionTextBox, "SectionDescriptionTextBox");
      this.SectionDescriptionTextBox.Name = "SectionDescriptionTextBox";
      // 
      // sectionDescriptionLabel
      // 
      resources.ApplyResources(this.sectionDescriptionLabel, "sectionDescriptionLabel");
      this.sectionDescriptionLabel.Name = "sectionDescriptionLabel";
      // 
      // sectionNameTextBox
      // 
      resources.ApplyResources(this.sectionNameTextBox, "sectionNameTextBox");
      this.sectionNameTextBox.Name = "sectionNameTextBox";
      // 
      // sectionNameLabel
      // 
      resources.ApplyResources(this.sectionNameLabel, "sectionNameLabel");
      this.sectionNameLabel.Name = "sectionNameLabel";
      // 
      // strings
      // 
      resources.ApplyResources(this.strings, "strings");
      this.strings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyNameErrorTitle,
            this.emptyNameErrorText});
      this.strings.Name = "strings";
      this.strings.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.strings.ShowImageMargin = false;
      // 
      // emptyNameErrorTitle
      // 
      resources.ApplyResources(this.emptyNameErrorTitle, "emptyNameErrorTitle");
      this.emptyNameErrorTitle.Name = "emptyNameErrorTitle";
      // 
      // emptyNameErrorText
      // 
      resources.ApplyResources(this.emptyNameErrorText, "emptyNameErrorText");
      this.emptyNameErrorText.Name = "emptyNameErrorText";
      // 
      // SectionNamePagePane
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.containerPanel);
      this.Name = "SectionNamePagePane";
      this.containerPanel.ResumeLayout(false);
      this.containerPanel.PerformLayout();
      this.strings.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.CheckBox hiddenByDefaultCheckBox;
    private System.Windows.Forms.TextBox SectionDescriptionTextBox;
    private System.Windows.Forms.Label sectionDescriptionLabel;
    private System.Windows.Forms.Panel containerPanel;
    private System.Windows.Forms.TextBox sectionNameTextBox;
    private System.Windows.Forms.Label sectionNameLabel;
    private System.Windows.Forms.ContextMenuStrip strings;
    private System.Windows.Forms.ToolStripMenuItem emptyNameErrorTitle;
    private System.Windows.Forms.ToolStripMenuItem emptyNameErrorText;
  }
}
