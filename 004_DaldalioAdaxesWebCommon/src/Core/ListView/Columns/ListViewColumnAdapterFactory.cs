namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Helper base class for custom column adapter factories.
	/// </summary>
	public abstract class ListViewColumnAdapterFactory : IListViewColumnAdapterFactory
	{
		/// <summary>
		/// Creates a new instance of <see cref="IListViewColumnAdapter"/> to process the specified column.
		/// </summary>
		/// <param name="columnName">The name of the column for which to create the column adapter.</param>
		/// <returns>The <see cref="IListViewColumnAdapter"/> object if the column is supported, <c>null</c> otherwise.</returns>
		public abstract IListViewColumnAdapter Create(string columnName);
	}
}
