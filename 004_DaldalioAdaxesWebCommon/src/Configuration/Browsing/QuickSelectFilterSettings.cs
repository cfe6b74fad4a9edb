using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Defines quick select&amp;filter settings.
	/// </summary>
	public class QuickSelectFilterSettings
	{
		private QuickSelectFilterItem[] selectItems;
		private QuickSelectFilterItem[] filterItems;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickSelectFilterSettings"/> class with specified items.
		/// </summary>
		/// <param name="selectItems">Select items.</param>
		/// <param name="filterItems">Filter items.</param>
		public QuickSelectFilterSettings(
			QuickSelectFilterItem[] selectItems,
			QuickSelectFilterItem[] filterItems)
		{
			// A null argument becomes an empty array, so SelectItems and FilterItems are never
			// null.
			this.selectItems = selectItems ?? new QuickSelectFilterItem[0];
			this.filterItems = filterItems ?? new QuickSelectFilterItem[0];
		}

		/// <summary>
		/// Gets select items.
		/// </summary>
		/// <value>
		/// Select items.
		/// </value>
		public IReadOnlyList<QuickSelectFilterItem> SelectItems
		{
			// The internal array is returned as is, so a caller that casts it back to an array
			// could change this instance.
			get
			{
				return this.selectItems;
			}
		}

		/// <summary>
		/// Gets filter items.
		/// </summary>
		/// <value>
		/// Filter items.
		/// </value>
		public IReadOnlyList<QuickSelectFilterItem> FilterItems
		{
			get
			{
				return this.filterItems;
			}
		}
	}
}
