/*
 * Reuses the view-object page for the signed-in user by binding the path from CurrentUserInfo.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class MyPropertiesPagePresenter : ViewObjectPagePresenter
	{
		public MyPropertiesPagePresenter(IDirectoryObjectControlPage view) : base(view)
		{
		}

		protected override AdsPath GetCurrentObjectPath()
		{
			var path = CurrentUserInfo.AdsPath;
			return path;
		}
	}
}
