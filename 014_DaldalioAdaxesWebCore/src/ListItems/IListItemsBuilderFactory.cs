/*
 * Creates builders, either with a new result or around an existing IListItems.
 */
namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItemsBuilderFactory
	{
		IListItemsBuilder CreateListItemsBuilder();

		IListItemsBuilder CreateListItemsBuilder(IListItems listItems);
	}
}
