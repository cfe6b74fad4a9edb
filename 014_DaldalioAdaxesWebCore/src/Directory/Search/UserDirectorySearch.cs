/*
 * Wraps one executed directory search as a page source, enforcing the searcher's size limit and
 * rejecting overlapping calls. A state field changed with Interlocked operations lets only one
 * GetNextPageAsync run at a time. Dispose disposes the iterator at once, or at the end of the
 * fetch when a page fetch is in flight.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	[ServiceRegistration(typeof(IUserDirectorySearch))]
	public sealed class UserDirectorySearch : IUserDirectorySearch, IDisposable
	{
		private readonly IDirectorySearchResultIterator iterator;
		private readonly int sizeLimit;
		private int fetchedObjectsCount;

		private int state;
		private const int StateFree = 0;
		private const int StateBusy = 1;
		private const int StateDisposed = 2;

		public UserDirectorySearch(IDirectorySearcher searcher)
		{
			if (searcher is null)
				throw new ArgumentNullException(nameof(searcher));

			sizeLimit = searcher.SizeLimit;
			// The search starts in the constructor; the size limit is read before that and
			// enforced here page by page, with 0 meaning no limit.
			iterator = searcher.Execute();
		}

		#region IDisposable implementation

		public void Dispose()
		{
			var oldState = Interlocked.Exchange(ref state, StateDisposed);

			switch (oldState)
			{
				case StateFree:
					this.iterator.Dispose();
					break;
			}
		}

		#endregion

		#region IUserDirectorySearch implementation

		public async Task<DirectoryObjectDto[]> GetNextPageAsync()
		{
			var oldState = Interlocked.CompareExchange(ref state, StateBusy, StateFree);

			switch (oldState)
			{
				case StateFree:
					break;
				case StateBusy:
					// An overlapping call doesn't wait and gets an empty page instead.
					return Array.Empty<DirectoryObjectDto>();
				case StateDisposed:
					throw new ObjectDisposedException(typeof(UserDirectorySearch).FullName);
			}

			try
			{
				// CompareExchange with equal values is an atomic read; the count only exceeds the
				// limit after a trimmed page, so the next call throws without fetching.
				var currentObjectsCount = Interlocked.CompareExchange(ref fetchedObjectsCount, 0, 0);
				if (sizeLimit != 0 && currentObjectsCount > sizeLimit)
					throw new SizeLimitExceededException();

				var fetchedObjects = await this.iterator.GetNextPageAsync();

				if (fetchedObjects is not null)
				{
					var totalFetched = Interlocked.Add(ref fetchedObjectsCount, fetchedObjects.Length);

					if (sizeLimit != 0 && totalFetched > sizeLimit)
					{
						// E.g. with limit 100, 90 already fetched and a page of 20, the total is
						// 110 and 10 are over, so the first 10 objects are returned; with 100
						// already fetched, a page of 5 is entirely over the limit and throws.
						var exceedingObjects = totalFetched - sizeLimit;
						if (exceedingObjects < fetchedObjects.Length)
						{
							var trimmedObjects = new DirectoryObjectDto[fetchedObjects.Length - exceedingObjects];
							Array.Copy(fetchedObjects, trimmedObjects, trimmedObjects.Length);
							return trimmedObjects;
						}
						else
							throw new SizeLimitExceededException();
					}
				}

				return fetchedObjects;
			}
			finally
			{
				// If Dispose ran during the fetch, the state is already disposed, so this exchange
				// fails and the iterator is disposed here instead of in Dispose.
				oldState = Interlocked.CompareExchange(ref state, StateFree, StateBusy);

				switch (oldState)
				{
					case StateBusy:
						break;
					case StateDisposed:
						this.iterator.Dispose();
						break;
				}
			}
		}

		#endregion
	}
}
