/*
 * Lets the user pick one kind of section from a group of radio buttons. Each button is paired with
 * a gray caption label and bound to one section settings type. SetData stores the wizard and runs
 * Initialize, which hides, disables or checks each pair according to the shared wizard data. Each
 * later check writes the type and caption straight back to that data. Finishing outside edit mode
 * may ask before an existing unique section is replaced.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Resources;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
  internal partial class SectionContentsPagePane : WizardPaneControl, IWizardPage
  {
    /// <summary>
    /// Formats the replace warnings so the message does not depend on the current culture.
    /// </summary>
    private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

    private IDomainObjectSectionWizard wizard;

    public SectionContentsPagePane()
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
      get { return this.PageSubtitle; }
    }

    #endregion
    /// <summary>
    /// Clears the designation first, so it stays empty unless one of the Init calls below finds the
    /// stored selection among the shown buttons.
    /// </summary>
    private void Initialize()
    {
      this.wizard.Data.SelectedSectionDesignation = String.Empty;
      this.Init<WebInterfaceFieldSectionSettings>(this.propertiesSectionRb, this.propertiesSectionLabel, this.wizard.Data);
      this.Init<WebInterfaceMemberSectionSettings>(this.membersSectionRb, this.membersSectionLabel, this.wizard.Data);
      this.Init<WebInterfaceMemberOfSectionSettings>(this.membershipSectionRb, this.membershipSectionLabel, this.wizard.Data);
      this.Init<WebInterfaceAdditionalPropertiesSectionSettings>(this.additionalPropertiesSectionRb, this.additionalPropertiesSectionLabel, this.wizard.Data);
      this.Init<WebInterfaceExchangeSectionSettings>(this.exchangePropertiesRb, this.exchangePropertiesLabel, this.wizard.Data);
      this.Init<WebInterfaceExchangeEmailCreationSectionSettings>(this.exchangeEmailAddressCreationRb, this.exchangeEmailAddressCreationLabel, this.wizard.Data);
      this.Init<WebInterfaceO365SectionSettings>(this.o365Rb, this.o365Label, this.wizard.Data);
    }

    private void Init<TSection>(RadioButton rb, Control lb, WizardData data) where TSection : WebInterfaceSectionSettings
    {
      var type = typeof(TSection);

      rb.Text = WizardDataBuilder.GetSectionDesignation(type);

      var availableSections = data.AvailableSections;
      // A null list hides the button, the same as a list that lacks the type.
      if (availableSections == null || !availableSections.Contains(type))
      {
        rb.Visible = false;
        rb.Checked = false;
        lb.Visible = false;
        return;
      }

      var disabledSections = data.DisabledSections;
      if (disabledSections != null && disabledSections.Contains(type))
      {
        rb.Enabled = false;
        rb.Checked = false;
        lb.Enabled = false;
      }

      // The handler is attached only after this assignment, so the initial check raises no event
      // and the designation has to be copied here by hand.
      rb.Checked = data.SelectedSectionType == type;
      if (rb.Checked)
      {
        data.SelectedSectionDesignation = rb.Text;
      }

      rb.Tag = type;
      rb.CheckedChanged += SetSelectedSection;
    }

    /// <summary>
    /// The buttons share one panel, so checking one unchecks the previous one. Both raise
    /// CheckedChanged, and only the newly checked one gets past the Checked test.
    /// </summary>
    private void SetSelectedSection(object sender, EventArgs e)
    {
      if (sender == null) return;
      var rb = sender as RadioButton;
      if (rb == null) return;
      if (!rb.Checked) return;

      this.wizard.Data.SelectedSectionType = (Type)rb.Tag;
      this.wizard.Data.SelectedSectionDesignation = rb.Text;
    }

    /// <summary>
    /// Nothing is read back here, since SetSelectedSection already stores each change. Showing the
    /// page only sets the Back and Finish buttons.
    /// </summary>
    public void UpdateData(bool fromControls)
    {
      if (fromControls)
      {
        return;
      }
      UpdateControls();
    }

    public bool ValidateData()
    {
      return true;
    }

    public void OnNextPage(System.ComponentModel.CancelEventArgs e)
    { }
    public void OnPrevPage(System.ComponentModel.CancelEventArgs e)
    { }
    /// <summary>
    /// Runs only outside edit mode, and only when the chosen type must be unique and already exists
    /// among the section types. The user is then asked whether to replace it.
    /// </summary>
    public void OnWizardFinish(System.ComponentModel.CancelEventArgs e)
    {
      if (null == this.wizard) return;
      if (null == this.wizard.Data) return;
      if (this.wizard.Data.Mode == WizardMode.Edit) return;
      if (null == e)return;

      var sectionType = this.wizard.Data.SelectedSectionType;

      if (!WizardDataBuilder.IsUnique(sectionType)) return;
      if (!WizardDataBuilder.HasUniqueViolation(this.wizard.Data.ExistSectionsTypes, sectionType)) return;

      var designation = WizardDataBuilder.GetSectionDesignation(sectionType);

      string message;
      // Chooses the form or the view wording of the warning by whether the hidden-by-default
      // option is available.
      if (this.wizard.Data.HiddenByDefaultEnabled)
      {
        message = String.Format(ic, Strings.FormSectionReplaceTemplate, designation);
      }
      else
      {
        message = String.Format(ic, Strings.ViewSectionReplaceTemplate, designation);
      }
      var caption = designation;

      var result = 
        MessageBox.Show(
          this, 
          message, 
          caption,
          MessageBoxButtons.YesNoCancel, 
          MessageBoxIcon.Warning, 
          MessageBoxDefaultButton.Button2,
  					MainForm.CurrentCultureMessageBoxOptions);

      // No is the default button. Only Yes lets the finish go on, while No and Cancel both cancel
      // it.
      if (result == DialogResult.Yes)
      {
        return;
      }

      e.Cancel = true;
    }
    public virtual void OnBeforeShow(System.ComponentModel.CancelEventArgs e)
    {
    }

    public void SetData(IWizard iWizard)
    {
      this.wizard = (IDomainObjectSectionWizard)iWizard;
      this.Initialize();
    }
    #endregion

    #region Private Methods

    private void UpdateControls()
    {
      this.wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Finish));
    }

    #endregion
  }
}
