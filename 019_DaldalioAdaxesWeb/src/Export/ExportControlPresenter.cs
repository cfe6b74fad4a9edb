/*
 * On load, and after the base presenter's load, gives the view the export providers from the
 * current web configuration.
 */
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.Export
{
	public class ExportControlPresenter : PresenterBase<IExportRollButtonView>
	{
		public ExportControlPresenter(IExportRollButtonView view)
			: base(view)
		{
		}

		public override void Load()
		{
			base.Load();
			View.BindProviders(WebConfig.Current.ExportProviders);
		}
	}
}
