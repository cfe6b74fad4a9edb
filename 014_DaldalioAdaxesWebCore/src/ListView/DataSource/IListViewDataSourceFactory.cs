/*
 * Creates a list view data source asynchronously from a CreateDataSourceRequest.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.ListView.Api;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewDataSourceFactory
	{
		Task<IListViewDataSource> Create(CreateDataSourceRequest request);
	}
}
