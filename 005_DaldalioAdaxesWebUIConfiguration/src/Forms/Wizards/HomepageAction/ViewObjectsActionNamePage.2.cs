/*
 * Wizard page that pairs the given wizard with a new name and description pane.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class ViewObjectsActionNamePage : HPAWizardBasePage
	{
		public ViewObjectsActionNamePage(IHomePageActionWizard wizard)
			: base(wizard, new ViewObjectsActionNamePagePane())
		{
		}
	}
}
