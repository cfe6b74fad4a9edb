using Daldalio.Adaxes.Web.Common.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Provides a search of limited number of objects.
	/// </summary>
	public sealed class UserDirectorySearch : IUserDirectorySearch, IDisposable
	{
		/// <summary>
		/// Owned by this instance and disposed exactly once, by Dispose or by the call that clears
		/// the busy state.
		/// </summary>
		private IDirectorySearchResultIterator iterator;

		private readonly int sizeLimit;

		/// <summary>
		/// Running total over all pages, compared with sizeLimit after each page.
		/// </summary>
		private int fetchedObjectsCount;

		// Each instance of this class must execute its method in
		// one async context, but different instances can be
		// called in separate async contexts.
		// So, to throw an exception in the case of access to a disposed
		// or busy object, we would have to use interlocked operations.

		private int state;
		private const int StateFree = 0;
		private const int StateBusy = 1;
		private const int StateDisposed = 2;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserDirectorySearch"/> class.
		/// </summary>
		/// <param name="searcher">Configured directory searcher.</param>
		/// <exception cref="ArgumentNullException">Either input parameters are <c>null</c>.</exception>
		public UserDirectorySearch(IDirectorySearcher searcher)
		{
			if (searcher == null)
			{
				throw new ArgumentNullException("searcher");
			}

			this.sizeLimit = searcher.SizeLimit;
			iterator = searcher.Execute();
		}

		public void Dispose()
		{
			// If a page fetch is running, disposal is left to that call's finally block, so the
			// iterator is never disposed in the middle of a fetch.
			if (Interlocked.Exchange(ref state, StateDisposed) == StateFree)
			{
				iterator.Dispose();
			}
		}

		public async Task<DirectoryObject[]> GetNextPageAsync()
		{
			// Claims the instance atomically; a concurrent call sees Busy and gets an empty page
			// instead of waiting.
			int observedState = Interlocked.CompareExchange(ref state, comparand: StateFree, value: StateBusy);
			if (observedState == StateBusy)
			{
				return new DirectoryObject[0];
			}
			else if (observedState == StateDisposed)
			{
				throw new ObjectDisposedException(typeof(UserDirectorySearch).FullName);
			}

			try
			{
				DirectoryObject[] page = await iterator.GetNextPageAsync();

				// Try to update the counter
				if (page != null)
				{
					var newCount = Interlocked.Add(ref fetchedObjectsCount, page.Length);
					// A limit of zero means no limit. The check runs after the page is counted, so
					// the page that crosses the limit is not returned.
					if (this.sizeLimit != 0 && newCount > this.sizeLimit)
					{
						throw new SearchSizeLimitExceededException();
					}
				}

				return page;
			}
			finally
			{
				// Attempt to restore free state.
				if (Interlocked.CompareExchange(ref this.state, StateFree, StateBusy) == StateDisposed)
				{
					// Dispose was called during the fetch and skipped the iterator, so it is
					// released here.
					this.iterator.Dispose();
				}
			}
		}
	}
}
