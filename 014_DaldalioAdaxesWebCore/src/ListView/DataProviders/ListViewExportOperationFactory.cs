/*
 * Delegate that builds an export operation from its parameters object.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public delegate ListViewExportOperation ListViewExportOperationFactory(ListViewExportOperationParams parameters);
}
