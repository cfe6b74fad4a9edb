using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
  internal partial class SectionContentsPagePane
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionContentsPagePane));
      this.flowPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.propertiesSectionRb = new System.Windows.Forms.RadioButton();
      this.propertiesSectionLabel = new System.Windows.Forms.Label();
      this.membershipSectionRb = new System.Windows.Forms.RadioButton();
      this.membershipSectionLabel = new System.Windows.Forms.Label();
      this.additionalPropertiesSectionRb = new System.Windows.Forms.RadioButton();
      this.additionalPropertiesSectionLabel = new System.Windows.Forms.Label();
      this.membersSectionRb = new System.Windows.Forms.RadioButton();
      this.membersSectionLabel = new System.Windows.Forms.Label();
      this.exchangePropertiesRb = new System.Windows.Forms.RadioButton();
      this.exchangePropertiesLabel = new System.Windows.Forms.Label();
      this.exchangeEmailAddressCreationRb = new System.Windows.Forms.RadioButton();
      this.exchangeEmailAddressCreationLabel = new System.Windows.Forms.Label();
      this.o365Rb = new System.Windows.Forms.RadioButton();
      this.o365Label = new System.Windows.Forms.Label();
      this.flowPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // flowPanel
      // 
      resources.ApplyResources(this.flowPanel, "flowPanel");
      this.flowPanel.Controls.Add(this.propertiesSectionRb);
      this.flowPanel.Controls.Add(this.propertiesSectionLabel);
      this.flowPanel.Controls.Add(this.membershipSectionRb);
      this.flowPanel.Controls.Add(this.membershipSectionLabel);
      this.flowPanel.Controls.Add(this.additionalPropertiesSectionRb);
      this.flowPanel.Controls.Add(this.additionalPropertiesSectionLabel);
      this.flowPanel.Controls.Add(this.membersSectionRb);
      this.flowPanel.Controls.Add(this.membersSectionLabel);
      this.flowPanel.Controls.Add(this.exchangePropertiesRb);
      this.flowPanel.Controls.Add(this.exchangePropertiesLabel);
      this.flowPanel.Controls.Add(this.exchangeEmailAddressCreationRb);
      this.flowPanel.Controls.Add(this.exchangeEmailAddressCreationLabel);
      this.flowPanel.Controls.Add(this.o365Rb);
      this.flowPanel.Controls.Add(this.o365Label);
      this.flowPanel.Name = "flowPanel";
      // 
      // propertiesSectionRb
      // 
      resources.ApplyResources(this.propertiesSectionRb, "propertiesSectionRb");
      this.flowPanel.SetFlowBreak(this.propertiesSectionRb, true);
      this.propertiesSectionRb.Name = "propertiesSectionRb";
      this.propertiesSectionRb.TabStop = true;
      this.propertiesSectionRb.UseVisualStyleBackColor = true;
      // 
      // propertiesSectionLabel
      // 
      resources.ApplyResources(this.propertiesSectionLabel, "propertiesSectionLabel");
      this.flowPanel.SetFlowBreak(this.propertiesSectionLabel, true);
      this.propertiesSectionLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.propertiesSectionLabel.Name = "propertiesSectionLabel";
      // 
      // membershipSectionRb
      // 
      resources.ApplyResources(this.membershipSectionRb, "membershipSectionRb");
      this.flowPanel.SetFlowBreak(this.membershipSectionRb, true);
      this.membershipSectionRb.Name = "membershipSectionRb";
      this.membershipSectionRb.TabStop = true;
      this.membershipSectionRb.UseVisualStyleBackColor = true;
      // 
      // membershipSectionLabel
      // 
      resources.ApplyResources(this.membershipSectionLabel, "membershipSectionLabel");
      this.flowPanel.SetFlowBreak(this.membershipSectionLabel, true);
      this.membershipSectionLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.membershipSectionLabel.Name = "membershipSectionLabel";
      // 
      // additionalPropertiesSectionRb
      // 
      resources.ApplyResources(this.additionalPropertiesSectionRb, "additionalPropertiesSectionRb");
      this.flowPanel.SetFlowBreak(this.additionalPropertiesSectionRb, true);
      this.additionalPropertiesSectionRb.Name = "additionalPropertiesSectionRb";
      this.additionalPropertiesSectionRb.TabStop = true;
      this.additionalPropertiesSectionRb.UseVisualStyleBackColor = true;
      // 
      // additionalPropertiesSectionLabel
      // 
      resources.ApplyResources(this.additionalPropertiesSectionLabel, "additionalPropertiesSectionLabel");
      this.flowPanel.SetFlowBreak(this.additionalPropertiesSectionLabel, true);
      this.additionalPropertiesSectionLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.additionalPropertiesSectionLabel.Name = "additionalPropertiesSectionLabel";
      // 
      // membersSectionRb
      // 
      resources.ApplyResources(this.membersSectionRb, "membersSectionRb");
      this.flowPanel.SetFlowBreak(this.membersSectionRb, true);
      this.membersSectionRb.Name = "membersSectionRb";
      this.membersSectionRb.TabStop = true;
      this.membersSectionRb.UseVisualStyleBackColor = true;
      // 
      // membersSectionLabel
      // 
      resources.ApplyResources(this.membersSectionLabel, "membersSectionLabel");
      this.flowPanel.SetFlowBreak(this.membersSectionLabel, true);
      this.membersSectionLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.membersSectionLabel.Name = "membersSectionLabel";
      // 
      // exchangePropertiesRb
      // 
      resources.ApplyResources(this.exchangePropertiesRb, "exchangePropertiesRb");
      this.flowPanel.SetFlowBreak(this.exchangePropertiesRb, true);
      this.exchangePropertiesRb.Name = "exchangePropertiesRb";
      this.exchangePropertiesRb.TabStop = true;
      this.exchangePropertiesRb.UseVisualStyleBackColor = true;
      // 
      // exchangePropertiesLabel
      // 
      resources.ApplyResources(this.exchangePropertiesLabel, "exchangePropertiesLabel");
      this.flowPanel.SetFlowBreak(this.exchangePropertiesLabel, true);
      this.exchangePropertiesLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.exchangePropertiesLabel.Name = "exchangePropertiesLabel";
      // 
      // exchangeEmailAddressCreationRb
      // 
      resources.ApplyResources(this.exchangeEmailAddressCreationRb, "exchangeEmailAddressCreationRb");
      this.flowPanel.SetFlowBreak(this.exchangeEmailAddressCreationRb, true);
      this.exchangeEmailAddressCreationRb.Name = "exchangeEmailAddressCreationRb";
      this.exchangeEmailAddressCreationRb.TabStop = true;
      this.exchangeEmailAddressCreationRb.UseVisualStyleBackColor = true;
      // 
      // exchangeEmailAddressCreationLabel
      // 
      resources.ApplyResources(this.exchangeEmailAddressCreationLabel, "exchangeEmailAddressCreationLabel");
      this.flowPanel.SetFlowBreak(this.exchangeEmailAddressCreationLabel, true);
      this.exchangeEmailAddressCreationLabel.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.exchangeEmailAddressCreationLabel.Name = "exchangeEmailAddressCreationLabel";
      // 
      // o365Rb
      // 
      resources.ApplyResources(this.o365Rb, "o365Rb");
      this.flowPanel.SetFlowBreak(this.o365Rb, true);
      this.o365Rb.Name = "o365Rb";
      this.o365Rb.TabStop = true;
      this.o365Rb.UseVisualStyleBackColor = true;
      // 
      // o365Label
      // 
      resources.ApplyResources(this.o365Label, "o365Label");
      this.flowPanel.SetFlowBreak(this.o365Label, true);
      this.o365Label.ForeColor = global::System.Drawing.SystemColors.GrayText;
      this.o365Label.Name = "o365Label";
      // 
      // SectionContentsPagePane
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.flowPanel);
      this.Name = "SectionContentsPagePane";
      this.flowPanel.ResumeLayout(false);
      this.flowPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.FlowLayoutPanel flowPanel;
    private RadioButton propertiesSectionRb;
    private Label propertiesSectionLabel;
    private RadioButton membershipSectionRb;
    private Label membershipSectionLabel;
    private RadioButton exchangePropertiesRb;
    private Label exchangePropertiesLabel;
    private RadioButton additionalPropertiesSectionRb;
    private Label additionalPropertiesSectionLabel;
    private RadioButton membersSectionRb;
    private Label membersSectionLabel;
    private RadioButton exchangeEmailAddressCreationRb;
    private Label exchangeEmailAddressCreationLabel;
    private RadioButton o365Rb;
    private Label o365Label;
  }
}
