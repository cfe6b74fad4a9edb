/*
 * View contract for an export control: it receives the available export providers and reports the
 * chosen provider name and the object paths to export.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Export
{
	public interface IExportRollButtonView : IViewBase
	{
		void BindProviders(ICollection<IExportProvider> providers);

		string SelectedProviderName { get; }
		ICollection<string> ExportObjectPathes { get; }
	}
}
