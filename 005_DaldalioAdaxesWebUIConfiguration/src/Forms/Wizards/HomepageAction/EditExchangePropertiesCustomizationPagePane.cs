/*
 * Shows a page where the user ticks which Exchange properties are available, backed by the
 * ControlData the wizard holds in ExchangePropControlData. UpdateData(false) loads that data into
 * the tree and enables the Next and Back buttons. UpdateData(true) reads the ticks back into the
 * data. ValidateData first reads the ticks back, then requires at least one property to be set.
 * The Check all and Uncheck all buttons change the shared data directly and then reload the tree
 * from it. SetData must run before any of these, because each one uses the wizard field.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
  class EditExchangePropertiesCustomizationPagePane : WizardPaneControl, IWizardPage
  {
    /// <summary>
    /// Set only by SetData. Until then it is null, and every data method here would throw
    /// NullReferenceException.
    /// </summary>
    IHomePageActionWizard wizard;
    private System.ComponentModel.IContainer components;
    private Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties.ControlView propertiesTree;
    private System.Windows.Forms.Button checkAllButton;
    private System.Windows.Forms.Button uncheckAllButton;
    private System.Windows.Forms.ToolTip toolTip;


    public string Title { get { return base.PageTitle; } }
    public string Subtitle { get { return base.PageSubtitle; } }


    public EditExchangePropertiesCustomizationPagePane()
    {
      InitializeComponent();
    }

 
    public void UpdateData(bool fromControls)
    {
      if (fromControls)
      {
        propertiesTree.GetData(wizard.ExchangePropControlData);
      }
      else
      {
        propertiesTree.SetData(wizard.ExchangePropControlData);
        UpdateControls();
      }
    }


    public bool ValidateData()
    {
      // Reads the tree into the wizard data first, so the check below sees the user's current
      // ticks rather than the last loaded state.
      UpdateData(true);

      ControlData cdata = wizard.ExchangePropControlData;
      // Passes if any property listed from the Subset reads true in the Bag. An empty subset makes
      // Any return false, so validation fails.
      if (BNode.EnumerateProps(cdata.Subset).Any(p => p.Get(cdata.Bag)))
        return true;

      BalloonHelper.Show(
        toolTip,
        propertiesTree,
        ToolTipIcon.Error,
        Strings.ExchangePropertiesMessageTitle_NoPropertiesSelected,
        Strings.ExchangePropertiesMessageText_SpecifyAvailableProperties);

      return false;
    }


    public void OnNextPage(CancelEventArgs e)
    {
    }


    public void OnPrevPage(CancelEventArgs e)
    {
    }


    public void OnWizardFinish(CancelEventArgs e)
    {
    }


    public virtual void OnBeforeShow(CancelEventArgs e)
    {
    }


    public void SetData(IWizard iWizard)
    {
      wizard = (IHomePageActionWizard)iWizard;
    }


    private void UpdateControls()
    {
      // The flags are cast to int because SetWizardButtons takes an int. Only Next and Back are
      // enabled here.
      wizard.SetWizardButtons((int)(
        WizardButtons.Next |
        WizardButtons.Back));
    }


    private void checkAllButton_Click(object sender, EventArgs e)
    {
      var data = wizard.ExchangePropControlData;
      // Writes straight to the shared data and does not read the tree first. The UpdateData(false)
      // call that follows is what makes the new state visible in the tree.
      BNode.Set(data.Subset, data.Bag, true);
      UpdateData(false);
      // Returns focus to the tree after the button click.
      propertiesTree.Focus();
    }


    private void uncheckAllButton_Click(object sender, EventArgs e)
    {
      var data = wizard.ExchangePropControlData;
      // Same flow as Check all, but clears every property in the Subset.
      BNode.Set(data.Subset, data.Bag, false);
      UpdateData(false);
      propertiesTree.Focus();
    }


    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposing the container also disposes the ToolTip, which was created with it.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditExchangePropertiesCustomizationPagePane));
      this.propertiesTree = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties.ControlView();
      this.checkAllButton = new System.Windows.Forms.Button();
      this.uncheckAllButton = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // propertiesTree
      // 
      resources.ApplyResources(this.propertiesTree, "propertiesTree");
      this.propertiesTree.Name = "propertiesTree";
      this.toolTip.SetToolTip(this.propertiesTree, resources.GetString("propertiesTree.ToolTip"));
      // 
      // checkAllButton
      // 
      resources.ApplyResources(this.checkAllButton, "checkAllButton");
      this.checkAllButton.Name = "checkAllButton";
      this.toolTip.SetToolTip(this.checkAllButton, resources.GetString("checkAllButton.ToolTip"));
      this.checkAllButton.UseVisualStyleBackColor = true;
      this.checkAllButton.Click += new System.EventHandler(this.checkAllButton_Click);
      // 
      // uncheckAllButton
      // 
      resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
      this.uncheckAllButton.Name = "uncheckAllButton";
      this.toolTip.SetToolTip(this.uncheckAllButton, resources.GetString("uncheckAllButton.ToolTip"));
      this.uncheckAllButton.UseVisualStyleBackColor = true;
      this.uncheckAllButton.Click += new System.EventHandler(this.uncheckAllButton_Click);
      // 
      // EditExchangePropertiesCustomizationPagePane
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uncheckAllButton);
      this.Controls.Add(this.checkAllButton);
      this.Controls.Add(this.propertiesTree);
      this.Name = "EditExchangePropertiesCustomizationPagePane";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.ResumeLayout(false);

    }

	  #endregion

  }
}
