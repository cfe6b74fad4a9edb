namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	using Microsoft.Graph;

	/// <summary>
	/// Provides all items from the paged collection.
	/// </summary>
	/// <typeparam name="TCollection">Collection type.</typeparam>
	/// <typeparam name="TItem">Item type.</typeparam>
	internal abstract class PagedCollectionVisitor<TCollection, TItem>
		where TCollection : ICollectionPage<TItem>
	{
		/// <summary>
		/// Visits current collection items.
		/// </summary>
		/// <param name="item">Item to visit.</param>
		/// <returns>
		/// The value indicates if next item should be visited.
		/// If the value equals to false, visit process is interrupted.
		/// </returns>
		protected abstract bool Visit(TItem item);

		/// <summary>
		/// Returns the next page, or null once the last page has been reached; a null result ends
		/// the traversal.
		/// </summary>
		protected abstract TCollection GetNextPage(TCollection collection);

		#region Methods

		/// <summary>
		/// Visits all items.
		/// </summary>
		/// <param name="collection">Collection.</param>
		public void VisitAll(TCollection collection)
		{
			// Walks page after page until GetNextPage returns null; a null starting collection
			// visits nothing.
			for (var item = collection; item != null; item = GetNextPage(item))
			{
				var continueVisit = true;
				foreach (var itemValue in item.CurrentPage)
				{
					continueVisit = Visit(itemValue);
					if (!continueVisit)
					{
						break;
					}
				}

				// The flag stops paging too, so a false result from Visit ends the whole traversal
				// and no further pages are requested.
				if (!continueVisit)
				{
					break;
				}
			}
		}

		#endregion
	}
}
