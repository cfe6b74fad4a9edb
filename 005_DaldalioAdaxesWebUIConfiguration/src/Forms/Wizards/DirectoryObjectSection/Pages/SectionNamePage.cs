/*
 * Wizard page that hosts SectionNamePagePane through DOSWizardBasePage, passing the wizard to the
 * base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
  internal class SectionNamePage : DOSWizardBasePage<SectionNamePagePane>
  {
    public SectionNamePage(IDomainObjectSectionWizard wizard)
      : base(wizard)
    {
      
    }
  }
}
