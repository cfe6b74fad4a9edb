using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Helper base class for <see cref="IListViewColumnGroupProvider"/> implementations.
	/// </summary>
	internal abstract class ListViewColumnGroupProvider : IListViewColumnGroupProvider
	{
		/// <summary>
		/// Gets the list view group for the <see cref="ListItem"/>.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>The <see cref="ListViewGroup"/> object.</returns>

		public abstract ListViewGroup GetGroup(ListItem item,ListItemValues itemValues);

		/// <summary>
		/// Converts Adaxes value group into the view group.
		/// </summary>
		/// <param name="source">The Adaxes value group.</param>
		/// <returns>The converted list view group.</returns>
		protected static ListViewGroup ToListViewGroup(ColumnValueGroup source)
		{
			// The name and weight are copied across as they are; groups are ordered by weight.
			return new ListViewGroup(source.DisplayName, source.Weight);
		}
	}
}
