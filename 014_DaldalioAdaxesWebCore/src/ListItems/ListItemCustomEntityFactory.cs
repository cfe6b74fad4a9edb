/*
 * Base for custom entity factories: subclasses supply the required column names and entity
 * creation, and CreateTypeInfo yields null unless overridden.
 */
namespace Daldalio.Adaxes.Web.Core.ListItems
{
    public abstract class ListItemCustomEntityFactory : IListItemCustomEntityFactory
    {
        public abstract string[] GetRequiredColumnNames();
        public virtual ListItemTypeInfo CreateTypeInfo(int count) => null;
        public abstract object CreateEntity(int icon, IListItemValues itemValues);
    }
}
