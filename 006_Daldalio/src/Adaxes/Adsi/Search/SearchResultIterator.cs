using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// Provides methods for retrieving search results.
	/// </summary>
	internal sealed class SearchResultIterator : ISearchResultIterator, IAdmSearchResultIterator, IDisposable
	{
		#region Fields (2) 

		/// <summary>
		/// Set to null on dispose, so every member checks disposed first to avoid a null
		/// dereference.
		/// </summary>
		private SearchResultIteratorImpl innerIterator;
		/// <summary>
		/// Once true it never goes back; all members except Dispose then throw.
		/// </summary>
		private bool disposed;

		#endregion Fields 

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchResultIterator"/> class from the specified search parameters and client context.
		/// </summary>
		/// <param name="searchParameters">
		/// A <see cref="SearchParameters"/> object containing search parameters.
		/// </param>
		/// <param name="clientContext">
		/// A client context.
		/// </param>
		public SearchResultIterator(SearchParameters searchParameters, ClientContext clientContext)
		{
			if (searchParameters == null)
			{
				throw new ArgumentNullException("searchParameters");
			}

			// Passes pipelined as false, so this wrapper always builds a non-pipelined source.
			this.innerIterator = new SearchResultIteratorImpl(searchParameters, clientContext, false);
		}

		#region ISearchResultIterator Members (16) 

		/// <summary>
		/// Gets the client context.
		/// </summary>
		/// <value>
		/// <para>
		/// A client context, on behalf of which the connection to Active Directory is established.
		/// </para>
		/// <para>
		/// If the client context is not available, a null reference.
		/// </para>
		/// </value>
		public ClientContext ClientContext
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.ClientContext;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the iterator supports pipelines.
		/// </summary>
		/// <value><see langword="true"/> if the iterator supports pipelines; otherwise, <see langword="false"/>.</value>
		public bool Pipelined
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.Pipelined;
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection of search results.
		/// </summary>
		/// <returns>
		/// <para>
		/// <see langword="true"/> if the enumerator was successfully advanced to the next element;
		/// <see langword="false"/> if the enumerator has passed the end of the collection.
		/// </para>
		/// </returns>
		public bool MoveNext(bool useCacheOnly)
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.MoveNext(useCacheOnly);
		}

		/// <summary>
		/// Advances searching in Active Directory to the next available result set.
		/// </summary>
		/// <param name="cancellationToken">The token to cancel the operation.</param>
		/// <returns>
		/// <para><see langword="true"/> if there is more search results to retrieve in the result set; 
		/// <see langword="false"/> if no more records are available in the result set.</para>
		/// </returns>
		public Task<bool> MoveNextAsync(CancellationToken cancellationToken)
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.MoveNextAsync(cancellationToken);
		}

		/// <summary>
		/// Gets the number of found entries.
		/// </summary>
		/// <value>The number of found entries.</value>
		public Int32 Count
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.Count;
			}
		}

		/// <summary>
		/// Gets an object representing search results.
		/// </summary>
		/// <value>An object representing search results.</value>
		public AdmSearchResult Current
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.Current;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the search was completed.
		/// </summary>
		/// <value><see langword="true"/> if the search was completed; otherwise, <see langword="false"/>.</value>
		public Boolean IsSearchCompleted
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.IsSearchCompleted;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the size limit for the search was exceeded.
		/// </summary>
		/// <value><see langword="true"/> if the size limit for the search was exceeded; otherwise, <see langword="false"/>.</value>
		public Boolean IsSizeLimitExceeded
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.IsSizeLimitExceeded;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the time limit for the search was exceeded.
		/// </summary>
		/// <value><see langword="true"/> if the time limit for the search was exceeded; otherwise, <see langword="false"/>.</value>
		public Boolean IsTimeLimitExceeded
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.IsTimeLimitExceeded;
			}
		}

		/// <summary>
		/// Gets the DirSync control result information.
		/// </summary>
		/// <value>The DirSync control result information.</value>
		public AdmDirectorySynchronization ResultDirectorySynchronization
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.ResultDirectorySynchronization;
			}
		}

		/// <summary>
		/// Gets information about the received page.
		/// </summary>
		/// <value>
		/// <para>
		/// An <see cref="AdmSearchPagingInfo"/> containing information about the
		/// received page.<para/>
		/// If not set, a null reference.
		/// </para>
		/// </value>
		public AdmSearchPagingInfo ResultPagingInfo
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.ResultPagingInfo;
			}
		}

		/// <summary>
		/// Gets the VirtualListView control result information.
		/// </summary>
		/// <value>The VirtualListView control result information.</value>
		public AdmDirectoryVirtualListView ResultVirtualListView
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.ResultVirtualListView;
			}
		}

		/// <summary>
		/// Gets search references.
		/// </summary>
		/// <value>The search references.</value>
		public ICollection<ICollection<Uri>> SearchReferences
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.innerIterator.SearchReferences;
			}
		}

		/// <summary>
		/// Gets a list of search results in the form of an array.
		/// </summary>
		/// <returns>
		/// <para>Returns an array consisting of elements of AdmSearchResult type.</para>
		/// </returns>
		public AdmSearchResult[] FetchAll()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.FetchAll();
		}

		/// <summary>
		/// Gets a list of search results asynchronously in the form of an array.
		/// </summary>
		/// <returns>
		/// A task that represents the asynchronous operation. The task result is an array consisting of elements of AdmSearchResult type.
		/// </returns>
		public Task<AdmSearchResult[]> FetchAllAsync()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.FetchAllAsync();
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection of search results.
		/// </summary>
		/// <returns>
		/// <para>
		/// <see langword="true"/> if the enumerator was successfully advanced to the next element;
		/// <see langword="false"/> if the enumerator has passed the end of the collection.
		/// </para>
		/// </returns>
		public Boolean MoveNext()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.MoveNext();
		}

		/// <summary>
		/// Gets the next page of search results.
		/// </summary>
		/// <returns>
		/// An array consisting of elements of <see cref="AdmSearchResult"/> type.
		/// </returns>
		public AdmSearchResult[] GetNextPage()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.GetNextPage();
		}

		/// <summary>
		/// Gets the next page of search results asynchronously.
		/// </summary>
		/// <returns>
		/// A task that represents the asynchronous operation. The task result is an array consisting of elements of <see cref="AdmSearchResult"/> type.
		/// </returns>
		public Task<AdmSearchResult[]> GetNextPageAsync()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.GetNextPageAsync();
		}

		/// <summary>
		/// Moves the current position of the iterator to the previous search result.
		/// </summary>
		/// <returns>
		/// <para><see langword="true"/> if the previous result set is not a first one;
		/// otherwise, <see langword="false"/> is returned and the iterator is placed
		/// before the first found entry.
		/// </para>
		/// </returns>
		/// <exception cref="System.InvalidOperationException">
		/// <para>The <see cref="SearchParameters.CacheResults"/> property is disabled.</para>
		/// </exception>
		public Boolean MovePrevious()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.innerIterator.MovePrevious();
		}

		/// <summary>
		/// Resets the current position of the iterator to its initial position.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// <para>The <see cref="SearchParameters.CacheResults"/> property is disabled.</para>
		/// </exception>
		public void Reset()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			this.innerIterator.Reset();
		}

		/// <summary>
		/// Cancels the asynchronous data acquisition in progress and releases all resources used by the object.
		/// If current operation is synchronous, just releases all resources used by the object.
		/// </summary>
		public void AbandonSearch()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			// The inner iterator always throws NotSupportedException here, so this call never
			// succeeds.
			this.innerIterator.AbandonSearch();
		}

		/// <summary>
		/// Releases all resources used by the iterator.
		/// </summary>
		public void Dispose()
		{
			// Safe to call more than once; the second call finds disposed already set and does
			// nothing.
			Dispose(true);
			// Suppresses finalization although this type has no finalizer; the call has no other
			// effect here.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases all resources used by the iterator.
		/// </summary>
		/// <param name="disposing">
		/// <para><see langword="true"/> releases all resources; otherwise, only unmanaged resources <see langword="false"/>.</para>
		/// </param>
		private void Dispose(Boolean disposing)
		{
			if (!this.disposed)
			{
				// Set before releasing the inner iterator so a failure while disposing still
				// leaves this object marked disposed.
				this.disposed = true;

				if (disposing)
				{
					// Free other state (managed objects).
					this.innerIterator.Dispose();
					this.innerIterator = null;
				}
			}
		}

		#endregion ISearchResultIterator Members 
	}
}
