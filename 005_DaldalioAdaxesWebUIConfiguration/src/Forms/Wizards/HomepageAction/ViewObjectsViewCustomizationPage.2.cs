/*
 * Wizard page whose pane is built around the same wizard it passes to the base.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class ViewObjectsViewCustomizationPage : HPAWizardBasePage
	{
		public ViewObjectsViewCustomizationPage(IHomePageActionWizard wizard)
			: base(wizard, new ViewObjectsViewCustomizationPagePane(wizard))
		{
		}
	}
}
