/*
 * Internal contract that owns a row container and fills it: callers await new rows past a previous
 * row count, with a timeout and a cancellation token, apply a filter applier, activate or
 * deactivate the builder, and remove or reallocate items by ID.
 */
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	internal interface IListViewRowContainerBuilder
	{
		IListViewRowContainer GetContainer();
		Task WaitForNewRows(int prevRowCount, int missignRowCount, int timeout, CancellationToken cancellationToken);
		void ApplyFilter(IListViewRowContainerFilterApplier filterApplier);
		void Activate();
		void Deactivate();
		void RemoveItems(int[] itemIds);
		void ReallocateItems(int[] itemIds);
	}
}
