/*
 * Builds custom list item entities from an icon index and column values, and type info for an item
 * count.
 */
using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItemCustomEntityFactory
	{
		string[] GetRequiredColumnNames();
		object CreateEntity(int icon, IListItemValues itemValues);
		ListItemTypeInfo CreateTypeInfo(int count);
	}
}
