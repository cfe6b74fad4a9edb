/*
 * Fills a row container in the background: Activate queues a loop on the thread pool that pulls
 * pages of item IDs from the data provider, fetches the data the container asks for and adds the
 * rows, handling a pending filter pass first and queued reallocations before each new page.
 * Waiters in WaitForNewRows sleep on a shared cancellation source that is cancelled whenever rows
 * are added or the loop ends. ApplyFilter, RemoveItems and ReallocateItems run only while the
 * builder is inactive, so an active builder must be deactivated first; Deactivate cancels the loop
 * and blocks until it has stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using System.Collections;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	internal abstract class ListViewRowContainerBuilder : IListViewRowContainerBuilder
	{
		private readonly object syncRoot = new object();

		private IListViewDataProvider dataProvider;
		private IListViewRowContainer container;
		private ILocalizationContextInitializer localizationContextInitializer;

		private CancellationTokenSource isActiveCts;
		private CancellationTokenSource waitNextCts;

		private bool isBuilding;
		private bool allItemsAdded;
		/// <summary>
		/// IDs taken from the provider whose rows are not yet in the container; a run cancelled
		/// before adding them leaves them here, and the next run adds them before asking the
		/// provider again.
		/// </summary>
		private int[] notCommittedItemIds;
		private IListViewRowContainerFilterApplier activeFilterApplier;

		private Exception buildRowsException;

		protected ListViewRowContainerBuilder(
			IListViewRowContainer container,
			IListViewDataProvider dataProvider,
			ILocalizationContextInitializer localizationContextInitializer)
		{
			this.container = container;
			this.dataProvider = dataProvider;
			this.localizationContextInitializer = localizationContextInitializer;
		}

		#region IListViewRowContainerBuilder Members

		public IListViewRowContainer GetContainer()
		{
			lock (syncRoot)
			{
				if (buildRowsException != null)
				{
					throw buildRowsException;
				}
				return container;
			}
		}

		/// <summary>
		/// Returns once the container holds more than prevRowCount + missignRowCount rows, when the
		/// builder is inactive, when cancellationToken is cancelled, or when timeout ends. It restarts the loop if it has stopped.
		/// </summary>
		public async Task WaitForNewRows(int prevRowCount, int missignRowCount, int timeout, CancellationToken cancellationToken)
		{
			TimeSpan waitTimeout = TimeSpan.FromMilliseconds(timeout);
			DateTime endTime = DateTime.Now.Add(waitTimeout);

			while (waitTimeout > TimeSpan.Zero)
			{
				if (container.Count > prevRowCount + missignRowCount || cancellationToken.IsCancellationRequested)
				{
					return;
				}
				CancellationTokenSource waitCts;
				lock (syncRoot)
				{
					// An inactive builder will add no rows, so waiting is pointless.
					if (isActiveCts == null || isActiveCts.IsCancellationRequested)
					{
						return;
					}
					if (waitNextCts == null)
					{
						waitNextCts = new CancellationTokenSource();
					}
					// Linking to the shared source lets NotifyItemsAdded wake every waiter at
					// once.
					waitCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, waitNextCts.Token);
					if (!isBuilding)
					{
						// Restarts the loop if an earlier run ended, for example because
						// ShouldContinue returned false.
						NotifyNewItemIDsRequired(isActiveCts.Token);
					}
				}
				// ContinueWith completes normally whether the delay ran out or was cancelled, so a
				// wake-up is not thrown as an exception and the loop re-checks the row count.
				await Task.Delay(waitTimeout, waitCts.Token).ContinueWith(x =>
				{
					waitCts.Dispose();
				});

				// Example: a 5000 ms wait woken after 1200 ms keeps about 3800 ms for the next
				// round.
				waitTimeout = endTime.Subtract(DateTime.Now);
			}
		}

		public void ApplyFilter(IListViewRowContainerFilterApplier filterApplier)
		{
			lock (syncRoot)
			{
				// The loop reads the applier, so it may be swapped only while no run is active.
				if (isActiveCts != null)
				{
					throw new InvalidOperationException();
				}
				activeFilterApplier = filterApplier;
			}
		}

		public void Activate()
		{
			lock (syncRoot)
			{
				if (isActiveCts != null)
				{
					throw new InvalidOperationException();
				}

				isActiveCts = new CancellationTokenSource();
				NotifyNewItemIDsRequired(isActiveCts.Token);
			}
		}

		public void Deactivate()
		{
			lock (syncRoot)
			{
				if (isActiveCts != null)
				{
					isActiveCts.Cancel();
					// Monitor.Wait releases syncRoot so the running loop can finish; its finally
					// block pulses once isBuilding is false.
					while (isBuilding)
					{
						Monitor.Wait(syncRoot);
					}
					isActiveCts.Dispose();
					isActiveCts = null;
				}
			}
		}

		public void RemoveItems(int[] itemIds)
		{
			var removeSet = new HashSet<int>(itemIds);
			lock (syncRoot)
			{
				if (isActiveCts != null)
				{
					throw new InvalidOperationException();
				}
				// Dropping removed IDs from the uncommitted page keeps a resumed run from adding
				// those rows back.
				if (notCommittedItemIds != null)
				{
					var newNotCommitedIDs = new List<int>(notCommittedItemIds.Length);
					for (int i = 0; i < notCommittedItemIds.Length; ++i)
					{
						int node = notCommittedItemIds[i];
						if (!removeSet.Contains(node))
						{
							newNotCommitedIDs.Add(node);
						}
					}
					notCommittedItemIds = newNotCommitedIDs.ToArray();
				}
			}

			container.RemoveRows(removeSet);
		}

		public void ReallocateItems(int[] itemIds)
		{
			lock (syncRoot)
			{
				if (isActiveCts != null)
				{
					throw new InvalidOperationException();
				}

				var reallocateRowOps = container as IListViewReallocateRowOps;
				if (reallocateRowOps == null)
				{
					return;
				}
				reallocateRowOps.AddToWaitingQueue(itemIds);
			}
		}

		#endregion

		protected abstract BuildRowsContext CreateBuildItemIdsContext(CancellationToken cancellationToken);

		private void NotifyNewItemIDsRequired(CancellationToken token)
		{
			// Each run gets a new context, so the page size starts again at the minimum.
			var context = CreateBuildItemIdsContext(token);
			ThreadPool.QueueUserWorkItem(BuildItemIds, context);
		}

		private async void BuildItemIds(object state)
		{
			BuildRowsContext context = (BuildRowsContext)state;
			lock (syncRoot)
			{
				// A second queued run exits here, before the try, so it neither clears isBuilding
				// nor wakes anyone; only one loop runs at a time.
				if (isBuilding)
				{
					return;
				}
				isBuilding = true;
			}

			// Applies the culture captured in the context to this pool thread for the whole run.
			CurrentCultureContext cultureContext = new CurrentCultureContext(
				context.CurrentCulture, context.CurrentUICulture);
			try
			{
				IListViewReallocateRowOps reallocateRowOps = container as IListViewReallocateRowOps;
				while (true)
				{
					context.CancellationToken.ThrowIfCancellationRequested();
					IListViewRowContainerFilterApplier filterApplier;
					lock (syncRoot)
					{
						filterApplier = activeFilterApplier;
					}
					if (filterApplier != null)
					{
						int[] itemIds = filterApplier.GetItemIds(context.PageSize);
						if (itemIds == null)
						{
							lock (this)
							{
								activeFilterApplier = null;
							}
							continue;
						}

						InsertListViewRowsData data = FetchInsertListItemsData(
							itemIds, filterApplier.FetchInfo, context.CancellationToken);

						int prevCount = container.Count;
						using (localizationContextInitializer.SetCustomContext())
						{
							filterApplier.FilterItems(data.Items, data.ItemValues);
						}
						NotifyItemsAdded(prevCount);

						// Each filter page grows the page size for the next one: 50, 200, 800,
						// 3200, then capped at 10000.
						context.IncreasePageSize();
					}
					else
					{
						if (reallocateRowOps != null)
						{
							var reallocItems = reallocateRowOps.GetWaitingItems();
							if (reallocItems != null)
							{
								InsertListViewRowsData data = FetchInsertListItemsData(
									reallocItems, reallocateRowOps.GetReallocateItemsFetchParams(), context.CancellationToken);

								using (localizationContextInitializer.SetCustomContext())
								{
									reallocateRowOps.ReallocateItems(data);
								}
							}
						}

						// Reallocation is handled before this check, so queued rows are still
						// processed on the last pass.
						if (!context.ShouldContinue())
						{
							break;
						}

						int[] notCommittedItemIds = null;
						lock (syncRoot)
						{
							if (this.notCommittedItemIds != null)
							{
								notCommittedItemIds = this.notCommittedItemIds;
							}
						}
						if (notCommittedItemIds == null)
						{
							lock (syncRoot)
							{
								if (allItemsAdded)
								{
									return;
								}
							}

							notCommittedItemIds = dataProvider.GetNextIDs(context.PageSize);
							// A null page means the provider has no more IDs, so the container and
							// this builder are marked complete.
							if (notCommittedItemIds == null)
							{
								container.NotifyAllItemsAdded();
								lock (syncRoot)
								{
									allItemsAdded = true;
								}
								return;
							}
							// An empty page means nothing is ready yet; wait 100 ms and ask again.
							if (notCommittedItemIds.Length == 0)
							{
								await Task.Delay(100, context.CancellationToken);
								continue;
							}
							lock (syncRoot)
							{
								this.notCommittedItemIds = notCommittedItemIds;
							}
						}
						InsertListViewRowsData insertData = FetchInsertListItemsData(
							notCommittedItemIds, container.GetAddItemsFetchParams(), context.CancellationToken);
						int prevCount = container.Count;
						using (localizationContextInitializer.SetCustomContext())
						{
							container.AddItems(insertData);
						}
						lock (syncRoot)
						{
							// Cleared only after AddItems succeeds, so a cancellation during the
							// fetch keeps the page for the next run.
							this.notCommittedItemIds = null;
						}

						NotifyItemsAdded(prevCount);
					}
				}
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				// Any other failure ends building: the exception is kept for GetContainer to
				// rethrow and the container is marked complete so no one waits for more rows.
				lock (syncRoot)
				{
					this.buildRowsException = ex;
					allItemsAdded = true;
				}
				container.NotifyAllItemsAdded();
			}
			finally
			{
				cultureContext.Dispose();
				lock (syncRoot)
				{
					// Passing -1 makes any non-negative count look like growth, so waiters are
					// woken when the loop stops.
					NotifyItemsAdded(-1);
					isBuilding = false;
					Monitor.PulseAll(syncRoot);
				}
			}
		}

		private void NotifyItemsAdded(int prevCount)
		{
			// Waiters are woken only when the count grew since prevCount; the next waiter creates
			// a fresh source.
			if (container.Count > prevCount)
			{
				lock (syncRoot)
				{
					if (waitNextCts != null)
					{
						waitNextCts.Cancel();
						waitNextCts = null;
					}
				}
			}
		}

		private InsertListViewRowsData FetchInsertListItemsData(
			int[] itemIds, ListViewItemFetchInfo fetchInfo, CancellationToken cancellationToken)
		{
			InsertListViewRowsData data = new InsertListViewRowsData(itemIds);
			if (fetchInfo != null)
			{
				if (fetchInfo.FetchItems)
				{
					data.Items = dataProvider.GetItems(itemIds, GetListItemsOptions.None);
					cancellationToken.ThrowIfCancellationRequested();
				}
				if (fetchInfo.DataFieldNames.Count > 0)
				{
					data.ItemValues = dataProvider.GetPropertyValues(itemIds, fetchInfo.DataFieldNames.ToArray());
					cancellationToken.ThrowIfCancellationRequested();
				}
			}
			return data;
		}

		/// <summary>
		/// Per-run settings: the cancellation token, the culture and UI culture of the thread that
		/// created the context, and a page size that starts at 50.
		/// </summary>
		protected abstract class BuildRowsContext
		{
			protected const int MinPageSize = 50;
			protected const int MaxPageSize = 10000;
			private int pageSize = MinPageSize;
			private CancellationToken cancellationToken;
			private System.Globalization.CultureInfo currentCulture;
			private System.Globalization.CultureInfo currentUICulture;

			protected BuildRowsContext(CancellationToken cancellationToken)
			{
				this.cancellationToken = cancellationToken;
				this.currentCulture = System.Globalization.CultureInfo.CurrentCulture;
				this.currentUICulture = System.Globalization.CultureInfo.CurrentUICulture;
			}

			public CancellationToken CancellationToken
			{
				get { return cancellationToken; }
			}

			public System.Globalization.CultureInfo CurrentCulture
			{
				get { return currentCulture; }
			}

			public System.Globalization.CultureInfo CurrentUICulture
			{
				get { return currentUICulture; }
			}

			public int PageSize
			{
				get { return pageSize; }
			}

			public void IncreasePageSize()
			{
				pageSize = Math.Min(MaxPageSize, pageSize * 4);
			}

			public abstract bool ShouldContinue();
		}
	}
}
