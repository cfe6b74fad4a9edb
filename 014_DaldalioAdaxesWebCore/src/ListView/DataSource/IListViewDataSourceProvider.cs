/*
 * Registry of data sources keyed by Guid: Add takes a request and returns the key, and Get and
 * Remove look the source up by that key.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.Api;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewDataSourceProvider
	{
		Task<Guid> Add(CreateDataSourceRequest request);

		IListViewDataSource Get(Guid id);

		void Remove(Guid id);
	}
}
