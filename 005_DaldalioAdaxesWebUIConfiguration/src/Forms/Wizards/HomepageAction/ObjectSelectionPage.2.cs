/*
 * Wizard page for a home page action that shows a new ObjectSelectionPagePane and passes the
 * wizard to its base page.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    [ExcludeFromCodeCoverage]
    internal class ObjectSelectionPage : HPAWizardBasePage
    {
        public ObjectSelectionPage(IHomePageActionWizard wizard)
            : base(wizard, new ObjectSelectionPagePane())
        {
        }
    }
}
