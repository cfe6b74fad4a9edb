/*
 * Creates a data provider asynchronously from data source creation parameters, returning it
 * through a Task.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public interface IListViewDataProviderFactory
	{
		Task<IListViewDataProvider> CreateAsync(CreateListViewDataSourceParams createParams);
	}
}
