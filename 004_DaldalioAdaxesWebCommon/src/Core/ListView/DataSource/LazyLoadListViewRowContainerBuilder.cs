/*
 * Loads rows lazily into a container that is neither sorted nor grouped. Each build pass makes a
 * context that records the container's row count at its start. The context keeps asking for more
 * rows, with a growing page size, until at least 50 rows have been added since that start.
 */
using System.Threading;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	internal class LazyLoadListViewRowContainerBuilder : ListViewRowContainerBuilder
	{
		public LazyLoadListViewRowContainerBuilder(
			ListViewFilterParams filterParams,
			IListViewDataProvider dataProvider,
			ILocalizationContextInitializer localizationContextInitializer)
			: base(new NoSortNoGroupListViewRowContainer(filterParams), dataProvider, localizationContextInitializer)
		{
		}

		protected override ListViewRowContainerBuilder.BuildRowsContext CreateBuildItemIdsContext(CancellationToken cancellationToken)
		{
			return new LazyLoadBuildRowsContext(GetContainer(), cancellationToken);
		}

		private class LazyLoadBuildRowsContext : ListViewRowContainerBuilder.BuildRowsContext
		{
			private readonly IListViewRowContainer container;
			/// <summary>
			/// The row count when this context was created; growth is measured from this value.
			/// </summary>
			private readonly int countOnStart;
			public LazyLoadBuildRowsContext(IListViewRowContainer container, CancellationToken cancellationToken)
				: base(cancellationToken)
			{
				this.container = container;
				this.countOnStart = this.container.Count;
			}

			public override bool ShouldContinue()
			{
				// Example: with 100 rows at the start and 130 now, 30 is under 50, so the page
				// size grows and loading goes on; at 150 rows the context stops.
				var newItemCount = container.Count - countOnStart;
				if (newItemCount < 50)
				{
					IncreasePageSize();
					return true;
				}

				return false;
			}
		}
	}
}
