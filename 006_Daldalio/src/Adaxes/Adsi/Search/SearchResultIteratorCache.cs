using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// Represents iterator cache used in the <see cref="SearchResultIteratorImpl"/> class.
	/// </summary>
	internal class SearchResultIteratorCache
	{
		#region Fields (4) 

		/// <summary>
		/// -1 means before the first item; a value equal to Count means past the end.
		/// </summary>
		private Int32 currentPosition;
		private readonly List<AdmSearchResult> container;
		private readonly Boolean useCache;
		/// <summary>
		/// Sentinel that Current rejects, as it does any position at or past Count.
		/// </summary>
		private const Int32 beforeFirstPosition = -1;
		/// <summary>
		/// Without caching, consumed items are dropped in blocks once the position reaches 100,
		/// keeping the list short.
		/// </summary>
		private const Int32 minCountToPrune = 100;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the SearchResultIteratorCache class with the specified parameters.
		/// </summary>
		/// <param name="useCache">
		/// <para><see langword="true"/> to create cached search results; otherwise, <see langword="false"/>.</para>
		/// </param>
		public SearchResultIteratorCache(Boolean useCache)
		{
			this.useCache = useCache;
			this.container = new List<AdmSearchResult>();
			this.currentPosition = beforeFirstPosition;
		}

		#endregion Constructors 

		#region Properties (3) 

		/// <summary>
		/// Gets a count of elements in the container.
		/// </summary>
		/// <value>An integer value representing a count of elements inside the container.</value>
		public Int32 Count
		{
			get
			{
				return this.container.Count;
			}
		}

		/// <summary>
		/// Gets an object representing the current search result.
		/// </summary>
		/// <value>An object representing the current search result.</value>
		public AdmSearchResult Current
		{
			get
			{
				// Throws both before the first MoveNext and after the iterator has run past the
				// end.
				if (this.currentPosition == beforeFirstPosition ||
					this.currentPosition >= this.container.Count)
				{
					throw new InvalidOperationException(AdsiStrings.ErrorInvalidIteratorPosition);
				}

				return this.container[this.currentPosition];
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the search results will be cached.
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> if cache the search results; otherwise, <see langword="false"/>.</para>
		/// </value>
		public Boolean UseCache
		{
			get
			{
				return this.useCache;
			}
		}

		#endregion Properties 

		#region Methods (5) 

		/// <summary>
		/// Resets the current position to an initial one.
		/// </summary>
		public void Reset()
		{
			if (!this.useCache)
			{
				throw new InvalidOperationException(AdsiStrings.ErrorMethodCanNotBeUsedCacheTurnedOff);
			}

			currentPosition = beforeFirstPosition;
		}

		/// <summary>
		/// Moves the current position to the next search result.
		/// </summary>
		/// <returns>
		/// <para><see langword="true"/> if the position is moved successfully; otherwise, <see langword="false"/>.</para>
		/// </returns>
		public bool MoveNext()
		{
			// An empty container always resets to before-first, so items added later are read from
			// index 0.
			if (this.container.Count == 0)
			{
				this.currentPosition = beforeFirstPosition;
				return false;
			}

			// Already past the end: stays there until AddRange pulls the position back to the last
			// item.
			if (currentPosition >= container.Count)
			{
				return false;
			}

			this.currentPosition++;

			// Without caching only the current and the previous item are kept alive.
			if (!useCache)
			{
				if (this.currentPosition > 1)
				{
					// Releases the item two behind; e.g. moving to 5 nulls index 3 while 4 stays.
					this.container[this.currentPosition - 2] = null;
				}

				if (this.currentPosition >= SearchResultIteratorCache.minCountToPrune)
				{
					// Removes everything before the current item; e.g. at position 100 items 0..99
					// go and the current one moves to index 0.
					this.container.RemoveRange(0, this.currentPosition);
					this.currentPosition = 0;
				}
			}

			// False when the increment ran past the last item; the position is then equal to
			// Count.
			return (this.currentPosition < this.container.Count);
		}

		/// <summary>
		/// Moves the current position to the previous search result.
		/// </summary>
		/// <returns>
		/// <para><see langword="true"/> if the position is moved successfully; otherwise, <see langword="false"/>.</para>
		/// </returns>
		public bool MovePrevious()
		{
			if (!useCache)
			{
				throw new InvalidOperationException(AdsiStrings.ErrorMethodCanNotBeUsedCacheTurnedOff);
			}

			if (container.Count == 0)
			{
				currentPosition = beforeFirstPosition;
				return false;
			}

			if (currentPosition == beforeFirstPosition)
			{
				return false;
			}

			// From past the end, going back lands on the last item.
			if (currentPosition >= container.Count)
			{
				currentPosition = container.Count - 1;
				return true;
			}

			currentPosition--;

			// Moving back from index 0 reaches before-first and returns false.
			return (this.currentPosition > beforeFirstPosition);
		}

		/// <summary>
		/// Adds a range of items to the cache.
		/// </summary>
		/// <param name="newItems">A collection of search results to add.</param>
		public void AddRange(ICollection<AdmSearchResult> newItems)
		{
			// An empty batch changes nothing, including a past-the-end position.
			if (newItems.Count == 0)
			{
				return;
			}

			// A past-the-end position is set to the last loaded item so the next MoveNext lands on
			// the first new one; e.g. Count 3, position 3 becomes 2 and the next item read is
			// index 3.
			if (this.currentPosition >= this.Count)
			{
				this.currentPosition = this.Count - 1;
			}

			this.container.AddRange(newItems);
		}

		#endregion Methods 
	}
}
