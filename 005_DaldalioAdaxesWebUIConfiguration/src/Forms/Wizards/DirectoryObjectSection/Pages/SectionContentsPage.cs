/*
 * Provides the contents step of the section wizard. The shared base page creates a
 * SectionContentsPagePane, hosts it and forwards the wizard's page calls to it.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
    internal class SectionContentsPage : DOSWizardBasePage<SectionContentsPagePane>
    {
        public SectionContentsPage(IDomainObjectSectionWizard wizard)
            :
            base(wizard)
        {
        }
    }
}
