/*
 * Points the page's main control at the bound directory object, lets the control add the property
 * names it needs to a set, and then fetches those properties in a single call, all after the base
 * view has loaded.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class AdvancedUserSettingsPagePresenter : DirectoryObjectPagePresenter<IAdvancedUserSettingsPage>
	{
		public AdvancedUserSettingsPagePresenter(IAdvancedUserSettingsPage view)
			: base(view)
		{
		}

		protected override void LoadView()
		{
			base.LoadView();
			if (View.CurrentObjectInfo != null)
			{
				View.MainControl.TargetObject = View.CurrentObjectInfo;
				var propertyNamesRequired = new System.Collections.Generic.HashSet<string>();
				View.MainControl.AddRequiredProperties(propertyNamesRequired);
				View.CurrentObjectInfo.FetchProperties(propertyNamesRequired);
			}
		}
	}
}
