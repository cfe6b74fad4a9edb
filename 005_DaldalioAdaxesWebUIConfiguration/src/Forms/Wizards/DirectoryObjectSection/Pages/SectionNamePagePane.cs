/*
 * Collects the section name, an optional description and the hidden-by-default choice. UpdateData
 * moves them between the text boxes, the check box and the shared wizard data. Validation rejects
 * a name that is empty or only whitespace, and in add mode the page picks the wizard buttons from
 * how many sections are still selectable. The wizard reference comes either from the internal
 * constructor or later from SetData.
 */
#region

using System;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
  internal partial class SectionNamePagePane : WizardPaneControl, IWizardPage
  {
    private IDomainObjectSectionWizard wizard;

    public SectionNamePagePane()
    {
      this.InitializeComponent();
    }

    #region IWizardPage implementation
    
    #region IWizardPage Properties

    public string Title
    {
      get { return this.PageTitle; }
    }
    public string Subtitle 
    {
      get
      {
        // Only edit mode with a non-empty override changes the subtitle. A missing wizard falls
        // back to the plain subtitle.
        if (this.wizard != null)
        {
          if (this.wizard.Mode == WizardMode.Edit)
          {
            if (!String.IsNullOrEmpty(this.PageSubtitleOverride))
            {
              return this.PageSubtitleOverride;
            }
          }
        }

        return this.PageSubtitle; 
      }
    }

    #endregion
    internal SectionNamePagePane(IDomainObjectSectionWizard wizard)
    {
      this.wizard = wizard;
      this.InitializeComponent();
    }

    public void UpdateData(bool fromControls)
    {
      if (fromControls)
      {
        this.wizard.Data.SectionName = this.sectionNameTextBox.Text.Trim();
        this.wizard.Data.SectionDescription = this.SectionDescriptionTextBox.Text.Trim();
        // UpdateControls enables the check box only when HiddenByDefaultEnabled is set, so
        // otherwise the stored choice is left untouched.
        if (this.hiddenByDefaultCheckBox.Enabled)
        {
          this.wizard.Data.HiddenByDefaultChecked = this.hiddenByDefaultCheckBox.Checked;
        }
      }
      else
      {
        this.sectionNameTextBox.Text = this.wizard.Data.SectionName;
        this.SectionDescriptionTextBox.Text = this.wizard.Data.SectionDescription;
        this.hiddenByDefaultCheckBox.Checked = this.wizard.Data.HiddenByDefaultChecked;
        this.UpdateControls();
      }
    }

    public bool ValidateData()
    {
      if (!String.IsNullOrWhiteSpace(this.sectionNameTextBox.Text))
      {
        return true;
      }

      // The error title and text come from the items of the strings menu, whose texts are loaded
      // from resources.
      BalloonHelper.ShowBalloon(this.sectionNameTextBox, this.components,
                                ToolTipIcon.Error, this.emptyNameErrorTitle.Text, this.emptyNameErrorText.Text);

      return false;
    }
   
    public void OnNextPage(System.ComponentModel.CancelEventArgs e)
    { }
    public void OnPrevPage(System.ComponentModel.CancelEventArgs e)
    { }
    public void OnWizardFinish(System.ComponentModel.CancelEventArgs e)
    { }
    public virtual void OnBeforeShow(System.ComponentModel.CancelEventArgs e)
    {
    }

    public void SetData(IWizard iWizard)
    {
      this.wizard = (IDomainObjectSectionWizard)iWizard;
    }
    #endregion

    #region Private Methods

    private void UpdateControls()
    {
      this.hiddenByDefaultCheckBox.Enabled = this.wizard.Data.HiddenByDefaultEnabled;
      this.hiddenByDefaultCheckBox.Visible = this.wizard.Data.HiddenByDefaultEnabled; 

      var data = this.wizard.Data;
      if (data.Mode != WizardMode.Add) return;

      // Except also drops duplicates. For example, three available types with two disabled leave
      // 1, so only Finish is offered. Two or more offer Next, and none throws.
      var count = data.AvailableSections.Except(data.DisabledSections).Count();
      if (count > 1)
      {
        this.wizard.SetWizardButtons((int)WizardButtons.Next);  
      }
      else if (count == 1)
      {
        this.wizard.SetWizardButtons((int)WizardButtons.Finish);  
      }
      else
      {
        throw new InvalidOperationException();
      }
    }

    #endregion
  }
}
