using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a row of a parameter table, whose values are displayed as a list of icon images,
	/// each of which is a link to a Directory object. The <c>ExchangeIconLinkListRowControlRef</c>
	/// web-control implements this interface.
	/// </summary>
	public interface IExchangeIconLinkListRow : IExchangePropertyRow
	{
		/// <summary>
		/// Gets or sets the value indicating whether to display the link list in the row value cell.
		/// </summary>
		bool LinkListVisible { get; set; }

		/// <summary>
		/// Displays list of Directory objects in the row value cell.
		/// </summary>
		/// <param name="directoryObjectReferences">An array of object references <see cref="DirectoryObjectReference"/>.</param>
		void DisplayItems(DirectoryObjectReference[] directoryObjectReferences);
	}
}
