/*
 * Row container builder for the simplest case, backed by a container without sorting or grouping,
 * that loads rows in batches. Each build context records the container's row count when it is
 * created and keeps requesting rows, growing the page size each time, until at least 50 new rows
 * have arrived.
 */
using System.Threading;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

internal class LazyLoadListViewRowContainerBuilder : ListViewRowContainerBuilder
{
	public LazyLoadListViewRowContainerBuilder(ListViewFilterParams filterParams,
		IListViewDataProvider dataProvider,
		ILocalizationContextInitializer localizationContextInitializer)
		: base(new NoSortNoGroupListViewRowContainer(filterParams), dataProvider, localizationContextInitializer)
	{
	}

	protected override BuildRowsContext CreateBuildItemIdsContext(CancellationToken cancellationToken)
	{
		return new LazyLoadBuildRowsContext(GetContainer(), cancellationToken);
	}

	private class LazyLoadBuildRowsContext : BuildRowsContext
	{
		private readonly IListViewRowContainer container;
		private readonly int countOnStart;

		public LazyLoadBuildRowsContext(IListViewRowContainer container, CancellationToken cancellationToken)
			: base(cancellationToken)
		{
			this.container = container;
			this.countOnStart = this.container.Count;
		}

		public override bool ShouldContinue()
		{
			// With 100 rows at start, a count of 130 gives 30, below 50, so the page grows and
			// loading goes on; at 150 the difference reaches 50 and the batch stops.
			if (this.container.Count - this.countOnStart < 50)
			{
				IncreasePageSize();
				return true;
			}
			return false;
		}
	}
}
