/*
 * Declares a wizard contract that carries one settable WizardData instance.
 */
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection
{
    internal interface IDomainObjectSectionWizard : IWizard
    {
        WizardData Data { get; set; }
    }
}
