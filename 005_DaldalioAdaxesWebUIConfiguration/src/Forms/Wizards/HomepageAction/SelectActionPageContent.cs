/*
 * User control that shows the action choices laid out by its designer part.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	public partial class SelectActionPageContent : UserControl
	{
		public SelectActionPageContent()
		{
			InitializeComponent();
		}
	}
}
